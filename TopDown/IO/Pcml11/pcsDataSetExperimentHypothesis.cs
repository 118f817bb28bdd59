using System.Xml.Serialization;

namespace TopDown.IO.Pcml11
{
    /// <summary>
    /// The proteoform proposed for an experiment: a sequence with its modifications. Location
    /// indexes are 1-based. Each terminus carries either a known or a custom modification.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.topdownproteomics.org/ms/pcsml/1.1")]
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

        [XmlElement("nTerminalCustomModification")]
        public customTerminalModification nTerminalCustomModification { get; set; }

        [XmlElement("cTerminalModification")]
        public terminalModification cTerminalModification { get; set; }

        [XmlElement("cTerminalCustomModification")]
        public customTerminalModification cTerminalCustomModification { get; set; }
    }

    /// <summary>
    /// The protein sequence, as the element text, with its accession and name.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.topdownproteomics.org/ms/pcsml/1.1")]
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
    [XmlType(AnonymousType = true, Namespace = "http://www.topdownproteomics.org/ms/pcsml/1.1")]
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
    /// A user-defined modification at a 1-based residue position. The name and colour are left
    /// out when they are the defaults, and the average mass is written only when specified.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.topdownproteomics.org/ms/pcsml/1.1")]
    public class pcsDataSetExperimentHypothesisCustomModification
    {
        [XmlAttribute("name")]
        public string name { get; set; }

        [XmlAttribute("color")]
        public string color { get; set; }

        [XmlAttribute("monoisotopicMass")]
        public double monoisotopicMass { get; set; }

        [XmlAttribute("averageMass")]
        public double averageMass { get; set; }

        [XmlIgnore]
        public bool averageMassSpecified { get; set; }

        [XmlAttribute("locationIndex")]
        public int locationIndex { get; set; }
    }

    /// <summary>
    /// A known modification, named by source and id, on a terminus.
    /// </summary>
    [XmlType(Namespace = "http://www.topdownproteomics.org/ms/pcsml/1.1")]
    public class terminalModification
    {
        [XmlAttribute("modificationSourceID")]
        public string modificationSourceID { get; set; }

        [XmlAttribute("modificationID")]
        public int modificationID { get; set; }
    }

    /// <summary>
    /// A user-defined modification on a terminus. The name and colour are left out when they are
    /// the defaults, and the average mass is written only when specified.
    /// </summary>
    [XmlType(Namespace = "http://www.topdownproteomics.org/ms/pcsml/1.1")]
    public class customTerminalModification
    {
        [XmlAttribute("name")]
        public string name { get; set; }

        [XmlAttribute("color")]
        public string color { get; set; }

        [XmlAttribute("monoisotopicMass")]
        public double monoisotopicMass { get; set; }

        [XmlAttribute("averageMass")]
        public double averageMass { get; set; }

        [XmlIgnore]
        public bool averageMassSpecified { get; set; }
    }
}
