using System.Xml.Serialization;

namespace TopDown.IO.Pcml11
{
    /// <summary>
    /// The root of a version 1.1 characterization (.pcml) document: its metadata and its
    /// experiments.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.topdownproteomics.org/ms/pcsml/1.1")]
    [XmlRoot("pcsDataSet", Namespace = "http://www.topdownproteomics.org/ms/pcsml/1.1", IsNullable = false)]
    public class pcsDataSet11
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
