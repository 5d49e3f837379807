using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Velteza.Common.DesignPatterns.Validation;
using Velteza.Common.Interfaces;

namespace Velteza.Common.Base
{
    /// <summary>
    /// A view model whose properties are checked by a chain of validation rules over a snapshot of
    /// its values. Errors of a property are computed on <see cref="OnErrorsChanged"/> and again
    /// when the UI language changes.
    /// </summary>
    public abstract class ViewModelWithValidation : BasicViewModel, INotifyDataErrorInfo
    {
        private readonly Dictionary<string, List<string>> errors = new Dictionary<string, List<string>>();
        private readonly object errorsLock = new object();
        private IValidationRule rules;

        /// <summary>
        /// A view model that checks its properties again when the language of <paramref name="languageManager"/> changes.
        /// </summary>
        protected ViewModelWithValidation(ILanguageManager languageManager)
        {
            LanguageManager = languageManager;
            if (languageManager != null)
                languageManager.LanguageChanged += OnLanguageChanged;
        }

        /// <summary>
        /// The language manager the view model was made with; copies of it are made with the same.
        /// </summary>
        public ILanguageManager LanguageManager { get; }

        /// <inheritdoc />
        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        /// <inheritdoc />
        public bool HasErrors
        {
            get
            {
                lock (errorsLock)
                {
                    return errors.Values.Any(e => e.Count > 0);
                }
            }
        }

        /// <summary>
        /// The first link of the rule chain of this view model.
        /// </summary>
        public abstract IValidationRule CreateValidationRules();

        /// <summary>
        /// The current values of the checked properties by name.
        /// </summary>
        public abstract IDictionary<string, object> GetPropertySnapshot();

        /// <inheritdoc />
        public IEnumerable GetErrors(string propertyName)
        {
            lock (errorsLock)
            {
                List<string> list;
                if (string.IsNullOrEmpty(propertyName))
                    return errors.Values.SelectMany(e => e).ToList();

                return errors.TryGetValue(propertyName, out list) ? list.ToList() : new List<string>();
            }
        }

        /// <summary>
        /// True when <paramref name="propertyName"/> has errors.
        /// </summary>
        public bool HasPropertyErrors(string propertyName)
        {
            lock (errorsLock)
            {
                List<string> list;
                return propertyName != null && errors.TryGetValue(propertyName, out list) && list.Count > 0;
            }
        }

        /// <summary>
        /// Checks <paramref name="propertyName"/> with the rules and raises <see cref="ErrorsChanged"/>.
        /// </summary>
        protected void OnErrorsChanged(string propertyName)
        {
            if (propertyName == null)
                return;

            var found = new List<string>();
            if (rules == null)
                rules = CreateValidationRules();

            rules?.Process(GetPropertySnapshot(), propertyName, found, true);
            lock (errorsLock)
            {
                if (found.Count > 0)
                    errors[propertyName] = found;
                else
                    errors.Remove(propertyName);
            }

            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
            OnPropertyChanged(nameof(HasErrors));
        }

        private void OnLanguageChanged(object sender, EventArgs e)
        {
            rules = null;
            List<string> names;
            lock (errorsLock)
            {
                names = errors.Keys.ToList();
            }

            foreach (var name in names)
                OnErrorsChanged(name);
        }
    }
}
