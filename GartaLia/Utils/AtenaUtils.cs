/*
 * Finds installed executables by reading one install directory from the 32-bit and one from the
 * 64-bit local-machine registry view, then checking each enum member's expected executable in
 * those directories. The static AtenaKey field is reused for both registry reads and is closed
 * after each value is read. The result maps a description text to a full executable path. A
 * separate method starts a fixed executable by name and logs any failure instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GartaLia.Enums;
using NLog;
using Microsoft.Win32;

namespace GartaLia.Utils
{
    public static class AtenaUtils
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        private static RegistryKey AtenaKey;

        public static void StartAtenaInterface()
        {
            logger.Debug("Starting Atena interface");
            try
            {
                // The process is started by bare file name; an exception is only logged, so the
                // caller gets no signal that the start failed.
                System.Diagnostics.Process.Start("AInterf.exe");
            }
            catch (Exception exc)
            {
                logger.Error(exc.Message);
            }
        }

        public static Dictionary<string, string> GetAvailableExecutables()
        {
            logger.Debug("Reading registry started");
            var foundExecutables = new Dictionary<string, string>();

            // The same subkey is read through both views so that a 32-bit and a 64-bit
            // installation can each be found; a missing key or value leaves that path null.
            using (var machine32 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                AtenaKey = machine32.OpenSubKey(@"SOFTWARE\ObvatroConsulting\ATENA v5");
            string path32 = (string)AtenaKey?.GetValue("DLLPathV5");
            AtenaKey?.Close();

            using (var machine64 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                AtenaKey = machine64.OpenSubKey(@"SOFTWARE\ObvatroConsulting\ATENA v5");
            string path64 = (string)AtenaKey?.GetValue("DLLPathV5");

            AtenaKey?.Close();

            // Each enum member is checked in both directories; for example, a member X looks for
            // X.exe under the 32-bit path and X64.exe under the 64-bit path.
            foreach (AtenaTypeEnum atenaType in Enum.GetValues(typeof(AtenaTypeEnum)))
            {
                logger.Debug("Trying to add exe path for {0}", atenaType);
                AddExePathsAndDisplayNamesIfExist(path32, path64, atenaType, foundExecutables);
            }

            logger.Debug("Reading registry finished");
            return foundExecutables;
        }
        

        private static void AddExePathsAndDisplayNamesIfExist(string path32, string path64, AtenaTypeEnum atenaType,
                Dictionary<string, string> foundExecutables)
        {
            // A null directory gives a null path, and File.Exists returns false for null, so that
            // half of the check is skipped.
            string exe32path = path32 == null ? null : Path.Combine(path32, $"{atenaType}.exe");
            logger.Debug("Looking for {0}", exe32path);
            if (File.Exists(exe32path))
            {
                logger.Debug("{0} found and added", exe32path);
                // Description index 0 labels the 32-bit entry and index 1 labels the 64-bit entry;
                // Dictionary.Add throws if two found executables share a description.
                foundExecutables.Add(atenaType.GetDescriptionValueByIndex(0), exe32path);
            }

            string exe64path = path64 == null ? null : Path.Combine(path64, $"{atenaType}64.exe");
            logger.Debug("Looking for {0}", exe64path);
            if (File.Exists(exe64path))
            {
                logger.Debug("{0} found and added", exe64path);
                foundExecutables.Add(atenaType.GetDescriptionValueByIndex(1), exe64path);
            }
        }
    }
}
