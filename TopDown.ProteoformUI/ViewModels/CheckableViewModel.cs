/*
 * Generic base for list entries that pair a value with a checkbox state, raising change
 * notifications through MvvmLight's ViewModelBase. Subclasses must supply DisplayName, while
 * Description defaults to null.
 */
using GalaSoft.MvvmLight;

namespace TopDown.ProteoformUI.ViewModels
{
    public abstract class CheckableViewModel<T> : ViewModelBase
    {
        public abstract string DisplayName { get; }
        public virtual string Description => null;

        public const string ValuePropertyName = "Value";
        private T _value;

        public T Value
        {
            get => _value;
            set
            {
                // object.Equals handles null on either side and value-type T alike, so assigning
                // an equal value raises no notification.
                if (Equals(_value, value))
                {
                    return;
                }

                _value = value;
                RaisePropertyChanged(ValuePropertyName);
            }
        }

        public const string IsCheckedPropertyName = "IsChecked";
        private bool _isChecked;

        public bool IsChecked
        {
            get => _isChecked;
            set
            {
                if (_isChecked == value)
                {
                    return;
                }

                _isChecked = value;
                RaisePropertyChanged(IsCheckedPropertyName);
            }
        }
    }
}
