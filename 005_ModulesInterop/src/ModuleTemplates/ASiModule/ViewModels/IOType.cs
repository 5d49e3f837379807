/*
 * Channel direction for the ASi module view models: in, out, both, or Tri.
 */
using System;


namespace ModulesInterop.ModuleTemplates.ASiModule.ViewModels
{
    [Serializable]
    public enum IOType
    {
        In, Out, InOut, Tri
    }
}
