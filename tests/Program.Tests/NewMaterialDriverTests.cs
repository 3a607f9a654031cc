using System;
using System.Collections.Generic;
using CalvoZa;
using NewMaterialDriver;
using Xunit;

namespace Program.Tests
{
    /// <summary>What of New Material Driver runs without WPF: its steps and the material point they drive.</summary>
    public class NewMaterialDriverTests
    {
        [Fact]
        public void StepSplitsIncrementsAndCopiesIndependently()
        {
            var step = new LoadingStep(6);
            Assert.All(step.FixedStrains, Assert.True);
            step.Change(new[] { 0.001, 5, 0, 0, 0, 0 }, new[] { true, false, false, false, false, false });
            Assert.Equal(new[] { 0.001, 0, 0, 0, 0, 0 }, step.EpsilonIncrements);
            Assert.Equal(new double[] { 0, 5, 0, 0, 0, 0 }, step.SigmaIncrements);

            var copy = new LoadingStep(step);
            copy.EpsilonIncrements[0] = 1;
            copy.FixedStrains[1] = true;
            Assert.Equal(0.001, step.EpsilonIncrements[0]);
            Assert.False(step.FixedStrains[1]);
            Assert.False(copy.Solved);

            Assert.Throws<ArgumentException>(() => step.Change(new double[3], new bool[6]));
            Assert.Throws<ArgumentException>(() => step.SetResults(new double[3], new double[6]));
        }

        [Fact]
        public void DefaultStepRunsOnDefaultMaterialAndGivesDataItems()
        {
            var step = new LoadingStep(6);
            for (int u = 1; u < step.SizeOfVector; u++)
                step.FixedStrains[u] = false;
            step.EpsilonIncrements[0] = 0.001;

            using (var driver = new MaterialDriverInterface((int)AtenaWrapper.DEFAULT_PROBLEM_TYPE))
            {
                Assert.True(driver.setMaterialData(AtenaWrapper.DEFAULT_MATERIAL_NAME, AtenaWrapper.DEFAULT_MATERIAL_DETAILS));
                Assert.True(driver.compute(step.FixedStrains, step.EpsilonIncrements, step.SigmaIncrements, 10000, 0));
                step.SetResults(driver.EpsIncrementResult, driver.SigIncrementResult);
                step.ResultData = new List<MaterialData>();
                for (int i = 0; i < driver.DataItemLabels.Length; i++)
                {
                    var data = new MaterialData(driver.DataItemLabels[i]);
                    for (int j = 0; j < driver.DataLabels[i].Length; j++)
                        data.Values.Add(new MaterialDataItem(driver.DataLabels[i][j], driver.DataValues[i][j], driver.DataTypes[i][j]));
                    step.ResultData.Add(data);
                }
            }
            Assert.Equal(30.0, step.GetDataItem("Stress", "sigma_xx").NumericalValue, 9);
            Assert.Equal(-0.0002, step.GetDataItem("Engineering Strain", "eps_zz").NumericalValue, 12);
            Assert.Equal(0.0, step.SigmaResults[1], 9);
            Assert.Null(step.GetDataItem("Stress", "sigma_1"));
            Assert.True(double.IsNaN(new MaterialDataItem("state", "cracked", false).NumericalValue));
        }
    }
}
