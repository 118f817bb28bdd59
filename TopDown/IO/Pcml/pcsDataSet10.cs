using System.Xml.Serialization;

namespace TopDown.IO.Pcml
{
    /// <summary>
    /// The root of a version 1.0 characterization (.pcml) document: its metadata and its
    /// experiments.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.topdownproteomics.org/ms/pcsml/1.0")]
    [XmlRoot("pcsDataSet", Namespace = "http://www.topdownproteomics.org/ms/pcsml/1.0", IsNullable = false)]
    public class pcsDataSet10
    {
        [XmlElement("metadata")]
        public pcsDataSetMetadata metadata { get; set; }

        [XmlArray("experimentList")]
        [XmlArrayItem("experiment", IsNullable = false)]
        public pcsDataSetExperiment[] experimentList { get; set; }

        [XmlAttribute("version")]
        public double version { get; set; }
    }
}
