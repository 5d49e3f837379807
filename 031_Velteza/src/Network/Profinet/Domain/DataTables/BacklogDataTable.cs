namespace Velteza.Network.Profinet.Domain.DataTables
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// A request that waits for its answer.
    /// </summary>
    public class BacklogDataTableEntry<T>
    {
        public BacklogDataTableEntry(T parameters)
        {
            this.Parameters = parameters;
        }

        public T Parameters { get; }
    }

    /// <summary>
    /// The requests that wait for their answers; answers come in on other threads.
    /// </summary>
    public class BacklogDataTable<T> : IEnumerable<BacklogDataTableEntry<T>>
    {
        private readonly List<BacklogDataTableEntry<T>> entries = new List<BacklogDataTableEntry<T>>();

        public void Add(BacklogDataTableEntry<T> entry)
        {
            lock (this.entries)
            {
                this.entries.Add(entry);
            }
        }

        /// <summary>
        /// Removes the entries of the request that used these parameters.
        /// </summary>
        public void RemoveEntryByUsedParameters(T parameters)
        {
            lock (this.entries)
            {
                this.entries.RemoveAll(p => Equals(p.Parameters, parameters));
            }
        }

        public void Clear()
        {
            lock (this.entries)
            {
                this.entries.Clear();
            }
        }

        public IEnumerator<BacklogDataTableEntry<T>> GetEnumerator()
        {
            lock (this.entries)
            {
                return this.entries.ToList().GetEnumerator();
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();
    }
}
