/*
 * Drives a MaterialDriverInterface with an isotropic elastic material (E 30000, mu 0.2). It
 * applies mixed strain and stress increments, registers functions before and after the material is
 * set, and checks that another material name is refused. Each driver is disposed through using.
 */
using CalvoZa;
using Xunit;

namespace Program.Tests
{
    public class MaterialDriverTests
    {
        private const string Elastic = "CC3DElastIsotropic";
        private const string Details = "E 30000 mu 0.2 rho 0.0 al 0.0";

        [Fact]
        public void MixedIncrementsAreSolvedAndAccumulated()
        {
            using (var driver = new MaterialDriverInterface(6))
            {
                Assert.True(driver.setMaterialData(Elastic, Details));
                var fixedStrains = new[] { true, false, false, false, false, false };
                // Only component 0 is strain-controlled, so ε_xx = 0.001 is imposed and the rest
                // get zero stress increments: σ_xx = E·ε = 30000·0.001 = 30 and the lateral strain
                // is −mu·ε = −0.2·0.001 = −0.0002.
                Assert.True(driver.compute(fixedStrains, new[] { 0.001, 0, 0, 0, 0, 0 }, new double[6], 10000, 0));
                Assert.Equal(30.0, driver.SigIncrementResult[0], 9);
                Assert.Equal(-0.0002, driver.EpsIncrementResult[1], 12);
                Assert.Equal(0.0, driver.LastStressError[1], 9);
                // The shear stress increment 12.5 on component 3 gives an engineering strain of
                // τ/G, with G = E/(2(1+mu)) = 30000/2.4 = 12500, so 12.5/12500 = 0.001.
                Assert.True(driver.compute(fixedStrains, new[] { 0.001, 0, 0, 0, 0, 0 }, new double[] { 0, 0, 0, 12.5, 0, 0 }, 10000, 0));
                Assert.Equal(0.001, driver.EpsIncrementResult[3], 12);
                Assert.Equal(new[] { "Engineering Strain", "Stress" }, driver.DataItemLabels);
                Assert.Equal("tau_xz", driver.DataLabels[1][5]);
                // Results accumulate over steps: two steps of 30 each make σ_xx 60. It is parsed
                // with the invariant culture because DataValues holds strings.
                Assert.Equal(60.0, double.Parse(driver.DataValues[1][0], System.Globalization.CultureInfo.InvariantCulture), 9);
            }
        }

        [Fact]
        public void FunctionsStayInTheTaskWhenItsMaterialIsCreated()
        {
            using (var driver = new MaterialDriverInterface(3))
            {
                Assert.True(driver.addFunction(1, "soft", "CCMultiLinearFunction", "xvalues 0 1 yvalues 1 0"));
                Assert.True(driver.setMaterialData(Elastic, Details));
                // After setMaterialData a second function with the same id is refused, and
                // ErrorMsg names it.
                Assert.False(driver.addFunction(1, "soft", "CCMultiLinearFunction", "xvalues 0 1 yvalues 1 0"));
                Assert.Contains("soft", driver.ErrorMsg);
            }
        }

        [Fact]
        public void OtherMaterialIsRefusedByName()
        {
            using (var driver = new MaterialDriverInterface(6))
            {
                Assert.False(driver.setMaterialData("CC3DNonLinCementitious2", Details));
                Assert.Contains("CC3DNonLinCementitious2", driver.ErrorMsg);
                // Once setMaterialData has failed, compute refuses to run.
                Assert.False(driver.compute(new bool[6], new double[6], new double[6], 1, 0));
            }
        }
    }
}
