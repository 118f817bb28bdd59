/*
 * Stores a residue's symbol, name and two masses, and returns one of those masses for the mass
 * type requested.
 */
namespace TopDown.Biochemistry
{
    /// <summary>
    /// A residue with fixed monoisotopic and average masses.
    /// </summary>
    public class Residue : IResidue
    {
        private readonly double _monoisotopicMass;
        private readonly double _averageMass;

        public Residue(char symbol, string name, double monoisotopicMass, double averageMass)
        {
            Symbol = symbol;
            Name = name;
            _monoisotopicMass = monoisotopicMass;
            _averageMass = averageMass;
        }

        public char Symbol { get; }

        public string Name { get; }

        public double GetMass(MassType massType)
        {
            // Only Average selects the average mass; any other MassType value falls back to the
            // monoisotopic mass.
            return massType == MassType.Average ? _averageMass : _monoisotopicMass;
        }
    }
}
