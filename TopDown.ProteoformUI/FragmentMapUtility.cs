/*
 * Turns a protein sequence string into the SequenceDisplayInfo model drawn by the fragment map,
 * and copies such models. CreateSequenceDisplayInfo resolves each letter to a residue through the
 * information provider and attaches any fixed modification for that residue. It then places the
 * variable and terminal modifications, and each one gets a brush from GetModificationBrush built
 * from its type's color. CloneWithoutMatchingFragments and the terminus Clone rebuild a model from
 * only the residue, ion number and modification data, so the copy starts without any other state
 * the source held.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using TopDown.Biochemistry;
using TopDown.FragmentMap.ViewModels;
using TopDown.ProteoformUI.ViewModels;

namespace TopDown.ProteoformUI
{
    public static class FragmentMapUtility
    {
        public static SequenceDisplayInfo CreateSequenceDisplayInfo(
            ICoreInformationProvider informationProvider,
            string proteinSequence,
            Dictionary<IResidue, IModification> fixedModifications,
            IEnumerable<IIndexedModification> modifications = null,
            IModification nTerminalModification = null,
            IModification cTerminalModification = null)
        {
            // Returns null for a null or empty sequence, so callers must handle a missing map.
            if (string.IsNullOrEmpty(proteinSequence))
            {
                return null;
            }

            var aminoAcids = new SequenceDisplayAminoAcidInfo[proteinSequence.Length];
            for (var i = 0; i < proteinSequence.Length; i++)
            {
                var residue = informationProvider.GetResidue(proteinSequence[i]);
                // Ion numbers are one-based: for "ACD" the first letter gets ion number 1 and the
                // last gets 3.
                aminoAcids[i] = new SequenceDisplayAminoAcidInfo(residue, i + 1);

                // Fixed modifications are keyed by residue, so every occurrence of that residue
                // gets the same one; a null dictionary means none.
                if (fixedModifications != null && fixedModifications.ContainsKey(residue))
                {
                    aminoAcids[i].FixedModification = fixedModifications[residue];
                }
            }

            if (modifications != null)
            {
                foreach (var modification in modifications)
                {
                    // Index is a zero-based array position, not the one-based ion number; each
                    // slot holds a single modification, so a later modification at the same index
                    // replaces an earlier one.
                    aminoAcids[modification.Index].Modifications = new List<IHasName> { modification };
                    aminoAcids[modification.Index].ModificationBrush = GetModificationBrush(modification);
                }
            }

            var result = new SequenceDisplayInfo { Sequence = aminoAcids };
            if (nTerminalModification != null)
            {
                result.NTerminus.Modifications = new List<IHasName> { nTerminalModification };
                result.NTerminus.ModificationBrush = GetModificationBrush(nTerminalModification);
            }

            if (cTerminalModification != null)
            {
                result.CTerminus.Modifications = new List<IHasName> { cTerminalModification };
                result.CTerminus.ModificationBrush = GetModificationBrush(cTerminalModification);
            }

            return result;
        }

        private static Brush GetModificationBrush(IModification modification)
        {
            if (modification == null)
            {
                return null;
            }

            // The type's color is stored without the leading hash: "ffa500" becomes "#ffa500" and
            // is parsed as a hex color.
            return new SolidColorBrush((Color)ColorConverter.ConvertFromString("#" + modification.ModificationType.Color));
        }

        public static SequenceDisplayInfo CloneWithoutMatchingFragments(this SequenceDisplayInfo info)
        {
            var resultAminoAcids = new SequenceDisplayAminoAcidInfo[info.Sequence.Count];
            for (var i = 0; i < info.Sequence.Count; i++)
            {
                var aminoAcid = info.Sequence[i];
                // SingleOrDefault throws if a slot holds more than one name, and the cast yields
                // null for names that are not IModification, which are then left out of the copy.
                var modification = aminoAcid.Modifications?.SingleOrDefault() as IModification;
                var resultAminoAcid = new SequenceDisplayAminoAcidInfo(aminoAcid.Residue, aminoAcid.IonNumber) { FixedModification = aminoAcid.FixedModification };
                if (modification != null)
                {
                    // Custom-mass modifications are copied so the clone does not share that
                    // instance; all other modifications are shared by reference, with a freshly
                    // built brush.
                    resultAminoAcid.Modifications = new List<IHasName> { modification is CustomMassModification ? ((CustomMassModification)modification).Clone() : modification };
                    resultAminoAcid.ModificationBrush = GetModificationBrush(modification);
                }

                resultAminoAcids[i] = resultAminoAcid;
            }

            return new SequenceDisplayInfo
            {
                Sequence = resultAminoAcids,
                NTerminus = info.NTerminus == null ? null : info.NTerminus.Clone(),
                CTerminus = info.CTerminus == null ? null : info.CTerminus.Clone()
            };
        }

        public static SequenceDisplayTerminusInfo Clone(this SequenceDisplayTerminusInfo info)
        {
            // The caller must pass a non-null terminus; its modification is shared by reference
            // rather than copied.
            var modification = info.Modifications?.SingleOrDefault() as IModification;
            var result = new SequenceDisplayTerminusInfo(info.Terminus) { FixedModification = info.FixedModification };
            if (modification != null)
            {
                result.Modifications = new List<IHasName> { modification };
                result.ModificationBrush = GetModificationBrush(modification);
            }

            return result;
        }
    }
}
