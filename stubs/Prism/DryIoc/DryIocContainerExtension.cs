// Small stand-in replacement of the Prism library, written for this project.
using Microsoft.Practices.Unity;
using Prism.Unity;

namespace Prism.DryIoc
{
    /// <summary>
    /// The container that code without a bootstrapper sets in <see cref="Prism.Ioc.ContainerLocator"/>.
    /// DryIoc is not at hand, so its registrations live in a container of the Unity stand-in, with the
    /// same rules: a later registration replaces an earlier one, unregistered classes are built.
    /// </summary>
    public class DryIocContainerExtension : UnityContainerExtension
    {
        public DryIocContainerExtension()
            : base(new UnityContainer())
        {
        }
    }
}
