using System;

namespace Dorroro.Gui.Modules.ComparisonModule.ViewModels
{
    /// <summary>
    /// Bit flags that can be combined; for example, DifferentName | DifferentFwVersion gives 5.
    /// </summary>
    [Serializable]
    [Flags]
    public enum ModuleDifferenceTypeEnum
    {
        None = 0,
        DifferentName = 1,
        DifferentOrderNumber = 2,
        DifferentFwVersion = 4,
        EmptyModel = 8,
        EmptyComparison = 16
    }
}
