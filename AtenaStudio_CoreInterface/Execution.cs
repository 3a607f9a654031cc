/*
 * Runs one finite-element computation at a time on a background thread, while other threads can
 * pause it, resume it or request a stop. CreateNew replaces the static instance that Current
 * returns. Start acts only from Init and picks the thread body from the parameter type: an
 * input-file run, which fills in missing output, log and error file names, or a command run on the
 * current step's model. Pause and Resume change state under executionLocker and pulse it, which
 * wakes a waiter in waitIfExecutionIsPaused.
 */
using System;
using System.Threading;

namespace AtenaStudio_CoreInterface
{
	public partial class Execution : IDisposable
	{
		private ExecutionParameters parameters;
		private Thread workingThread;
		private ExecutionState state;
		private StopExecutionMethod stopMethod;

		unsafe private CCFEModel* currentFEModel;
		private bool modelCreated;
		private bool finishedThroughError;

		private static Execution instance;

		private static object executionLocker = new object();

		/// <summary>
		/// Any previous instance is disposed first, so instance holds only the newest Execution.
		/// </summary>
		public static Execution CreateNew(ExecutionParameters parameters)
		{
			if (instance != null)
			{
				instance.Dispose();
			}
			instance = new Execution(parameters);
			return instance;
		}

		public static Execution Current
		{
			get { return instance; }
		}

		unsafe private Execution(ExecutionParameters parameters)
		{
			state = ExecutionState.Init;
			stopMethod = StopExecutionMethod.NoStop;
			this.parameters = parameters;
			workingThread = null;
			currentFEModel = null;
			modelCreated = false;
			finishedThroughError = false;
		}

		public event EventHandler<ExecutionStatusArgs> StatusChanged;

		public event EventHandler<ExecutionLocationArgs> LocationChanged;

		public event EventHandler Finished;

		public event EventHandler StateChanged;

		public event Action<string, bool> ErrorOccured;

		public ExecutionState State
		{
			get { return state; }
		}

		public ExecutionParameters Parameters
		{
			get { return parameters; }
		}

		public StopExecutionMethod StopMethod
		{
			get { return stopMethod; }
		}

		public bool FinishedThroughError
		{
			get { return finishedThroughError; }
		}

		unsafe public void Start()
		{
			if (state == ExecutionState.Init)
			{

				ExecutionInpParameters input = parameters as ExecutionInpParameters;
				if (input != null)
				{
					// Throws before any thread is created, which leaves state at Init so Start can
					// be called again.
					if (!System.IO.File.Exists(input.InpFile))
					{
						throw new Exception("Input file was not specified or doesn't exist.");
					}
					if (string.IsNullOrEmpty(input.OutFile))
					{
						// ChangeExtension keeps the directory and base name, so each derived file
						// sits beside the input file with only its extension swapped.
						input.OutFile = System.IO.Path.ChangeExtension(input.InpFile, ExecutionInpParameters.OutExtension);
					}
					if (string.IsNullOrEmpty(input.LogFile))
					{
						input.LogFile = System.IO.Path.ChangeExtension(input.InpFile, ExecutionInpParameters.LogExtension);
					}
					if (string.IsNullOrEmpty(input.ErrFile))
					{
						input.ErrFile = System.IO.Path.ChangeExtension(input.InpFile, ExecutionInpParameters.ErrExtension);
					}
						

					workingThread = new Thread(new ParameterizedThreadStart(runInput));
				}

				ExecutionCommandParameters command = parameters as ExecutionCommandParameters;
				if (command != null)
				{
					currentFEModel = command.CurrentStepFEModel.GetFEModel();

					workingThread = new Thread(new ParameterizedThreadStart(runCommand));
				}
				// A background thread does not keep the process alive when the foreground threads
				// end.
				workingThread.IsBackground = true;
				// State becomes Running and StateChanged fires before the thread starts, so
				// listeners see Running before the worker runs any code.
				state = ExecutionState.Running;
				if (StateChanged != null)
					StateChanged(this, EventArgs.Empty);

				workingThread.Start(parameters);
			}
		}

		public void Pause()
		{
			if (state == ExecutionState.Running)
			{
				setExecutionStateAndPulse(ExecutionState.Paused);
				if (StateChanged != null)
					StateChanged(this, EventArgs.Empty);
			}
		}

		public void Resume()
		{
			if (state == ExecutionState.Paused)
			{
				setExecutionStateAndPulse(ExecutionState.Running);
				if (StateChanged != null)
					StateChanged(this, EventArgs.Empty);
			}
		}

		public void Stop(StopExecutionMethod method)
		{
			// Only records the requested method and does not touch the thread; a call made before
			// Start or after Finished is ignored.
			if (state != ExecutionState.Init && state != ExecutionState.Finished)
			{
				stopMethod = method;
			}
		}

		public void OnErrorOccured(string errorMessage, bool isUrgent)
		{
			if (ErrorOccured != null)
				ErrorOccured(errorMessage, isUrgent);
		}

		public void AbortRunningThread()
		{
		}

		private void waitIfExecutionIsPaused()
		{
			Monitor.Enter(executionLocker);
			try
			{
				// A while rather than an if, because Wait can return on a pulse that does not end
				// the pause, so the state is checked again each time.
				while (state == ExecutionState.Paused)
				{
					Monitor.Wait(executionLocker);
				}
			}
			finally
			{
				Monitor.Exit(executionLocker);
			}
		}

		private void setExecutionStateAndPulse(ExecutionState state)
		{
			Monitor.Enter(executionLocker);
			try
			{
				this.state = state;
				// Pulse wakes at most one thread waiting on executionLocker, and that thread
				// checks state again once it reacquires the lock.
				Monitor.Pulse(executionLocker);
			}
			finally
			{
				Monitor.Exit(executionLocker);
			}
		}


		private static object modelLocker = new object();
		private static bool modelLockTaken = false;

		public static object ModelLocker { get { return modelLocker; } }

		public static void SetModelLock()
		{
			System.Threading.Monitor.Enter(modelLocker);
			// The flag is set only after Enter succeeds, and ReleaseModelLock checks it, so a
			// release without an earlier set does nothing.
			modelLockTaken = true;
		}

		public static void ReleaseModelLock()
		{
			if (modelLockTaken)
			{
				modelLockTaken = false;
				System.Threading.Monitor.Exit(modelLocker);
			}
		}

		private void onDisposing()
		{
			releaseResources();
		}

#region IDisposable Support
/// <summary>
/// Resources are released only on the disposing path, through onDisposing.
/// </summary>
protected virtual void Dispose(bool disposing)
{
if (disposing)
{
onDisposing();
}
}

public void Dispose()
{
Dispose(true);
GC.SuppressFinalize(this);
}
#endregion

	}
}
