using System.Linq;
using TopDown.Biochemistry;

namespace TopDown.Results
{
    /// <summary>
    /// A candidate for matching. Create takes the residues of the sequence unmodified; callers that
    /// place modifications set Residues afterwards.
    /// </summary>
    public class CandidateProteoform : ICandidateProteoform
    {
        private ResultChemicalProteoform _result;

        public static CandidateProteoform Create(ResultChemicalProteoform result, ICoreInformationProvider informationProvider)
        {
            return new CandidateProteoform
            {
                _result = result,
                Residues = result.ChemicalProteoform.Sequence.Select(informationProvider.GetResidue).ToArray()
            };
        }

        public IResidue[] Residues { get; set; }

        public double GetMass(MassType massType)
        {
            return massType == MassType.Average ? _result.AverageMass : _result.MonoisotopicMass;
        }
    }
}
