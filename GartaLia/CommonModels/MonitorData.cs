using System;
using System.Collections.Generic;

namespace GartaLia.CommonModels
{
    /// <summary>
    /// A monitored output of an inp file and, once a sample ran, its values by row (time, step)
    /// </summary>
    [Serializable]
    public class MonitorData : IEquatable<MonitorData>
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Node { get; set; }
        public string Value { get; set; }
        public string Unit { get; set; }
        public string TimeUnit { get; set; }
        public List<string> ValueLabels { get; set; }
        /// <summary>
        /// Rows keyed by MonitorValue. Each list holds one value per ValueLabels entry, in label
        /// order.
        /// </summary>
        public Dictionary<MonitorValue, List<double>> Values { get; set; }

        /// <summary>
        /// Equal by Id and Name only, so the same monitor from different runs compares equal
        /// whatever its values.
        /// </summary>
        public bool Equals(MonitorData other)
        {
            return other != null && Id == other.Id && Name == other.Name;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as MonitorData);
        }

        public override int GetHashCode()
        {
            // Null parts hash as the empty string, so equal monitors always hash alike.
            return (Id ?? string.Empty).GetHashCode() ^ (Name ?? string.Empty).GetHashCode();
        }
    }

    /// <summary>
    /// A row of monitor values: its id, time and step
    /// </summary>
    [Serializable]
    public class MonitorValue : IEquatable<MonitorValue>
    {
        public int Id { get; set; }
        public double Time { get; set; }
        public double Step { get; set; }

        public bool Equals(MonitorValue other)
        {
            // Time and Step must match exactly. Instances are dictionary keys, so changing a
            // property after insertion loses the entry.
            return other != null && Id == other.Id && Time.Equals(other.Time) && Step.Equals(other.Step);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as MonitorValue);
        }

        public override int GetHashCode()
        {
            // Equal rows give equal hashes.
            return Id ^ Time.GetHashCode() ^ Step.GetHashCode();
        }

        public override string ToString()
        {
            return $"{Id} {Time} {Step}";
        }
    }

    /// <summary>
    /// Monitor values as JSON for the cross section scripts: data "1" the times, data "3" the values
    /// </summary>
    public class MonitorJson
    {
        public Dictionary<string, DataJson> data { get; set; }
    }

    public class DataJson
    {
        public List<double> values { get; set; } = new List<double>();
    }
}
