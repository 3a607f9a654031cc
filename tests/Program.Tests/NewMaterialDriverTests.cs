/*
 * Checks LoadingStep without any UI: every component starts strain-fixed, Change splits one
 * increment vector by the flags, the copy constructor duplicates the arrays, length mismatches
 * throw, and GetDataItem looks up result items by data and item name.
 */
using System;
using System.Collections.Generic;
using NewMaterialDriver;
using Xunit;

namespace Program.Tests
{
    /// <summary>What of New Material Driver runs without WPF: its steps.</summary>
    public class NewMaterialDriverTests
    {
        [Fact]
        public void StepSplitsIncrementsAndCopiesIndependently()
        {
            var step = new LoadingStep(6);
            Assert.All(step.FixedStrains, Assert.True);
            // A component flagged true takes its value as a strain increment and one flagged false
            // as a stress increment, so the 5 at index 1 goes to the stress increments and its
            // strain increment is 0.
            step.Change(new[] { 0.001, 5, 0, 0, 0, 0 }, new[] { true, false, false, false, false, false });
            Assert.Equal(new[] { 0.001, 0, 0, 0, 0, 0 }, step.EpsilonIncrements);
            Assert.Equal(new double[] { 0, 5, 0, 0, 0, 0 }, step.SigmaIncrements);

            // Changing the copy's arrays leaves the original alone, and a copy starts unsolved.
            var copy = new LoadingStep(step);
            copy.EpsilonIncrements[0] = 1;
            copy.FixedStrains[1] = true;
            Assert.Equal(0.001, step.EpsilonIncrements[0]);
            Assert.False(step.FixedStrains[1]);
            Assert.False(copy.Solved);

            // Arrays whose length (3) differs from the step's component count (6) are rejected.
            Assert.Throws<ArgumentException>(() => step.Change(new double[3], new bool[6]));
            Assert.Throws<ArgumentException>(() => step.SetResults(new double[3], new double[6]));

            var stress = new MaterialData("Stress");
            stress.Values.Add(new MaterialDataItem("sigma_xx", "30", true));
            step.ResultData = new List<MaterialData> { stress };
            Assert.Equal(30.0, step.GetDataItem("Stress", "sigma_xx").NumericalValue);
            // An item name missing from the named data gives null rather than an exception.
            Assert.Null(step.GetDataItem("Stress", "sigma_1"));
        }
    }
}
