/*
 * Supplies a selectable modification entry meaning a site carries nothing, with the fixed name "No
 * Modification", the set id "NoMod" and the id -3, so it can sit in lists beside real
 * modifications.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using TopDown.Biochemistry;
using TopDown.Chemistry;

namespace TopDown.ProteoformUI
{
    public class NoModification : IModification, INotifyPropertyChanged
    {
        public string Name => "No Modification";

        /// <summary>
        /// A new ModificationType is built on every read, so two reads never return the same
        /// instance.
        /// </summary>
        public IModificationType ModificationType => new ModificationType(0, "No Modification", "000");

        public string Formula => throw new NotImplementedException();

        public string ModificationSetId => "NoMod";

        public int ModificationId => -3;

        public static NoModification Create()
        {
            return new NoModification();
        }

        /// <summary>
        /// Returns null rather than an empty collection for the allowed residues.
        /// </summary>
        public ICollection<char> AllowedResidueSymbols => null;

        public ModificationTerminalSpecificity AllowedTermini => ModificationTerminalSpecificity.None;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public double GetDeltaMass(MassType massType)
        {
            throw new NotImplementedException();
        }

        public IChemicalFormula GetChemicalFormula(IElementProvider elementProvider)
        {
            throw new NotImplementedException();
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
