/*
 * Holds one plotted curve: its style, the axis descriptors, the x and y series and the solved
 * LoadingSteps those points came from. An axis descriptor is "--" followed by a data set name, a
 * slash and an item name. Each point is looked up by those names in a step's result data, and a
 * missing or non-numeric item plots as 0. Series start with a (0,0) origin, so after n steps each
 * list has n+1 values, and changing an axis rebuilds that series from the stored steps. Only Name
 * and Color raise PropertyChanged; the other properties change silently.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;
using Swordfish.WPF.Charts;


namespace NewMaterialDriver
{
    public class GraphLine : INotifyPropertyChanged
    {
        private string name;
        private Color color;
        /// <summary>
        /// Parallel lists in which index i of each is one point; index 0 is the origin seeded by
        /// the constructor.
        /// </summary>
        private List<double> xvalues, yvalues;
        /// <summary>
        /// Steps in the order their points were added, so point i+1 comes from steps[i].
        /// </summary>
        private List<LoadingStep> steps;
        private double lineThickness;
        private bool dashed, visible;
        private string xAxis;
        private string yAxis;
        

        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                OnPropertyChanged("Name");
            }
        }

        public Color Color
        {
            get { return color; }
            set
            {
                color = value;
                OnPropertyChanged("Color");
            }
        }

        public string XAxis
        {
            get { return xAxis; }
            set
            { 
                // Assigning the current text does nothing, so re-selecting an axis does not
                // rebuild the series. A new value must pass TestAxisString before it replaces the
                // old one.
                if (value.CompareTo(xAxis) != 0)
                {
                    if (!TestAxisString(value))
                        throw new ArgumentException("wrong axis description");
                    xAxis = value;
                    UpdateDataOnX();
                }
            }
        }

        public string YAxis { 
            get { return yAxis; } 
            set 
            {
                // Same rule as XAxis: only a changed, valid descriptor rebuilds the y series.
                if (value.CompareTo(yAxis) != 0)
                {
                    if (!TestAxisString(value))
                        throw new ArgumentException("wrong axis description");
                    yAxis = value;
                    UpdateDataOnY();
                }
            }
        }

        /// <summary>
        /// These setters raise no PropertyChanged, so a bound view is not told about these changes.
        /// </summary>
        public double LineThickness { get { return lineThickness; } set { lineThickness = value; } }
        public bool Dashed { get { return dashed; } set { dashed = value; } }
        public bool Visible { get { return visible; } set { visible = value; } }
        public List<double> Xvalues { get { return xvalues; } set { xvalues = value; } }
        public List<double> Yvalues { get { return yvalues; } set { yvalues = value; } }
        public List<LoadingStep> Steps { get { return steps; } set { steps = value; } }

        public GraphLine(string name, Color color, string xAxis, string yAxis, bool dashed, double lineThickness)
        {
            this.name = name;
            this.color = color;
            this.dashed = dashed;
            this.lineThickness = lineThickness;
            this.visible = true;

            if (!TestAxisString(xAxis) || !TestAxisString(yAxis))
                throw new ArgumentException("wrong axis description(s)");

            this.xAxis = xAxis;
            this.yAxis = yAxis;

            this.xvalues = new List<double>();
            this.yvalues = new List<double>();
            // Seeds the origin point; no step is recorded for it.
            xvalues.Add(0); yvalues.Add(0);

            this.steps = new List<LoadingStep>();
        }

        /// <summary>
        /// Copies style and axes into new lists, so adding points to the copy leaves the original
        /// unchanged. Both lists still refer to the same LoadingStep objects. The name gets the
        /// suffix _copy, and the axes are taken without validation.
        /// </summary>
        public GraphLine(GraphLine lineToCopy)
        {
            this.name = lineToCopy.Name + "_copy";
            this.color = lineToCopy.Color;
            this.dashed = lineToCopy.Dashed;
            this.lineThickness = lineToCopy.LineThickness;
            this.visible = lineToCopy.Visible;
            this.xAxis = lineToCopy.XAxis;
            this.yAxis = lineToCopy.YAxis;

            this.xvalues = new List<double>(lineToCopy.Xvalues);
            this.yvalues = new List<double>(lineToCopy.Yvalues);
            this.steps = new List<LoadingStep>(lineToCopy.Steps);
        }


        private bool TestAxisString(string axisString) 
        {
            // Requires "--" as the first two characters and a slash somewhere after them. For
            // example, "--A/b" passes, while "A/b" and "--Ab" do not.
            return ( ( axisString.Substring(0,2) == "--" ) && 
                     ( axisString.Substring(2, axisString.Length - 2).Contains("/") ) );
        }

        /*========================================================*/
        /*                   Data retrieval                       */
        /*========================================================*/

        public void AddPoint(double x, double y)
        {
            xvalues.Add(x);
            yvalues.Add(y);
        }

        public void DeleteLastPoint()
        {
            // Removes from both series together so they stay the same length.
            xvalues.RemoveAt(xvalues.Count - 1);
            yvalues.RemoveAt(yvalues.Count - 1);
        }

        public double xAt(int index)
        {
            if (index < 0 || index >= xvalues.Count)
                throw new ArgumentOutOfRangeException("Index out of range");

            return xvalues.ElementAt(index);
        }

        public double yAt(int index)
        {
            if (index < 0 || index >= yvalues.Count)
                throw new ArgumentOutOfRangeException("Index out of range");

            return yvalues.ElementAt(index);
        }

        /*========================================================*/
        /*                   Drawing preparation                  */
        /*========================================================*/

        public ChartPrimitive GetDrawingLine(int maxIndex)
        {
            ChartPrimitive cp = new ChartPrimitive();

            cp.Color = this.color;
            cp.Label = this.name;
            cp.Dashed = this.Dashed;
            cp.LineThickness = this.LineThickness;

            maxIndex += 2; // 0,0 pair is 2 extra indexes

            // maxIndex is shifted by 2 and clamped to the shorter list. With maxIndex 1 and 3
            // values per list, 1+2=3 points are drawn; with maxIndex 5 the same lists still give
            // 3.
            if ( maxIndex > Math.Min(xvalues.Count, yvalues.Count))
                maxIndex = Math.Min(xvalues.Count, yvalues.Count);

            for (int i = 0; i < maxIndex; i++)
            {
                cp.AddPoint(xvalues.ElementAt(i), yvalues.ElementAt(i));
            }
            return cp;

        }

        public void AddPointFromStep(LoadingStep step)
        {
            // Only solved steps have result data to read from.
            if (!step.Solved)
                throw new ArgumentException("Cannot load point data from an unsolved step");

            if (xAxis.Contains("--")) // New data type
            {
                // The split is at the last slash. For "--A/b/c", lastindex is 5, giving data set
                // "A/b" (Substring(2, 3)) and item "c".
                int lastindex = xAxis.LastIndexOf("/");
                string dataDesc = xAxis.Substring(2, lastindex - 2);
                string itemDesc = xAxis.Substring(lastindex + 1, xAxis.Length - lastindex - 1);

                MaterialDataItem mdi = step.GetDataItem(dataDesc, itemDesc);
                // A missing or non-numeric item adds 0 rather than nothing, keeping x and y the
                // same length.
                if (mdi != null && mdi.IsNumeric) 
                    xvalues.Add(mdi.NumericalValue);
                else
                    xvalues.Add(0);
            }
            else // Old data type
            {
                throw new ArgumentException("Old data system on axis x");
            }

            if (yAxis.Contains("--")) // New data type
            {
                int lastindex = yAxis.LastIndexOf("/");
                string dataDesc = yAxis.Substring(2, lastindex - 2);
                string itemDesc = yAxis.Substring(lastindex + 1, yAxis.Length - lastindex - 1);

                MaterialDataItem mdi = step.GetDataItem(dataDesc, itemDesc);
                if (mdi != null && mdi.IsNumeric)
                    yvalues.Add(mdi.NumericalValue);
                else
                    yvalues.Add(0);
            }
            else // Old data type
            {
                throw new ArgumentException("Old data system on axis y");
            }
            // The step is kept so a later axis change can rebuild both series from it.
            steps.Add(step);
        }

        /// <summary>
        /// Removes the origin as well, whereas the axis rebuilds put a leading 0 back.
        /// </summary>
        public void ClearPoints()
        {
            xvalues.Clear();
            yvalues.Clear();
            steps.Clear();
        }

        /// <summary>
        /// Rebuilds x from scratch: the origin 0, then one value per stored step in step order,
        /// with 0 for a missing or non-numeric item.
        /// </summary>
        private void UpdateDataOnX()
        {
            xvalues.Clear();
            xvalues.Add(0);

            if (xAxis.Contains("--")) // New data type
            {
                int lastindex = xAxis.LastIndexOf("/");
                string dataDesc = xAxis.Substring(2, lastindex - 2);
                string itemDesc = xAxis.Substring(lastindex + 1, xAxis.Length - lastindex - 1);

                foreach (LoadingStep step in steps)
                {
                    MaterialDataItem mdi = step.GetDataItem(dataDesc, itemDesc);
                    if (mdi != null && mdi.IsNumeric) xvalues.Add(mdi.NumericalValue);
                    else xvalues.Add(0);
                }
            }
            else // Old data type
            {
                // Descriptors without "--" take the single digit at position 3 as a component
                // index. They read the step's strain results when the text contains "eps" and its
                // stress results otherwise, so "eps2" reads EpsilonResults[2].
                int index = Convert.ToInt32(xAxis.Substring(3, 1));
                
                foreach (LoadingStep step in steps)
                {
                    xvalues.Add( xAxis.Contains("eps") ? step.EpsilonResults[index] : step.SigmaResults[index]);
                }
            }
        }

        /// <summary>
        /// Mirror of UpdateDataOnX for the y series.
        /// </summary>
        private void UpdateDataOnY()
        {

            yvalues.Clear();
            yvalues.Add(0);

            if (yAxis.Contains("--")) // New data type
            {
                int lastindex = yAxis.LastIndexOf("/");
                string dataDesc = yAxis.Substring(2, lastindex - 2);
                string itemDesc = yAxis.Substring(lastindex + 1, yAxis.Length - lastindex - 1);

                foreach (LoadingStep step in steps)
                {
                    MaterialDataItem mdi = step.GetDataItem(dataDesc, itemDesc);
                    if (mdi != null && mdi.IsNumeric) yvalues.Add(mdi.NumericalValue);
                    else yvalues.Add(0);
                }
            }
            else // Old data type
            {
                int index = Convert.ToInt32(yAxis.Substring(3, 1));

                foreach (LoadingStep step in steps)
                {
                    yvalues.Add(yAxis.Contains("eps") ? step.EpsilonResults[index] : step.SigmaResults[index]);
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            // The handler is copied before the null check, so a subscriber leaving between the
            // check and the call cannot cause a call through null.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
