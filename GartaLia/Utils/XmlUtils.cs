/*
 * Writes project metadata and sampled variable variants as XML files in the project directory, and
 * reads materials back. Project variables are flattened into materials with one parameter per data
 * item. WriteXML stores the current values together with the monitors. WriteVariationXML stores
 * one sample per index, and each sample takes the variant value at that index where one exists.
 * LoadXmlVariants returns only the materials of such a file.
 */
using NLog;
using GartaLia.CommonModels;
using GartaLia.Impl;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace GartaLia.Utils
{
    public static class XmlUtils
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// XML shape shared by both writers: identity fields as attributes and lists as repeated
        /// elements. A writer leaves the lists it does not use null, so they are not written.
        /// </summary>
        public class Project
        {
            [XmlAttribute]
            public string ID;
            [XmlAttribute]
            public string Name;
            [XmlAttribute]
            public string InpFilePath;
            [XmlAttribute]
            public string Description;

            [XmlElement]
            public List<MonitoringPoint_> MonitoringPoint;
            [XmlElement]
            public List<Material> Material;
            [XmlElement]
            public List<Sample> CustomizedSample;
        }

        public class Sample
        {
            [XmlAttribute]
            public string sampleID;
            [XmlElement]
            public List<Material> Material;
        }

        public static void WriteXML(ProjectMetadata project)
        {
            logger.Debug("Writing project {0} metadata to XML started",project.Directory);
            // The unit is replaced by an empty string when null. Output goes to <BaseName>.atnxml
            // and overwrites any existing file.
            var projectOutput = new Project
            {
                ID = project.ProjectName,
                Name = project.ProjectName,
                InpFilePath = Path.Combine(project.AbsoluteProjectPath, project.BaseName + ".inp"),
                Description = project.Comments,
                MonitoringPoint = project.Monitors.Select(m => new MonitoringPoint_
                {
                    ID = m.Id,
                    Name = m.Name,
                    MonitoredValue = new MonitoredValue_ { Objective = m.Value, Unit = m.Unit ?? string.Empty }
                }).ToList(),
                Material = RandomizationBusinessLogic.FlattenTree(FileUtils.DeepClone(project.ProjectVariables))
                            .Select(d => SelectorToMaterial(d)).ToList()
            };
            var serializer = new XmlSerializer(typeof(Project));
            using (var stream = File.Create(Path.Combine(project.AbsoluteProjectPath, project.BaseName + ".atnxml")))
                serializer.Serialize(stream, projectOutput);
            logger.Debug("Writing project {0} metadata to XML finished", project.Directory);
        }

        public static void WriteVariationXML(ProjectMetadata project, Dictionary<DirectoryItem, List<double>> variants, int sampleCount)
        {
            logger.Debug("Writing project {0} variants to XML started", project.Directory);
            // Variables come from a DeepClone result that is flattened into a list of items.
            var selectedVariables = RandomizationBusinessLogic.FlattenTree(FileUtils.DeepClone(project.ProjectVariables));
            var samples = new List<Sample>();
            // Every variant list must hold at least sampleCount values, because sample i reads
            // index i.
            for (int i = 0; i < sampleCount; i++)
                samples.Add(WriteSampleInfo(project.BaseName, selectedVariables, variants, i));

            var projectOutput = new Project
            {
                ID = project.ProjectName,
                Name = project.ProjectName,
                InpFilePath = Path.Combine(project.AbsoluteProjectPath, project.BaseName + ".inp"),
                Description = project.Comments,
                CustomizedSample = samples
            };
            var serializer = new XmlSerializer(typeof(Project));
            using (var stream = File.Create(Path.Combine(project.AbsoluteProjectPath, project.BaseName + "_variation_model.atnxml")))
                serializer.Serialize(stream, projectOutput);
            logger.Debug("Writing project {0} variants to XML finished", project.Directory);
        }

        public static List<Material> LoadXmlVariants(string path)
        {
            Project project;
            var serializer = new XmlSerializer(typeof(Project));
            using (System.IO.Stream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                project = (Project)serializer.Deserialize(stream);

            // Only the materials are returned; monitoring points and customized samples in the
            // file are ignored.
            return project.Material;
        }

        private static Material SelectorToMaterial(DirectoryItem item)
        {
            return new Material
            {
                ID = item.Name,
                Parameter = item.DataItems.Select(i => new Parameter
                {
                    ID = i.Name,
                    value = new Value { value = i.Value.Value }
                }).ToList()
            };
        }
        /// <summary>
        /// Example: item "steel", parameter "E", index 0 gives valueID "mat_steel_E_v1". Data items
        /// with no entry in variants keep their current value.
        /// </summary>
        private static Material SelectorToMaterial(DirectoryItem item, Dictionary<DirectoryItem, List<double>> variants, int index)
        {
            return new Material
            {
                ID = item.Name,
                Parameter = item.DataItems.Select(i => new Parameter
                {
                    ID = i.Name,
                    value = new Value
                    {
                        valueID = $"mat_{item.Name}_{i.Name}_v{index + 1}",
                        value = variants.ContainsKey(i) ? variants[i][index] : i.Value.Value
                    }
                }).ToList()
            };
        }

        /// <summary>
        /// Sample ids are 1-based: base name "beam" with index 0 gives "beam1".
        /// </summary>
        private static Sample WriteSampleInfo(string name, List<DirectoryItem> selection, Dictionary<DirectoryItem, List<double>> variants, int index)
        {
            return new Sample
            {
                sampleID = $"{name}{index + 1}",

                Material = selection.Select(m => SelectorToMaterial(m, variants, index)).ToList()
            };
        }
    }

}
