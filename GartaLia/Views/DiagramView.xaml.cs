/*
 * Draws an X/Y chart of two chosen monitor quantities into the main view model's DiagramData.
 * Refresh does nothing until both xSelection and ySelection hold non-default pairs. It then asks
 * GraphBusinessLogic to build the series from MonitorMap, and after that calls FlipAxis, so
 * flipping and scaling act on whatever that generation left in DiagramData.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using LiveCharts;
using LiveCharts.Configurations;
using LiveCharts.Defaults;
using GartaLia.CommonModels;
using GartaLia.Enums;
using GartaLia.Impl;
using GartaLia.ViewModels;

namespace GartaLia.Views
{
    /// <summary>
    /// Interaction logic for DiagramView.xaml
    /// </summary>
    public partial class DiagramView
    {
        public KeyValuePair<string, string> xSelection;
        public KeyValuePair<string, string> ySelection;
        
        public DiagramView()
        {
            InitializeComponent();
        }

        public void Refresh(bool disableAnimation = true)
        {
            var project = DataContext as MainViewModel;
            // A default pair has a null key and a null value, so if either axis is still unset the
            // whole refresh is skipped.
            if (!default(KeyValuePair<string, string>).Equals(xSelection) && !default(KeyValuePair<string, string>).Equals(ySelection))
            {
                project.DiagramData.DisableAnimations = disableAnimation; 
                GraphBusinessLogic.GenerateXyGraphView(
                    project.MonitorMap,
                    xSelection,
                    ySelection,
                    project.DiagramData);
                FlipAxis(project.DiagramData, project.DiagramData.FlipAxisX, project.DiagramData.FlipAxisY);
            }
        }

        /// <summary>
        /// A flip mirrors the range by negating and swapping the bounds. For example, MinX=2 and
        /// MaxX=10 become MinX=-10 and MaxX=-2. It works from the current values, so calling it
        /// twice in a row restores the range.
        /// </summary>
        public void FlipAxis(DiagramDataModel graphData, bool flipX, bool flipY)
        {
            if (flipX)
            {
                var minX = -graphData.MinX;
                graphData.MinX = -graphData.MaxX;
                graphData.MaxX = minX;
            }

            if (flipY)
            {
                var minY = -graphData.MinY;
                graphData.MinY = -graphData.MaxY;
                graphData.MaxY = minY;
            }
            
            // The formatters and the point mapper read XFactor and YFactor each time they run, so
            // labels and plotted points both show the values scaled by those factors.
            graphData.XFormatter = value => (graphData.XFactor * value).ToString("G3");
            graphData.YFormatter = value => (graphData.YFactor * value).ToString("G3");
            graphData.XySeries.Configuration = Mappers.Xy<ObservablePoint>()
                .X(p => graphData.XFactor * p.X)
                .Y(p => graphData.YFactor * p.Y);
        }
    }
}
