/*
 * Holds the bindable state behind a main window that steps through a material calculation. For
 * each of six tensor components it keeps whether strain or stress is prescribed, the entered
 * increment and the computed stress and strain results, along with step-navigation flags and
 * solver options. Property setters raise PropertyChanged so WPF bindings refresh, and several
 * setters also recompute dependent flags. Setting FreezeIncrements calls back into the owning
 * window before and after the change, so the constructor must receive that window. Two value
 * converters turn a boolean into a green or red brush and trim a numeric string to six decimals
 * while keeping any exponent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Data;
using System.Windows;
using static NewMaterialDriver.ApplicationLogic;
using System.Globalization;
using System.Windows.Media;


namespace NewMaterialDriver
{
  /// <summary>
  /// Property-change notifications go through OnPropertyChanged; dependent properties are updated
  /// by assigning their public setters, which in turn raise their own notifications.
  /// </summary>
  public class MainWindowDataState : INotifyPropertyChanged
  {
    /// <summary>
    /// Owning window; only ForceUpdateStepToWindow and ForceUpdateWindowToStep use it, so a null
    /// window surfaces only when FreezeIncrements is set.
    /// </summary>
    MainWindow window;

    public MainWindowDataState(MainWindow window)
    {
      this.window = window;
      // ResultData starts as an empty list rather than null, so bindings and callers can enumerate
      // it before any result is assigned.
      resultData = new List<MaterialData>();
    }



    ApplicationLogic.ProblemType problemType;
    Visibility yyActive;
    Visibility zzActive;
    Visibility xyActive;
    Visibility yzActive;
    Visibility xzActive;
    string currentMaterialName;
    string currentMaterialDetails;
    /// <summary>
    /// Starts at 0.8; this class only stores it and raises a notification when it changes.
    /// </summary>
    double stressRepairFactor = 0.8;
    /// <summary>
    /// Each component has an Eps/Sig pair kept as exact opposites by their setters; every pair
    /// starts with Eps true and Sig false.
    /// </summary>
    bool xxEps = true;
    bool xxSig = false;
    bool yyEps = true;
    bool yySig = false;
    bool zzEps = true;
    bool zzSig = false;
    bool xyEps = true;
    bool xySig = false;
    bool yzEps = true;
    bool yzSig = false;
    bool xzEps = true;
    bool xzSig = false;
    double xxIncrement;
    double yyIncrement;
    double zzIncrement;
    double xyIncrement;
    double yzIncrement;
    double xzIncrement;
    double xxSigResult;
    double xxEpsResult;
    double yySigResult;
    double yyEpsResult;
    double zzSigResult;
    double zzEpsResult;
    double xySigResult;
    double xyEpsResult;
    double yzSigResult;
    double yzEpsResult;
    double xzSigResult;
    double xzEpsResult;
    List<MaterialData> resultData;
    int currentStepSelected;
    int currentStepInTextBox;
    int numberOfSteps;
    /// <summary>
    /// CurrentStepSelected treats the value -1 as no solved step, but the field itself starts at 0.
    /// </summary>
    int lastStepSolved;
    string stepCounterText;
    bool previousStepAvailable;
    bool nextStepAvailable;
    bool lastSolvedStepAvailable;
    bool stepUnsolved;
    bool errorHandling;
    bool tangentStiff;
    bool freezeIncrements;
    bool editedStepUnsolved;


    public ProblemType ProblemType
    {
      get { return problemType; }
      set
      {
        problemType = value;

        // The enum is compared by its integer value against fixed thresholds: 3 shows Yy and Xy
        // and hides Zz, Yz and Xz, while 6 or more shows all five. Xx has no visibility property
        // and is never hidden here. This setter raises no notification for ProblemType itself,
        // only for the visibility properties.
        int problemTypeInt = (int)problemType;

        YyActive = problemTypeInt > 1 ? Visibility.Visible : Visibility.Hidden;
        ZzActive = problemTypeInt > 3 ? Visibility.Visible : Visibility.Hidden;
        XyActive = problemTypeInt > 2 ? Visibility.Visible : Visibility.Hidden;
        YzActive = problemTypeInt > 5 ? Visibility.Visible : Visibility.Hidden;
        XzActive = problemTypeInt > 5 ? Visibility.Visible : Visibility.Hidden;
      }
    }
    public Visibility YyActive
    {
      get { return yyActive; }
      set
      {
        yyActive = value;
        OnPropertyChanged();
      }
    }
    public Visibility ZzActive
    {
      get { return zzActive; }
      set
      {
        zzActive = value;
        OnPropertyChanged();
      }
    }
    public Visibility XyActive
    {
      get { return xyActive; }
      set
      {
        xyActive = value;
        OnPropertyChanged();
      }
    }
    public Visibility YzActive
    {
      get { return yzActive; }
      set
      {
        yzActive = value;
        OnPropertyChanged();
      }
    }
    public Visibility XzActive
    {
      get { return xzActive; }
      set
      {
        xzActive = value;
        OnPropertyChanged();
      }
    }
    public string CurrentMaterialDetails
    {
      get { return currentMaterialDetails; }
      set
      {
        currentMaterialDetails = value;
        OnPropertyChanged();
      }
    }
    public string CurrentMaterialName
    {
      get { return currentMaterialName; }
      set
      {
        currentMaterialName = value;
        OnPropertyChanged();
      }
    }

    public bool XxEps
    {
      // The setter writes the partner's backing field directly rather than its property, which
      // avoids each setter calling the other endlessly, then raises notifications for both names
      // so both radio-style bindings refresh. Setting XxEps to false makes XxSig true.
      get => xxEps;
      set
      {
        xxEps = value;
        xxSig = !xxEps;
        OnPropertyChanged();
        OnPropertyChanged(nameof(XxSig));
      }
    }
    public bool XxSig
    {
      get => xxSig;
      set
      {
        xxSig = value;
        xxEps = !xxSig;
        OnPropertyChanged();
        OnPropertyChanged(nameof(XxEps));
      }
    }
    public bool YyEps
    {
      get => yyEps;
      set
      {
        yyEps = value;
        yySig = !yyEps;
        OnPropertyChanged();
        OnPropertyChanged(nameof(YySig));
      }
    }
    public bool YySig
    {
      get => yySig;
      set
      {
        yySig = value;
        yyEps = !yySig;
        OnPropertyChanged();
        OnPropertyChanged(nameof(YyEps));
      }
    }
    public bool ZzEps
    {
      get => zzEps;
      set
      {
        zzEps = value;
        zzSig = !zzEps;
        OnPropertyChanged();
        OnPropertyChanged(nameof(ZzSig));
      }
    }
    public bool ZzSig
    {
      get => zzSig;
      set
      {
        zzSig = value;
        zzEps = !zzSig;
        OnPropertyChanged();
        OnPropertyChanged(nameof(ZzEps));
      }
    }
    public bool XyEps
    {
      get => xyEps;
      set
      {
        xyEps = value;
        xySig = !xyEps;
        OnPropertyChanged();
        OnPropertyChanged(nameof(XySig));
      }
    }
    public bool XySig
    {
      get => xySig;
      set
      {
        xySig = value;
        xyEps = !xySig;
        OnPropertyChanged();
        OnPropertyChanged(nameof(XyEps));
      }
    }
    public bool YzEps
    {
      get => yzEps;
      set
      {
        yzEps = value;
        yzSig = !yzEps;
        OnPropertyChanged();
        OnPropertyChanged(nameof(YzSig));
      }
    }
    public bool YzSig
    {
      get => yzSig;
      set
      {
        yzSig = value;
        yzEps = !yzSig;
        OnPropertyChanged();
        OnPropertyChanged(nameof(YzEps));
      }
    }
    public bool XzEps
    {
      get => xzEps;
      set
      {
        xzEps = value;
        xzSig = !xzEps;
        OnPropertyChanged();
        OnPropertyChanged(nameof(XzSig));
      }
    }
    public bool XzSig
    {
      get => xzSig;
      set
      {
        xzSig = value;
        xzEps = !xzSig;
        OnPropertyChanged();
        OnPropertyChanged(nameof(XzEps));
      }
    }


    /// <summary>
    /// Increments are stored as given, with no range check.
    /// </summary>
    public double XxIncrement
    {
      get { return xxIncrement; }
      set
      {
        xxIncrement = value;
        OnPropertyChanged();
      }
    }
    public double YyIncrement
    {
      get { return yyIncrement; }
      set
      {
        yyIncrement = value;
        OnPropertyChanged();
      }
    }
    public double ZzIncrement
    {
      get { return zzIncrement; }
      set
      {
        zzIncrement = value;
        OnPropertyChanged();
      }
    }
    public double XyIncrement
    {
      get { return xyIncrement; }
      set
      {
        xyIncrement = value;
        OnPropertyChanged();
      }
    }
    public double YzIncrement
    {
      get { return yzIncrement; }
      set
      {
        yzIncrement = value;
        OnPropertyChanged();
      }
    }
    public double XzIncrement
    {
      get { return xzIncrement; }
      set
      {
        xzIncrement = value;
        OnPropertyChanged();
      }
    }

    /// <summary>
    /// Result properties only store and notify; nothing in this class computes them.
    /// </summary>
    public double XxSigResult
    {
      get { return xxSigResult; }
      set
      {
        xxSigResult = value;
        OnPropertyChanged();
      }
    }
    public double XxEpsResult
    {
      get { return xxEpsResult; }
      set
      {
        xxEpsResult = value;
        OnPropertyChanged();
      }
    }
    public double YySigResult
    {
      get { return yySigResult; }
      set
      {
        yySigResult = value;
        OnPropertyChanged();
      }
    }
    public double YyEpsResult
    {
      get { return yyEpsResult; }
      set
      {
        yyEpsResult = value;
        OnPropertyChanged();
      }
    }
    public double ZzSigResult
    {
      get { return zzSigResult; }
      set
      {
        zzSigResult = value;
        OnPropertyChanged();
      }
    }
    public double ZzEpsResult
    {
      get { return zzEpsResult; }
      set
      {
        zzEpsResult = value;
        OnPropertyChanged();
      }
    }
    public double XySigResult
    {
      get { return xySigResult; }
      set
      {
        xySigResult = value;
        OnPropertyChanged();
      }
    }
    public double XyEpsResult
    {
      get { return xyEpsResult; }
      set
      {
        xyEpsResult = value;
        OnPropertyChanged();
      }
    }
    public double YzSigResult
    {
      get { return yzSigResult; }
      set
      {
        yzSigResult = value;
        OnPropertyChanged();
      }
    }
    public double YzEpsResult
    {
      get { return yzEpsResult; }
      set
      {
        yzEpsResult = value;
        OnPropertyChanged();
      }
    }
    public double XzSigResult
    {
      get { return xzSigResult; }
      set
      {
        xzSigResult = value;
        OnPropertyChanged();
      }
    }
    public double XzEpsResult
    {
      get { return xzEpsResult; }
      set
      {
        xzEpsResult = value;
        OnPropertyChanged();
      }
    }

    public string StepCounterText
    {
      get { return stepCounterText; }
      set
      {
        stepCounterText = value;
        OnPropertyChanged();
      }
    }
    public int CurrentStepSelected
    {
      get { return currentStepSelected; }
      set
      {
        currentStepSelected = value;
        // Produces text such as "/10" when numberOfSteps is 10; the text is refreshed only here,
        // so after NumberOfSteps changes it updates on the next selection.
        StepCounterText = "/" + numberOfSteps;
        // Worked case with 10 steps: selecting 0 gives previous false and next true, and selecting
        // 9 gives previous true and next false. With LastStepSolved 4, selecting 2 enables the
        // jump to the last solved step, while -1 disables it. NumberOfSteps and LastStepSolved are
        // read here, so they must be set before the selection.
        PreviousStepAvailable = currentStepSelected > 0;
        NextStepAvailable = currentStepSelected < numberOfSteps - 1;
        LastSolvedStepAvailable = currentStepSelected != LastStepSolved && LastStepSolved != -1;
        OnPropertyChanged();
      }
    }
    public int NumberOfSteps
    {
      get { return numberOfSteps; }
      set
      {
        // Raises no notification for NumberOfSteps itself. With 0 steps and selection 0, next is
        // false because 0 < -1 fails.
        numberOfSteps = value;
        PreviousStepAvailable = currentStepSelected > 0;
        NextStepAvailable = currentStepSelected < numberOfSteps - 1;
      }
    }
    public bool PreviousStepAvailable
    {
      get { return previousStepAvailable; }
      set
      {
        previousStepAvailable = value;
        OnPropertyChanged();
      }
    }
    public bool NextStepAvailable
    {
      get { return nextStepAvailable; }
      set
      {
        nextStepAvailable = value;
        OnPropertyChanged();
      }
    }
    public bool LastSolvedStepAvailable
    {
      get { return lastSolvedStepAvailable; }
      set
      {
        lastSolvedStepAvailable = value;
        OnPropertyChanged();
      }
    }
    public int LastStepSolved
    {
      get { return lastStepSolved; }
      set
      {
        // Neither notifies nor recomputes LastSolvedStepAvailable; the new value takes effect the
        // next time CurrentStepSelected is assigned.
        lastStepSolved = value;
      }
    }
    public int CurrentStepInTextBox
    {
      get { return currentStepInTextBox; }
      set
      {
        currentStepInTextBox = value;
        OnPropertyChanged();
      }
    }
    public bool StepUnsolved
    {
      get { return stepUnsolved; }
      set
      {
        stepUnsolved = value;
        // EditedStepUnsolved is the OR of FreezeIncrements and stepUnsolved; FreezeIncrements'
        // setter recomputes it the same way, so both inputs stay reflected.
        EditedStepUnsolved = FreezeIncrements || stepUnsolved;
        OnPropertyChanged();
      }
    }

    public List<MaterialData> ResultData
    {
      get { return resultData; }
      set
      {
        resultData = value;
        OnPropertyChanged();
      }
    }
    public bool ErrorHandling
    {
      get { return errorHandling; }
      set
      {
        errorHandling = value;
        OnPropertyChanged();
      }
    }
    public double StressRepairFactor
    {
      get { return stressRepairFactor; }
      set
      {
        stressRepairFactor = value;
        OnPropertyChanged();
      }
    }
    public bool TangentStiff
    {
      get { return tangentStiff; }
      set
      {
        tangentStiff = value;
        OnPropertyChanged();
      }
    }
    public bool FreezeIncrements
    {
      get { return freezeIncrements; }
      set
      {
        // The window hook runs before the flag changes, so it sees the old FreezeIncrements value;
        // ForceUpdateWindowToStep runs last and sees the new value and the updated
        // EditedStepUnsolved.
        ForceUpdateStepToWindow();

        freezeIncrements = value;
        OnPropertyChanged();

        EditedStepUnsolved = FreezeIncrements || stepUnsolved;

        ForceUpdateWindowToStep();
      }
    }
    public bool EditedStepUnsolved
    {
      get { return editedStepUnsolved; }
      set
      {
        editedStepUnsolved = value;
        OnPropertyChanged();
      }
    }



    #region PropertyChanged
    public event PropertyChangedEventHandler PropertyChanged;
    /// <summary>
    /// CallerMemberName fills in the calling property's name; setters that also refresh a partner
    /// property pass that name explicitly with nameof.
    /// </summary>
    protected void OnPropertyChanged([CallerMemberName] string name = null)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
    #endregion

    void ForceUpdateStepToWindow()
    {
      window.ForceUpdateOfStep();
    }

    void ForceUpdateWindowToStep()
    {
      window.ForceUpdateToStep();
    }
  }

  public class BoolToColorConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // False gives a green brush and true gives red. A null or non-bool value makes the cast
      // throw.
      if (!(bool)value)
      {
        return new SolidColorBrush(Color.FromRgb(0, 150, 0));
      }
      else
      {
        return new SolidColorBrush(Color.FromRgb(255, 0, 0));
      }

    }

    /// <summary>
    /// Returns true for any input, so a two-way binding through this converter always writes back
    /// true.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      return true;
    }
  }

  public class MaterialDataStringConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // Delegates to the static formatter, which also works outside a binding.
      return FormatDoubleToString(value);
    }

    /// <summary>
    /// Count of digits kept after the decimal separator; digits beyond it are cut, not rounded.
    /// </summary>
    public static readonly int DECIMAL_POSITIONS_SHOWN = 6;

    public static string FormatDoubleToString(Object value)
    {
      // A null value makes this call throw. A double turned to text here follows the current
      // culture, so it may use a comma as separator, which is why both cultures are tried below.
      string valueString = value.ToString();

      double result = 0.0;

      //number can be either with decimal point or decimal comma, so let's check for both
      bool isNumber = double.TryParse(valueString, NumberStyles.Number, new CultureInfo("en-US"), out result) ||
        double.TryParse(valueString, NumberStyles.Number, new CultureInfo("cs-CZ"), out result);
      // NumberStyles.Number rejects exponent notation, so this second check with
      // NumberStyles.Float accepts forms like "1.5E-05". Text that passes neither check is
      // returned unchanged.
      bool isFloatExpNum = double.TryParse(valueString, NumberStyles.Float, new CultureInfo("en-US"), out result) ||
        double.TryParse(valueString, NumberStyles.Float, new CultureInfo("cs-CZ"), out result);
      if (!isNumber && !isFloatExpNum) return valueString;

      // The exponent is detected on the text itself, not on the parsed value.
      bool isExponential = valueString.Contains("e") || valueString.Contains("E");

      string exponentPart = "";
      //let's split the number to the exponent part and the rest
      if (isExponential)
      {
        // For "1.23456789E-05", exponentPart becomes "E-05" and valueString becomes "1.23456789",
        // so only the mantissa is trimmed and the exponent is appended again at the end.
        int endPosExNum = valueString.Contains("e") ? valueString.LastIndexOf("e") : valueString.LastIndexOf("E");
        exponentPart = valueString.Substring(endPosExNum);
        valueString = valueString.Substring(0, endPosExNum);
      }

      //Let's search for decimal comma or decimal point
      int decimalPos = valueString.Length - 1;
      // When neither separator is present, decimalPos stays at the last index, so the cut below
      // keeps the whole string. A point is preferred over a comma, so in "1,234.5" the point is
      // taken as the separator.
      if (valueString.Contains("."))
      {
        decimalPos = valueString.LastIndexOf(".");
      }
      else if (valueString.Contains(","))
      {
        // The cut keeps up to six characters after decimalPos. In "1.23456789" decimalPos is 1, so
        // endPos is 7 and the result is "1.234567". In "3.14", 1 + 6 is not less than the length
        // 4, so endPos falls back to 3 and the text is kept whole.
        decimalPos = valueString.LastIndexOf(",");
      }

      //Let's cut the substring at DECIMAL_POSITIONS_SHOWN spots from the decimal pos, making sure it won't be pos outside of the bounds of the original string
      int endPos = decimalPos + DECIMAL_POSITIONS_SHOWN < valueString.Length ?
        decimalPos + DECIMAL_POSITIONS_SHOWN : valueString.Length - 1;

      //Let's concatenate our value with the exponent value (if there was one)
      return valueString.Substring(0, endPos + 1) + exponentPart;

    }

    /// <summary>
    /// Returns true for any input; this converter only formats values for display.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      return true;
    }
  }
}
