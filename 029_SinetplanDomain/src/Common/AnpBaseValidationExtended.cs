using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Sinetplan.Domain.Common
{
    /// <summary>
    /// A planning object that reports its errors per property through INotifyDataErrorInfo. The
    /// errors are worked out on request by CheckPropertyForErrors; OnErrorsChanged tells the view
    /// to ask again.
    /// </summary>
    [Serializable]
    public abstract class AnpBaseValidationExtended : AnpBase, INotifyDataErrorInfo
    {
        private readonly HashSet<string> checkedProperties = new HashSet<string>();

        [field: NonSerialized]
        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        /// <summary>
        /// True when one of the properties announced through OnErrorsChanged has errors now.
        /// </summary>
        public bool HasErrors => checkedProperties.Any(p => CheckPropertyForErrors(p)?.Count > 0);

        public IEnumerable GetErrors(string propertyName)
        {
            return CheckPropertyForErrors(propertyName) ?? new List<string>();
        }

        protected void OnErrorsChanged(string propertyName)
        {
            checkedProperties.Add(propertyName);
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The error texts of the property, or null when it has no rule.
        /// </summary>
        protected abstract List<string> CheckPropertyForErrors(string propertyName);
    }
}
