using NLog;
using GartaLia.CommonModels;
using GartaLia.Enums;
using GartaLia.Utils;
using System;
using System.IO;
using System.Linq;

namespace GartaLia.Impl
{
    class GeneralSettingsBusinessLogic
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        #region public 

        public static GeneralSettings LoadGeneralSettings()
        {
            logger.Debug("Loading general settings from registry");
            // CreateSubKey opens the key or creates it on first run, so the default-writing reads
            // below always have a key to write to.
            JalribexKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("SOFTWARE\\ObvatroConsulting\\JALRIBEX Studio", true);
            return GetAndSetJalribexRegistry();
        }

        public static void SaveGeneralSettingsToRegistry(GeneralSettings settings)
        {
            logger.Debug("Saving general settings to registry");
            // OpenSubKey does not create the key, so saving expects LoadGeneralSettings to have
            // run first.
            JalribexKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("SOFTWARE\\ObvatroConsulting\\JALRIBEX Studio", true);
            // Stored as an int (registry DWORD) because loading reads it with an int default and
            // casts it back.
            JalribexKey.SetValue("ProjectsDirType", (int)settings.ProjectsDirType);
            JalribexKey.SetValue("ProjectsDir", settings.ProjectsDir);
            JalribexKey.SetValue("Platform", settings.Platform);
            JalribexKey.SetValue("ProcessesCount", settings.ProcessesCount);
            JalribexKey.SetValue("ThreadsCount", settings.ThreadsCount);
            JalribexKey.SetValue("AtenaExecutable", settings.AtenaExecutable);
            JalribexKey.SetValue("AtenaProjectType", settings.AtenaProjectType);
            JalribexKey.SetValue("Turbo", settings.Turbo);
            JalribexKey.Close();
            // Re-watching and re-caching happen only when the resolved project path actually
            // changed.
            if (!ProjectMetadata.ProjectPath.Equals(settings.AbsolutePath)) {
                ProjectMetadata.ProjectPath = settings.AbsolutePath;
                FileUtils.WatchForChanges();
                FileUtils.AsyncCacheProjectList();
            }
        }

        public static void InitDisplayMembers(GeneralSettings settings)
        {
            settings.SelectedExecutable = string.Format("{0} {1}", settings.AtenaExecutable, settings.Platform);
            settings.IsRelativeProjectsDir = ProjectsDirTypeEnum.PathRelative == settings.ProjectsDirType;
            if (settings.IsRelativeProjectsDir)
            {
                // Relative directories depend on the process working directory, e.g. "C:\app" plus
                // "proj" gives "C:\app\proj".
                settings.AbsolutePath = Path.Combine(Directory.GetCurrentDirectory(), settings.ProjectsDir);
                settings.RelativePath = settings.ProjectsDir;
            }
            else
            {
                settings.AbsolutePath = settings.ProjectsDir;
                settings.RelativePath = String.Empty;
            }
        }
        #endregion

        #region private
        private static GeneralSettings GetAndSetJalribexRegistry()
        {
            GeneralSettings settings = new GeneralSettings {
                ProjectsDirType = (ProjectsDirTypeEnum) GetAndSetRegistryValueIfNull("ProjectsDirType", 1),
                Platform = GetAndSetRegistryValueIfNull("Platform", PlatformEnum.x64),
                ProcessesCount = GetAndSetRegistryValueIfNull("ProcessesCount", 4),
                ThreadsCount = GetAndSetRegistryValueIfNull("ThreadsCount", 3),
                Turbo = GetAndSetRegistryValueIfNull("Turbo", 1),
                AtenaExecutable = GetAndSetRegistryValueIfNull("AtenaExecutable", AtenaTypeEnum.AtenaStudio),
                AtenaProjectType = GetAndSetRegistryValueIfNull("AtenaProjectType", ProjectTypeEnum.Statics),
                ProjectsDir = GetAndSetRegistryValueIfNull("ProjectsDir", string.Empty)
            };
            // Every GetAndSetRegistryValueIfNull call reads the shared key, so they must all
            // finish before this close.
            JalribexKey.Close();
            settings.AvailableExecutables = AtenaUtils.GetAvailableExecutables();
            InitDisplayMembers(settings);
            ProjectMetadata.ProjectPath = settings.AbsolutePath;
            FileUtils.WatchForChanges();
            return settings;
        }

        /// <summary>
        /// Writes the default on a missing value, so the next load finds it stored.
        /// </summary>
        private static T GetAndSetRegistryValueIfNull<T>(string key, T value)
        {
            var regValue = JalribexKey.GetValue(key);
            logger.Debug("Registered value of {0} is {1}", key, regValue);
            if (regValue == null) {
                JalribexKey.SetValue(key, value);
                logger.Debug("Setting {0} value to {1}", key, value);
                return value;
            }
            Type type = typeof(T);
            if (type.IsEnum)
            {
                // Non-int, non-string values such as enums are stored through ToString, so they
                // are parsed back by name.
                return (T) Enum.Parse(type, regValue.ToString());
            }
            // The direct cast needs the stored registry kind to match T, e.g. a DWORD comes back
            // as int.
            return (T) regValue;
        }
        #endregion
        private static Microsoft.Win32.RegistryKey JalribexKey;
    }
}
