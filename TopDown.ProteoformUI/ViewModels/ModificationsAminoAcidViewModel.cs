/*
 * Groups the modification choices offered for one residue; both properties are plain
 * auto-properties that raise no change notification when reassigned.
 */
using GalaSoft.MvvmLight;
using System.Collections.ObjectModel;
using TopDown.Biochemistry;

namespace TopDown.ProteoformUI.ViewModels
{
    public class ModificationsAminoAcidViewModel : ViewModelBase
    {
        public IResidue AminoAcid { get; set; }

        public ObservableCollection<ModificationViewModel> Modifications { get; set; }
    }
}
