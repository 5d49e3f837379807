// Small stand-in replacement of the Prism library (its older Microsoft.Practices.Prism.* namespaces), written for this project.
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Microsoft.Practices.Prism.Events
{
    /// <summary>
    /// The older aggregator interface; <see cref="global::Prism.Events.IEventAggregator"/> derives from it, so
    /// both kinds of callers share one aggregator and one set of events.
    /// </summary>
    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : global::Prism.Events.EventBase, new();
    }

    /// <summary>
    /// The older name of <see cref="global::Prism.Events.PubSubEvent{TPayload}"/>.
    /// </summary>
    public class CompositePresentationEvent<TPayload> : global::Prism.Events.PubSubEvent<TPayload>
    {
    }
}

namespace Microsoft.Practices.Prism.Modularity
{
    /// <summary>
    /// A module of the older kind, initialized by one call after it is created.
    /// </summary>
    public interface IModule
    {
        void Initialize();
    }

    /// <summary>
    /// Names a module class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ModuleAttribute : Attribute
    {
        public string ModuleName { get; set; }
    }
}

namespace Microsoft.Practices.Prism
{
    /// <summary>
    /// An object that knows whether it is the active one.
    /// </summary>
    public interface IActiveAware
    {
        bool IsActive { get; set; }

        event EventHandler IsActiveChanged;
    }
}

namespace Microsoft.Practices.Prism.Mvvm
{
    /// <summary>
    /// Base of bindable classes: raises <see cref="PropertyChanged"/> when a property changes.
    /// </summary>
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Stores <paramref name="value"/> and raises the change; returns false when the value was already there.
        /// </summary>
        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (Equals(storage, value))
            {
                return false;
            }

            storage = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

namespace Microsoft.Practices.Prism.ViewModel
{
    /// <summary>
    /// Base of view models that report property changes.
    /// </summary>
    public abstract class NotificationObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
