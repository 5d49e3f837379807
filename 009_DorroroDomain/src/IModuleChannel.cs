namespace Dorroro.Domain
{
    /// <summary>
    /// A channel of a module as the IO check shows it.
    /// </summary>
    public interface IModuleChannel
    {

    }
}
