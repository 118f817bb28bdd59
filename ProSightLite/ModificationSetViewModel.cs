using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;
using TopDown.Biochemistry;

namespace ProSightLite
{
    /// <summary>
    /// Wraps a modification set along with its own modification list.
    /// </summary>
    public class ModificationSetViewModel : ViewModelBase
    {
        public const string ModificationSetPropertyName = "ModificationSet";
        private ModificationSet _modificationSet;

        public const string ModificationsPropertyName = "Modifications";
        private ObservableCollection<Modification> _modifications;

        public ModificationSetViewModel()
        {
            // Starts with an empty list so bindings never see null; the list is not filled from
            // ModificationSet.
            Modifications = new ObservableCollection<Modification>();
        }

        /// <summary>
        /// Gets and sets the ModificationSet property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public ModificationSet ModificationSet
        {
            get { return _modificationSet; }
            set
            {
                if (_modificationSet == value)
                {
                    return;
                }

                _modificationSet = value;
                RaisePropertyChanged(ModificationSetPropertyName);
            }
        }


        /// <summary>
        /// Gets and sets the Modifications property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public ObservableCollection<Modification> Modifications
        {
            get { return _modifications; }
            set
            {
                if (_modifications == value)
                {
                    return;
                }

                _modifications = value;
                RaisePropertyChanged(ModificationsPropertyName);
            }
        }
    }
}
