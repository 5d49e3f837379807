namespace Dorroro.Domain
{
    using System;
    using System.IO;
    using Dorroro.Domain.Base;

    /// <summary>
    /// A topology shown from a file, or the online one, in the lists of topologies.
    /// </summary>
    [Serializable]
    public class OfflineSnapshot : NotifyPropertyChanged
    {
        private Topology topology;
        private bool isCompared;

        /// <summary>
        /// The path names the file, or for the online topology the text shown for it.
        /// </summary>
        public OfflineSnapshot(string filePath, bool isOnline)
        {
            this.FilePath = filePath ?? string.Empty;
            this.FileName = Path.GetFileName(this.FilePath);
            this.IsRemovable = !isOnline;
        }

        public string FileName { get; private set; }

        public string FilePath { get; private set; }

        /// <summary>
        /// The online topology stays in the lists; files can be removed.
        /// </summary>
        public bool IsRemovable { get; private set; }

        public Topology Topology
        {
            get
            {
                return this.topology;
            }

            set
            {
                this.topology = value;
                this.OnPropertyChanged();
                this.OnPropertyChanged(nameof(this.IsLoaded));
            }
        }

        public bool IsLoaded => this.Topology != null;

        public bool IsCompared
        {
            get
            {
                return this.isCompared;
            }

            set
            {
                this.isCompared = value;
                this.OnPropertyChanged();
            }
        }
    }
}
