/*
 * Keeps a set of entries of one type behind a single lock object, so adds, removes, lookups and
 * clears from several threads take turns on the set. Derived tables reach the same lock through
 * CollectionLock and run their own searches inside it. Entries returns the set itself rather than
 * a copy.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dorroro.Scanner.DataStructures
{
  public class DataTable<T> where T : DataTableEntry
  {
    /// <summary>
    /// None of the entry types in these files override Equals, so the set tells entries apart by
    /// reference.
    /// </summary>
    private readonly HashSet<T> entries;
    private readonly object collectionLock = new object();

    public DataTable()
    {
      entries = new HashSet<T>();
    }

    protected object CollectionLock
    {
      get { return collectionLock; }
    }

    public HashSet<T> Entries
    {
      get { return entries; }
    }

    public void Add(T entry)
    {
      lock (collectionLock)
      {
        Entries.Add(entry);
      }
    }

    public void Remove(T entry)
    {
      lock (collectionLock)
      {
        // The flag is set before removal, even when the entry is not in the set, so anyone still
        // holding the entry can see that it was dropped.
        entry.Removed = true;
        Entries.Remove(entry);
      }
    }

    public bool Contains(T entry)
    {
      lock (collectionLock)
      {
        return Entries.Contains(entry);
      }
    }

    public void Clear()
    {
      lock (collectionLock)
      {
        Entries.Clear();
      }
    }

    public T FirstOrDefault()
    {
      T entry;
      lock (collectionLock)
      {
        // A HashSet has no defined order, so this yields some entry, not necessarily the first one
        // added; it yields null on an empty table.
        entry = Entries.ToList().FirstOrDefault();
      }
      return entry;
    }

    public bool Any()
    {
      bool any;
      lock (collectionLock)
      {
        any = Entries.ToList().Any();
      }
      return any;
    }
  }
}
