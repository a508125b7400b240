/*
 * Loads 99 spectral curves of 401 samples each, once, in the static constructor, from an embedded
 * text resource, and exposes them as a shared list. Each of the first 401 text lines is one sample
 * index. Each tab-separated field on a line goes to the curve at the same column position, so a
 * line with more than 99 fields would fail.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

// ReSharper disable InconsistentNaming

namespace Dial.PhotometrySuite.Core.Public
{
    internal static class IesStandards
    {
        public static readonly int Count;

        public static readonly List<double[]> CES;

        static IesStandards()
        {
            Count = 99;
            CES = [];

            var assembly = Assembly.GetExecutingAssembly();

            for (var i = 0; i < Count; i++)
            {
                CES.Add(new double[401]);
            }

            var values = LoadEmbbededResource(assembly, "SPD_CES01_99").Split('\n').ToArray();

            for (var i = 0; i < 401; i++)
            {
                var splitted = values[i].Split('\t', '\r').ToArray();

                for (var j = 0; j < splitted.Length; j++)
                {
                    // Empty fields, such as the one left after splitting off a trailing carriage
                    // return, are skipped, and that entry stays zero.
                    if (!string.IsNullOrEmpty(splitted[j]))
                    {
                        CES[j][i] = Convert.ToDouble(splitted[j], CultureInfo.InvariantCulture);
                    }
                }
            }
        }

        private static string LoadEmbbededResource(Assembly a, string path)
        {
            using var rs = a.GetManifestResourceStream($"Dial.PhotometrySuite.Core.Resources.{path}.txt");
            using var sr = new StreamReader(rs!);
            return sr.ReadToEnd();
        }
    }
}
