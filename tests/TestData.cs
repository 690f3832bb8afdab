using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IMP_SOLDATRO.Elutator.RT;
using Xunit;

// The form tests share one X display and WinForms state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Elutator.RTTrainer.Tests
{
    /// <summary>Keeps what the code under test logs.</summary>
    internal class ListLogger : ISSRCalcLogger
    {
        public readonly List<string> Lines = new List<string>();

        public void WriteLine(string value)
        {
            lock (Lines) Lines.Add(value);
        }

        public void WriteLine(string format, params object[] arg)
        {
            WriteLine(string.Format(format, arg));
        }
    }

    /// <summary>Generated peptides and data files.</summary>
    internal static class TestData
    {
        public static string NewDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "rtt_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>Distinct peptides of 6 to 10 residues, without M.</summary>
        public static List<string> Peptides(int count, int seed)
        {
            const string letters = "ACDEFGHIKLNPQRSTVWY";
            var rnd = new Random(seed);
            var peptides = new List<string>();
            while (peptides.Count < count)
            {
                var p = new string(Enumerable.Range(0, rnd.Next(6, 11)).Select(i => letters[rnd.Next(letters.Length)]).ToArray());
                if (!peptides.Contains(p)) peptides.Add(p);
            }
            return peptides;
        }

        /// <summary>Retention time on a line of the start model's hydrophobicity.</summary>
        public static double Rt(string sequence)
        {
            return 20.0 + 0.5 * new SSRCalcOptimizer(null).ScoreSequence(sequence, null).Value;
        }

        public static string Row(params object[] columns)
        {
            return string.Join("\t", columns);
        }

        public static string Write(string dir, string name, string header, IEnumerable<string> rows)
        {
            string path = Path.Combine(dir, name);
            File.WriteAllLines(path, new[] { header }.Concat(rows));
            return path;
        }

        /// <summary>A file of n hits on the line, with scan, sequence and time only.</summary>
        public static string OnLine(string dir, string name, int n, int seed)
        {
            return Write(dir, name, "First Scan\tAnnotated Sequence\tRT [min]",
                Peptides(n, seed).Select((p, i) => Row(i + 1, p, Rt(p))));
        }
    }
}
