/*
 * Derives a repeatable color from a string and caches it, so equal strings always map to the same
 * Color.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;

namespace Belmera.Utils
{
    public static class ColorHash
    {
        private static readonly Dictionary<string, Color> ColorsHashDictionary = new Dictionary<string, Color>();

        public static Color GetHashColor(string inputString)
        {
            if (ColorsHashDictionary.ContainsKey(inputString))
            {
                return ColorsHashDictionary[inputString];
            }

            // Digits add their numeric value and other characters their character code, so "a1"
            // sums to 97 + 1 = 98.
            double sum = inputString.Select((t, i) => char.IsDigit(t) ? char.GetNumericValue(inputString, i) : t).Sum();

            string decimalDivider = Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator;

            // Each channel takes the string of a sine, keeps the characters from index 6 on and
            // reads them as a fraction, so "0.12345678" keeps "678" and becomes 0.678. The
            // culture's separator is used because float.Parse reads with that culture.
            float red = float.Parse("0" + decimalDivider + Math.Sin(sum + 1).ToString().PadLeft(7, '0').Substring(6));
            float green = float.Parse("0" + decimalDivider + Math.Sin(sum + 2).ToString().PadLeft(7, '0').Substring(6));
            float blue = float.Parse("0" + decimalDivider + Math.Sin(sum + 3).ToString().PadLeft(7, '0').Substring(6));
            
            ColorsHashDictionary.Add(inputString, new Color(red, green, blue));

            return ColorsHashDictionary[inputString];
        }
    }
}
