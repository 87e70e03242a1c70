/*
 * Presents a database table as an IList: the constructor loads every row into a List, and each
 * change afterwards is applied to both the List and the table, so reads and enumeration come from
 * memory without querying again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telladex.DataAccess;

namespace Telladex.DataAccess
{
  public class DBList<T> : IList<T>
  {
    List<T> _list;
    IDBTableCRUD<T> _table;

    public DBList(IDBTableCRUD<T> table)
    {
      this._table = table;
      this._table.GetAll(out this._list);
    }

    /// <summary>
    /// Deletes all given items from the table, then removes each from the List; items not in the
    /// List are still deleted from the table.
    /// </summary>
    public void Remove(List<T> list)
    {
      this._table.Delete(list);
      foreach (T item in list)
      {
        this._list.Remove(item);
      }
    }

    /// <summary>
    /// For changes made to an item in place, which the List cannot detect.
    /// </summary>
    public void ManualUpdate(T item)
    {
      this._table.Update(item);
    }

    #region IList<T> Members

    public int IndexOf(T item)
    {
      return this._list.IndexOf(item);
    }

    public void Insert(int index, T item)
    {
      this._list.Insert(index, item);
      this._table.Create(item);
    }

    public void RemoveAt(int index)
    {
      // The item is read at index before RemoveAt, so the table delete needs to come first.
      this._table.Delete(this._list[index]);
      this._list.RemoveAt(index);
    }

    public T this[int index]
    {
      get
      {
        return this._list[index];
      }
      // Replaces the List slot and updates the new value in the table; the item previously at that
      // index is not deleted.
      set
      {
        this._list[index] = value;
        this._table.Update(value);
      }
    }

    #endregion

    #region ICollection<T> Members

    public void Add(T item)
    {
      this._list.Add(item);
      this._table.Create(item);
    }

    public void Clear()
    {
      this._list.Clear();
      this._table.Clear();
    }

    public bool Contains(T item)
    {
      return this._list.Contains(item);
    }

    public void CopyTo(T[] array, int arrayIndex)
    {
      this._list.CopyTo(array, arrayIndex);
    }

    public bool Remove(T item)
    {
      // The table delete happens only if the item was found in the List.
      if (this._list.Remove(item))
      {
        this._table.Delete(item);
        return true;
      }

      return false;
    }

    public int Count
    {
      get
      {
        return this._list.Count;
      }
    }

    public bool IsReadOnly
    {
      get
      {
        return false;
      }
    }

    #endregion

    #region IEnumerable<T> Members

    public IEnumerator<T> GetEnumerator()
    {
      return this._list.GetEnumerator();
    }

    #endregion

    #region IEnumerable Members

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return this._list.GetEnumerator();
    }

    #endregion
  }
}
