namespace Dorroro.Domain
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Velteza.PlatformDependent.Collections.SerializableCollections;
    using Velteza.Scanner.Domain;

    /// <summary>
    /// The application relations of a device.
    /// </summary>
    [Serializable]
    public class ArConnections : SerializableCollection<ArConnection>
    {


        /// <summary>
        /// The station names of the controllers that hold a relation, each once.
        /// </summary>
        public IEnumerable<string> GetControllerNames()
        {
            return this.Where(c => c.Type != ArTypes.AR_TYPE_SUPERVISOR_AR_IE).Select(c => c.ReadableInitiatorStationName).Distinct().ToList();
        }
    }
}
