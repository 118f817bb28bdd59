using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using GalaSoft.MvvmLight;

namespace TopDown.Windows
{
    /// <summary>
    /// View model that checks a property's data annotations each time the property is raised as
    /// changed, before the change notification goes out, and reports the results through
    /// INotifyDataErrorInfo.
    /// </summary>
    public abstract class ValidatableViewModel : ViewModelBase, INotifyDataErrorInfo
    {
        private readonly Dictionary<string, List<string>> _errors = new Dictionary<string, List<string>>();

        public const string HasErrorsPropertyName = "HasErrors";

        public bool HasErrors => _errors.Count > 0;

        public const string IsValidPropertyName = "IsValid";

        /// <summary>
        /// True while no checked property has errors. Properties never raised as changed have not
        /// been checked.
        /// </summary>
        public bool IsValid => !HasErrors;

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        public IEnumerable GetErrors(string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName))
            {
                return _errors.Values.SelectMany(x => x).ToList();
            }

            return _errors.TryGetValue(propertyName, out var errors) ? errors : Enumerable.Empty<string>();
        }

        public override void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            ValidateProperty(propertyName);
            base.RaisePropertyChanged(propertyName);
        }

        /// <summary>
        /// Skips names that are not public instance properties of this type or that carry no
        /// validation attribute.
        /// </summary>
        private void ValidateProperty(string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName))
            {
                return;
            }

            var property = GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(x => x.Name == propertyName && x.GetIndexParameters().Length == 0);
            if (property == null || !property.GetCustomAttributes<ValidationAttribute>(true).Any())
            {
                return;
            }

            var results = new List<ValidationResult>();
            var context = new ValidationContext(this) { MemberName = propertyName };
            Validator.TryValidateProperty(property.GetValue(this), context, results);
            var messages = results.Select(x => x.ErrorMessage).ToList();

            var hadErrors = HasErrors;
            if (messages.Count > 0)
            {
                _errors[propertyName] = messages;
            }
            else if (!_errors.Remove(propertyName))
            {
                return;
            }

            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
            if (hadErrors != HasErrors)
            {
                base.RaisePropertyChanged(HasErrorsPropertyName);
                base.RaisePropertyChanged(IsValidPropertyName);
            }
        }
    }
}
