using System.ComponentModel;

namespace Velteza.UI.Common.Localization
{
    /// <summary>
    /// A localized text for bindings; it wraps a <see cref="Velteza.Services.Localization.TranslationData"/>,
    /// so the text comes from the one UI language and its change notifications are passed on.
    /// </summary>
    public class TranslationData : INotifyPropertyChanged
    {
        private readonly Velteza.Services.Localization.TranslationData data;

        /// <summary>
        /// Text of <paramref name="key"/>, formatted with <paramref name="arguments"/>.
        /// </summary>
        public TranslationData(string key, params string[] arguments)
            : this(new Velteza.Services.Localization.TranslationData(key, arguments))
        {
        }

        /// <summary>
        /// Text of <paramref name="key"/>; with <paramref name="followLanguageChanges"/> it is updated when the UI language changes.
        /// </summary>
        public TranslationData(string key, bool followLanguageChanges)
            : this(new Velteza.Services.Localization.TranslationData(key, followLanguageChanges))
        {
        }

        private TranslationData(Velteza.Services.Localization.TranslationData data)
        {
            this.data = data;
            data.PropertyChanged += (s, e) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(e.PropertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Key => data.Key;

        public string Value => data.Value;

        public override string ToString()
        {
            return data.ToString();
        }

        public static implicit operator TranslationData(Velteza.Services.Localization.TranslationData data)
        {
            return data == null ? null : new TranslationData(data);
        }

        public static implicit operator Velteza.Services.Localization.TranslationData(TranslationData translation)
        {
            return translation?.data;
        }
    }
}
