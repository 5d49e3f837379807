/*
 * Holds a mutable key and value pair whose setters raise a change notification through
 * OnPropertyChanged, so bound views refresh on each assignment, even when the new value equals the
 * old one.
 */
using Velteza.Common.ViewModels;

namespace Dorroro.TopologyControl.CustomGraph
{
    public class ObservableKeyValuePair<TKey, TValue>: ViewModelBase
    {
        #region fields
         private TKey key;

        private TValue customValue;

        #endregion

        #region public properties

        public TKey Key
        {
            get { return key; }
            set
            {
                key = value;
                OnPropertyChanged( "Key" );
            }
        }

        public TValue Value
        {
            get { return customValue; }
            set
            {
                customValue = value;
                OnPropertyChanged( "Value" );
            }
        }

        #endregion
    }
}
