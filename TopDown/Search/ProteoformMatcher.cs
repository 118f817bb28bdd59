using System;
using System.Collections.Generic;
using System.Linq;
using TopDown.Results;
using TopDown.SpectralProcessing;

namespace TopDown.Search
{
    /// <summary>
    /// Matches a candidate's theoretical fragments against the observed ones.
    /// </summary>
    public class ProteoformMatcher
    {
        private readonly double _precursorToleranceDaltons;

        /// <summary>
        /// The provider is taken for the matcher's callers' sake; the candidate's residues carry
        /// all the masses it needs.
        /// </summary>
        public ProteoformMatcher(double precursorToleranceDaltons, ICoreInformationProvider informationProvider)
        {
            _precursorToleranceDaltons = precursorToleranceDaltons;
        }

        /// <summary>
        /// For each ion type and each cleavage site, the theoretical fragment (the N- or C-terminal
        /// residue sum plus the ion type's offset) is kept when one or more observed fragments lie
        /// within the tolerance, taken at the observed mass. With requirePrecursorMatch, a
        /// candidate whose mass is farther than the precursor tolerance from every precursor gives
        /// null.
        /// </summary>
        public IHit Match(IMatcherTargetInfo target, ICandidateProteoform candidate, IInferredNeutralMass[] precursors, ITolerance fragmentTolerance,
            bool requirePrecursorMatch)
        {
            if (requirePrecursorMatch && (precursors == null ||
                !precursors.Any(x => Math.Abs(candidate.GetMass(x.MassType) - x.Mass) <= _precursorToleranceDaltons)))
            {
                return null;
            }

            var shiftedFragments = target.ShiftedFragments;
            var massType = shiftedFragments.MassType;
            var residues = candidate.Residues;
            var length = residues.Length;
            var matched = new List<IMatchedTheoreticalFragment>();

            foreach (var ionType in shiftedFragments.IonTypes)
            {
                var candidates = shiftedFragments.GetShiftedFragments(ionType);
                var residueSum = 0.0;
                for (var ionNumber = 1; ionNumber < length; ionNumber++)
                {
                    var residue = ionType.Terminus == Terminus.N ? residues[ionNumber - 1] : residues[length - ionNumber];
                    residueSum += residue.GetMass(massType);

                    var theoreticalMass = residueSum + ionType.GetDeltaMass(massType);
                    var matches = candidates
                        .Where(x => Math.Abs(x.Mass - residueSum) <= fragmentTolerance.GetTolerance(x.NeutralMass))
                        .Select(x => (IMatchedObservedFragment)new MatchedObservedFragment(x.OriginalFragment, x.NeutralMass, theoreticalMass))
                        .ToList();

                    if (matches.Count > 0)
                    {
                        matched.Add(new MatchedTheoreticalFragment
                        {
                            Name = ionType.ShortName + ionNumber,
                            IonType = ionType,
                            IonNumber = ionNumber,
                            TheoreticalMass = theoreticalMass,
                            CleavageSiteIndex = ionType.Terminus == Terminus.N ? ionNumber : length - ionNumber,
                            Matches = matches
                        });
                    }
                }
            }

            return new Hit(candidate, matched);
        }
    }
}
