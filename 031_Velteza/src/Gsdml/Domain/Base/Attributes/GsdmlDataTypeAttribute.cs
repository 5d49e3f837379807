using System;
using System.Linq;
using System.Reflection;

namespace Velteza.Gsdml.Domain.Base.Attributes
{
    /// <summary>
    /// Names the GSDML "DataType" text that a <see cref="ModuleParameterDataType"/> stands for, in IO data
    /// (<see cref="InRecord"/> false) or in a parameter record (true).
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class GsdmlDataTypeAttribute : Attribute
    {
        public GsdmlDataTypeAttribute(string name, bool inRecord = false)
        {
            Name = name;
            InRecord = inRecord;
        }

        public string Name { get; }

        public bool InRecord { get; }

        /// <summary>
        /// The data type marked with the GSDML name, e.g. "Unsigned16" gives Unsigned16 in IO data and
        /// OctetStringUnsigned16 in a record; an unknown name gives Unknown.
        /// </summary>
        public static ModuleParameterDataType Find(string name, bool inRecord)
        {
            foreach (var field in typeof(ModuleParameterDataType).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if (field.GetCustomAttributes<GsdmlDataTypeAttribute>().Any(a => a.InRecord == inRecord && a.Name == name))
                {
                    return (ModuleParameterDataType)field.GetValue(null);
                }
            }
            return ModuleParameterDataType.Unknown;
        }
    }
}
