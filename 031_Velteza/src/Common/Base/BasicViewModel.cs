using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Velteza.Common.Base
{
    /// <summary>
    /// A view model that notifies changes of its properties.
    /// </summary>
    public abstract class BasicViewModel : INotifyPropertyChanged
    {
        /// <inheritdoc />
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises <see cref="PropertyChanged"/> for <paramref name="propertyName"/>.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
