/*
 * Remaps a list of time values through a table of (old, new) key pairs. Convert first widens the
 * table in place so its keys reach the first and last time, then maps each time to an exact table
 * value or a straight-line interpolation between neighbouring entries. The caller's table list is
 * modified, and interpolation relies on its keys rising in order.
 */
using GartaLia.Impl;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GartaLia.OptimizationTools
{
    public static class Converter
    {
        public static List<double> Convert(List<double> times, List<KeyValuePair<double, double>> conversionTable)
        {
            PrepareConversionTable(times, conversionTable);
             
            // Because the table is prepared before the Select runs, every lookup sees the widened
            // table.
            return times.Select(d => CalculateNewPoint(d, conversionTable)).ToList();
        }

        private static double CalculateNewPoint(double value, List<KeyValuePair<double, double>> conversionTable)
        {
            var matchIndex = conversionTable.FindIndex(kvp => kvp.Key.Equals(value));
            if (matchIndex != -1)
            {
                return conversionTable[matchIndex].Value;
            }
            else
            {
                // The first key above the value, together with the entry before it, brackets the
                // value.
                var index = conversionTable.FindIndex(kvp => kvp.Key > value);

                return Interpolate(value, conversionTable[index-1].Key, conversionTable[index].Key, conversionTable[index - 1].Value, conversionTable[index].Value);
            }
        }

        private static void PrepareConversionTable(List<double> times, List<KeyValuePair<double, double>> conversionTable)
        {
            // A new first entry keeps the old first entry's offset unless the time lies below that
            // entry's new value. Example: first entry (10, 4) and first time 6 gives (6, 6 - (10 -
            // 4)) = (6, 0); a first time of 3 gives (3, 3).
            if (!conversionTable.First().Key.Equals(times.First()))
            {
                if (times.First() < conversionTable.First().Value)
                    conversionTable.Insert(0, new KeyValuePair<double, double>(times.First(), times.First()));
                else
                    conversionTable.Insert(0, new KeyValuePair<double, double>(times.First(), times.First() - (conversionTable.First().Key - conversionTable.First().Value)));
            }
            if (!conversionTable.Last().Key.Equals(times.Last()))
            {
                if (times.Last() > conversionTable.Last().Value)
                    conversionTable.Add(new KeyValuePair<double, double>(times.Last(), times.Last()));
                else
                    conversionTable.Add(new KeyValuePair<double, double>(times.Last(), times.Last() + (conversionTable.Last().Value - conversionTable.Last().Key)));
            }
        }

        /// <summary>
        /// Example: old span 0..10 mapped to new 0..20 gives rate 2, so value 5 becomes 10.
        /// </summary>
        private static double Interpolate(double value, double leftOld, double rightOld, double leftNew, double rightNew)
        {
            var rate = (rightNew - leftNew) / (rightOld - leftOld);

            return ((value - leftOld) * rate) + leftNew;
        }
    }
}
