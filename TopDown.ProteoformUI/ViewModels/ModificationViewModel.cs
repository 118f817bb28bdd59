/*
 * Checkable list entry for one modification, labelled with the modification's name.
 */
using TopDown.Biochemistry;

namespace TopDown.ProteoformUI.ViewModels
{
    public class ModificationViewModel : CheckableViewModel<IModification>
    {
        /// <summary>
        /// Value must be set before DisplayName is read.
        /// </summary>
        public override string DisplayName => Value.Name;

        /// <summary>
        /// Shallow copy: the clone shares the same IModification instance.
        /// </summary>
        public ModificationViewModel Clone()
        {
            return new ModificationViewModel
            {
                Value = Value,
                IsChecked = IsChecked
            };
        }
    }
}
