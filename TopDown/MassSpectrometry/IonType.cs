/*
 * Holds an ion type's id, short name, terminus and its two mass offsets, all fixed at
 * construction.
 */
namespace TopDown.MassSpectrometry
{
    public class IonType : IIonType
    {
        private readonly double _monoisotopicDelta;
        private readonly double _averageDelta;

        public IonType(string id, string shortName, Terminus terminus, double monoisotopicDelta, double averageDelta)
        {
            Id = id;
            ShortName = shortName;
            Terminus = terminus;
            _monoisotopicDelta = monoisotopicDelta;
            _averageDelta = averageDelta;
        }

        public string Id { get; }

        public string ShortName { get; }

        public Terminus Terminus { get; }

        /// <summary>
        /// Average gives the average offset; any other MassType, Unknown included, gives the
        /// monoisotopic one.
        /// </summary>
        public double GetDeltaMass(MassType massType)
        {
            return massType == MassType.Average ? _averageDelta : _monoisotopicDelta;
        }
    }
}
