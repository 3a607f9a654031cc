/*
 * Maps enum values to and from their Description attribute text, treating a comma-separated
 * description as a list of aliases; values without the attribute use their own name.
 */
using System;
using System.Linq;
using System.ComponentModel;

namespace GartaLia.Utils
{
    public static class EnumUtils
    {
        /// <summary>
        /// Returns the first value, in Enum.GetValues order, that has an alias equal to description
        /// ignoring case, or null; with Description("Low,Min"), "min" matches.
        /// </summary>
        public static T? FindEnumByDescription<T>(string description)
            where T : struct, Enum
        {
            foreach (var enumVal in (T[])Enum.GetValues(typeof(T)))
            {
                foreach (var descVal in GetDescriptionValues(enumVal))
                {
                    if (string.Equals(descVal, description, StringComparison.OrdinalIgnoreCase))
                    {
                        return enumVal;
                    }
                }
            }
            return null;
        }

        public static string GetDescriptionValueByIndex(this Enum en, int Index) => GetDescriptionValues(en)[Index];

        public static string GetDescription(this Enum value)
        {
            string name = value.ToString();
            var attributes = (DescriptionAttribute[])value.GetType().GetField(name).GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (attributes != null && attributes.Any())
            {
                name = attributes.First().Description;
            }
            return name;
        }

        private static string[] GetDescriptionValues(Enum en)
        {
            // Aliases are not trimmed, so "A, B" yields " B".
            return GetDescription(en).Split(',');
        }
    }
}
