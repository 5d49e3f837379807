/*
 * Keeps the serializable list of type plates plus one plate being edited, which is never written
 * to XML. Add and AddRange skip any plate whose Name and Version both match an existing entry
 * exactly, and Remove ignores plates not in the list.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using Dorroro.Domain;
using Dorroro.Utilities.SerializableCollections;
using Sinetplan.Domain.Common;

namespace Sinetplan.Domain.TypePlates
{
    [Serializable, XmlRoot(ElementName = "TypePlates")]
    public class AnpTypePlates : AnpBase
    {
        public AnpTypePlates()
        {
            TypePlateList = new SerializableCollection<AnpTypePlate>();
        }

        [XmlIgnore]
        public IAnpTypePlate EditedTypePlate
        {
            get => editedTypePlate;
            set
            {
                editedTypePlate = value;
                OnPropertyChanged(nameof(EditedTypePlate));
            }
        }

        [XmlElement(ElementName = "TypePlateList")]
        public SerializableCollection<AnpTypePlate> TypePlateList
        {
            get => typePlates;
            set
            {
                typePlates = value;
                OnPropertyChanged(nameof(TypePlateList));
            }
        }

        /// <summary>
        /// Replaces the edited plate with a fresh one. It is not added to TypePlateList until Add
        /// is called.
        /// </summary>
        public void CreateTypePlate()
        {
            EditedTypePlate = new AnpTypePlate();
        }

        public void AddRange(System.Collections.Generic.IEnumerable<IAnpTypePlate> typePlates)
        {
            foreach (var tp in typePlates)
            {
                Add(tp);
            }
        }

        public void Add(IAnpTypePlate typePlate)
        {
            // The duplicate test is case-sensitive ordinal string equality. A plate differing only
            // in letter case from an existing one is still added.
            if (TypePlateList.Any(p => p.Name == typePlate.Name && p.Version == typePlate.Version)) { return; }

            // The list stores the concrete class, so an IAnpTypePlate of any other implementation
            // makes this cast throw InvalidCastException.
            TypePlateList.Add((AnpTypePlate)typePlate);
        }

        public void Remove(IAnpTypePlate typePlate)
        {
            if (!TypePlateList.Contains(typePlate)) { return; }

            TypePlateList.Remove((AnpTypePlate)typePlate);
        }

        private SerializableCollection<AnpTypePlate> typePlates;
        private IAnpTypePlate editedTypePlate;
    }
}
