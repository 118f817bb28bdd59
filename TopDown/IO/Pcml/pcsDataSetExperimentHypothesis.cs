using System.Xml.Serialization;

namespace TopDown.IO.Pcml
{
    /// <summary>
    /// The proteoform proposed for an experiment: a sequence with its modifications. Location
    /// indexes are 1-based.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.topdownproteomics.org/ms/pcsml/1.0")]
    public class pcsDataSetExperimentHypothesis
    {
        [XmlElement("sequence")]
        public pcsDataSetExperimentHypothesisSequence sequence { get; set; }

        [XmlArray("modificationList")]
        [XmlArrayItem("modification", IsNullable = false)]
        public pcsDataSetExperimentHypothesisModification[] modificationList { get; set; }

        [XmlArray("customModificationList")]
        [XmlArrayItem("customModification", IsNullable = false)]
        public pcsDataSetExperimentHypothesisCustomModification[] customModificationList { get; set; }

        [XmlElement("nTerminalModification")]
        public terminalModification nTerminalModification { get; set; }

        [XmlElement("cTerminalModification")]
        public terminalModification cTerminalModification { get; set; }
    }

    /// <summary>
    /// The protein sequence, as the element text, with its accession and name.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.topdownproteomics.org/ms/pcsml/1.0")]
    public class pcsDataSetExperimentHypothesisSequence
    {
        [XmlAttribute("UniProtID")]
        public string UniProtID { get; set; }

        [XmlAttribute("name")]
        public string name { get; set; }

        [XmlText]
        public string Value { get; set; }
    }

    /// <summary>
    /// A known modification, named by source and id, at a 1-based residue position.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.topdownproteomics.org/ms/pcsml/1.0")]
    public class pcsDataSetExperimentHypothesisModification
    {
        [XmlAttribute("modificationSourceID")]
        public string modificationSourceID { get; set; }

        [XmlAttribute("modificationID")]
        public int modificationID { get; set; }

        [XmlAttribute("locationIndex")]
        public int locationIndex { get; set; }
    }

    /// <summary>
    /// A modification given only by its mass, at a 1-based residue position.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.topdownproteomics.org/ms/pcsml/1.0")]
    public class pcsDataSetExperimentHypothesisCustomModification
    {
        [XmlAttribute("mass")]
        public double mass { get; set; }

        [XmlAttribute("locationIndex")]
        public int locationIndex { get; set; }
    }

    /// <summary>
    /// A known modification, named by source and id, on a terminus.
    /// </summary>
    [XmlType(Namespace = "http://www.topdownproteomics.org/ms/pcsml/1.0")]
    public class terminalModification
    {
        [XmlAttribute("modificationSourceID")]
        public string modificationSourceID { get; set; }

        [XmlAttribute("modificationID")]
        public int modificationID { get; set; }
    }
}
