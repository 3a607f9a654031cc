/*
 * Holds named series of output values. An OutputMonitor owns a list of OutputMonitorComponent
 * entries and two step lists. Each component keeps its own value lists and a back-reference to its
 * monitor. A component's title and per-iteration flag are derived from that parent, so the monitor
 * is built first and passed to the component constructor. Value and step lists are handed out and
 * replaced by reference, so callers share them rather than getting copies.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace AtenaStudio_CoreInterface
{
	public class OutputMonitor
	{
		/// <summary>
		/// Created empty by the constructor, and this class never adds to it, so callers fill it
		/// through the Components getter.
		/// </summary>
		private List<OutputMonitorComponent> components = null;

		private List<double> steps = null;
		private List<double> stepsPerStep = null;

		private string name;

		private bool monitorEachIteration = false;

		public string Name
		{
			get
			{
				return name;
			}
		}
		public List<OutputMonitorComponent> Components
		{
			get
			{
				return components;
			}
		}
		public List<double> Steps
		{
			get
			{
				return steps;
			}
		}
		public List<double> StepsPerStep
		{
			get
			{
				return stepsPerStep;
			}
		}
		public bool MonitorEachIteration
		{
			// U1 marshals the bool as a single byte for interop callers.
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return monitorEachIteration;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				monitorEachIteration = value;
			}
		}
		public OutputMonitor(string name)
		{
			components = new List<OutputMonitorComponent>();
			steps = new List<double>();
			stepsPerStep = new List<double>();
			this.name = name;
			monitorEachIteration = false;
		}
		public void ClearSteps()
		{
			steps.Clear();
		}
		public void SetSteps(List<double> values)
		{
			// Keeps the caller's list itself, not a copy, so a later ClearSteps empties that same
			// list, and passing null makes ClearSteps throw NullReferenceException.
			steps = values;
		}
		public void ClearStepsPerStep()
		{
			stepsPerStep.Clear();
		}
		public void SetStepsPerStep(List<double> values)
		{
			stepsPerStep = values;
		}
		public void AddStepPerStep(double value)
		{
			stepsPerStep.Add(value);
		}
		public override string ToString()
		{
			return name;
		}
	}
	public class OutputMonitorComponent
	{
		private string name;
		private string title;
		private string units;

		private OutputMonitor parentMonitor;
		private int index;

		private List<double> values = null;
		private List<double> valuesPerStep = null;
		public OutputMonitorComponent(string name, string units, OutputMonitor parent)
		{
			values = new List<double>();
			valuesPerStep = new List<double>();
			parentMonitor = parent;
			this.name = name;
			string text;
			// A parent named "Loads" and a name "Fx" give the title "Loads: Fx". A null parent or
			// a blank parent name gives just "Fx". The title is computed once, so setting
			// ParentMonitor later does not change Title.
			if (parent != null && !string.IsNullOrWhiteSpace(parent.Name))
			{
				text = parentMonitor.Name + ": " + name;
			}
			else
			{
				text = name;
			}
			title = text;
			this.units = units;
			index = 0;
		}
		public string Name
		{
			get
			{
				return name;
			}
		}
		public string Title
		{
			get
			{
				return title;
			}
			set
			{
				title = value;
			}
		}
		public string Units
		{
			get
			{
				return units;
			}
		}
		public OutputMonitor ParentMonitor
		{
			get
			{
				return parentMonitor;
			}
			set
			{
				parentMonitor = value;
			}
		}
		public int Index
		{
			get
			{
				return index;
			}
			set
			{
				index = value;
			}
		}
		public bool MonitorEachIteration
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				int result;
				// Only a parent that exists and has the flag off yields false, so a component with
				// no parent always reports true.
				if (parentMonitor != null && !parentMonitor.MonitorEachIteration)
				{
					result = 0;
				}
				else
				{
					result = 1;
				}
				return result != 0;
			}
		}
		public double GetLastValue()
		{
			// An empty list returns NaN instead of throwing, so callers test with double.IsNaN
			// because NaN never compares equal to itself.
			if (values.Count == 0)
			{
				return double.NaN;
			}
			return values[values.Count - 1];
		}
		public void AddValue(double value)
		{
			values.Add(value);
		}
		public void ClearValues()
		{
			values.Clear();
		}
		public List<double> GetValues()
		{
			return values;
		}
		public void SetValues(List<double> values)
		{
			this.values = values;
		}
		public List<double> GetValuesPerStep()
		{
			return valuesPerStep;
		}
		public void AddValuePerStep(double value)
		{
			valuesPerStep.Add(value);
		}
		public void ClearValuesPerStep()
		{
			valuesPerStep.Clear();
		}
		public override string ToString()
		{
			return title;
		}
	}
}
