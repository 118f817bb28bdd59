using System.Xml.Serialization;

namespace TopDown.IO.Pcml11
{
    /// <summary>
    /// One experiment: the proteoform hypothesis and the masses observed for it.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.topdownproteomics.org/ms/pcsml/1.1")]
    public class pcsDataSetExperiment
    {
        [XmlElement("hypothesis")]
        public pcsDataSetExperimentHypothesis hypothesis { get; set; }

        [XmlElement("observations")]
        public pcsDataSetExperimentObservations observations { get; set; }

        [XmlAttribute("id")]
        public int id { get; set; }
    }
}
