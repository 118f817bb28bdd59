/*
 * Base view model that pairs one named modification with the modification group it belongs to, and
 * raises a change notification when either is replaced. Modification is typed as IHasName, so it
 * can hold any named entry, not only an IModification.
 */
using GalaSoft.MvvmLight;
using TopDown.Biochemistry;

namespace TopDown.ProteoformUI.ViewModels
{
    public class ModificationGroupViewModel : ViewModelBase
    {
        public const string ModificationPropertyName = "Modification";

        private IHasName _modification;

        public IHasName Modification
        {
            get => _modification;
            set
            {
                // The interface-typed == compares references, so assigning a different but equal
                // object still notifies.
                if (_modification == value)
                {
                    return;
                }

                _modification = value;
                RaisePropertyChanged(ModificationPropertyName);
            }
        }

        public const string GroupPropertyName = "Group";

        private IModificationGroup _group;

        public IModificationGroup Group
        {
            get => _group;
            set
            {
                if (_group == value)
                {
                    return;
                }

                _group = value;
                RaisePropertyChanged(GroupPropertyName);
            }
        }
    }
}
