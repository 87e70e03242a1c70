/*
 * Maps the generic CRUD operations onto the shared SQLite connection held by DataCenter, one call
 * per operation, with all rows of type T forming one table.
 */
using System.Collections.Generic;
using Telladex.DataAccess;

namespace Telladex.DataAccess
{
  public class DBTable<T> : IDBTableCRUD<T>
    where T : class, IDBTable, new()
  {
    public DBTable()
    {

    }

    #region IDBTableCRUD<T> Members

    public void Create(T item)
    {
      DataCenter.Instance.DB.Insert(item);
    }

    public void Read(out T item, object id)
    {
      item = DataCenter.Instance.DB.Get<T>(id);
    }

    public void Update(T item)
    {
      DataCenter.Instance.DB.Update(item);
    }

    public void Delete(T item)
    {
      DataCenter.Instance.DB.Delete(item);
    }

    /// <summary>
    /// Deletes one row at a time by each item's PrimaryKey.
    /// </summary>
    public void Delete(List<T> list)
    {
      foreach (var item in list)
      {
        DataCenter.Instance.DB.Delete<T>(item.PrimaryKey);
      }
    }

    public void Clear()
    {
      DataCenter.Instance.DB.DeleteAll<T>();
    }

    public void GetAll(out List<T> list)
    {
      list = new List<T>();

      var table = DataCenter.Instance.DB.Table<T>();
      var enumerator = table.GetEnumerator();

      while (enumerator.MoveNext()) // we must do a get on the fire id to avoid Attributes == null bug (reference is not set to an object reference)
        list.Add(DataCenter.Instance.DB.Get<T>(enumerator.Current.PrimaryKey));
    }

    /// <summary>
    /// Removes every row first, then inserts the whole list; the true argument runs the insert in a
    /// transaction.
    /// </summary>
    public void SetAll(List<T> list)
    {
      DataCenter.Instance.DB.DeleteAll<T>();
      DataCenter.Instance.DB.InsertAll(list, true);
    }

    #endregion
  }
}
