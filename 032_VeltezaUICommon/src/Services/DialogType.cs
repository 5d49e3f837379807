namespace Velteza.UI.Common.Services
{
    /// <summary>
    /// The kinds of file dialogs; each has its filter and default extension in <see cref="DialogService"/>.
    /// </summary>
    public enum DialogType
    {
        /// <summary>Topology files (XML).</summary>
        TopologyDialog,
        /// <summary>Exported lists as text (CSV).</summary>
        TextExport,
        /// <summary>IO check protocols (CSV).</summary>
        IoCheck,
        /// <summary>AutomationML files.</summary>
        Aml,
        /// <summary>A single file of any kind.</summary>
        SingleFileSelection,
        /// <summary>Any file, starting in the remembered folder.</summary>
        InitialDir
    }
}
