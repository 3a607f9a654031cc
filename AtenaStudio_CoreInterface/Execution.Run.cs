/*
 * Runs the native solver either from an input file or as a command on the current model, and
 * reports its progress through events. Both entry points hand a solve delegate to run, which turns
 * an exception into an error report and then always raises the status, state and finished
 * notifications. The solver calls back onCommand with step, iteration and command text; its return
 * value tells the solver whether to continue, and it blocks there while execution is paused.
 */
using System;

namespace AtenaStudio_CoreInterface
{
	public partial class Execution
	{
		private void runInput(object parameters)
		{
			// parameters must be an ExecutionInpParameters; any other type makes the cast throw
			// before run starts, so no Finished event is raised.
			ExecutionInpParameters input = (ExecutionInpParameters)parameters;
			run(() => NativeCore.RunInput(input.InpFile, input.OutFile, input.LogFile, input.ErrFile, onCommand));
		}

		unsafe private void runCommand(object parameters)
		{
			ExecutionCommandParameters command = (ExecutionCommandParameters)parameters;
			run(() => NativeCore.RunCommand(currentFEModel, command.Command, onCommand));
		}

		private void run(Func<bool> solve)
		{
			bool completed = false;
			try
			{
				completed = solve();
			}
			catch (Exception e)
			{
				finishedThroughError = true;
				OnErrorOccured(e.Message, true);
			}
			// completed stays false when solve threw, so an error is reported as Stopped.
			if (StatusChanged != null)
				StatusChanged(this, new ExecutionStatusArgs(completed ? "Finished" : "Stopped"));
			setExecutionStateAndPulse(ExecutionState.Finished);
			if (StateChanged != null)
				StateChanged(this, EventArgs.Empty);
			if (Finished != null)
				Finished(this, EventArgs.Empty);
		}

		/// <summary>Reports where the solver is, waits while paused and tells it whether to go on.</summary>
		private bool onCommand(int step, int iteration, string command)
		{
			// AfterStep stops at the first iteration of the next step: at step 3, iteration 1 it
			// returns false, so step 2 was completed in full.
			if (stopMethod == StopExecutionMethod.Immediately || (stopMethod == StopExecutionMethod.AfterStep && iteration == 1 && step > 1))
				return false;
			if (LocationChanged != null)
				LocationChanged(this, new ExecutionLocationArgs(step, iteration));
			if (StatusChanged != null)
				StatusChanged(this, new ExecutionStatusArgs(command));
			waitIfExecutionIsPaused();
			// Re-checked after the pause, so an immediate stop requested while paused ends the run
			// here.
			return stopMethod != StopExecutionMethod.Immediately;
		}

		unsafe private void releaseResources()
		{
			Stop(StopExecutionMethod.Immediately);
			// A paused solver is set running again so it leaves the wait and sees the stop.
			setExecutionStateAndPulse(state == ExecutionState.Paused ? ExecutionState.Running : state);
			// Joining the current thread would block forever, so the solver thread itself skips
			// the join.
			if (workingThread != null && workingThread.IsAlive && workingThread != System.Threading.Thread.CurrentThread)
				workingThread.Join();
			currentFEModel = null;
		}
	}
}
