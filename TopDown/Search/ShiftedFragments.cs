using System.Collections.Generic;
using System.Linq;
using TopDown.MassSpectrometry;
using TopDown.SpectralProcessing;

namespace TopDown.Search
{
    /// <summary>
    /// The observed fragments, each read once for every ion type of the fragmentation method.
    /// </summary>
    public class ShiftedFragments
    {
        private readonly Dictionary<IIonType, IList<ShiftedFragment>> _byIonType = new Dictionary<IIonType, IList<ShiftedFragment>>();

        /// <summary>
        /// The fragments as given.
        /// </summary>
        public IList<IInferredNeutralMass> OriginalFragments { get; private set; }

        public IIonType[] IonTypes { get; private set; }

        public MassType MassType { get; private set; }

        /// <summary>
        /// A charge of 0 takes the masses as neutral; a charge z above 0 reads them as m/z values
        /// and turns them into neutral masses (m/z times z, less z protons).
        /// </summary>
        public static ShiftedFragments CreateFromFragments(ICoreInformationProvider informationProvider, IEnumerable<IInferredNeutralMass> fragments,
            IIonType[] ionTypes, MassType massType, int charge, ITolerance tolerance, ShiftedFragmentFactory factory)
        {
            var result = new ShiftedFragments
            {
                OriginalFragments = fragments.ToList(),
                IonTypes = ionTypes,
                MassType = massType
            };

            var proton = informationProvider.GetProtonMass();
            foreach (var ionType in ionTypes)
            {
                result._byIonType[ionType] = result.OriginalFragments
                    .Select(x => factory.Create(x, charge > 0 ? (x.Mass - proton) * charge : x.Mass, ionType, massType))
                    .ToList();
            }

            return result;
        }

        public IList<ShiftedFragment> GetShiftedFragments(IIonType ionType)
        {
            return _byIonType.TryGetValue(ionType, out var shiftedFragments) ? shiftedFragments : new List<ShiftedFragment>();
        }
    }
}
