/*
 * Parsers expose a single read-only product family string, with no setter.
 */
namespace Dorroro.Gsdml.Interfaces
{
    public interface IGsdmlParser
    {
        string GetProductFamily { get; }
    }

}
