/*
 * Generic CRUD contract over items of type T. Read and GetAll hand back results through out
 * parameters, and SetAll and Delete also accept whole lists.
 */
using System;
using System.Collections.Generic;
using Telladex.DataAccess;

namespace Telladex.DataAccess
{
	public interface IDBTableCRUD<T>
	{
		// Create
		void Create(T item);
		// Read   
		void Read(out T item, Object id);
		// Update  
		void Update(T item);
		// Delete
		void Delete(T item);
		void Delete(List<T> list);

		// clear everything
		void Clear();
		// select all   
		void GetAll(out List<T> list);

		void SetAll(List<T> list);
	}
}
