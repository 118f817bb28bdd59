namespace TopDown.FragmentMap.ViewModels
{
    /// <summary>
    /// One end of the fragment map.
    /// </summary>
    public class SequenceDisplayTerminusInfo : SequenceDisplayItemInfo
    {
        public SequenceDisplayTerminusInfo(Terminus terminus)
        {
            Terminus = terminus;
        }

        public Terminus Terminus { get; }
    }
}
