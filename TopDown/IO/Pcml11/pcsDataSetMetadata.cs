using System.Xml.Serialization;

namespace TopDown.IO.Pcml11
{
    /// <summary>
    /// Who made the document, on which instrument, how the sample was processed and where the
    /// modifications used come from.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.topdownproteomics.org/ms/pcsml/1.1")]
    public class pcsDataSetMetadata
    {
        [XmlElement("contact")]
        public pcsDataSetMetadataContact contact { get; set; }

        [XmlElement("instrument")]
        public pcsDataSetMetadataInstrument instrument { get; set; }

        [XmlElement("sampleProcessing")]
        public pcsDataSetMetadataSampleProcessing sampleProcessing { get; set; }

        [XmlArray("modificationSourceList")]
        [XmlArrayItem("modificationSource", IsNullable = false)]
        public pcsDataSetMetadataModificationSource[] modificationSourceList { get; set; }
    }

    /// <summary>
    /// The person or organization that made the document.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.topdownproteomics.org/ms/pcsml/1.1")]
    public class pcsDataSetMetadataContact
    {
        [XmlAttribute("guid")]
        public string guid { get; set; }

        [XmlAttribute("name")]
        public string name { get; set; }

        [XmlAttribute("organization")]
        public string organization { get; set; }

        [XmlAttribute("address")]
        public string address { get; set; }

        [XmlAttribute("URL")]
        public string URL { get; set; }

        [XmlAttribute("email")]
        public string email { get; set; }
    }

    /// <summary>
    /// The instrument and its mass tolerances.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.topdownproteomics.org/ms/pcsml/1.1")]
    public class pcsDataSetMetadataInstrument
    {
        [XmlElement("precursorTolerance")]
        public toleranceType precursorTolerance { get; set; }

        [XmlElement("fragmentTolerance")]
        public toleranceType fragmentTolerance { get; set; }

        [XmlElement("constantcalibrationOffset")]
        public toleranceType constantcalibrationOffset { get; set; }

        [XmlAttribute("manufacturer")]
        public string manufacturer { get; set; }

        [XmlAttribute("model")]
        public string model { get; set; }
    }

    /// <summary>
    /// A tolerance value with its unit.
    /// </summary>
    [XmlType(Namespace = "http://www.topdownproteomics.org/ms/pcsml/1.1")]
    public class toleranceType
    {
        [XmlAttribute("value")]
        public double value { get; set; }

        [XmlAttribute("type")]
        public toleranceTypeType type { get; set; }
    }

    /// <summary>
    /// The unit of a tolerance: parts per million or Daltons.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.topdownproteomics.org/ms/pcsml/1.1")]
    public enum toleranceTypeType
    {
        ppm,
        Da
    }

    /// <summary>
    /// How the sample was processed: the fixed modifications applied to every matching residue.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.topdownproteomics.org/ms/pcsml/1.1")]
    public class pcsDataSetMetadataSampleProcessing
    {
        [XmlArray("fixedModificationList")]
        [XmlArrayItem("fixedModification", IsNullable = false)]
        public pcsDataSetMetadataSampleProcessingFixedModification[] fixedModificationList { get; set; }
    }

    /// <summary>
    /// A modification, named by source and id, applied to every residue of one amino acid.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.topdownproteomics.org/ms/pcsml/1.1")]
    public class pcsDataSetMetadataSampleProcessingFixedModification
    {
        [XmlAttribute("modificationSourceID")]
        public string modificationSourceID { get; set; }

        [XmlAttribute("modificationID")]
        public int modificationID { get; set; }

        [XmlAttribute("aminoAcid")]
        public string aminoAcid { get; set; }
    }

    /// <summary>
    /// A modification set used by the document, with the address it comes from.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.topdownproteomics.org/ms/pcsml/1.1")]
    public class pcsDataSetMetadataModificationSource
    {
        [XmlAttribute("id")]
        public string id { get; set; }

        [XmlAttribute("url")]
        public string url { get; set; }
    }
}
