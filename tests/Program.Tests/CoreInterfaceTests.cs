/*
 * Checks the core interface on small inputs: output monitors and their components, stress
 * integration on cut planes of a tiny native model, 1D evolutions of generated planes, the
 * settings state of PostProcess, and Execution running an input file with its events.
 * CreateBeamModel builds the native model through NativeCore pointers and wraps it in a
 * PostProcess. Each test disposes that PostProcess through using. The expected forces and moments
 * follow by hand from the eight loaded result points.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using AtenaStudio_CoreInterface;
using CalvoZa;
using Xunit;

namespace Program.Tests
{
    public class CoreInterfaceTests
    {
        [Fact]
        public void OutputMonitorKeepsValuesAndMasksNodeNumber()
        {
            // The name has three fields separated by '|', and its mask drops the middle one,
            // giving "LOAD|N". SetupNameMask returns null for names with two fields or with four
            // fields.
            var monitor = new OutputMonitor("LOAD|12|N");
            var component = new OutputMonitorComponent("F_x|3|kN", "MN", monitor);
            monitor.Components.Add(component);
            // A component with no values reports NaN as its last value.
            Assert.True(double.IsNaN(component.GetLastValue()));
            component.AddValue(1.5);
            component.AddValue(2.5);
            // Values added per step are kept apart from the plain values, so the last value stays
            // 2.5 and the per-step list holds only 7.
            component.AddValuePerStep(7);
            Assert.Equal(2.5, component.GetLastValue());
            Assert.Equal(new List<double> { 7 }, component.GetValuesPerStep());
            Assert.Equal("LOAD|N", monitor.NameMask);
            // The title joins the monitor's full name and the component's name with ": ".
            Assert.Equal("LOAD|12|N: F_x|3|kN", component.Title);
            Assert.Null(OutputMonitor.SetupNameMask("LOAD|12"));
            Assert.Null(OutputMonitor.SetupNameMask("A|1|2|3"));
        }

        /// <summary>Beam along x, 2 x 1 cross sections at x = 0, 1, 2, 3 under axial stress 10 and shear 2.</summary>
        private static unsafe PostProcess CreateBeamModel()
        {
            CCFEModel* model = NativeCore.CreateFEModel();
            for (int x = 0; x <= 3; x++)
            {
                // Two points at y = ±0.5, z = 0.25 per layer x, each with weight 1.0. Their stress
                // arrays hold 10 at index 0 and 2 at index 3, the axial and shear values the
                // integrals below come from.
                NativeCore.AddResultPoint(model, x, 0.5, 0.25, 1.0, new double[] { 10, 0, 0, 2, 0, 0 });
                NativeCore.AddResultPoint(model, x, -0.5, 0.25, 1.0, new double[] { 10, 0, 0, 2, 0, 0 });
            }
            // The zero-weight, zero-stress point at z = -2 adds nothing to any integral. It
            // stretches the model's z extent to -2..0.25 (2.25), which PlanesDeltaZ depends on.
            NativeCore.AddResultPoint(model, 0, 0, -2, 0.0, new double[6]);
            return new PostProcess(model);
        }

        [Fact]
        public void CutPlaneIntegratesForcesAndMoments()
        {
            using (PostProcess postProcess = CreateBeamModel())
            {
                PlaneAnnotation annotation;
                // Plane ID 1 sits at x = 1 with normal along x, so it cuts exactly the two points
                // of the x = 1 layer.
                Assert.True(postProcess.IntegrateStressOnCutPlane(new PlaneDefinition(1, 1, 0, 0, 1, 0, 0), out annotation));
                // Normal force is 2 points × 10 × 1.0 = 20, and ShearForceY is 2 × 2 × 1.0 = 4.
                // MomentZ is 0 because the axial forces at y = +0.5 and y = -0.5 cancel.
                Assert.Equal(20.0, annotation.NormalForce, 9);
                Assert.Equal(4.0, annotation.ShearForceY, 9);
                Assert.Equal(0.0, annotation.ShearForceZ, 9);
                // forces act at z = 0.25 above the plane's point: moment about the up axis from the shear, about y from the axial force
                Assert.Equal(5.0, Math.Abs(annotation.MomentY), 9);
                Assert.Equal(0.0, annotation.MomentZ, 9);
                // MomentX = y·Fz − z·Fy = 0 − 0.25 × 4 = −1, using the shear force of both points
                // at z = 0.25.
                Assert.Equal(-1.0, annotation.MomentX, 9);
            }
        }

        [Fact]
        public void Evolution1DInsertsReferencePlaneByDistance()
        {
            using (PostProcess postProcess = CreateBeamModel())
            {
                // The reference plane, ID 10 at x = 1.5, is placed among the generated planes by
                // its distance along x. This gives the order 0, 1, 10, 2, 3.
                var generator = new PlanesGenerator(new PlaneDefinition(10, 1.5, 0, 0, 1, 0, 0)) { IsEnabled = true, IsValid = true };
                for (int x = 0; x <= 3; x++)
                    generator.GeneratedPlanes.Add(new PlaneDefinition(x, x, 0, 0, 1, 0, 0));
                var evolution = new Planes1DEvolution(generator, postProcess);
                Assert.True(evolution.ComputePlaneAnnotations());
                Assert.Equal(new[] { 0, 1, 10, 2, 3 }, evolution.PlaneAnnotations.ConvertAll(a => a.Plane.ID));
                // The plane at x = 1.5 lies between the point layers and cuts no point, so its
                // normal force is 0. Index 3 holds plane 2 at x = 2, which carries the full 20.
                Assert.Equal(0.0, evolution.PlaneAnnotations[2].NormalForce, 9);
                Assert.Equal(20.0, evolution.PlaneAnnotations[3].NormalForce, 9);

                // The copy takes the source evolution's five annotations and six quantities
                // together with a copied generator.
                var copy = new Planes1DEvolution(evolution, new PlanesGenerator(generator, generator.ReferencePlane), postProcess);
                Assert.Equal(5, copy.PlaneAnnotations.Count);
                Assert.Equal(6, copy.Quantities.Count);

                var sorted = new List<PlaneDefinition>(generator.GeneratedPlanes);
                sorted.Reverse();
                // Sorting the reversed list brings plane 0, the one at x = 0, back to the front.
                sorted.Sort(new PlaneDefinitionComparer());
                Assert.Equal(0, sorted[0].ID);
            }
        }

        [Fact]
        public unsafe void PostProcessStateFollowsSettings()
        {
            using (PostProcess postProcess = CreateBeamModel())
            {
                // XSize is the x extent of the points, 0..3.
                Assert.Equal(3.0, postProcess.XSize, 9);
                postProcess.RelativePlanesDelta = 0.5;
                postProcess.UseRelativePlanesDelta = true;
                // With relative deltas on, each delta is 0.5 × extent: 0.5 × 3 = 1.5 in x, and 0.5
                // × 2.25 = 1.125 in z.
                Assert.Equal(1.5, postProcess.PlanesDeltaX, 9);
                Assert.Equal(1.125, postProcess.PlanesDeltaZ, 9);
                postProcess.UseRelativePlanesDelta = false;
                postProcess.AbsolutePlanesDeltaY = 0.2;
                // With relative deltas off, the absolute value is returned unchanged.
                Assert.Equal(0.2, postProcess.PlanesDeltaY);

                Assert.False(postProcess.AnyEnabledCutPlane);
                var plane = new PlaneDefinition(4, 1, 0, 0, 1, 0, 0);
                // The plane is registered by hand in the cut plane list, the annotation map, the
                // generator map and the 1D evolution map, which is all that selection and the
                // enabled check below look at.
                postProcess.GetCutPlanes().Add(plane);
                postProcess.GetCutPlaneAnnotations()[plane] = new PlaneAnnotation(plane) { IsEnabled = true };
                var generator = new PlanesGenerator(plane);
                postProcess.GetCutPlanesGenerators()[plane] = generator;
                postProcess.GetCutPlanes1DEvolutions()[generator] = new Planes1DEvolution(generator, postProcess) { IsEnabled = true };
                Assert.Null(postProcess.SelectedPlaneAnnotation);
                // Before selection no annotation resolves; selecting the plane makes PostProcess
                // find the generator stored under it.
                postProcess.SelectedPlane = plane;
                Assert.Same(generator, postProcess.SelectedPlanesGenerator);
                Assert.True(postProcess.AnyEnabledCutPlane);

                postProcess.CutPlaneAxisScale = 1.0;
                postProcess.UpdateCutPlanesFontSize();
                // With axis scale 1.0, the font size recomputed for this model comes out at 2.1.
                Assert.Equal(2.1, postProcess.CutPlanesFontSize, 9);

                // Color scale settings are kept per result type. Setting tensors to grayscale also
                // turns on TensorDrawIsoAreas and leaves scalars at Rainbow.
                Assert.True(postProcess.SetColorScaleSettings(new ColorScaleSettings(null, ColorScaleTypes.Grayscale, true, ResultType.TENSORS)));
                Assert.Equal(ColorScaleTypes.Grayscale, postProcess.GetColorScaleSettings(ResultType.TENSORS).ColorScaleType);
                Assert.True(postProcess.TensorDrawIsoAreas);
                Assert.Equal(ColorScaleTypes.Rainbow, postProcess.GetColorScaleSettings(ResultType.SCALARS).ColorScaleType);

                // Disables the annotation and the 1D evolution that were enabled above, reached
                // through the selected plane.
                postProcess.TurnOffResultsComputedOnlyInPostProcessor();
                Assert.False(postProcess.SelectedPlaneAnnotation.IsEnabled);
                Assert.False(postProcess.SelectedPlanes1DEvolution.IsEnabled);
            }
        }

        [Fact]
        public void ExecutionRunsInputWithEventsPauseAndResume()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            string inp = Path.Combine(dir, "task.inp");
            // Two STEP/SOLVE pairs, so the execution reports at least two locations and its last
            // step is 2.
            File.WriteAllLines(inp, new[] { "/* task */", "MATERIAL \"A\"", "STEP 1", "SOLVE", "STEP 2", "SOLVE" });
            var finished = new ManualResetEventSlim();
            var paused = new ManualResetEventSlim();
            var steps = new List<int>();
            var parameters = new ExecutionInpParameters { InpFile = inp };
            Execution execution = Execution.CreateNew(parameters);
            // The handler pauses from inside the first location event and then signals, so the run
            // stops after recording exactly one step.
            execution.LocationChanged += (s, e) => { steps.Add(e.Step); if (steps.Count == 1) { execution.Pause(); paused.Set(); } };
            execution.Finished += (s, e) => finished.Set();
            // Pausing before Start leaves the state at Init.
            execution.Pause();
            Assert.Equal(ExecutionState.Init, execution.State);
            execution.Start();
            Assert.True(paused.Wait(5000));
            // Gives the execution thread time to act on the pause after the handler returns,
            // before the state is checked.
            Thread.Sleep(100);
            Assert.Equal(ExecutionState.Paused, execution.State);
            Assert.Single(steps);
            execution.Resume();
            Assert.True(finished.Wait(5000));
            Assert.Equal(ExecutionState.Finished, execution.State);
            // When no output file is given, OutFile is filled in with the input path ending in
            // .out.
            Assert.Equal(Path.ChangeExtension(inp, ".out"), parameters.OutFile);
            Assert.Contains("STEP 2", File.ReadAllText(parameters.OutFile));
            Assert.Equal(2, steps[steps.Count - 1]);

            // Resets the event so that the second run's wait sees only that run's finish.
            finished.Reset();
            execution = Execution.CreateNew(new ExecutionInpParameters { InpFile = inp, OutFile = Path.Combine(dir, "b.out"), LogFile = Path.Combine(dir, "b.log"), ErrFile = Path.Combine(dir, "b.err") });
            execution.LocationChanged += (s, e) => execution.Stop(StopExecutionMethod.Immediately);
            execution.Finished += (s, e) => finished.Set();
            execution.Start();
            Assert.True(finished.Wait(5000));
            // An immediate stop is written to the given error file as a message containing
            // "stopped".
            Assert.Contains("stopped", File.ReadAllText(Path.Combine(dir, "b.err")));
            // Assert.Throws requires the exact type, so starting on a missing input must throw a
            // plain Exception.
            Assert.Throws<Exception>(() => Execution.CreateNew(new ExecutionInpParameters { InpFile = Path.Combine(dir, "none.inp") }).Start());
        }
    }
}
