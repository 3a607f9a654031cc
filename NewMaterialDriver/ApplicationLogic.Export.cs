using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace NewMaterialDriver
{
  public partial class ApplicationLogic
  {
    /// <summary>
    /// The solved steps as text: a row a step, a column a data item given as "--Data/item",
    /// the step number first when asked for, the material name and details above when asked for.
    /// </summary>
    public String GenerateExportString(List<string> columnSpecs, bool showStepNumbers, bool includeMaterialInfo)
    {
      StringBuilder export = new StringBuilder();
      // en-US keeps '.' as the decimal point whatever the machine culture is.
      CultureInfo culture = new CultureInfo("en-US");

      if (includeMaterialInfo && this.wrapper != null)
      {
        export.Append(KEYWORDS[MATERIAL_KEY] + " \"" + this.wrapper.MaterialName + "\"\n");
        export.Append(this.wrapper.MaterialDetails + "\n");
      }

      List<string> header = new List<string>();
      if (showStepNumbers) header.Add(STEP_HEADER);
      header.AddRange(columnSpecs);
      export.Append(String.Join("\t", header) + "\n");

      // Only solved steps are written. With lastStepSolvedIndex at -1, the output is the header
      // alone.
      for (int i = 0; i <= this.lastStepSolvedIndex; i++)
      {
        List<string> row = new List<string>();
        if (showStepNumbers) row.Add((i + 1).ToString(culture));

        foreach (string spec in columnSpecs)
        {
          // Each spec must hold a '/' after its two leading characters. "--Stress/sigma_xx" is
          // looked up as group "Stress", item "sigma_xx".
          int lastIndex = spec.LastIndexOf("/");
          MaterialDataItem mdi = this.stepSequence[i].GetDataItem(spec.Substring(2, lastIndex - 2), spec.Substring(lastIndex + 1));
          // An item the step lacks leaves an empty cell, so columns stay aligned.
          row.Add(mdi == null ? "" : mdi.IsNumeric ? mdi.NumericalValue.ToString(culture) : mdi.Value);
        }
        export.Append(String.Join("\t", row) + "\n");
      }
      return export.ToString();
    }
  }
}
