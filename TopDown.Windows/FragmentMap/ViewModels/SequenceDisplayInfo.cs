using System.Collections.Generic;

namespace TopDown.FragmentMap.ViewModels
{
    /// <summary>
    /// Everything the fragment map draws. The map follows changes on the items, not replacements of
    /// these properties: assign a new instance to change them.
    /// </summary>
    public class SequenceDisplayInfo
    {
        public IList<SequenceDisplayAminoAcidInfo> Sequence { get; set; }

        public SequenceDisplayTerminusInfo NTerminus { get; set; } = new SequenceDisplayTerminusInfo(Terminus.N);

        public SequenceDisplayTerminusInfo CTerminus { get; set; } = new SequenceDisplayTerminusInfo(Terminus.C);

        /// <summary>
        /// May be null when there is nothing matched.
        /// </summary>
        public IList<SequenceDisplayMatchInfo> Matches { get; set; }
    }
}
