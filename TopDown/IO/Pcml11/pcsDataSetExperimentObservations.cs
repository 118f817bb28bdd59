using System.Xml.Serialization;

namespace TopDown.IO.Pcml11
{
    /// <summary>
    /// The masses observed in an experiment: the precursor and its fragments.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.topdownproteomics.org/ms/pcsml/1.1")]
    public class pcsDataSetExperimentObservations
    {
        [XmlElement("precursor")]
        public pcsDataSetExperimentObservationsPrecursor precursor { get; set; }

        [XmlElement("fragmentList")]
        public pcsDataSetExperimentObservationsFragmentList fragmentList { get; set; }
    }

    /// <summary>
    /// The precursor mass, its mass type and its charge (0 for a neutral mass).
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.topdownproteomics.org/ms/pcsml/1.1")]
    public class pcsDataSetExperimentObservationsPrecursor
    {
        [XmlAttribute("mass")]
        public double mass { get; set; }

        [XmlAttribute("type")]
        public massType type { get; set; }

        [XmlAttribute("charge")]
        public int charge { get; set; }
    }

    /// <summary>
    /// The fragment masses, with the fragmentation method and how they are expressed.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.topdownproteomics.org/ms/pcsml/1.1")]
    public class pcsDataSetExperimentObservationsFragmentList
    {
        [XmlElement("fragment")]
        public pcsDataSetExperimentObservationsFragmentListFragment[] fragment { get; set; }

        [XmlAttribute("fragmentationMethod")]
        public string fragmentationMethod { get; set; }

        [XmlAttribute("type")]
        public massType type { get; set; }

        [XmlAttribute("charge")]
        public int charge { get; set; }

        [XmlAttribute("intensityScale")]
        public pcsDataSetExperimentObservationsFragmentListIntensityScale intensityScale { get; set; }
    }

    /// <summary>
    /// One fragment mass with its id and intensity.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.topdownproteomics.org/ms/pcsml/1.1")]
    public class pcsDataSetExperimentObservationsFragmentListFragment
    {
        [XmlAttribute("id")]
        public uint id { get; set; }

        [XmlAttribute("mass")]
        public double mass { get; set; }

        [XmlAttribute("intensity")]
        public double intensity { get; set; }
    }

    /// <summary>
    /// How fragment intensities are expressed: as absolute values or as percentages.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.topdownproteomics.org/ms/pcsml/1.1")]
    public enum pcsDataSetExperimentObservationsFragmentListIntensityScale
    {
        absolute,
        percent
    }

    /// <summary>
    /// How a mass in the document is computed.
    /// </summary>
    [XmlType(Namespace = "http://www.topdownproteomics.org/ms/pcsml/1.1")]
    public enum massType
    {
        Monoisotopic,
        Average
    }
}
