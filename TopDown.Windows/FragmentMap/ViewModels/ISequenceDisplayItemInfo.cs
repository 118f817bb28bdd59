using System.Collections.Generic;
using System.Windows.Media;
using TopDown.Biochemistry;

namespace TopDown.FragmentMap.ViewModels
{
    /// <summary>
    /// A position of the fragment map that can carry modifications: a residue or a terminus.
    /// </summary>
    public interface ISequenceDisplayItemInfo
    {
        ICollection<IHasName> Modifications { get; set; }

        Brush ModificationBrush { get; set; }

        /// <summary>
        /// True when Modifications holds at least one entry.
        /// </summary>
        bool IsModified { get; }

        IModification FixedModification { get; set; }
    }
}
