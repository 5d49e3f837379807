using System;
using System.ComponentModel;

namespace Sinetplan.Domain.Common
{
    /// <summary>
    /// Base of the planning objects: raises PropertyChanged. The event is not serialized, so
    /// handlers are not carried into copies.
    /// </summary>
    [Serializable]
    public abstract class AnpBase : INotifyPropertyChanged
    {
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
