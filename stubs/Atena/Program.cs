// Stand-in for the ATENA finite-element executables, a host program that can't be had here. It takes the arguments
// JALRIBEX Science passes (/D folder, the .inp or /inp name, the output names, switches), reads the monitored outputs
// of the .inp and writes monitors.csv in the folder: each monitor's value grows over the steps in proportion to the
// forces of the input over its Young's moduli, so inputs with other values give other results. It writes the .out,
// the message file (.msg: the arguments it ran with) and the .err.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

static class Program
{
    static int Main(string[] args)
    {
        string dir = ".", inp = null;
        var outputs = new List<string>();
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "/D" && i + 1 < args.Length) dir = args[++i];
            else if (args[i] == "/inp" && i + 1 < args.Length) inp = args[++i];
            else if (args[i] == "/threads" || args[i] == "/M") i++;
            else if (!args[i].StartsWith("/") && inp == null && args[i].EndsWith(".inp", StringComparison.OrdinalIgnoreCase)) inp = args[i];
            else if (!args[i].StartsWith("/")) outputs.Add(args[i]);
        }
        if (inp == null)
        {
            Console.Error.WriteLine("No input file given");
            return 1;
        }
        string name = Path.GetFileNameWithoutExtension(inp);
        string Output(string extension) => Path.Combine(dir, outputs.FirstOrDefault(o => o.EndsWith(extension, StringComparison.OrdinalIgnoreCase)) ?? name + extension);
        string inpPath = Path.Combine(dir, inp);
        if (!File.Exists(inpPath))
        {
            File.WriteAllText(Output(".err"), "Input file " + inpPath + " not found\n");
            return 2;
        }

        string[] lines = File.ReadAllLines(inpPath);
        double force = SumAfter(lines, "FORCE"), modulus = SumAfter(lines, "E");
        double response = (force == 0 ? 1 : force) / (modulus == 0 ? 1 : modulus);
        int steps = Math.Max(lines.Count(l => l.TrimStart().StartsWith("STEP", StringComparison.OrdinalIgnoreCase)), 5);
        var monitors = lines.Select(l => Regex.Match(l, "output name\\s*\"([^\"]+)\".*?data list\\s*\"([^\"]+)\"", RegexOptions.IgnoreCase))
            .Where(m => m.Success).Select(m => new { Id = m.Groups[1].Value, Data = m.Groups[2].Value }).ToList();

        var csv = new List<string>();
        for (int m = 0; m < monitors.Count; m++)
        {
            csv.Add("data for the monitored output: " + monitors[m].Id);
            csv.Add("id;time;step;" + monitors[m].Data);
            csv.Add("units;s;-;-");
            for (int step = 1; step <= steps; step++)
                csv.Add(string.Join(";", step, Invariant(Math.Round(0.1 * step, 10)), step, Invariant((m + 1) * response * step / steps)));
            csv.Add("output " + monitors[m].Id + " end");
        }
        File.WriteAllLines(Path.Combine(dir, "monitors.csv"), csv);
        File.WriteAllText(Output(".out"), "ATENA analysis of " + inp + ": " + steps + " steps, " + monitors.Count + " monitors\n");
        File.WriteAllText(Output(".msg"), string.Join(" ", args) + "\n");
        File.WriteAllText(Output(".err"), string.Empty);
        return 0;
    }

    static string Invariant(double value)
    {
        return value.ToString("R", CultureInfo.InvariantCulture);
    }

    /// <summary>Sum of the numbers that follow the keyword (marks /*...*/ between them skipped)</summary>
    static double SumAfter(string[] lines, string keyword)
    {
        double sum = 0;
        foreach (Match m in Regex.Matches(string.Join("\n", lines), "\\b" + keyword + "\\s+(/\\*[^*]*\\*/\\s*)?([-+]?\\d*\\.?\\d+([eE][-+]?\\d+)?)"))
            sum += double.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture);
        return sum;
    }
}
