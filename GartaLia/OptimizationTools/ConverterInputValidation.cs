/*
 * Checks a time series and a key/value conversion table before conversion, throwing
 * ArgumentException with a message naming the first rule broken.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GartaLia.OptimizationTools
{
    public static class ConverterInputValidation
    {
        /// <summary>
        /// Never returns false: either all checks pass and it returns true, or it throws. An empty
        /// table passes every check.
        /// </summary>
        public static bool ValidateInput(List<double> times, List<KeyValuePair<double, double>> conversionTable)
        {
            if (!CheckOrder(conversionTable.Select(kvp => kvp.Value).ToList()))
                throw new ArgumentException("Conversion table values not ordered");
            if (!CheckDuplicates(conversionTable.Select(kvp => kvp.Key).ToList()))
                throw new ArgumentException("Duplicates in conversion table keys");
            // Together with the order check, this makes values strictly increasing: 1, 3, 3 passes
            // ordering but fails here.
            if (!CheckDuplicates(conversionTable.Select(kvp => kvp.Value).ToList()))
                throw new ArgumentException("Duplicates in conversion table values");
            if (!TimesContainKeys(times, conversionTable))
                throw new ArgumentException("Key missing in time series");
            return true;
        }

        private static bool CheckOrder(List<double> list)
        {
            for (int i = 0; i < list.Count - 1; ++i)
            {
                if (list[i] > list[i + 1])
                    return false;
            }
            return true;
        }

        private static bool CheckDuplicates(List<double> list)
        {
            return list.Count == list.Distinct().Count();
        }

        /// <summary>
        /// Uses exact double equality, so a key of 0.1 is not matched by a time of 0.1000001.
        /// </summary>
        private static bool TimesContainKeys(List<double> times, List<KeyValuePair<double, double>> conversionTable)
        {
            foreach (var kvp in conversionTable)
            {
                if (!times.Contains(kvp.Key))
                    return false;
            }
            return true;
        }
    }
}
