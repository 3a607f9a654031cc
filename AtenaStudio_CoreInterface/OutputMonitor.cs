/*
 * Holds a named monitor's result series: its components, a list of step values, a list of per-step
 * values and a flag saying whether each iteration is monitored. The constructor computes a name
 * mask once from the name through SetupNameMask, and OutputMonitorComponent uses the same method
 * for its own names. The step lists are exposed directly, so callers can read, append to or
 * replace them. SetSteps and SetStepsPerStep keep the caller's list reference rather than copying
 * it.
 */
using System;
using System.Collections.Generic;

namespace AtenaStudio_CoreInterface
{
    public class OutputMonitor
    {
        /// <summary>
        /// Filled by callers through the Components getter, since no method of this class adds to
        /// it.
        /// </summary>
        private List<OutputMonitorComponent> components = new List<OutputMonitorComponent>();
        private List<double> steps = new List<double>();
        private List<double> stepsPerStep = new List<double>();
        private string name;
        private string nameMask;
        private bool monitorEachIteration = false;

        /// <summary>
        /// Char for separating node name and sufixes( |1, |2, etc.) in monitor name.
        /// </summary>
        
        public static sbyte NodeSeparatorInMonitorName = (sbyte)'|';

        public string Name
        {
            get { return name; }
        }

        public string NameMask
        {
            get { return nameMask; }
        }

        public List<OutputMonitorComponent> Components
        {
            get { return components; }
        }

        public List<double> Steps
        {
            get { return this.steps; }
        }

        public List<double> StepsPerStep
        {
            get { return this.stepsPerStep; }
        }

        public bool MonitorEachIteration
        {
            get { return this.monitorEachIteration; }
            set { this.monitorEachIteration = value; }
        }

        public OutputMonitor(string name)
        {
            this.name = name;
            this.monitorEachIteration = false;
            // The mask is computed once here, so changing NodeSeparatorInMonitorName afterwards
            // does not update it for this monitor.
            this.nameMask = SetupNameMask(name);
        }

        public void ClearSteps()
        {
            this.steps.Clear();
        }

        public void SetSteps(List<double> values)
        {
            // The caller's list becomes the monitor's list, so later edits by either side are seen
            // by both.
            this.steps = values;
        }

        public void ClearStepsPerStep()
        {
            this.stepsPerStep.Clear();
        }

        public void SetStepsPerStep(List<double> values)
        {
            this.stepsPerStep = values;
        }

        public void AddStepPerStep(double value)
        {
            this.stepsPerStep.Add(value);
        }

        /// <summary>
        /// Removes the text between the first and second separator and keeps the second separator.
        /// For example, "beam|3|Ux" gives firstSeparator 4 and secondSeparator 6, so the mask is
        /// "beam" + "|Ux" = "beam|Ux". A null name gives null. A name with fewer than two
        /// separators ("beam|3", or an empty string) gives null, and so does one with more than two
        /// ("a|b|c|d").
        /// </summary>
        public static string SetupNameMask(string name)
        {
            if (name == null)
            {
                return null;
            }
            // get index of ‘|’ in node name (node number is in format: name|number)
            int firstSeparator = -1;
            int secondSeparator = -1;
            for (int index = 0; index < name.Length; ++index)
            {
                // Reads the static separator on every call, so this compares against its current
                // value.
                if (name[index] == NodeSeparatorInMonitorName)
                {
                    if (firstSeparator < 0)
                        firstSeparator = index;
                    else if (secondSeparator < 0)
                        secondSeparator = index;
                    else
                        return null;
                }
            }
            if (firstSeparator < 0 || secondSeparator < 0)
                return null;
            return name.Substring(0, firstSeparator) + name.Substring(secondSeparator);
        }

        public override string ToString()
        {
            return name;
        }
    }
}
