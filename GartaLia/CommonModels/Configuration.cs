/*
 * Holds program settings as a map from ConfigurationEnum keys to string values. It is filled
 * either from a key=value text file or with three default comment markers, and it is written back
 * out as "key = value" lines whose keys are shown by a chosen description index.
 */
using GartaLia.Enums;
using GartaLia.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace GartaLia.CommonModels
{

    [Serializable()]
    public class Configuration : Dictionary <ConfigurationEnum, String>
    {

        #region CONSTRUCTORS

        /// <summary>
        /// Конструктор, который создает конфигурацию из файла init.sci
        /// </summary>
        public Configuration(string PathToInitFile)
        {
            // Each line is split on '=' and only lines with exactly one '=' are used, so a value
            // that contains '=' drops the whole line. Keys whose trimmed text matches no enum
            // description are skipped, and a key repeated in the file makes Add throw.
            FileUtils.
                FileToStringList(PathToInitFile).
                ForEach(delegate (string Line)
                {
                    string[] lineArray = Line.Split('=');

                    if(lineArray.Length == 2)
                    {
                        ConfigurationEnum? curEnum = EnumUtils.FindEnumByDescription<ConfigurationEnum>(lineArray[0].Trim());

                        if(curEnum != null)
                            Add(curEnum.Value, lineArray[1].Trim());
                    }

                });

        }


        /// <summary>
        /// Dictionary deserialization rebuilds the entries through this base constructor.
        /// </summary>
        public Configuration(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        /// <summary>
        /// Конструктор - по умолчанию
        /// </summary>
        public Configuration()
        {
            Add(ConfigurationEnum.MARK_OPEN, "/*");
            Add(ConfigurationEnum.MARK_APPEND, "#");
            Add(ConfigurationEnum.MARK_CLOSE, "*/");
        }

        #endregion


        public string ToKeyValueLines(int LanguageIndex)
        {
            return 
                this.
                    Select(x => EnumUtils.GetDescriptionValueByIndex(x.Key, LanguageIndex) + CONFIG_FILE_ASSIGNMENT + x.Value).
                    Aggregate((s1, s2) => s1 + Environment.NewLine + s2);
        }

        #region CONST

        static readonly string CONFIG_FILE_ASSIGNMENT = " = ";

        #endregion

    }
}
