/*
 * Holds an ordered list of loading steps for one material and computes them in order through an
 * AtenaWrapper, adding a point to each graph line for every step that succeeds. Two indices tie
 * the state together: lastStepSolvedIndex marks how far computation has got (-1 for none), and
 * currentStepSelectedIndex marks the step shown in the window. UpdateCurrentStep copies the
 * window's edited increments into a step before each move or run, and UpdateWindowToCurrentStep
 * copies step data back out afterwards. AnalyzeBatch turns batch text into material, functions and
 * steps with a word-by-word state machine, and GenerateBatch writes them back in the same keyword
 * format.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Xaml;

namespace NewMaterialDriver
{
  public partial class ApplicationLogic
  {
    /// <summary>
    /// Keywords recognised in batch text. The *_KEY constants below are positions in this array, so
    /// reordering it changes both parsing and GenerateBatch. IsKeyword checks against every entry,
    /// so ID, NAME and TYPE also end a run of material details.
    /// </summary>
    public static readonly string[] KEYWORDS =
    {
      "MATERIAL",
      "IDEALIZATION",
      "NUM_COMPONENTS",
      "FIXED_STRAINS",
      "LOADING",
      ";",
      "CRACK_BAND",
      "FUNCTION_DEFINITION",
      "ID",
      "NAME",
      "TYPE"
    };

    public static readonly string STEP_HEADER = "Step no.";

    public static readonly int MATERIAL_KEY = 0;
    public static readonly int IDEALIZATION_KEY = 1;
    public static readonly int NUM_COMPONENTS_KEY = 2;
    public static readonly int FIXED_STRAINS_KEY = 3;
    public static readonly int LOADING_KEY = 4;
    public static readonly int SEMICOLON_KEY = 5;
    public static readonly int CRACK_BAND_KEY = 6;
    public static readonly int FUNCTION_KEY = 7;
    public static readonly int FUNCTION_ID_KEY = 8;
    public static readonly int FUNCTION_NAME_KEY = 9;
    public static readonly int FUNCTION_TYPE_KEY = 10;

    /// <summary>
    /// Each value equals the number of stress and strain components, and casting to int gives the
    /// vector size used throughout as probSize. No member has the value 5, so AnalyzeBatch rejects
    /// NUM_COMPONENTS 5 through Enum.IsDefined.
    /// </summary>
    public enum ProblemType
    {
      ONE_D = 1,
      TWO_D_INTERFACE = 2,
      PLANE_STRESS = 3,
      PLANE_STRAIN = 4,
      THREE_D = 6,
    };

    /// <summary>
    /// Set to AtenaWrapper.DEFAULT_PROBLEM_TYPE for the starting material and by NUM_COMPONENTS
    /// while a batch is parsed. New steps take their vector size from it.
    /// </summary>
    private ProblemType problemType;
    private MainWindow window;
    private string batchFileName;
    private string batchFileAddress;
    private List<LoadingStep> stepSequence;
    /// <summary>
    /// Index into stepSequence of the step whose results the window shows.
    /// </summary>
    private int currentStepSelectedIndex;
    /// <summary>
    /// Index of the last computed step, or -1 when none is. Computation runs in order, and the next
    /// one starts at this value plus one.
    /// </summary>
    private int lastStepSolvedIndex;
    private List<GraphLine> lines;
    /// <summary>
    /// Result rows shown in the window when the displayed step is unsolved.
    /// </summary>
    private List<MaterialData> uncomputedResultData;
    /// <summary>
    /// Null while no material is loaded. Reset clears it, as does InitTask when functions or
    /// material fail.
    /// </summary>
    AtenaWrapper wrapper;
    private Random random;

    public enum StepCreationOptions
    {
      EMPTY,
      DEFAULT,
      COPY_CURRENT,
      COPY_SELECTED,
    };

    public List<GraphLine> Lines
    {
      get { return lines; }
      set { this.lines = value; }
    }

    public int LastStepSolvedIndex
    {
      get { return this.lastStepSolvedIndex; }
    }

    public int CurrentStepSelectedIndex
    {
      get { return this.currentStepSelectedIndex; }
    }

    public List<MaterialData> UncomputedResultData
    {
      get { return uncomputedResultData; }
      set { uncomputedResultData = value; }
    }

    public AtenaWrapper Wrapper
    {
      get { return wrapper; }
      set { wrapper = value; }
    }


    public String BatchFileAddress
    {
      get { return batchFileAddress; }
      set { batchFileAddress = value; }
    }

    /// <summary>
    /// Graph lines exist before the material is created. CreateStartingMaterial must run before
    /// CreateBasicStep because it sets problemType, which fixes the new step's vector size. Step
    /// and material data are not copied into the window here; FinalizeInit does that.
    /// </summary>
    public ApplicationLogic(MainWindow window)
    {
      this.window = window;
      stepSequence = new List<LoadingStep>();
      lines = new List<GraphLine>();
      uncomputedResultData = new List<MaterialData>();
      CreateStartingGraphLines();
      random = new Random();
      CreateStartingMaterial();
			CreateBasicStep();
      currentStepSelectedIndex = 0;
      lastStepSolvedIndex = -1;
    }

    public void FinalizeInit()
    {
      this.UpdateWindowToCurrentStep();
      this.UpdateWindowToNewMaterial();
    }


    /// <summary>
    /// Builds the default step. Components from index 1 up are stress-controlled, index 0 keeps
    /// what LoadingStep's constructor gives it, and its strain increment is 0.001. The step is
    /// appended without moving the selection.
    /// </summary>
    private void CreateBasicStep()
    {
      if (stepSequence == null) { stepSequence = new List<LoadingStep>(); }
      LoadingStep newStep = new LoadingStep((
        int)this.problemType);

      for (int u = 1; u < newStep.SizeOfVector; u++)
      {
        newStep.FixedStrains[u] = false;
      }
      newStep.EpsilonIncrements[0] = 0.001;
      this.stepSequence.Add(newStep);
    }

    /// <summary>
    /// Appends numberOfSteps copies of one base step, each made with the LoadingStep copy
    /// constructor; zero or a negative count adds nothing but still refreshes the window. EMPTY and
    /// DEFAULT build a fresh base of the current problem size, COPY_CURRENT copies the selected
    /// step, and the remaining option copies baseStepIndex, which must lie in 0 to Count-1. The
    /// selection doesn't move.
    /// </summary>
    public void AddSteps(int numberOfSteps, StepCreationOptions option,
      int baseStepIndex = 0)
    {
      LoadingStep baseStep;
      if (option == StepCreationOptions.EMPTY) {
        baseStep = new LoadingStep((int)this.problemType);
      }
      else if (option == StepCreationOptions.COPY_CURRENT) {
        baseStep = this.stepSequence.ElementAt(this.currentStepSelectedIndex);
      }
      else if (option == StepCreationOptions.DEFAULT) {
        baseStep = new LoadingStep((int)this.problemType);

        for (int u = 1; u < baseStep.SizeOfVector; u++)
        {
          baseStep.FixedStrains[u] = false;
        }
        baseStep.EpsilonIncrements[0] = 0.001;
      }
      else {
        if (baseStepIndex < 0 || baseStepIndex >= this.stepSequence.Count)
        {
          throw new IndexOutOfRangeException("Base step index "+baseStepIndex+
            " is out of bounds (1 to "+this.stepSequence.Count+")!");
        }

        baseStep = this.stepSequence.ElementAt(baseStepIndex);
      }

      for (int i = 0; i < numberOfSteps; i++)
      {
        LoadingStep newStep = new LoadingStep(baseStep);
        this.stepSequence.Add(newStep);
      }

      this.UpdateWindowToCurrentStep();
    }

    public bool IsTangentStiffToBeUsed()
    {
      // Reads the setting from the window's DataState on each call rather than keeping a copy.
      return this.window.DataState.TangentStiff;
    }

    /// <summary>
    /// Drops the material and all steps. With a batch file loaded, the file is read again from
    /// disk, so material, functions and steps come back as the file now stands. Otherwise the
    /// default material and one default step are rebuilt, and the graph restarts from the origin.
    /// </summary>
    public void Reset()
    {
      this.wrapper = null;

      stepSequence.Clear();
      this.lastStepSolvedIndex = -1;

      if (this.batchFileAddress != null)
      {
        this.RunBatchFile(this.batchFileAddress);
      }
      else
      {
        this.ClearResultsFromLines();
        this.CreateStartingMaterial();
        this.CreateBasicStep();
        this.currentStepSelectedIndex = 0;
        this.UpdateWindowToCurrentStep();
        this.UpdateWindowToNewMaterial();
      }
    }

    /// <summary>
    /// After Reset, replaces whatever steps came back with a single default step, so a batch file's
    /// material survives but its loading does not.
    /// </summary>
    public void CleanSteps()
    {
      this.Reset();
      this.stepSequence.Clear();
      this.CreateBasicStep();
      this.currentStepSelectedIndex = 0;
      this.lastStepSolvedIndex = -1;
      this.UpdateWindowToCurrentStep();
    }


    public int GetProblemSize()
    {
      return (int)this.problemType;
    }

    /// <summary>
    /// A new material makes earlier results meaningless. Every solved step is reset, the graph
    /// restarts from the origin, and computation starts again from step 0.
    /// </summary>
    public void SetWrapper(AtenaWrapper newWrapper)
    {
      this.wrapper = newWrapper;
      this.UnsolveAllSteps();
      this.ClearResultsFromLines();
      this.lastStepSolvedIndex = -1;
      this.UpdateWindowToCurrentStep();
      this.UpdateWindowToNewMaterial();
    }



    /// <summary>
    /// Only steps marked solved are touched. Their result arrays become zero-filled arrays of the
    /// step's vector size.
    /// </summary>
    private void UnsolveAllSteps()
    {
      foreach (LoadingStep lStep in this.stepSequence)
      {
        if (lStep.Solved)
        {
          lStep.Solved = false;
          lStep.ResultData = new List<MaterialData>();
          lStep.SigmaResults = new double[lStep.SizeOfVector];
          lStep.EpsilonResults = new double[lStep.SizeOfVector];
        }
      }
    }

    /// <summary>
    /// Each line is left with a single point at (0, 0), so the next computed step's point connects
    /// to the origin.
    /// </summary>
    private void ClearResultsFromLines()
    {
      foreach (GraphLine gLine in this.lines)
      {
        gLine.ClearPoints();
        gLine.AddPoint(0, 0);
      }
    }

    /// <summary>
    /// Throws ArgumentException while lastStepSolvedIndex is -1; callers check AreAnyStepsSolved or
    /// that index first.
    /// </summary>
    public LoadingStep GetLastSolvedStep()
    {
      if (this.lastStepSolvedIndex == -1)
      {
        throw new ArgumentException("no steps solved as of yet");
      }

      return this.stepSequence.ElementAt(this.lastStepSolvedIndex);
    }

    public bool AreAnyStepsSolved()
    {
      return this.lastStepSolvedIndex >= 0;
    }

    /// <summary>
    /// Starts from the default problem type before InitTask, so the material and the next default
    /// step agree on size. On failure the window warns and wrapper stays null, which makes
    /// ComputeStep return an error until another material is set.
    /// </summary>
    private void CreateStartingMaterial()
    {
      this.problemType = AtenaWrapper.DEFAULT_PROBLEM_TYPE;
			string result = this.InitTask(AtenaWrapper.DEFAULT_MATERIAL_NAME, AtenaWrapper.DEFAULT_MATERIAL_DETAILS);
			if (result != "OK")
			{
				window.ShowWarning("Creation of a default material has failed:\n\n" + result);
				this.wrapper = null;
			}
		}



    /// <summary>
    /// Creates one line per component pair, in the order xx, yy, zz, xy, yz, xz, each with its own
    /// colour and axis labels. ClearResultsFromLines and ComputeStep walk this list.
    /// </summary>
    private void CreateStartingGraphLines()
    {
      GraphLine newLine = new GraphLine(
        "xxEps - xxSig",
        System.Windows.Media.Color.FromRgb(255, 0, 0),
        "--Engineering Strain/eps_xx",
        "--Stress/sigma_xx",
        false, 1.5);
      this.lines.Add(newLine);

      newLine = new GraphLine(
        "yyEps - yySig",
        System.Windows.Media.Color.FromRgb(0, 255, 0),
        "--Engineering Strain/eps_yy",
        "--Stress/sigma_yy",
        false, 1.5);
      this.lines.Add(newLine);

      newLine = new GraphLine(
        "zzEps - zzSig",
        System.Windows.Media.Color.FromRgb(0, 0, 255),
        "--Engineering Strain/eps_zz",
        "--Stress/sigma_zz",
        false, 1.5);
      this.lines.Add(newLine);

      newLine = new GraphLine(
        "xyEps - xySig",
        System.Windows.Media.Color.FromRgb(255, 0, 255),
        "--Engineering Strain/gamma_xy",
        "--Stress/tau_xy",
        false, 1.5);
      this.lines.Add(newLine);

      newLine = new GraphLine(
        "yzEps - yzSig",
        System.Windows.Media.Color.FromRgb(255, 255, 0),
        "--Engineering Strain/gamma_yz",
        "--Stress/tau_yz",
        false, 1.5);
      this.lines.Add(newLine);

      newLine = new GraphLine(
        "xzEps - xzSig",
        System.Windows.Media.Color.FromRgb(0, 255, 255),
        "--Engineering Strain/gamma_xz",
        "--Stress/tau_xz",
        false, 1.5);
      this.lines.Add(newLine);
    }

    /// <summary>
    /// Edits in the window are saved into their step before the selection changes. An out-of-range
    /// index shows an error and keeps the old selection, but the window is still refreshed.
    /// </summary>
    public void MoveToStep(int stepIndex)
    {
      this.UpdateCurrentStep();
      if (stepIndex < 0 || stepIndex > this.stepSequence.Count - 1)
      {
        window.ShowError("Out of range");
      }
      else
      {
        this.currentStepSelectedIndex = stepIndex;
      }
      this.UpdateWindowToCurrentStep();
    }

    public void MoveToNextStep()
    {
      if (this.currentStepSelectedIndex < this.stepSequence.Count - 1)
      {
        MoveToStep(this.currentStepSelectedIndex + 1);
      }
    }

    public void MoveToPreviousStep()
    {
      if (this.currentStepSelectedIndex > 0)
      {
        MoveToStep(this.currentStepSelectedIndex - 1);
      }
    }


    public void MoveToLastStep()
    {
      if (this.currentStepSelectedIndex != this.stepSequence.Count - 1)
      {
        MoveToStep(this.stepSequence.Count - 1);
      }
    }


    /// <summary>
    /// While nothing is solved, lastStepSolvedIndex is -1, and MoveToStep reports that as out of
    /// range.
    /// </summary>
    public void MoveToLastSolvedStep()
    {
      if (this.currentStepSelectedIndex != this.lastStepSolvedIndex)
      {
        MoveToStep(this.lastStepSolvedIndex);
      }
    }

    /// <summary>
    /// The displayed file name is whatever follows the last backslash, e.g. dir\run.txt gives
    /// run.txt, or the whole address when there is no backslash. A read failure leaves the current
    /// steps alone and adds a default step only if the list is empty. Whether parsing then succeeds
    /// or fails, the method ends with at least one step, the first one selected and nothing solved.
    /// </summary>
    public void RunBatchFile(string address)
    {
      this.batchFileAddress = address;
      int lastIndex = this.batchFileAddress.LastIndexOf("\\");
      if (lastIndex >= 0 && lastIndex < this.batchFileAddress.Length)
      {
        this.batchFileName = batchFileAddress.Substring(lastIndex + 1);
      }
      else
      {
        this.batchFileName = this.batchFileAddress;
      }

      String text = "";
      try
      {
        text = File.ReadAllText(address);

      }
      catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
      {
        window.ShowError("File could not be read: " +
          ex.Message);
        if (this.stepSequence.Count == 0)
        {
          CreateBasicStep();
          this.currentStepSelectedIndex = 0;
          this.UpdateWindowToCurrentStep();
        }
        return;
      }
      String result = this.AnalyzeBatch(text);

      // An OK result comes from InitTask, which leaves a non-null wrapper behind, so its name and
      // details can be read here.
      if (result == "OK")
      {
        window.UpdateBatchAndMaterialDetails(this.batchFileName,
          this.wrapper.MaterialName, this.wrapper.MaterialDetails);

        if (this.stepSequence == null || this.stepSequence.Count == 0)
        {
          CreateBasicStep();
        }
        this.currentStepSelectedIndex = 0;
        this.lastStepSolvedIndex = -1;
        this.UpdateWindowToCurrentStep();

        window.RedrawGraph();
      }
      else
      {
        // After a syntax error, the steps parsed before it remain.
        if (this.stepSequence.Count == 0)
        {
          CreateBasicStep();
        }
        this.currentStepSelectedIndex = 0;
        this.lastStepSolvedIndex = -1;
        this.UpdateWindowToCurrentStep();
        window.ShowError(result);
      }
    }

    /// <summary>
    /// Computes only the step after the last solved one. When that was the final step, a copy is
    /// appended so an unsolved step follows the solved ones; both window-sync methods read index
    /// lastStepSolvedIndex + 1 when increments are frozen. Example: with 3 steps, solving index 2
    /// appends a fourth.
    /// </summary>
    public void RunOneStep()
    {
      UpdateCurrentStep();

      int stepToCompute = this.lastStepSolvedIndex + 1;

      var currentStep = this.stepSequence.ElementAt(stepToCompute);

      string result = ComputeStep(currentStep);

      if (result == "OK")
      {
        if (stepToCompute >= this.stepSequence.Count - 1)
        {
          LoadingStep newStep = new LoadingStep(currentStep);
          this.stepSequence.Add(newStep);
        }

        this.lastStepSolvedIndex = stepToCompute;
        this.currentStepSelectedIndex = this.lastStepSolvedIndex;
        UpdateWindowToCurrentStep();

        //graph redraw
        window.RedrawGraph();
      }
      else
      {
        // Step numbers in messages are one-based, hence the + 1.
        window.ShowError(
          "Failure computing step no. " +
          (stepToCompute + 1) + ":\n" + result);
      }
    }

    /// <summary>
    /// Computes from the first unsolved step to the end and stops at the first failure.
    /// lastStepSolvedIndex advances only past steps that returned OK.
    /// </summary>
    public void RunAllSteps()
    {
      UpdateCurrentStep();
      for (int i = this.lastStepSolvedIndex + 1; i < this.stepSequence.Count; i++)
      {
        string result = this.ComputeStep(this.stepSequence.ElementAt(i));

        if (result != "OK")
        {
          // At a failure, lastStepSolvedIndex equals i - 1, so adding 2 gives the one-based number
          // of step i.
          window.ShowError(
            "Failure computing step no. " +
            (this.lastStepSolvedIndex + 2) + ":\n" +
            result);
          break;
        }

        this.lastStepSolvedIndex = i;
      }

      // If every step got solved, a copy of the last one is appended so an unsolved step stays at
      // the end, as in RunOneStep.
      if (this.lastStepSolvedIndex >= this.stepSequence.Count - 1)
      {
        LoadingStep newStep = new LoadingStep(this.stepSequence.ElementAt(this.lastStepSolvedIndex));
        this.stepSequence.Add(newStep);
      }

      // With nothing solved, the selection stays where it was.
      if (this.lastStepSolvedIndex >= 0)
      {
        this.currentStepSelectedIndex = this.lastStepSolvedIndex;
      }

      this.UpdateWindowToCurrentStep();
    }

    /// <summary>
    /// Increments and results can come from different steps. With FreezeIncrements on, the inputs
    /// show the first unsolved step (lastStepSolvedIndex + 1) while the results show the selected
    /// step. Each input shows the strain increment when that component's strain is fixed, and the
    /// stress increment otherwise.
    /// </summary>
    public void UpdateWindowToCurrentStep()
    {
      MainWindowDataState dState = this.window.DataState;

      dState.NumberOfSteps = this.stepSequence.Count;

      dState.LastStepSolved = this.lastStepSolvedIndex;
      dState.CurrentStepSelected = this.currentStepSelectedIndex;
      dState.CurrentStepInTextBox = this.currentStepSelectedIndex;

      int displayedResultsIndex =
        dState.FreezeIncrements ?
        this.lastStepSolvedIndex + 1 :
        this.currentStepSelectedIndex;

      var currentStepInIncrements =
        this.stepSequence.ElementAt(displayedResultsIndex);
      var currentStepInResults =
        this.stepSequence.ElementAt(this.currentStepSelectedIndex);

      dState.ProblemType = this.problemType;
      int probSize = (int)this.problemType;

      dState.XxEps = currentStepInIncrements.FixedStrains[0];
      dState.XxIncrement = dState.XxEps ?
        currentStepInIncrements.EpsilonIncrements[0] :
        currentStepInIncrements.SigmaIncrements[0];
      dState.XxEpsResult = currentStepInResults.EpsilonResults[0];
      dState.XxSigResult = currentStepInResults.SigmaResults[0];


      // Component order depends on problem size. Size 3 puts xy at index 2; sizes 4 and 6 put zz
      // at 2 and xy at 3; size 6 adds yz at 4 and xz at 5. Window fields for components the size
      // lacks keep their previous values.
      if (probSize > 1)
      {
        dState.YyEps = currentStepInIncrements.FixedStrains[1];
        dState.YyIncrement = dState.YyEps ?
          currentStepInIncrements.EpsilonIncrements[1] :
          currentStepInIncrements.SigmaIncrements[1];
        dState.YyEpsResult = currentStepInResults.EpsilonResults[1];
        dState.YySigResult = currentStepInResults.SigmaResults[1];
      }

      if (probSize == 3)
      {
        dState.XyEps = currentStepInIncrements.FixedStrains[2];
        dState.XyIncrement = dState.XyEps ?
          currentStepInIncrements.EpsilonIncrements[2] :
          currentStepInIncrements.SigmaIncrements[2];
        dState.XyEpsResult = currentStepInResults.EpsilonResults[2];
        dState.XySigResult = currentStepInResults.SigmaResults[2];
      }
      else if (probSize > 3)
      {
        dState.ZzEps = currentStepInIncrements.FixedStrains[2];
        dState.ZzIncrement = dState.ZzEps ?
          currentStepInIncrements.EpsilonIncrements[2] :
          currentStepInIncrements.SigmaIncrements[2];
        dState.ZzEpsResult = currentStepInResults.EpsilonResults[2];
        dState.ZzSigResult = currentStepInResults.SigmaResults[2];
        dState.XyEps = currentStepInIncrements.FixedStrains[3];
        dState.XyIncrement = dState.XyEps ?
          currentStepInIncrements.EpsilonIncrements[3] :
          currentStepInIncrements.SigmaIncrements[3];
        dState.XyEpsResult = currentStepInResults.EpsilonResults[3];
        dState.XySigResult = currentStepInResults.SigmaResults[3];
      }

      if (probSize > 5)
      {
        dState.YzEps = currentStepInIncrements.FixedStrains[4];
        dState.XzEps = currentStepInIncrements.FixedStrains[5];
        dState.YzIncrement = dState.YzEps ?
          currentStepInIncrements.EpsilonIncrements[4] :
          currentStepInIncrements.SigmaIncrements[4];
        dState.XzIncrement = dState.XzEps ?
          currentStepInIncrements.EpsilonIncrements[5] :
          currentStepInIncrements.SigmaIncrements[5];
        dState.YzEpsResult = currentStepInResults.EpsilonResults[4];
        dState.XzEpsResult = currentStepInResults.EpsilonResults[5];
        dState.YzSigResult = currentStepInResults.SigmaResults[4];
        dState.XzSigResult = currentStepInResults.SigmaResults[5];
      }

      // Unsolved steps show the shared uncomputedResultData instead of their own rows.
      dState.StepUnsolved = !currentStepInResults.Solved;
      if (currentStepInResults.Solved)
      {
        dState.ResultData = currentStepInResults.ResultData;
      }
      else
      {
        dState.ResultData = this.uncomputedResultData;
      }

      window.RefreshDataView();
      window.RedrawGraph();
    }



    /// <summary>
    /// With no material loaded, both values become null.
    /// </summary>
    private void UpdateWindowToNewMaterial()
    {
      window.DataState.CurrentMaterialDetails = wrapper?.MaterialDetails;
      window.DataState.CurrentMaterialName = wrapper?.MaterialName;
    }


    /// <summary>
    /// Mirror of UpdateWindowToCurrentStep: writes the window's inputs into the same step the
    /// increment inputs came from, using the same component order. A solved step is left as it is.
    /// Slots the problem size doesn't use are passed as 0 and false because the arrays are new.
    /// </summary>
    public void UpdateCurrentStep()
    {
      MainWindowDataState dState = window.DataState;
      int updatedStepIndex =
        dState.FreezeIncrements ?
        this.lastStepSolvedIndex + 1 :
        this.currentStepSelectedIndex;

      var updatedStep = this.stepSequence.ElementAt(updatedStepIndex);
      if (updatedStep.Solved) { return; }

      bool[] newFixedStrains = new bool[updatedStep.SizeOfVector];
      double[] newIncrements = new double[updatedStep.SizeOfVector];
      int probSize = (int)this.problemType;

      newFixedStrains[0] = dState.XxEps;
      newIncrements[0] = dState.XxIncrement;

      if (probSize > 1)
      {
        newFixedStrains[1] = dState.YyEps;
        newIncrements[1] = dState.YyIncrement;
      }

      if (probSize == 3)
      {
        newFixedStrains[2] = dState.XyEps;
        newIncrements[2] = dState.XyIncrement;
      }
      else if (probSize > 3)
      {
        newFixedStrains[2] = dState.ZzEps;
        newIncrements[2] = dState.ZzIncrement;
        newFixedStrains[3] = dState.XyEps;
        newIncrements[3] = dState.XyIncrement;
      }

      if (probSize > 5)
      {
        newFixedStrains[4] = dState.YzEps;
        newFixedStrains[5] = dState.XzEps;
        newIncrements[4] = dState.YzIncrement;
        newIncrements[5] = dState.XzIncrement;
      }

      updatedStep.Change(newIncrements, newFixedStrains);
    }


    /// <summary>
    /// Returns the wrapper's status string, OK on success. When no material is loaded it returns an
    /// error text without computing.
    /// </summary>
    private string ComputeStep(LoadingStep step)
    {
      if (this.wrapper == null)
      {
        return "Task not initialized";
      }

      // the repair applies to this computation only: the step keeps its loading
      double[] sigmaIncrements = step.SigmaIncrements;
      // With error handling on and a previous step solved, each stress increment is reduced by
      // that step's SigmaErrors entry times StressRepairFactor; e.g. increment 1.0, error 0.2 and
      // factor 0.5 send 0.9. The clone keeps the step's own array untouched.
      if (this.lastStepSolvedIndex != -1 && window.DataState.ErrorHandling)
      {
        step.SigmaIncrements = (double[])sigmaIncrements.Clone();
        for (int i = 0; i < step.SigmaIncrements.Length; i++)
        {
          step.SigmaIncrements[i] -=
            this.GetLastSolvedStep().SigmaErrors[i] *
            window.DataState.StressRepairFactor;
        }
      }

      string returnValue = this.wrapper.ComputeStep(step);
      step.SigmaIncrements = sigmaIncrements;

      // Only a successful step adds a point to every graph line.
      if (returnValue == "OK")
      {
        foreach (GraphLine gLine in this.lines)
        {
          gLine.AddPointFromStep(step);
        }
      }

      return returnValue;
    }

    /// <summary>
    /// Without a batch file, the default is NMDResultFile.txt in the Personal folder. Otherwise
    /// _results.txt is appended after the batch file's own extension, so run.txt becomes
    /// run.txt_results.txt.
    /// </summary>
    public String GetExportFileDefaultAddress()
    {
      if (this.batchFileAddress == null)
      {
        return Environment.GetFolderPath(Environment.SpecialFolder.Personal)
          + Path.DirectorySeparatorChar + "NMDResultFile.txt";
      }
      else
      {
        return this.batchFileAddress + "_results.txt";
      }
    }

    /// <summary>
    /// GenerateBatch throws InvalidOperationException when no material is loaded. That exception
    /// and an IOException from writing are reported in the window; other exceptions pass to the
    /// caller.
    /// </summary>
    public void SaveBatch(String fileAddress)
    {
      String batchText = "";
      try
      {
        batchText = this.GenerateBatch();
      }
      catch (InvalidOperationException ex)
      {
        window.ShowError("Generating batch file failed with the following error:\n\n" +
          ex.ToString());
        return;
      }

      try
      {
        File.WriteAllText(fileAddress, batchText);
        window.ShowInfo("File " + fileAddress + " was successfully generated.");
      }
      catch (IOException ex)
      {
        window.ShowError("File could not be saved: \n\n" + ex.Message);
      }
    }


    /// <summary>
    /// The text is built by GenerateExportString from the column specifications and flags. Only an
    /// IOException from writing is caught and reported.
    /// </summary>
    public void ExportTxt(String fileAddress, List<string> columnSpecs,
      bool showStepNumbers, bool includeMaterialInfo)
    {
      String exportText = this.GenerateExportString(columnSpecs, showStepNumbers, includeMaterialInfo);
      try
      {
        File.WriteAllText(fileAddress, exportText);
        window.ShowInfo("File " + fileAddress + " was successfully generated.");
      }
      catch (IOException ex)
      {
        window.ShowError("File could not be saved: \n\n" + ex.Message);
      }
    }

    /// <summary>
    /// Used at the start of a batch parse so the new file's steps replace the old ones.
    /// </summary>
    private void ClearStepsAndLines()
    {
      this.stepSequence.Clear();
      this.ClearResultsFromLines();
    }


    /// <summary>
    /// Writes the state in the format AnalyzeBatch reads: quoted material name, detail words,
    /// optional IDEALIZATION on the same line as NUM_COMPONENTS, optional CRACK_BAND, one FUNCTION
    /// line each, then the steps. Numbers use en-US formatting, so the decimal point is a dot,
    /// which the parser's first attempt accepts. No closing semicolon is written; the parser also
    /// stops when the words run out.
    /// </summary>
    private String GenerateBatch()
    {
      if (this.wrapper == null)
      {
        throw new InvalidOperationException("No material loaded, no batch can be saved");
      }

      String batch = "";
      //1st line
      batch += KEYWORDS[MATERIAL_KEY] + " \"" + this.wrapper.MaterialName + "\"\n";
      //material params
      batch += this.wrapper.MaterialDetails + "\n";
      //idealization
      if (this.wrapper.IdealizationSet)
      {
        batch += KEYWORDS[IDEALIZATION_KEY] +
          " " + this.wrapper.Idealization + " ";
      }
      //number of components
      batch += KEYWORDS[NUM_COMPONENTS_KEY] + " " + (int)this.problemType + "\n";
      // A crack band value of zero or less is not written, matching InitTask, which ignores such
      // values.
      if (this.wrapper.CrackBandValue > 0)
      {
        batch += KEYWORDS[CRACK_BAND_KEY] + " " +
          this.wrapper.CrackBandValue.ToString(new CultureInfo("en-US")) + "\n";
      }

      foreach (Function function in this.wrapper.Functions)
      {
        batch += KEYWORDS[FUNCTION_KEY] + " ";
        batch += KEYWORDS[FUNCTION_ID_KEY] + " " + function.Id + " " +
          KEYWORDS[FUNCTION_NAME_KEY] + " \"" + function.Name + "\"";
        batch += " " + KEYWORDS[FUNCTION_TYPE_KEY] + " \"" + function.Type + "\"";
        batch += " " + function.Details;
        batch += "\n";
      }


      //loading steps

      bool[] previouslyLoaded = new bool[6];
      // A FIXED_STRAINS line followed by LOADING is written before the first step, and again
      // whenever a step's mask differs from the one before; e.g. mask 1 0 0 gives FIXED_STRAINS 1
      // 0 0, then LOADING.
      for (int i = 0; i < this.stepSequence.Count; i++)
      {
        //fixed strains
        if (i == 0 || !(previouslyLoaded.SequenceEqual(
          this.stepSequence.ElementAt(i).FixedStrains)))
        {
          previouslyLoaded =
            this.stepSequence.ElementAt(i).FixedStrains;
          batch += KEYWORDS[FIXED_STRAINS_KEY];
          foreach (bool b in previouslyLoaded)
          {
            batch += " " + (b ? 1 : 0);
          }
          batch += "\n" + KEYWORDS[LOADING_KEY] + "\n";
        }

        //loading
        double[] eps = this.stepSequence.ElementAt(i).EpsilonIncrements;
        double[] sig = this.stepSequence.ElementAt(i).SigmaIncrements;

        // For each component, the strain increment is written when its strain is fixed and the
        // stress increment otherwise. A step with mask 1 0 0, strain 0.001 and zero stresses
        // becomes 0.001, 0 and 0, each preceded by four spaces.
        for (int j = 0; j < eps.Length; j++)
        {

          String valueLoaded = (previouslyLoaded[j]
            ? eps[j] : sig[j]).ToString(new CultureInfo("en-US"));

          batch += "    " + valueLoaded;
        }
        batch += "\n";
      }
      return batch;
    }

    /// <summary>
    /// Creates a fresh wrapper and configures it in order: idealization when not negative,
    /// functions, material, then crack band when positive. If functions or material fail, wrapper
    /// is set to null and the wrapper's message is returned.
    /// </summary>
    private String InitTask(String materialName, String materialDetails,
      List<Function> functions, bool fatigueFlag, int idealization,
      double crackBandValue)
    {
			this.wrapper = new AtenaWrapper(this);

      if (idealization>=0) {
        this.wrapper.SetIdealization(idealization);
      }

      string createResult = this.wrapper.CreateAtenaFunctions(functions);
      if (createResult != "OK") {
        this.wrapper = null;
        return createResult;
      }

      createResult = this.wrapper.CreateAtenaMaterial(materialName, materialDetails);
			if (createResult != "OK")
			{
        this.wrapper = null;
        return createResult;
			}

      if (crackBandValue>0)
      {
        this.wrapper.SetCrackBandValue(crackBandValue);
      }

			return "OK";
		}

    /// <summary>
    /// Default set-up for a material without a batch file: no functions, idealization 0, and crack
    /// band -1 so none is set.
    /// </summary>
    private String InitTask(String materialName, String materialDetails)
    {
      bool fatigueFlag = materialName.Contains("Fatigue") ||
        materialName.Contains("fatigue");
      return this.InitTask(materialName, materialDetails,
        new List<Function>(), fatigueFlag, 0, -1);
    }

    /// <summary>
    /// A word matches when CompareTo returns 0 against any entry of KEYWORDS.
    /// </summary>
    private bool IsKeyword(String word)
    {
      bool ret = false;
      foreach (String key in KEYWORDS)
      {
        if (word.CompareTo(key) == 0)
        {
          ret = true;
          break;
        }
      }
      return ret;
    }

    /// <summary>
    /// Parses batch text word by word, with flag as the state. State -1 expects a keyword; 1 and 2
    /// read the material name and details; 3 the idealization; 4 the component count; 5 the
    /// fixed-strain flags; 6 the crack band; 7 the loading values; 8 to 12 a function's ID, NAME,
    /// TYPE and details. Stepping i back re-reads a word in another state. Returns the first error
    /// text found, or InitTask's result once the words run out or a semicolon is met; words after
    /// the semicolon are ignored.
    /// </summary>
    private String AnalyzeBatch(String batch)
    {
      String materialName = "";
      String materialDetails = "";
      int numberOfComponents = -1;
      int idealization = -1;
      bool fatigueFlag = false;

      List<Function> functionList = new List<Function>();
      int currentFunctionId = 0;
      string currentFunctionName = "";
      string currentFunctionType = "";
      string currentFunctionDetails = "";

      // The default mask has six entries, so with NUM_COMPONENTS 6 loading may start without a
      // FIXED_STRAINS line. For other sizes, the length check before the first value demands one.
      bool[] previouslyLoaded = new bool[] { true, false, false, false, false, false };
      int numberOfSet = 0;
      // -1 means no CRACK_BAND was given; InitTask sets only positive values.
      double crackBandValue = -1;


      // Steps and graph lines are cleared before any word is checked, so a failed parse leaves
      // only the steps read before the error.
      this.ClearStepsAndLines();
      int pos = 0;
      double[] loadingValues = new double[1];

      //                                   MATERIAL- IDEAL  NUM   FIX   LOAD  ;  CRACK-BAND
      //                                   ; FUNCT ; ID; NAME; TYPE; DET ... 
      // words are separated by spaces and line ends; a quoted name is one word, its spaces included
      string[] words = Regex.Matches(batch, "\"[^\"\n\r]*\"|[^ \n\r]+").Cast<Match>().Select(m => m.Value).ToArray();
      int flag = -1;
      for (int i = 0; i < words.Length; i++)
      {
        string word = words[i];
        if (flag == -1)
        {
          if (word.CompareTo(KEYWORDS[MATERIAL_KEY]) == 0) { flag = 1; }
          else if (word.CompareTo(KEYWORDS[IDEALIZATION_KEY]) == 0) { flag = 3; }
          else if (word.CompareTo(KEYWORDS[NUM_COMPONENTS_KEY]) == 0) { flag = 4; }
          else if (word.CompareTo(KEYWORDS[FIXED_STRAINS_KEY]) == 0) { flag = 5; }
          else if (word.CompareTo(KEYWORDS[CRACK_BAND_KEY]) == 0) { flag = 6; }
          else if (word.CompareTo(KEYWORDS[LOADING_KEY]) == 0) { flag = 7; }
          else if (word.CompareTo(KEYWORDS[SEMICOLON_KEY]) == 0) { break; }
          else if (word.CompareTo(KEYWORDS[FUNCTION_KEY]) == 0) { flag = 8; }
          else
          {
            return "File syntax error - keyword expected and " + word + " encountered";
          }
        }
        else if (flag == 1)
        {
          // Drops the first and last characters, the quotes, so "Concrete 1" gives Concrete 1.
          materialName = word.Substring(1, word.Length - 2);
          fatigueFlag = materialName.Contains("Fatigue")
            || materialName.Contains("fatigue");
          flag = 2;
        }
        else if (flag == 2)
        {
          // Every non-keyword word after the name is a detail, joined with a trailing space. The
          // first keyword is handed back to state -1 to be read again.
          if (IsKeyword(word))
          {
            //not a detail when it's a keyword
            flag = -1;
            i--;
          }
          else
          {
            materialDetails = materialDetails + word + " ";
            flag = 2;
          }
        }
        else if (flag == 3)
        {
          if (!Int32.TryParse(word, out idealization))
          {
            return "File syntax error - Idealization value " + word + " cannot be parsed";
          }
          flag = -1;
        }
        else if (flag == 4)
        {
          if (!Int32.TryParse(word, out numberOfComponents))
          {
            return "File syntax error - Number of components " + word + " cannot be parsed";
          }
          // problemType changes as soon as the count is read, even if a later word fails.
          if (!Enum.IsDefined(typeof(ProblemType), numberOfComponents))
          {
            return "Error - " + numberOfComponents +
              " components are not supported";
          }
          this.problemType = (ProblemType)numberOfComponents;
          flag = -1;
        }
        else if (flag == 5)
        {
          // NUM_COMPONENTS must come first, and exactly that many integers are taken, nonzero
          // meaning fixed strain; e.g. with 3 components, 1 0 0 fixes only xx.
          if (numberOfSet >= numberOfComponents || numberOfComponents <= 0)
          {
            return "File syntax error - number of fixed strains values does not check out";
          }

          // A new array for each FIXED_STRAINS line means masks already handed to earlier steps
          // are not overwritten.
          if (numberOfSet == 0)
          {
            previouslyLoaded = new bool[numberOfComponents];
          }

          int wordAsInt;
          if (!Int32.TryParse(word, out wordAsInt))
          {
            return "File syntax error - Fixed strain value " + word + " cannot be parsed";
          }
          bool wordAsBool = wordAsInt != 0;
          previouslyLoaded[numberOfSet] = wordAsBool;
          numberOfSet++;
          // After the last flag, the counter returns to 0 and parsing goes back to expecting a
          // keyword.
          flag = (numberOfSet < numberOfComponents) ? 5 : -1;
          numberOfSet = (numberOfSet < numberOfComponents) ? numberOfSet : 0;
        }
        else if (flag == 6)
        {
          // Parsed as en-US without thousands separators, so a comma makes the value fail instead
          // of being read as grouping.
          if (!Double.TryParse(word,
            System.Globalization.NumberStyles.Number & ~System.Globalization.NumberStyles.AllowThousands,
            new System.Globalization.CultureInfo("en-US"),
            out crackBandValue))
          {

            return "File syntax error - Crack Band Value " + word + " cannot be parsed";
          }

          flag = -1;
        }
        else if (flag == 7)
        {
          // A keyword is allowed only between steps; inside a step it is an error.
          if (IsKeyword(word))
          {
            if (pos == 0)
            {
              flag = -1;
              i--;
            }
            else
            {
              return "File syntax error - Keyword " + word + " in the middle of loading step";
            }
          }
          else
          {
            if (pos == 0)
            {
              // Before the first value of each step, the component count and a mask of the same
              // length must be known. A new values array for each step keeps earlier steps' values
              // intact.
              if (numberOfComponents <= 0 || previouslyLoaded.Length != numberOfComponents)
              {
                return "File syntax error - number of components and fixed strains must precede loading";
              }
              loadingValues = new double[numberOfComponents];
            }

            // Tries four readings in turn: en-US plain decimals, en-US with exponents such as
            // 1.5E-3, then two cs-CZ forms, where a comma is the decimal separator, so 0,5 reads
            // as 0.5.
            bool successfulLoading = Double.TryParse(word,
              System.Globalization.NumberStyles.Number & ~System.Globalization.NumberStyles.AllowThousands,
              new System.Globalization.CultureInfo("en-US"),
              out loadingValues[pos]);

            if (!successfulLoading)
            {
              successfulLoading = Double.TryParse(word,
                System.Globalization.NumberStyles.Float,
                new System.Globalization.CultureInfo("en-US"),
                out loadingValues[pos]);
            }

            if (!successfulLoading)
            {
              successfulLoading = Double.TryParse(word,
              System.Globalization.NumberStyles.Number,
              new System.Globalization.CultureInfo("cs-CZ"),
              out loadingValues[pos]);
            }

            if (!successfulLoading)
            {
              successfulLoading = Double.TryParse(word,
                System.Globalization.NumberStyles.Float,
                new System.Globalization.CultureInfo("cs-CZ"),
                out loadingValues[pos]);
            }

            if (!successfulLoading)
            {
              return "File syntax error - Loading value " + word + " cannot be parsed";
            }

            pos++;

            // Every numberOfComponents values form one step with the current mask. Values left
            // over when the words run out form no step.
            if (pos >= numberOfComponents)
            {
              pos = 0;
              LoadingStep newStep = new LoadingStep(loadingValues, previouslyLoaded);
              this.stepSequence.Add(newStep);
            }
          } //if not keyword

        }
        else if (flag == 8)
        {
          // ID, NAME and TYPE each switch to a state that reads the next word. Any other keyword
          // ends the function, adds it to the list and is re-read in state -1; any other word
          // starts the details. Only the details are reset between functions, so an ID, name or
          // type not restated carries over, and a function is added only when some keyword follows
          // it.
          if (word.CompareTo(KEYWORDS[FUNCTION_ID_KEY]) == 0) { flag = 9; }
          else if (word.CompareTo(KEYWORDS[FUNCTION_NAME_KEY]) == 0) { flag = 10; }
          else if (word.CompareTo(KEYWORDS[FUNCTION_TYPE_KEY]) == 0) { flag = 11; }
          else if (IsKeyword(word))
          {
            Function newFunction = new Function(currentFunctionId,
              currentFunctionName, currentFunctionType, currentFunctionDetails);

            functionList.Add(newFunction);
            currentFunctionDetails = "";
            i--;
            flag = -1;
          }
          else
          {
            i--;
            flag = 12;
          }
        }
        else if (flag == 9)
        {
          int idNum = -1;

          // The id must be an integer in en-US number format.
          if (!Int32.TryParse(word,
            System.Globalization.NumberStyles.Number,
            new System.Globalization.CultureInfo("en-US"),
            out idNum))
          {

            return "File syntax error - Function id value " + word + " cannot be parsed";
          }
          currentFunctionId = idNum;
          flag = 8;
        }
        else if (flag == 10)
        {
          // Name and type are quoted words; the quotes are dropped as for the material name.
          currentFunctionName = word.Substring(1, word.Length - 2);
          flag = 8;
        }
        else if (flag == 11)
        {
          currentFunctionType = word.Substring(1, word.Length - 2);
          flag = 8;
        }
        else if (flag == 12)
        {
          // Details run until a keyword, which is handed back to state 8, so ID, NAME, TYPE or the
          // end of the function can follow.
          if (IsKeyword(word))
          {
            //not a detail when it's a keyword
            flag = 8;
            i--;
          }
          else
          {
            currentFunctionDetails = currentFunctionDetails + word + " ";
            flag = 12;
          }
        }
        else
        {
          // Not reachable with the states set above.
          return "Internal file loading error";
        }
      }

      // The material and functions are created only after the whole text has parsed without error.
      // A failure here comes back as the wrapper's message.
      return InitTask(materialName, materialDetails, functionList,
        fatigueFlag, idealization, crackBandValue);
    }
  }
}
