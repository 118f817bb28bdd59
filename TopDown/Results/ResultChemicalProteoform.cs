/*
 * Pairs a proteoform with its monoisotopic and average masses as the caller gives them; they are
 * not computed from Sequence, so later changes to Sequence leave them unchanged.
 */
using TopDown.Proteomics;

namespace TopDown.Results
{
    /// <summary>
    /// A proteoform with its computed whole masses.
    /// </summary>
    public class ResultChemicalProteoform
    {
        public ResultChemicalProteoform(ChemicalProteoform chemicalProteoform, double monoisotopicMass, double averageMass)
        {
            ChemicalProteoform = chemicalProteoform;
            MonoisotopicMass = monoisotopicMass;
            AverageMass = averageMass;
        }

        public ChemicalProteoform ChemicalProteoform { get; }

        public double MonoisotopicMass { get; }

        public double AverageMass { get; }
    }
}
