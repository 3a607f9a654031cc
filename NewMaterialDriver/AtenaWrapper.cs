/*
 * Drives one material-model session through the atenaInterface object. A material is defined with
 * CreateAtenaMaterial and load functions with CreateAtenaFunctions, an idealization and a crack
 * band value can be pushed in, and ComputeStep then solves one LoadingStep at a time. The
 * interface is created lazily from logic.GetProblemSize() by whichever of SetIdealization,
 * CreateAtenaMaterial or CreateAtenaFunctions runs first. SetCrackBandValue and ComputeStep use it
 * as it stands, so one of those three must run before them. The String-returning operations report
 * success as "OK" and failure as the interface's ErrorMsg or an exception message. After a
 * successful material creation or step, the interface's labelled result tables are copied into
 * MaterialData lists that the graphs read.
 */
using CalvoZa;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NewMaterialDriver
{
    public class AtenaWrapper
    {
        public static readonly String DEFAULT_MATERIAL_NAME = "CC3DElastIsotropic";
        public static readonly String DEFAULT_MATERIAL_DETAILS = "E 30000 mu 0.2 rho 0.0 al 0.0";
        public static readonly ApplicationLogic.ProblemType DEFAULT_PROBLEM_TYPE = 
            ApplicationLogic.ProblemType.THREE_D;

        /// <summary>
        /// Created on first need with the problem size from logic. Material, functions,
        /// idealization, crack band value and every step computation are all sent to this same
        /// instance.
        /// </summary>
        private MaterialDriverInterface atenaInterface;
        private String materialName;
        private String materialDetails;
        private double crackBandValue;
        private int idealization;
        /// <summary>
        /// False until SetIdealization runs; idealization reads 0 before that.
        /// </summary>
        private bool idealizationSet;

        private List<Function> functions;
        private ApplicationLogic logic;

        public String MaterialName
        {
            get { return materialName; }
        }

        public String MaterialDetails
        {
            get { return materialDetails; }
        }
        
        public double CrackBandValue
        {
            get { return crackBandValue; }
        }

        public int Idealization
        {
            get { return idealization; }
        }

        public bool IdealizationSet
        {
            get { return idealizationSet; }
        }

        public List<Function> Functions
        {
            get { return functions; }
        }
        
        public AtenaWrapper(ApplicationLogic logic)
        {
            this.logic = logic;
            functions = new List<Function>();
            idealizationSet = false;
        }

        /// <summary>
        /// Records the value locally and forwards it to the interface, creating the interface first
        /// if needed.
        /// </summary>
        public void SetIdealization(int idealization)
        {
            this.idealization = idealization;
            idealizationSet = true;

            if (atenaInterface == null) atenaInterface = new MaterialDriverInterface(logic.GetProblemSize());
            atenaInterface.Idealization = idealization;
        }

        public String CreateAtenaMaterial(String materialName, String materialDetails)
        {
            this.materialName = materialName;
            this.materialDetails = materialDetails;
            if (atenaInterface == null) atenaInterface = new MaterialDriverInterface(logic.GetProblemSize());

            bool creationResult = atenaInterface.setMaterialData(this.materialName, this.materialDetails);

            // Only on success are the interface's data tables stored as
            // logic.UncomputedResultData, which lets graph axes be offered before any step is
            // solved. A failure leaves the previous value in place.
            if (creationResult) logic.UncomputedResultData = RetrieveDataFromInterface();
    
            if (creationResult) return "OK";
            else return atenaInterface.ErrorMsg;
        }

        public String CreateAtenaFunctions(List<Function> functions)
        {
            // The list is stored even when adding fails part-way.
            this.functions = functions;
            if (atenaInterface == null) atenaInterface = new MaterialDriverInterface(logic.GetProblemSize());
            String retVal = "OK";

            // Stops at the first function the interface rejects and returns its ErrorMsg.
            // Functions before it in the list have already been passed to the interface.
            foreach (Function func in functions)
            {
                if (!atenaInterface.addFunction(func.Id, func.Name, func.Type, func.Details))
                {
                    retVal = atenaInterface.ErrorMsg;
                    break;
                }
            }
            
            return retVal;
        }

        public void SetCrackBandValue(double crackBandValue)
        {
            this.crackBandValue = crackBandValue;
            // Unlike the methods above, this does not create the interface, so it must already
            // exist.
            atenaInterface.setCrackBandValue(crackBandValue);
        }

        public String ComputeStep(LoadingStep step)
        {
            // Sends the step's fixed-strain flags and both increment vectors, an iteration cap,
            // and the tangent-stiffness choice as the integer 1 or 0. On failure the step stays
            // unsolved and the interface's message is returned.
            if (!atenaInterface.compute(step.FixedStrains,
                                        step.EpsilonIncrements,
                                        step.SigmaIncrements,
                                        10000, // max iterations
                                        ((logic.IsTangentStiffToBeUsed())?1:0)
                ))
            {
                return atenaInterface.ErrorMsg;
            }
            

            double[] sigmaIncrements = atenaInterface.SigIncrementResult;
            double[] sigmaErrs = atenaInterface.LastStressError;
            double[] epsilonIncrements = atenaInterface.EpsIncrementResult;

            // The loop below indexes all three vectors up to SizeOfVector, and SetResults rejects
            // other lengths, so the mismatch is caught here first.
            if (sigmaIncrements.Length != epsilonIncrements.Length ||
                epsilonIncrements.Length != step.SizeOfVector)
            {
                return "Error - Mismatched result vectors returned from the core";
            }

            // The core returns increments, so the last solved step's totals are added component by
            // component to make this step's results cumulative. For example, a last sigma of 2.0
            // plus an increment of 0.5 gives 2.5. The first solved step keeps the raw increments.
            if (logic.AreAnyStepsSolved())
            {
                for (int i = 0; i < step.SizeOfVector; i++)
                {
                    sigmaIncrements[i] += logic.GetLastSolvedStep().SigmaResults[i];
                    epsilonIncrements[i] += logic.GetLastSolvedStep().EpsilonResults[i];
                }

            }
            step.SetResults(epsilonIncrements, sigmaIncrements);
            step.SigmaErrors = sigmaErrs;

            // RetrieveDataFromInterface throws ApplicationException on inconsistent tables.
            // Catching it keeps Solved false and turns the message into the return value, although
            // the results set above stay in the step.
            try
            {
                step.ResultData = RetrieveDataFromInterface();
                step.Solved = true;
            }
            catch (ApplicationException e)
            {
                return e.Message;
            }
            return "OK";
        }

        /// <summary>
        /// Retrieves the calculated results from the core after a computation
        /// </summary>
        /// <returns>List of MaterialData items of the results</returns>
        private List<MaterialData> RetrieveDataFromInterface()
        {
            List<MaterialData> dataReturn = new List<MaterialData>();

            // The arrays are parallel: entry i of the owner labels names one table, and row i of
            // the labels, values and type flags holds that table's items.
            String[] dataOwnerLabels = atenaInterface.DataItemLabels;
            bool[][] dataTypes = atenaInterface.DataTypes;
            String[][] dataLabels = atenaInterface.DataLabels;
            String[][] dataValues = atenaInterface.DataValues;

            // a bunch of checks
            if (dataOwnerLabels.Length != dataLabels.Length ||
                dataOwnerLabels.Length != dataValues.Length)
            {
                throw new ApplicationException("Data retrieval failed, array size mismatch");
            }

            // Each row's labels and values must have equal length. For example, owner labels [A],
            // labels [[x, y]] and values [[1, 2]] give one MaterialData named A with items x and
            // y, each built with its matching type flag.
            for (int i = 0; i < dataOwnerLabels.Length; i++)
            {
                if (dataLabels[i].Length != dataValues[i].Length)
                {
                    throw new ApplicationException("Data retrieval failed, inner array size mismatch at data no. "
                                                    + i);
                }

                MaterialData md = new MaterialData(dataOwnerLabels[i]);
                for (int j = 0; j < dataLabels[i].Length; j++)
                {
                    MaterialDataItem mdi = new MaterialDataItem(dataLabels[i][j], dataValues[i][j], dataTypes[i][j]);
                    md.Values.Add(mdi);
                }
                dataReturn.Add(md);
            }
            return dataReturn;
        }
    }
}
