using System;
using System.ComponentModel;
using System.Globalization;

namespace Velteza.Services.Localization
{
    /// <summary>
    /// A resource key (with format arguments) whose text is looked up in the UI language of
    /// <see cref="LanguageManager"/>; when it follows language changes, <see cref="Value"/> is raised anew.
    /// </summary>
    public class TranslationData : INotifyPropertyChanged
    {
        /// <summary>
        /// Text of <paramref name="key"/>, formatted with <paramref name="arguments"/>.
        /// </summary>
        public TranslationData(string key, params string[] arguments)
        {
            Key = key;
            Arguments = arguments ?? new string[0];
        }

        /// <summary>
        /// Text of <paramref name="key"/>; with <paramref name="followLanguageChanges"/> it is updated when the UI language changes.
        /// </summary>
        public TranslationData(string key, bool followLanguageChanges)
            : this(key)
        {
            if (followLanguageChanges)
                LanguageManager.Instance.LanguageChanged += OnLanguageChanged;
        }

        /// <inheritdoc />
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The resource key.
        /// </summary>
        public string Key { get; }

        /// <summary>
        /// Arguments placed into the text.
        /// </summary>
        public string[] Arguments { get; }

        /// <summary>
        /// The text in the UI language; the key when no resource has it.
        /// </summary>
        public string Value
        {
            get
            {
                var text = LanguageManager.Instance.GetString(Key) ?? Key ?? string.Empty;
                if (Arguments.Length == 0)
                    return text;

                try
                {
                    return string.Format(CultureInfo.CurrentCulture, text, Arguments);
                }
                catch (FormatException)
                {
                    return text;
                }
            }
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return Value;
        }

        private void OnLanguageChanged(object sender, EventArgs e)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value)));
        }
    }
}
