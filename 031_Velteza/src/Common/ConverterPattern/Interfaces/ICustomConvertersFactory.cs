namespace Velteza.Common.ConverterPattern.Interfaces
{
    /// <summary>
    /// Makes a set of converters for one conversion.
    /// </summary>
    public interface ICustomConvertersFactory
    {
        /// <summary>
        /// A new set of converters.
        /// </summary>
        CustomConverters Create();
    }
}
