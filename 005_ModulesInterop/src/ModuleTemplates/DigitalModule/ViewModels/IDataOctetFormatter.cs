/*
 * Formatting state for digital data octets: the current octet size, its label, and an indexed
 * flag.
 */
namespace ModulesInterop.ModuleTemplates.DigitalModule.ViewModels
{
    public interface IDataOctetFormatter
    {
        int CurrentOctetSize { get; set; }
        string CurrentOctetLabel { get; set; }
        bool IsIndexed { get; set; }
    }
}
