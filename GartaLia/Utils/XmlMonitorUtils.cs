/*
 * Converts monitoring data to and from XML whose element names come from a name map. The default
 * map keeps member names unchanged, and the GPSML map renames them. A map becomes XmlSerializer
 * overrides, and the built serializer is cached per map object, so both reading and writing reuse
 * it. Monitor data is first reshaped into points and time-stamped values that are linked by parent
 * id.
 */
using GartaLia.CommonModels;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace GartaLia.Utils
{
    public static class XmlMonitorUtils
    {
        /// <summary>
        /// Identity map: each member keeps its own name as its XML element name.
        /// </summary>
        private static readonly Dictionary<string, string> DefaultMap = new Dictionary<string, string>
        {
            { nameof(MonitoringPoint.Id), nameof(MonitoringPoint.Id) },
            { nameof(MonitoredValue.ParentId), nameof(MonitoredValue.ParentId) },
            { nameof(MonitoringPoint.Name), nameof(MonitoringPoint.Name) },
            { nameof(MonitoredValue.Time), nameof(MonitoredValue.Time) },
            { nameof(MonitoredValue.Step), nameof(MonitoredValue.Step) },
            { nameof(MonitoringPoint.ValueLabel1), nameof(MonitoringPoint.ValueLabel1) },
            { nameof(MonitoringPoint.ValueLabel2), nameof(MonitoringPoint.ValueLabel2) },
            { nameof(MonitoringPoint.ValueLabel3), nameof(MonitoringPoint.ValueLabel3) },
            { nameof(MonitoredValue.V1), nameof(MonitoredValue.V1) },
            { nameof(MonitoredValue.V2), nameof(MonitoredValue.V2) },
            { nameof(MonitoredValue.V3), nameof(MonitoredValue.V3) },
            { nameof(MonitoringPoint.Value), nameof(MonitoringPoint.Value) },
            { nameof(MonitoringPoint.Unit), nameof(MonitoringPoint.Unit) },
            { nameof(MonitoringPoint.TimeUnit), nameof(MonitoringPoint.TimeUnit) },
            { nameof(MonitoringPoint.Node), nameof(MonitoringPoint.Node) },
            { nameof(MonitoringPoints.MonitoringPoint), nameof(MonitoringPoints.MonitoringPoint) },
            { nameof(MonitoringPoints.MonitoredValue), nameof(MonitoringPoints.MonitoredValue) },
        };
        /// <summary>
        /// Keys are member or type names and values are the XML names to use. The MonitoringPoints
        /// key renames the root element.
        /// </summary>
        private static readonly Dictionary<string, string> GPSMLMap = new Dictionary<string, string>
        {
            { nameof(MonitoringPoint.Id), "ID" },
            { nameof(MonitoredValue.ParentId), "MP_ID" },
            { nameof(MonitoringPoint.Name), "NAME" },
            { nameof(MonitoringPoint.Value), "DESCRIPTION" },
            { nameof(MonitoredValue.Time), "TIME" },
            { nameof(MonitoredValue.V1), "V1" },
            { nameof(MonitoredValue.V2), "V2" },
            { nameof(MonitoredValue.V3), "V3" },
            { nameof(MonitoringPoint), "MP" },
            { nameof(MonitoredValue), "MPR" },
            { "MonitoredReference", "MPRR" },
            { nameof(MonitoringPoints), "DataSetGPSML" },
        };
        /// <summary>
        /// Keyed by dictionary reference, not contents, so a new dictionary with equal entries
        /// builds and stores another serializer. Caching matters because XmlSerializer instances
        /// built with overrides are costly to create.
        /// </summary>
        private static readonly ConcurrentDictionary<Dictionary<string, string>, XmlSerializer> MappedSerializers = new ConcurrentDictionary<Dictionary<string, string>, XmlSerializer>();

        public static void WriteXML(MonitoringPoints data, string targetPath, Dictionary<string, string> map = null)
        {
            var serializer = MappedSerializer(map);
            using (var stream = File.Create(targetPath))
                serializer.Serialize(stream, data);
        }

        public static MonitoringPoints ParseMappedXml(string path, Dictionary<string,string> map = null)
        {
            var serializer = MappedSerializer(map);
            // FileShare.ReadWrite lets the file be read while another process still has it open
            // for writing.
            using (System.IO.Stream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                return (MonitoringPoints)serializer.Deserialize(stream);
        }

        public static Dictionary<string, string> GetGPSMLMap()
        {
            // Returns the same instance each time, so repeated calls hit the same serializer cache
            // entry.
            return GPSMLMap;
        }

        public static MonitoringPoints MonitorDataToMonitoringPoints(List<MonitorData> data)
        {
            // Point ids are 1-based positions found by IndexOf, a linear search per element. Each
            // entry needs at least one value label; labels 2 and 3 are null when missing.
            var pointOutput = data.Select(l => new MonitoringPoint
            {
                Id = data.IndexOf(l) + 1,
                Value = l.Value,
                Name = l.Name,
                Unit = l.Unit,
                Node = l.Node,
                TimeUnit = l.TimeUnit,
                ValueLabel1 = l.ValueLabels[0],
                ValueLabel2 = l.ValueLabels.Count > 1 ? l.ValueLabels[1] : null,
                ValueLabel3 = l.ValueLabels.Count > 2 ? l.ValueLabels[2] : null,
            }).ToList();

            // ParentId repeats the owning point's 1-based position, linking each value to its
            // point. The first value is required, and the second and third are null when absent.
            var timeEntries = data.SelectMany(l => l.Values.Select(v => new MonitoredValue
            {
                Id = v.Key.Id,
                ParentId = data.IndexOf(l) + 1,
                Step = v.Key.Step,
                Time = v.Key.Time,
                V1 = new MV { V=v.Value[0] },
                V2 = v.Value.Count > 1 ? new MV { V = v.Value[1] } : null,
                V3 = v.Value.Count > 2 ? new MV { V = v.Value[2] } : null,
            })).ToList();

            return new MonitoringPoints
            {
                MonitoringPoint = pointOutput,
                MonitoredValue = timeEntries
            };
        }

        public static void DumpXlsxAsXmlDataSeries(string input, string output)
        {
            // The spreadsheet rows become key/value pairs that are written as X/Y points under
            // fixed ids and a fixed name.
            var points = FileUtils.StringListToDouble(FileUtils.ExcelToStringList(input));
            var dump = new MDS
            {
                ID = "1",
                MP_ID_X = "1",
                MP_ID_Y = "2",
                NAME = "mld",
                Value = points.Select(e => new MDSV { X = e.Key, Y=e.Value }).ToList()
            };

            var serializer = new XmlSerializer(typeof(MDS));
            using (var stream = File.Create(output))
                serializer.Serialize(stream, dump);
        }

        private static XmlSerializer MappedSerializer(Dictionary<string, string> map)
        {
            // A null map and DefaultMap resolve to the same cache key, so both share one
            // serializer.
            return MappedSerializers.GetOrAdd(map ?? DefaultMap, m => new XmlSerializer(typeof(MonitoringPoints), CreateLabelMapper(m)));
        }

        private static XmlAttributeOverrides CreateLabelMapper(Dictionary<string, string> map)
        {
            var overrideLabels = new XmlAttributeOverrides();

            if (map == null)
                map = DefaultMap;

            // The root override applies only when the map names the MonitoringPoints type.
            if (map.ContainsKey(nameof(MonitoringPoints)))
            {
                var rootAttribute = new XmlRootAttribute();
                var rootAttributes = new XmlAttributes();
                rootAttribute.ElementName = map[nameof(MonitoringPoints)];
                rootAttributes.XmlRoot = rootAttribute;
                overrideLabels.Add(typeof(MonitoringPoints), rootAttributes);
            }

            // Each entry is applied as an element-name override to the same member name on all
            // three types, sharing one attribute set.
            map.ToList().ForEach(vl => {
                var elementAttributes = new XmlAttributes();
                elementAttributes.XmlElements.Add(new XmlElementAttribute(vl.Value));
                overrideLabels.Add(typeof(MonitoringPoint), vl.Key, elementAttributes);
                overrideLabels.Add(typeof(MonitoringPoints), vl.Key, elementAttributes);
                overrideLabels.Add(typeof(MonitoredValue), vl.Key, elementAttributes);
            });

            return overrideLabels;
        }
    }

}
