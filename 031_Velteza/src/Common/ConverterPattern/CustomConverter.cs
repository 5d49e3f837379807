using System;

namespace Velteza.Common.ConverterPattern
{
    /// <summary>
    /// A converter kept in <see cref="CustomConverters"/>.
    /// </summary>
    public interface ICustomConverter
    {
    }

    /// <summary>
    /// Converts a <typeparamref name="TIn"/> into a <typeparamref name="TOut"/>.
    /// </summary>
    public abstract class CustomConverter<TIn, TOut> : ICustomConverter
    {
        /// <summary>
        /// Converts <paramref name="input"/>; <paramref name="setMessage"/> receives progress texts and
        /// <paramref name="cancelConversion"/> is called to stop the whole conversion.
        /// </summary>
        public abstract TOut Convert(TIn input, Action<string> setMessage = null, Action cancelConversion = null);
    }
}
