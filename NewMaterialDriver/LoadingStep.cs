/*
 * Describes one load increment for a vector of components and, once computed, its results. Per
 * component, fixedStrains chooses whether the strain increment (true) or the stress increment
 * (false) is prescribed, and Change splits one input vector into those two arrays. After
 * AtenaWrapper.ComputeStep, EpsilonResults and SigmaResults hold running totals, ResultData holds
 * the labelled tables and Solved is true. GetDataItem serves graph lookups from ResultData.
 */
using System;
using System.Collections.Generic;


namespace NewMaterialDriver
{
    public class LoadingStep
    {

        private int sizeOfVector;
        private double[] epsilonIncrements;
        private double[] sigmaIncrements;
        private bool[] fixedStrains; // TRUE = epsIncrement wanted otherwise sigIncrement wanted
        private double[] sigmaResults;
        private double[] epsilonResults;
        private double[] sigmaErrors;
        /// <summary>
        /// Stays null until assigned from outside; GetDataItem iterates it.
        /// </summary>
        private List<MaterialData> resultData;
        private bool solved;

        public bool Solved { get { return solved; } set { solved = value; } }

        public double[] EpsilonIncrements
        {
            get { return epsilonIncrements; }
            set { epsilonIncrements = value; }
        }

        public double[] SigmaIncrements
        {
            get { return sigmaIncrements; }
            set { sigmaIncrements = value; }
        }

        public bool[] FixedStrains
        {
            get { return fixedStrains; }
            set { fixedStrains = value; }
        }
        
        public int SizeOfVector
        {
            get { return sizeOfVector; }
            set { sizeOfVector = value; }
        }

        public double[] SigmaResults
        {
            get { return sigmaResults; }
            set { sigmaResults = value; }
        }

        public double[] EpsilonResults 
        {
            get { return epsilonResults; }
            set { epsilonResults = value; }
        }

        public List<MaterialData> ResultData
        {
            get { return resultData; }
            set { resultData = value; }
        }

        public double[] SigmaErrors
        {
            get { return sigmaErrors; }
            set { sigmaErrors = value; }
        }

       
        /// <summary>
        /// Builds a step with every component strain-controlled and all increments zero.
        /// </summary>
        public LoadingStep(int sizeOfVector)
        {
            this.sizeOfVector = sizeOfVector;
            solved = false;
            double[] increments = new double[sizeOfVector];
            this.fixedStrains = new bool[sizeOfVector];
            for (int i = 0; i < sizeOfVector; i++) fixedStrains[i] = true;
            Change(increments, fixedStrains);
        }

        public LoadingStep(double[] increments, bool[] fixedStrains)
        {
            solved = false;
            Change(increments, fixedStrains);
        }

        /// <summary>
        /// Copies the input side only: increments and control flags go into new arrays, results
        /// start at zero, resultData is not taken and the copy is unsolved. This lets it be
        /// computed as a fresh step.
        /// </summary>
        public LoadingStep(LoadingStep anotherStep)
        {
            this.solved = false;

            this.sizeOfVector = anotherStep.SizeOfVector;
            this.sigmaIncrements = new double[sizeOfVector];
            Array.Copy(anotherStep.SigmaIncrements, this.sigmaIncrements, sizeOfVector);
            this.epsilonIncrements = new double[sizeOfVector];
            Array.Copy(anotherStep.EpsilonIncrements, this.epsilonIncrements, sizeOfVector);
            this.fixedStrains = new bool[sizeOfVector];
            Array.Copy(anotherStep.FixedStrains, this.fixedStrains, sizeOfVector);
            
            this.epsilonResults = new double[sizeOfVector];
            this.sigmaResults = new double[sizeOfVector];
            this.sigmaErrors = new double[sizeOfVector];
        }

        /*========================================================*/
        /*                   State loading                        */
        /*========================================================*/

        public void Change(double[] increments, bool[] fixedStrains)
        {
            if (increments.Length != fixedStrains.Length)
                throw new ArgumentException("size of vectors mismatched");

            // Results are reset to zeros whenever the input changes.
            this.sizeOfVector = increments.Length;
            this.epsilonIncrements = new double[sizeOfVector];
            this.sigmaIncrements = new double[sizeOfVector];
            this.epsilonResults = new double[sizeOfVector];
            this.sigmaResults = new double[sizeOfVector];

            // The caller's array is kept, not copied, so later changes to it change this step.
            this.fixedStrains = fixedStrains;
            for (int i = 0; i < sizeOfVector; i++)
            {
                // Each increment goes to exactly one array. For example, increments [0.001, 5]
                // with flags [true, false] give strain increments [0.001, 0] and stress increments
                // [0, 5].
                epsilonIncrements[i] = ((fixedStrains[i]) ? increments[i] : 0);
                sigmaIncrements[i] = ((!fixedStrains[i]) ? increments[i] : 0);
            }
        }

        public void SetResults(double[] epsilonResults, double[] sigmaResults)
        {
            // Both vectors must have SizeOfVector entries; they are stored as given.
            if (epsilonResults.Length != sizeOfVector ||
                sigmaResults.Length != sizeOfVector)
                    throw new ArgumentException("size of vectors mismatched"); 

            this.epsilonResults = epsilonResults;
            this.sigmaResults = sigmaResults;
        }

        /// <summary>
        /// Returns the first item named itemDesc within a MaterialData named dataDesc, searching
        /// data sets in order. Returns null when none matches, which GraphLine plots as 0.
        /// </summary>
        public MaterialDataItem GetDataItem(String dataDesc, String itemDesc)
        {
            foreach (MaterialData md in resultData)
            {
                if (md.Name == dataDesc)
                {
                    foreach (MaterialDataItem mdi in md.Values)
                    {
                        if (itemDesc == mdi.Name)
                            return mdi;
                    }
                }
            }
            return null;
        }
    }
}
