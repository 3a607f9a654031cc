/*
 * Represents one named series inside an OutputMonitor, with a list of values, a separate list of
 * per-step values, units, an index and a display title. The constructor builds the title once, as
 * "parent name: component name" when the parent has a non-blank name, and otherwise as the name
 * alone. Setting ParentMonitor later does not change that title. The name mask comes from
 * OutputMonitor.SetupNameMask. MonitorEachIteration defers to the parent's flag.
 */
using System;
using System.Collections.Generic;

namespace AtenaStudio_CoreInterface
{
    public class OutputMonitorComponent
    {
        private string name, nameMask, title, units;

        private OutputMonitor parentMonitor;

        private int index;
        
        private List<double> values = new List<double>();
        private List<double> valuesPerStep = new List<double>();
        
        public OutputMonitorComponent(string name, string units, OutputMonitor parent)
        {
            this.parentMonitor = parent;
            this.name = name;
            // For example, a parent named "Node|1" and a component "Ux" give the title "Node|1:
            // Ux". A null parent or a blank parent name leaves just "Ux".
            this.title = parent != null && !String.IsNullOrWhiteSpace(parent.Name)
                ? this.parentMonitor.Name + ": " + name
                : name;
            this.units = units;
            this.index = 0;
            this.nameMask = OutputMonitor.SetupNameMask(name);
        }

        public string Name
        {
            get { return this.name; }
        }

        public string NameMask
        {
            get { return this.nameMask; }
        }

        public string Title
        {
            get { return this.title; }
            set { this.title = value; }
        }

        public string Units
        {
            get { return this.units; }
        }

        public OutputMonitor ParentMonitor
        {
            get { return this.parentMonitor; }
            set { this.parentMonitor = value; }
        }

        public int Index
        {
            get { return this.index; }
            set { this.index = value; }
        }

        public bool MonitorEachIteration
        {
            // True when there is no parent; otherwise it simply mirrors the parent's
            // MonitorEachIteration flag.
            get { return this.parentMonitor != null && !this.parentMonitor.MonitorEachIteration ? false : true; }
        }

        public double GetLastValue()
        {
            // An empty series yields NaN rather than an exception, so callers must test the result
            // with double.IsNaN.
            if(this.values.Count == 0)
            {
                return double.NaN;
            }

            return this.values[this.values.Count - 1];
        }

        public void AddValue(double value)
        {
            this.values.Add(value);
        }

        public void ClearValues()
        {
            this.values.Clear();
        }

        public List<double> GetValues()
        {
            // Returns the live list, not a copy, so changes made by the caller alter this
            // component's values.
            return this.values;
        }

        public void SetValues(List<double> values)
        {
            // Keeps the given reference; a null list is stored as given.
            this.values = values;
        }

        public List<double> GetValuesPerStep()
        {
            return this.valuesPerStep;
        }

        public void AddValuePerStep(double value)
        {
            this.valuesPerStep.Add(value);
        }

        public void ClearValuesPerStep()
        {
            this.valuesPerStep.Clear();
        }

        public override string ToString()
        {
            return this.title;
        }
    }
}
