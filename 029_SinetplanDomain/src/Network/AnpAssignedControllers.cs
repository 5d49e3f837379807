/*
 * Keeps the list of assigned controller pairs, adding and removing entries without duplicates;
 * this class raises the Controllers notification only when the whole list is replaced.
 */
using Sinetplan.Domain.Common;
using Sinetplan.Domain.Interfaces;
using Dorroro.Utilities.SerializableCollections;

namespace Sinetplan.Domain.Network
{
    public class AnpAssignedControllers : AnpBase, IAnpAssignedControllers
    {
        private SerializableCollection<IAnpAssignedController> controllers;

        public AnpAssignedControllers()
        {
            Controllers = new SerializableCollection<IAnpAssignedController>();
        }

        /// <summary>
        ///     Gets or sets the all the controllers in the system responsible
        /// </summary>
        public SerializableCollection<IAnpAssignedController> Controllers
        {
            get { return controllers; }
            set
            {
                controllers = value;
                OnPropertyChanged("Controllers");
            }
        }

        /// <summary>
        ///     Adds a new controller
        /// </summary>
        /// <param name="controller"></param>
        public void AddController(IAnpAssignedController controller)
        {
            // A controller already found by the collection's Contains check is ignored, so adding
            // the same pair twice leaves one entry.
            if (!Controllers.Contains(controller))
                Controllers.Add(controller);
        }

        public void RemoveController(IAnpAssignedController controller)
        {
            // Removing a pair that is not in the list does nothing instead of failing.
            if (Controllers.Contains(controller))
                Controllers.Remove(controller);
        }

        public void Clear()
        {
            // Empties the current collection in place; the instance is kept, so anyone holding
            // Controllers sees it empty.
            Controllers.Clear();
        }
    }
}
