/*
 * Wraps a serializable list of AnpScript objects under an AnpScripts root. Add refuses a second
 * script with the same name and version, and Remove only touches scripts already in the list.
 */
namespace Sinetplan.Domain.Scripts
{
    using System;
    using System.Linq;
    using System.Xml.Serialization;
    using Common;
    using Dorroro.Utilities.SerializableCollections;


    [XmlRoot(ElementName = "AnpScripts")]
    [Serializable]
    public class AnpScripts : AnpBase
    {
        private SerializableCollection<AnpScript> scriptList;


        public AnpScripts()
        {
            ScriptList = new SerializableCollection<AnpScript>();
        }


        [XmlElement(ElementName = "ScriptList")]
        public SerializableCollection<AnpScript> ScriptList
        {
            get { return scriptList; }
            set
            {
                scriptList = value;
                OnPropertyChanged("ScriptList");
            }
        }


        /// <summary>
        /// Duplicates are found by exact, case-sensitive Name and Version equality and are silently
        /// ignored. The rule must be an AnpScript, or the cast throws InvalidCastException.
        /// </summary>
        public void Add(IAnpScript rule)
        {
            if (ScriptList.Any(p => p.Name == rule.Name && p.Version == rule.Version) == false)
            {
                ScriptList.Add((AnpScript)rule);
            }
        }


        /// <summary>
        /// Removing a script that is not in the list does nothing.
        /// </summary>
        public void Remove(IAnpScript rule)
        {
            if (ScriptList.Contains(rule))
            {
                ScriptList.Remove((AnpScript)rule);
            }
        }
    }
}
