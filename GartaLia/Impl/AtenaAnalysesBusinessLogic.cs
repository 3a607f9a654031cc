/*
 * Launches the ATENA executable as external processes, either as a batch of selected jobs or as
 * one deterministic run. BuildAndRunAtenaJobs builds one Process per selected job, choosing the
 * command line by executable type. It then hands the list to RunAllTasks, which starts the jobs
 * with bounded parallelism on a background task and waits for each to exit. Both public methods
 * return before their processes finish.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading.Tasks;
using System.Threading;
using GartaLia.CommonModels;
using System.Diagnostics;
using GartaLia.Enums;
using GartaLia.Utils;
using NLog;

namespace GartaLia.Impl
{
    public class AtenaAnalysesBusinessLogic
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        #region public
        /// <summary>
        /// finishToken stops jobs that have not started yet. tokenSource is cancelled once the
        /// whole batch ends, faulted or not, so callers can watch it for completion.
        /// </summary>
        public static void BuildAndRunAtenaJobs(Dictionary<int, string> allTasks,
                                                List<int> selectedJobs,
                                                GeneralSettings settings,
                                                CancellationTokenSource tokenSource,
                                                CancellationTokenSource finishToken)
        {
            logger.Info("Preparing to execute {0} ATENA jobs", selectedJobs.Count);
            string atenaExe = settings.AvailableExecutables[settings.SelectedExecutable];
            string prjType = settings.AtenaProjectType.GetDescription();
            string commandArgs;
            if (AtenaTypeEnum.AtenaStudio.Equals(settings.AtenaExecutable)) {
                string turbo = settings.Turbo == 0
                                ? string.Empty
                                : "/turbo";
                // In the format string {0} is the job path, used as the working directory, and {1}
                // is its file name, so a job path of C:\p\job1 gives /D "C:\p\job1" and /inp
                // job1.inp.
                commandArgs = @"/D ""{0}"" /O /catch_fp_instructs /inp {1}.inp /batch_execute " + turbo + " /threads " + settings.ThreadsCount + " /M " + prjType;
            } else {
                commandArgs = @"/D ""{0}"" /O /catch_fp_instructs {1}.inp {1}.out {1}.msg {1}.err /silent /batch_execute /M " + prjType;
            }
            // Processes are only configured here; none starts until RunAllTasks reaches it, and
            // the list is kept so the continuation can dispose every one.
            var tasks = selectedJobs.Select(j => new Process {
                StartInfo = new ProcessStartInfo(atenaExe, string.Format(commandArgs, allTasks[j], Path.GetFileName(allTasks[j])))
                {
                    CreateNoWindow = true,
                    UseShellExecute = false 
                }
            }).ToList();
            // Not awaited: the method returns at once, and the continuation runs when all jobs
            // have exited or a fault occurs.
            RunAllTasks(settings.ProcessesCount, tasks, finishToken)
                .ContinueWith((x) => {
                    tasks.ForEach(t => t.Dispose());
                    tokenSource.Cancel();
                    if (x.IsFaulted)
                        logger.Error(x.Exception, "Executing ATENA jobs failed");
                    else
                        logger.Info("Completed executing {0} ATENA jobs", selectedJobs.Count);
                });
        }

        public static void RunAtenaDeterministicInp(string atenaExe, string projectDir, string taskName, List<MonitorData> monitors = null)
        {
            logger.Info("Running ATENA deterministic job {0}\\{1}.inp", projectDir, taskName);
            string commandArgs = string.Format(@"/D ""{0}"" {1}.inp {1}.out {1}.msg {1}.err /silent", projectDir, taskName);
            // Runs in the background so the caller is not blocked; a failure to start the process
            // or to write the monitors is only logged by the faulted continuation.
            Task.Run(() => {
                Process p = Process.Start(new ProcessStartInfo(atenaExe, commandArgs));
                p.WaitForExit();
                logger.Info("ATENA deterministic job {0}\\{1}.inp finished with exit code={2}", projectDir, taskName, p.ExitCode);
                p.Dispose();
                WriteMonitorsXml(projectDir, monitors);
            }).ContinueWith(t => logger.Error(t.Exception, "ATENA deterministic job {0}\\{1}.inp failed", projectDir, taskName), TaskContinuationOptions.OnlyOnFaulted);
        }
        #endregion

        #region private

        /// <summary>
        /// Does nothing unless monitors were given and the run produced monitors.csv in the project
        /// directory; the XML is written next to it as monitors.mxml.
        /// </summary>
        private static void WriteMonitorsXml(string projectDir, List<MonitorData> monitors)
        {
            string monitorCsv = Path.Combine(projectDir, "monitors.csv");
            if (monitors != null && File.Exists(monitorCsv))
            {
                var monitorsData = MonitorsBusinessLogic.ExtractMonitorData(monitorCsv, monitors);
                var points = XmlMonitorUtils.MonitorDataToMonitoringPoints(monitorsData);
                XmlMonitorUtils.WriteXML(points, monitorCsv.Replace("monitors.csv", "monitors.mxml"), XmlMonitorUtils.GetGPSMLMap());
            }
        }

        /// <summary>
        /// Cancelling finishToken only skips jobs not yet started; a job already running is waited
        /// for until it exits. A maxThreads of 0 makes ParallelOptions throw, and -1 means no
        /// limit.
        /// </summary>
        private static async Task RunAllTasks(int maxThreads, List<Process> tasks, CancellationTokenSource finishToken)
        {
            await Task.Run(() => 
                Parallel.ForEach(tasks, new ParallelOptions { MaxDegreeOfParallelism = maxThreads }, (task) =>
                {
                    if (!finishToken.IsCancellationRequested)
                    {
                        task.Start();
                        logger.Debug("Running ATENA job id={0}, command={1} {2}", task.Id, task.StartInfo.FileName, task.StartInfo.Arguments);
                        logger.Info("Running ATENA job id={0}", task.Id);
                        task.WaitForExit();
                        logger.Info("ATENA job id={0} completed", task.Id);
                        logger.Debug("ATENA job id={0} finished with exit code={1}", task.Id, task.ExitCode);
                    }
                }));
        }
        #endregion
    }
}
