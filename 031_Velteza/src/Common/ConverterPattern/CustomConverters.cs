using System;
using System.Collections.Generic;
using System.Linq;

namespace Velteza.Common.ConverterPattern
{
    /// <summary>
    /// A set of converters that find each other for nested conversions.
    /// </summary>
    public class CustomConverters
    {
        private readonly List<ICustomConverter> converters = new List<ICustomConverter>();

        /// <summary>
        /// Adds <paramref name="converter"/>; a converter added later for the same types is used instead of an earlier one.
        /// </summary>
        public void AddConverter(ICustomConverter converter)
        {
            if (converter == null)
                throw new ArgumentNullException(nameof(converter));

            converters.Insert(0, converter);
        }

        /// <summary>
        /// The converter of type <typeparamref name="T"/>.
        /// </summary>
        public T GetConverter<T>() where T : class, ICustomConverter
        {
            var converter = converters.OfType<T>().FirstOrDefault();
            if (converter == null)
                throw new InvalidOperationException($"No converter {typeof(T).Name} was added.");

            return converter;
        }

        /// <summary>
        /// The converter from <typeparamref name="TIn"/> to <typeparamref name="TOut"/>.
        /// </summary>
        public CustomConverter<TIn, TOut> GetConverter<TIn, TOut>()
        {
            var converter = converters.OfType<CustomConverter<TIn, TOut>>().FirstOrDefault();
            if (converter == null)
                throw new InvalidOperationException($"No converter from {typeof(TIn).Name} to {typeof(TOut).Name} was added.");

            return converter;
        }
    }
}
