using System;
using System.Collections.Generic;
using System.Globalization;


namespace NewMaterialDriver
{
    /// <summary>
    /// A named set of data output by the material (e.g. Stress), one item a component
    /// </summary>
    public class MaterialData
    {
        public string Name { get; set; }
        /// <summary>
        /// Starts empty and holds one item per component, in the order they are added.
        /// </summary>
        public List<MaterialDataItem> Values { get; set; }

        public MaterialData(string name)
        {
            this.Name = name;
            this.Values = new List<MaterialDataItem>();
        }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// One output item with its value as the core gives it, numeric or not
    /// </summary>
    public class MaterialDataItem
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public bool IsNumeric { get; set; }

        public double NumericalValue
        {
            // Parsed again on each read with the invariant culture, so "1.5e-3" is 0.0015 on any
            // machine. A non-numeric item gives NaN. A Value marked numeric that is not a number
            // throws.
            get { return IsNumeric ? Double.Parse(Value, NumberStyles.Float, CultureInfo.InvariantCulture) : Double.NaN; }
        }

        public MaterialDataItem(string name, string value, bool isNumeric)
        {
            this.Name = name;
            this.Value = value;
            this.IsNumeric = isNumeric;
        }

        public override string ToString()
        {
            return Name + ": " + Value;
        }
    }

    /// <summary>
    /// A function definition of a batch file (FUNCTION_DEFINITION ID .. NAME .. TYPE .. details)
    /// </summary>
    public class Function
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public string Details { get; set; }

        public Function(int id, string name, string type, string details)
        {
            this.Id = id;
            this.Name = name;
            this.Type = type;
            this.Details = details;
        }
    }
}
