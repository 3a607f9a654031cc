using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using GartaLia.CommonModels;
using GartaLia.Enums;
using GartaLia.Impl;
using GartaLia.Utils;
using NLog;
using NLog.Config;
using NLog.Targets;
using Xunit;

namespace Program.Tests
{
    /// <summary>Run analyses and run Atena, on the ATENA stand-in registered as the ATENA install.</summary>
    [Collection("JALRIBEX")]
    public class AtenaRunTests
    {
        /// <summary>
        /// Copies AtenaConsole.exe from the test output folder into the registered folder as
        /// AtenaConsole64.exe and returns the copied path, so the code under test finds it just as
        /// it would find a real install.
        /// </summary>
        private static string AtenaStandIn()
        {
            return GeneralSettingsTests.RegisterAtena(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AtenaConsole.exe"));
        }

        /// <summary>Samples task001.. with Young's modulus of concrete 3e4, 6e4, ..</summary>
        private static ProjectMetadata ProjectWithSamples(int count)
        {
            var project = ProjectTestHelper.ImportedProject();
            var inp = File.ReadAllText(Path.Combine(project.AbsoluteProjectPath, "task.inp"));
            // For each i from 1 to count, writes a copy of task.inp as task00i.inp beside the
            // folder task00i. Inside the folder it writes a second copy in which "3.0e4" is
            // replaced by i * 3e4 in "e" format; for example, i = 2 gives "6.000000e+004".
            for (int i = 1; i <= count; i++)
            {
                var dir = Directory.CreateDirectory(Path.Combine(project.AbsoluteProjectPath, "task00" + i)).FullName;
                File.WriteAllText(dir + ".inp", inp);
                File.WriteAllText(Path.Combine(dir, "task00" + i + ".inp"), inp.Replace("3.0e4", (i * 3e4).ToString("e")));
            }
            return project;
        }

        private static void RunJobs(ProjectMetadata project, GeneralSettings settings, List<int> jobs, CancellationTokenSource queue)
        {
            // WaitOne below waits on this token's wait handle, which is set only when the token
            // source is cancelled. The test therefore relies on BuildAndRunAtenaJobs cancelling
            // done when it ends, and it fails after 60 s if that never happens.
            var done = new CancellationTokenSource();
            // String.Replace removes every ".inp" in each mapped value, not only the extension.
            var tasks = FileUtils.MapInpVariants(project).ToDictionary(v => v.Key, v => v.Value.Replace(".inp", string.Empty));
            AtenaAnalysesBusinessLogic.BuildAndRunAtenaJobs(tasks, jobs, settings, done, queue);
            Assert.True(done.Token.WaitHandle.WaitOne(60000));
        }

        /// <summary>Collects the errors the program logs from now on</summary>
        private static MemoryTarget LogErrors()
        {
            // Only the message text is kept, so assertions compare the bare logged text.
            var errors = new MemoryTarget { Layout = "${message}" };
            var config = new LoggingConfiguration();
            config.AddRule(LogLevel.Error, LogLevel.Fatal, errors);
            // Replaces the whole NLog configuration, so any earlier targets stop receiving
            // messages from this point on.
            LogManager.Configuration = config;
            return errors;
        }

        private static string LoggedError(MemoryTarget errors)
        {
            // Polls up to 50 times at 100 ms, about 5 s, so that a message logged from another
            // thread has time to arrive. If nothing is logged, the result is an empty string.
            for (int i = 0; i < 50 && errors.Logs.Count == 0; i++)
                Thread.Sleep(100);
            return string.Join("\n", errors.Logs);
        }

        [Fact]
        public void AnalysesRunTheSelectedSamplesWithTheArgumentsOfTheExecutable()
        {
            var project = ProjectWithSamples(3);
            var settings = new GeneralSettings
            {
                AvailableExecutables = new Dictionary<string, string> { { "AtenaStudio x64", AtenaStandIn() } },
                SelectedExecutable = "AtenaStudio x64",
                AtenaExecutable = AtenaTypeEnum.AtenaStudio,
                AtenaProjectType = ProjectTypeEnum.Statics,
                Turbo = 1,
                ThreadsCount = 2,
                ProcessesCount = 2,
            };
            // Only jobs 1 and 3 are selected, so sample 2 must stay untouched, as the next
            // assertion checks.
            RunJobs(project, settings, new List<int> { 1, 3 }, new CancellationTokenSource());
            string Sample(int i, string file) => Path.Combine(project.AbsoluteProjectPath, "task00" + i, file);
            Assert.False(File.Exists(Sample(2, "monitors.csv")));
            Assert.Equal("/D " + Path.Combine(project.AbsoluteProjectPath, "task001") + " /O /catch_fp_instructs /inp task001.inp /batch_execute /turbo /threads 2 /M CCStructures",
                File.ReadAllText(Sample(1, "task001.msg")).Trim());
            var first = MonitorsBusinessLogic.ExtractMonitorData(Sample(1, "monitors.csv"), project.Monitors);
            var third = MonitorsBusinessLogic.ExtractMonitorData(Sample(3, "monitors.csv"), project.Monitors);
            // Sample 1 uses E = 3e4 and sample 3 uses E = 9e4, so differing last values of the
            // first monitor show that each job read its own input.
            Assert.NotEqual(first[0].Values.Last().Value[0], third[0].Values.Last().Value[0]);

            settings.AtenaExecutable = AtenaTypeEnum.AtenaConsole;
            settings.Turbo = 0;
            RunJobs(project, settings, new List<int> { 2 }, new CancellationTokenSource());
            // With AtenaConsole and Turbo 0, the command line ends with the input, output, msg and
            // err file names followed by /silent, and /turbo is no longer in that tail.
            Assert.EndsWith("task002.inp task002.out task002.msg task002.err /silent /batch_execute /M CCStructures", File.ReadAllText(Sample(2, "task002.msg")).Trim());

            // Deletes the result first, so that its absence afterwards proves the cancelled queue
            // kept job 2 from running.
            File.Delete(Sample(2, "monitors.csv"));
            var cancelled = new CancellationTokenSource();
            cancelled.Cancel();
            RunJobs(project, settings, new List<int> { 2 }, cancelled);
            Assert.False(File.Exists(Sample(2, "monitors.csv")));

            var errors = LogErrors();
            // Points the selected executable at a file that does not exist, so starting the jobs
            // fails and the failure must be logged.
            settings.AvailableExecutables[settings.SelectedExecutable] = Path.Combine(project.AbsoluteProjectPath, "missing.exe");
            RunJobs(project, settings, new List<int> { 2 }, new CancellationTokenSource());
            Assert.Equal("Executing ATENA jobs failed", LoggedError(errors));
        }

        [Fact]
        public void DeterministicRunWritesMappedMonitorsXml()
        {
            var project = ProjectTestHelper.ImportedProject();
            var mxml = Path.Combine(project.AbsoluteProjectPath, "monitors.mxml");
            // The call returns before ATENA finishes. The loop waits up to 300 × 100 ms = 30 s for
            // monitors.mxml to appear, and the extra 200 ms lets the writer complete the file.
            AtenaAnalysesBusinessLogic.RunAtenaDeterministicInp(AtenaStandIn(), project.AbsoluteProjectPath, project.BaseName, project.Monitors);
            for (int i = 0; i < 300 && !File.Exists(mxml); i++)
                Thread.Sleep(100);
            Thread.Sleep(200);
            Assert.True(project.ValidateDeterministicResultsExist());
            Assert.Contains("<DataSetGPSML", File.ReadAllText(mxml));
            var points = XmlMonitorUtils.ParseMappedXml(mxml, XmlMonitorUtils.GetGPSMLMap());
            // The mapped GPSML holds the monitoring points LOAD and REACTION, with 10 monitored
            // values in total. The values under parent 2 run up to time 0.5.
            Assert.Equal(new[] { "LOAD", "REACTION" }, points.MonitoringPoint.Select(p => p.Name));
            Assert.Equal("DISPLACEMENTS", points.MonitoringPoint[0].Value);
            Assert.Equal(10, points.MonitoredValue.Count);
            Assert.Equal(0.5, points.MonitoredValue.Where(v => v.ParentId == 2).Max(v => v.Time));

            var errors = LogErrors();
            // A missing executable is reported through the log, whose message starts with "ATENA
            // deterministic job", rather than by an exception reaching the test.
            AtenaAnalysesBusinessLogic.RunAtenaDeterministicInp(Path.Combine(project.AbsoluteProjectPath, "missing.exe"), project.AbsoluteProjectPath, project.BaseName, project.Monitors);
            Assert.StartsWith("ATENA deterministic job", LoggedError(errors));
        }
    }
}
