namespace Dorroro.Domain
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Serialization;
    using Dorroro.Domain.Base;
    using Dorroro.Domain.Interfaces;
    using Velteza.Scanner.Domain.Interfaces;

    /// <summary>
    /// The application relations of a device and whether they were read.
    /// </summary>
    [Serializable]
    public class ArData : NotifyPropertyChanged, IArData, IScannerArData
    {
        public ArData()
        {
            this.ArConnections = new ArConnections();
        }

        public bool IsChecked { get; set; }

        public ArConnections ArConnections { get; set; }

        [XmlIgnore]
        public IEnumerable<IScannerArConnection> ScannerArConnections => this.ArConnections.Cast<IScannerArConnection>().ToList();

        public void AddConnection(IScannerArConnection connection)
        {
            var arConnection = connection as ArConnection;
            if (arConnection != null && !this.ArConnections.Contains(arConnection))
            {
                this.ArConnections.Add(arConnection);
            }
        }

        public void RemoveConnection(IScannerArConnection connection)
        {
            this.ArConnections.Remove(connection as ArConnection);
        }

        public void ClearConnections()
        {
            this.ArConnections.Clear();
        }
    }
}
