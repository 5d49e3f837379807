namespace Dorroro.Core.Container
{
    /// <summary>
    /// The container <see cref="DorroroCore"/> creates for itself when no bootstrapper hands one over
    /// (NetScanner): Prism's DryIoc container, set in <see cref="Prism.Ioc.ContainerLocator"/>.
    /// </summary>
    public class DryIocContainerExtension : Prism.DryIoc.DryIocContainerExtension
    {
    }
}
