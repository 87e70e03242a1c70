/*
 * Rows expose their key as an untyped object.
 */
using System;
namespace Telladex.DataAccess
{
	public interface IDBTable
	{
        Object PrimaryKey { get; set; }

    }
}
