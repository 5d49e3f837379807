namespace Velteza.UI.Common.Extensions
{
    /// <summary>
    /// Helpers on values in bindings and converters.
    /// </summary>
    public static class ObjectExtensions
    {
        /// <summary>
        /// True when the value is neither null nor a binding's unset value.
        /// </summary>
        public static bool HasSetValue(this object value)
        {
            return Velteza.Common.Extensions.ObjectExtensions.HasSetValue(value);
        }
    }
}
