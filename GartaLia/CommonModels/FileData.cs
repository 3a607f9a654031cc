/*
 * Describes materials in XML form. A Material carries ID and Name attributes and a list of
 * Parameter elements. Each Parameter holds one Value whose valueID is an attribute and whose
 * number is the element text.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace GartaLia.CommonModels
{
    [Serializable]
    public class Value
    {

        [XmlAttribute]
        public string valueID { get; set; }

        [XmlText]
        public double value { get; set; }
    }

    [Serializable]
    public class Parameter
    {

        [XmlElement]
        public Value value { get; set; }

        [XmlAttribute]
        public string ID { get; set; }

        [XmlAttribute]
        public string Name { get; set; }
    }

    [Serializable]
    public class Material
    {

        [XmlElement]
        public List<Parameter> Parameter { get; set; }

        [XmlAttribute]
        public string ID { get; set; }

        [XmlAttribute]
        public string Name { get; set; }
    }
}
