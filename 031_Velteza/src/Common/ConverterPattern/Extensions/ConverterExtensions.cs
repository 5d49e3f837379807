using System;
using System.Collections.Generic;
using System.Linq;

namespace Velteza.Common.ConverterPattern.Extensions
{
    /// <summary>
    /// Converts values with the matching converter of a <see cref="CustomConverters"/> set.
    /// </summary>
    public static class ConverterExtensions
    {
        /// <summary>
        /// Converts <paramref name="input"/> with the converter from <typeparamref name="TIn"/> to <typeparamref name="TOut"/>.
        /// </summary>
        public static TOut Convert<TIn, TOut>(this TIn input, CustomConverters converters, Action<string> setMessage = null, Action cancelConversion = null)
        {
            if (converters == null)
                throw new ArgumentNullException(nameof(converters));

            return converters.GetConverter<TIn, TOut>().Convert(input, setMessage, cancelConversion);
        }

        /// <summary>
        /// Converts each of <paramref name="inputs"/> with the converter from <typeparamref name="TIn"/> to <typeparamref name="TOut"/>.
        /// </summary>
        public static List<TOut> Convert<TIn, TOut>(this IEnumerable<TIn> inputs, CustomConverters converters, Action<string> setMessage = null, Action cancelConversion = null)
        {
            if (converters == null)
                throw new ArgumentNullException(nameof(converters));

            if (inputs == null)
                return new List<TOut>();

            var converter = converters.GetConverter<TIn, TOut>();
            return inputs.Select(i => converter.Convert(i, setMessage, cancelConversion)).ToList();
        }
    }
}
