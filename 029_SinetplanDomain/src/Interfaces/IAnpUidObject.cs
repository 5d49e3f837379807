/*
 * Gives an element a string identifier that can be read and replaced.
 */
namespace Sinetplan.Domain.Interfaces
{
    public interface IAnpUidObject
    {
        string Uid { get; set; }
    }
}
