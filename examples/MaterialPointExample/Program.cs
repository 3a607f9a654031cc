/*
 * Configures a six-component driver with an isotropic elastic material and prints the first label
 * and value of the first two data entries after each compute call, then creates, post-processes
 * and releases a native model holding two result points.
 */
using System;
using AtenaStudio_CoreInterface;
using CalvoZa;

// Drives a material point through three uniaxial steps, then integrates the stress of a small model on a cut plane.
class Program
{
    static unsafe void Main()
    {
        using (var driver = new MaterialDriverInterface(6))
        {
            // If the material name or parameter string is rejected, ErrorMsg is printed and Main
            // returns before any native model is created.
            if (!driver.setMaterialData("CC3DElastIsotropic", "E 30000 mu 0.2 rho 0.0 al 0.0"))
            {
                Console.WriteLine(driver.ErrorMsg);
                return;
            }
            for (int step = 1; step <= 3; step++)
            {
                driver.compute(new[] { true, false, false, false, false, false }, new[] { 0.0005, 0, 0, 0, 0, 0 }, new double[6], 100, 0);
                Console.WriteLine("step {0}: {1} = {2}, {3} = {4}", step,
                    driver.DataLabels[0][0], driver.DataValues[0][0], driver.DataLabels[1][0], driver.DataValues[1][0]);
            }
        }

        CCFEModel* model = NativeCore.CreateFEModel();
        // The two points differ only in the sign of their second argument and of their first value
        // (10 and -10).
        NativeCore.AddResultPoint(model, 1, 0.5, 0, 1.0, new double[] { 10, 0, 0, 2, 0, 0 });
        NativeCore.AddResultPoint(model, 1, -0.5, 0, 1.0, new double[] { -10, 0, 0, 2, 0, 0 });
        using (var postProcess = new PostProcess(model))
        {
            PlaneAnnotation annotation;
            postProcess.IntegrateStressOnCutPlane(new PlaneDefinition(1, 1, 0, 0, 1, 0, 0), out annotation);
            Console.WriteLine("N = {0}, Vy = {1}, Mz = {2}", annotation.NormalForce, annotation.ShearForceY, annotation.MomentZ);
        }
        NativeCore.ReleaseFEModel(model);
    }
}
