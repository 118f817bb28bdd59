using System.Collections.Generic;
using TopDown.Biochemistry;
using TopDown.MassSpectrometry;

namespace TopDown
{
    /// <summary>
    /// The reference data a search needs: residues, ion types, fragmentation methods and
    /// modifications.
    /// </summary>
    public interface ICoreInformationProvider
    {
        IEnumerable<IIonType> GetIonTypes();

        IEnumerable<IFragmentationMethod> GetFragmentationMethods();

        /// <summary>
        /// Empty for an unknown method id.
        /// </summary>
        IEnumerable<IIonType> GetIonTypesByFragmentationMethodId(string fragmentationMethodId);

        IEnumerable<IModificationGroup> GetModificationGroups();

        /// <summary>
        /// Empty for a null or unknown group.
        /// </summary>
        IEnumerable<IModification> GetModificationsByGroup(IModificationGroup group);

        /// <summary>
        /// Null when the set does not hold that id.
        /// </summary>
        IModification GetModification(string modificationSetId, int modificationId);

        IEnumerable<ModificationSet> GetModificationSets();

        /// <summary>
        /// The same instance for each call with the same symbol; throws for an unknown symbol.
        /// </summary>
        IResidue GetResidue(char symbol);

        double GetWaterMass(MassType massType);

        double GetProtonMass();
    }
}
