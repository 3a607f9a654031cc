/*
 * XML shapes for monitor data, read and written by XmlSerializer. MonitoringPoints holds a list of
 * points and a list of values; each MonitoredValue has its own Id, a ParentId, time, step and up
 * to three values. MDS is a measured x-y series with its points as attributes, and
 * MonitoringPoint_ with MonitoredValue_ is the attribute form of a point.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace GartaLia.CommonModels
{
    /// <summary>
    /// Monitors as XML (monitors.xml, monitors.mxml): points and their values; element names are mapped by XmlMonitorUtils
    /// </summary>
    [Serializable]
    public class MonitoringPoints
    {
        /// <summary>
        /// On a list, XmlElement writes each item as a repeated element named after the property
        /// directly under the root, with no wrapping list element.
        /// </summary>
        [XmlElement]
        public List<MonitoringPoint> MonitoringPoint { get; set; }
        [XmlElement]
        public List<MonitoredValue> MonitoredValue { get; set; }
    }

    [Serializable]
    public class MonitoringPoint
    {
        /// <summary>
        /// Without attributes these properties are written as child elements named after them.
        /// </summary>
        public int Id { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
        public string Unit { get; set; }
        public string TimeUnit { get; set; }
        public string Node { get; set; }
        public string ValueLabel1 { get; set; }
        public string ValueLabel2 { get; set; }
        public string ValueLabel3 { get; set; }
    }

    [Serializable]
    public class MonitoredValue
    {
        public int Id { get; set; }
        public int ParentId { get; set; }
        public double Time { get; set; }
        public double Step { get; set; }
        /// <summary>
        /// An absent V2 or V3 element leaves that property null after reading.
        /// </summary>
        public MV V1 { get; set; }
        public MV V2 { get; set; }
        public MV V3 { get; set; }
    }

    [Serializable]
    public class MV
    {
        /// <summary>
        /// XmlText makes the number the inner text of the V1, V2 or V3 element instead of a child
        /// element named V.
        /// </summary>
        [XmlText]
        public double V { get; set; }
    }

    /// <summary>
    /// A measured data series (x, y) as XML
    /// </summary>
    [Serializable]
    public class MDS
    {
        [XmlAttribute]
        public string ID { get; set; }
        [XmlAttribute]
        public string MP_ID_X { get; set; }
        [XmlAttribute]
        public string MP_ID_Y { get; set; }
        [XmlAttribute]
        public string NAME { get; set; }
        /// <summary>
        /// Each point is a repeated Value element directly inside MDS.
        /// </summary>
        [XmlElement]
        public List<MDSV> Value { get; set; }
    }

    [Serializable]
    public class MDSV
    {
        /// <summary>
        /// XmlSerializer writes and parses doubles in culture-invariant form, so a decimal point is
        /// expected whatever the system culture.
        /// </summary>
        [XmlAttribute]
        public double X { get; set; }
        [XmlAttribute]
        public double Y { get; set; }
    }

    /// <summary>
    /// Monitoring point of the project XML (.atnxml)
    /// </summary>
    [Serializable]
    public class MonitoringPoint_
    {
        [XmlAttribute]
        public string ID { get; set; }
        [XmlAttribute]
        public string Name { get; set; }
        [XmlElement]
        public MonitoredValue_ MonitoredValue { get; set; }
    }

    [Serializable]
    public class MonitoredValue_
    {
        [XmlAttribute]
        public string Objective { get; set; }
        [XmlAttribute]
        public string Unit { get; set; }
    }
}
