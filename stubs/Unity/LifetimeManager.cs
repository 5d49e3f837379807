// Small stand-in replacement of the Unity container, written for this project.
namespace Microsoft.Practices.Unity
{
    /// <summary>
    /// Decides how long a resolved instance is kept.
    /// </summary>
    public abstract class LifetimeManager
    {
        /// <summary>
        /// The kept instance, or null when a new one must be built.
        /// </summary>
        public abstract object GetValue();

        public abstract void SetValue(object newValue);
    }

    /// <summary>
    /// Keeps one instance for the life of the container (a singleton).
    /// </summary>
    public class ContainerControlledLifetimeManager : LifetimeManager
    {
        private object value;

        public override object GetValue()
        {
            return value;
        }

        public override void SetValue(object newValue)
        {
            value = newValue;
        }
    }

    /// <summary>
    /// Keeps nothing: every resolve builds a new instance.
    /// </summary>
    public class TransientLifetimeManager : LifetimeManager
    {
        public override object GetValue()
        {
            return null;
        }

        public override void SetValue(object newValue)
        {
            // A transient registration keeps no instance.
        }
    }
}
