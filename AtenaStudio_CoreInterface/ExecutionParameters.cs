/*
 * Types for running the solver: execution states, stop methods, the file paths of an input run or
 * the command of a command run, a wrapper around a native model pointer, and the event arguments
 * for status and location reports.
 */
using System;

namespace AtenaStudio_CoreInterface
{
	public enum ExecutionState
	{
		Init,
		Running,
		Paused,
		Finished
	}

	public enum StopExecutionMethod
	{
		NoStop,
		/// <summary>
		/// AfterStep lets the running step finish; Immediately stops at the solver's next callback.
		/// </summary>
		AfterStep,
		Immediately
	}

	public abstract class ExecutionParameters
	{
	}

	public class ExecutionInpParameters : ExecutionParameters
	{
		public const string OutExtension = ".out";
		public const string LogExtension = ".log";
		public const string ErrExtension = ".err";

		public string InpFile { get; set; }
		public string OutFile { get; set; }
		public string LogFile { get; set; }
		public string ErrFile { get; set; }
	}

	public class ExecutionCommandParameters : ExecutionParameters
	{
		public FEModel CurrentStepFEModel { get; set; }
		public string Command { get; set; }
	}

	/// <summary>
	/// Managed handle of the native model of the current step
	/// </summary>
	unsafe public class FEModel
	{
		/// <summary>
		/// Only stored and handed out; nothing in this class frees it.
		/// </summary>
		private CCFEModel* model;

		public FEModel(CCFEModel* model)
		{
			this.model = model;
		}

		public CCFEModel* GetFEModel()
		{
			return model;
		}
	}

	public class ExecutionStatusArgs : EventArgs
	{
		public string Message { get; private set; }

		public ExecutionStatusArgs(string message)
		{
			Message = message;
		}
	}

	public class ExecutionLocationArgs : EventArgs
	{
		public int Step { get; private set; }
		public int Iteration { get; private set; }

		public ExecutionLocationArgs(int step, int iteration)
		{
			Step = step;
			Iteration = iteration;
		}
	}
}
