namespace Dorroro.Core.TopologyImporters.AML.Helpers
{
    using System;

    using Velteza.Common.ConverterPattern;

    /// <summary>
    /// Base of the AML converters: reports <see cref="Message"/> and converts with the other
    /// converters of the same set at hand.
    /// </summary>
    internal abstract class AmlBaseCustomConverter<TIn, TOut> : CustomConverter<TIn, TOut>
    {
        protected AmlBaseCustomConverter(CustomConverters converters)
        {
            Converters = converters;
        }

        /// <summary>
        /// The set this converter belongs to.
        /// </summary>
        protected CustomConverters Converters { get; }

        /// <summary>
        /// Progress text reported before each conversion.
        /// </summary>
        protected abstract string Message { get; }

        public override TOut Convert(TIn input, Action<string> setMessage = null, Action cancelConversion = null)
        {
            setMessage?.Invoke(Message);
            return ConvertAmlType(input, setMessage, cancelConversion);
        }

        protected abstract TOut ConvertAmlType(TIn input, Action<string> setMessage, Action cancelConversion);
    }
}
