using TopDown.Biochemistry;

namespace TopDown.FragmentMap.ViewModels
{
    /// <summary>
    /// One residue of the fragment map.
    /// </summary>
    public class SequenceDisplayAminoAcidInfo : SequenceDisplayItemInfo
    {
        public SequenceDisplayAminoAcidInfo(IResidue residue, int ionNumber)
        {
            Residue = residue;
            IonNumber = ionNumber;
        }

        public IResidue Residue { get; }

        /// <summary>
        /// One-based position of the residue in the sequence.
        /// </summary>
        public int IonNumber { get; }
    }
}
