namespace ModulesInterop.ModuleTemplates.DigitalModule.ViewModels
{
    /// <summary>
    /// Default octet layout: eight bits an octet, numbered octets.
    /// </summary>
    public class DataOctetFormatter : IDataOctetFormatter
    {
        public DataOctetFormatter()
        {
            CurrentOctetSize = 8;
            CurrentOctetLabel = string.Empty;
            IsIndexed = true;
        }

        public int CurrentOctetSize { get; set; }

        public string CurrentOctetLabel { get; set; }

        public bool IsIndexed { get; set; }
    }
}
