/*
 * Selects among three control variants used by the digital module views.
 */
using System;


namespace ModulesInterop.ModuleTemplates.DigitalModule.Views
{
    [Serializable]
    public enum ControlType
    {
        ET200S, ET200SP, ET200ecoPN
    }
}
