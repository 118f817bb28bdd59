using TopDown.Biochemistry;

namespace TopDown.Results
{
    /// <summary>
    /// A proteoform to match: its residues, each with its modifications, and its whole mass.
    /// </summary>
    public interface ICandidateProteoform
    {
        IResidue[] Residues { get; }

        double GetMass(MassType massType);
    }
}
