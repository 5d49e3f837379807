using System;
using Velteza.Common.Base;

namespace Velteza.Common.ViewModels
{
    /// <summary>
    /// Base of the view models: notifies property changes and can be disposed once.
    /// </summary>
    public abstract class ViewModelBase : BasicViewModel, IDisposable
    {
        /// <summary>
        /// True after <see cref="Dispose"/> ran.
        /// </summary>
        protected bool IsDisposed { get; private set; }

        /// <summary>
        /// Releases what the view model holds; runs <see cref="OnDispose"/> once.
        /// </summary>
        public void Dispose()
        {
            if (IsDisposed)
                return;

            IsDisposed = true;
            OnDispose();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases what a derived view model holds.
        /// </summary>
        protected virtual void OnDispose()
        {
        }
    }
}
