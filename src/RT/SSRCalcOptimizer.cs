/*
 * Scores a peptide as its residue counts times per-residue coefficients, and tunes those
 * coefficients to match measured retention times. Construct turns hit lists into per-list counts
 * and times. Check and Run judge coefficients through Error, which fits a separate line of time on
 * score for each list and pools the squared residuals. Run changes one coefficient at a time and
 * writes each improved set to a numbered model file that ParamReadSet can read back. Construct
 * must come before Check or Run.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace IMP_SOLDATRO.Elutator.RT
{
    /// <summary>
    /// Peptide hydrophobicity as the sum of per-residue retention coefficients, and the training of
    /// those coefficients against measured retention times.
    /// </summary>
    public class SSRCalcOptimizer
    {
        // The 20 residues, then oxidised methionine, phospho-serine and phospho-threonine.
        private const string Keys = "ACDEFGHIKLMNPQRSTVWYmst";

        // Reversed-phase retention coefficients at pH 2 (0.1% TFA) from Guo D., Mant C.T.,
        // Taneja A.K., Parker J.M.R., Hodges R.S., J. Chromatogr. 359 (1986) 499-517; m, s and t
        // start at the values of M, S and T.
        private static readonly double[] StartCoefficients = new double[] {
            2.0, 2.6, 0.2, 1.1, 8.1, -0.2, -2.1, 7.4, -2.1, 8.1,
            5.5, -0.6, 2.0, 0.0, -0.6, -0.2, 0.6, 5.0, 8.8, 4.5,
            5.5, -0.2, 0.6 };

        /// <summary>
        /// Run halves the step after any pass with no accepted move and stops once the step falls
        /// below MinStep, so steps from 0.5 down to 0.015625 are tried and 0.0078125 ends the
        /// search.
        /// </summary>
        private const double InitialStep = 0.5;
        private const double MinStep = 0.01;

        private ISSRCalcLogger logger;
        /// <summary>
        /// Cloned so that changes never reach StartCoefficients, which every instance shares;
        /// indexed like Keys.
        /// </summary>
        private double[] coef = (double[])StartCoefficients.Clone();

        // Residue counts of the scorable hits, and their retention times, one entry per input list.
        private List<int[][]> dataCounts = new List<int[][]>();
        private List<double[]> dataTimes = new List<double[]>();
        /// <summary>
        /// Indexed like dataCounts; holds each list's full hit count, including hits CountResidues
        /// rejected, so Check can report both numbers.
        /// </summary>
        private List<int> dataHits = new List<int>();

        private string outDirectory = "";
        private int fileNumber;
        private volatile string lastModelFile;

        public SSRCalcOptimizer(ISSRCalcLogger logger)
        {
            // A null logger becomes the shared NoLogger, so no later call needs a null check.
            this.logger = logger ?? NoLogger.Get();
        }

        public double? ScoreSequence(string sequence, byte[] modifications)
        {
            int[] counts = CountResidues(sequence, modifications);
            // Null for an empty sequence or for one with any residue not in Keys, e.g. a modified
            // A, which becomes 'a'.
            if (counts == null)
            {
                return null;
            }
            return Hydrophobicity(counts, coef);
        }

        /// <summary>
        /// Reads a model file of "key TAB value" lines; a missing file or a malformed line is
        /// reported and leaves the coefficients unchanged.
        /// </summary>
        public void ParamReadSet(string modelFile)
        {
            // Lines are applied to a copy, so a file that fails part way changes nothing; keys the
            // file leaves out keep their current values.
            var read = (double[])coef.Clone();
            try
            {
                foreach (string line in File.ReadLines(modelFile))
                {
                    if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#"))
                    {
                        continue;
                    }
                    var parts = line.Split('\t');
                    // A line needs exactly one tab and a one-character key, matched
                    // case-sensitively, so 'm' and 'M' are different coefficients; requiring two
                    // parts also makes parts[1] safe to read.
                    int k = parts.Length == 2 && parts[0].Trim().Length == 1 ? Keys.IndexOf(parts[0].Trim()[0]) : -1;
                    double value;
                    // The invariant culture makes '2.5' parse the same on any machine locale.
                    if (k < 0 || !double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                    {
                        logger.WriteLine("Malformed line '{0}' in model file {1}; model not changed", line, modelFile);
                        return;
                    }
                    read[k] = value;
                }
            }
            catch (Exception e)
            {
                logger.WriteLine("Cannot read model file {0}: {1}", modelFile, e.Message);
                return;
            }
            coef = read;
        }

        public void Construct(List<List<PeptideHit>> data)
        {
            // Clearing first makes a later call replace the earlier data rather than add to it.
            dataCounts.Clear();
            dataTimes.Clear();
            dataHits.Clear();
            foreach (var hits in data)
            {
                // Hits that CountResidues rejects are dropped from counts and times together, so
                // both arrays stay aligned index by index.
                var scored = hits.Select(h => new { h, c = CountResidues(h.Sequence, h.Modifications) }).Where(x => x.c != null).ToList();
                dataCounts.Add(scored.Select(x => x.c).ToArray());
                dataTimes.Add(scored.Select(x => x.h.RetentionTime).ToArray());
                dataHits.Add(hits.Count);
            }
        }

        public void SetOutDirectory(string dir)
        {
            outDirectory = dir;
        }

        public string GetLastModelFile()
        {
            return lastModelFile;
        }

        /// <summary>
        /// Reports, for the constructed data, each list's fit, the pooled RMSD and how many
        /// residues use each coefficient.
        /// </summary>
        public void Check()
        {
            logger.WriteLine("Pre-optimization tests on {0} data sets", dataCounts.Count);
            for (int i = 0; i < dataCounts.Count; i++)
            {
                double sse, r;
                Fit(dataCounts[i], dataTimes[i], coef, out sse, out r);
                logger.WriteLine("Data set {0}: {1} hits, {2} scorable; R = {3:F4}, RMSD = {4:F3} min",
                    i + 1, dataHits[i], dataTimes[i].Length, r, Math.Sqrt(sse / dataTimes[i].Length));
            }
            // This is the root of all lists' summed squared residuals over their total hit count,
            // not a mean of the per-list RMSDs.
            logger.WriteLine("Pooled RMSD = {0:F3} min", Error(coef));
            for (int k = 0; k < Keys.Length; k++)
            {
                // Counts residues, not hits, so a peptide with two W adds 2. A zero count means no
                // move of that coefficient can change Error.
                int used = dataCounts.Sum(l => l.Sum(c => c[k]));
                logger.WriteLine(used > 0 ? "{0}: used by {1} residues" : "{0}: used by {1} residues; WARNING: no data can train it", Keys[k], used);
            }
        }

        /// <summary>
        /// Coordinate search lowering the pooled RMSD; each pass that lowered it is written to a new
        /// numbered model file in the output directory.
        /// </summary>
        public void Run(SSRCalcStopper stopper)
        {
            lastModelFile = null;
            double err = Error(coef);
            logger.WriteLine("Optimization started: {0} data sets, {1} scorable hits, RMSD = {2:F4} min",
                dataCounts.Count, dataTimes.Sum(t => t.Length), err);
            if (double.IsNaN(err))
            {
                logger.WriteLine("Optimization ended: no scorable data");
                return;
            }
            double step = InitialStep;
            int pass = 0;
            bool stopped = false;
            // the error of the last completed pass; a stopped pass is not written
            double passErr = err;
            while (step >= MinStep && !stopped)
            {
                bool gain = false;
                for (int k = 0; k < coef.Length && !stopped; k++)
                {
                    // Tries +step, then -step, and keeps the first move that lowers the error; a
                    // move that fails is undone, so coef only holds accepted moves.
                    foreach (double delta in new double[] { step, -step })
                    {
                        // Read before each trial, so a stop never leaves an untested value in
                        // coef.
                        stopped = stopper.StopRequested;
                        if (stopped)
                        {
                            break;
                        }
                        double old = coef[k];
                        coef[k] = old + delta;
                        double e = Error(coef);
                        if (e < err)
                        {
                            err = e;
                            gain = true;
                            break;
                        }
                        coef[k] = old;
                    }
                }
                if (stopped)
                {
                    break;
                }
                pass++;
                passErr = err;
                // A pass with no accepted move writes no file and halves the step, e.g. from 0.5
                // to 0.25.
                if (!gain)
                {
                    step /= 2;
                    continue;
                }
                // Each improving pass writes a new file, so lastModelFile ends on the lowest-RMSD
                // one.
                string file = WriteModel();
                logger.WriteLine("Pass {0}: RMSD = {1:F4} min, model written to {2}", pass, err, file);
                lastModelFile = file;
            }
            logger.WriteLine(stopped ? "Optimization stopped after {0} passes; RMSD = {1:F4} min"
                : "Optimization finished after {0} passes; RMSD = {1:F4} min", pass, passErr);
        }

        private string WriteModel()
        {
            string file;
            do
            {
                // Pre-increments and skips names that already exist: with rtmodel_001.txt present,
                // the next try is rtmodel_002.txt. D3 pads the number to three digits.
                file = Path.GetFullPath(Path.Combine(outDirectory, string.Format("rtmodel_{0:D3}.txt", ++fileNumber)));
            } while (File.Exists(file));
            // The header begins with '#', so ParamReadSet skips it.
            var lines = new List<string> { "# retention coefficients: residue TAB value; m, s, t are modified M, S, T" };
            for (int k = 0; k < Keys.Length; k++)
            {
                // 'R' formatting in the invariant culture lets ParamReadSet restore exactly the
                // same doubles.
                lines.Add(Keys[k] + "\t" + coef[k].ToString("R", CultureInfo.InvariantCulture));
            }
            File.WriteAllLines(file, lines);
            return file;
        }

        private static int[] CountResidues(string sequence, byte[] modifications)
        {
            if (string.IsNullOrEmpty(sequence))
            {
                return null;
            }
            var counts = new int[Keys.Length];
            for (int i = 0; i < sequence.Length; i++)
            {
                // Case is ignored: each letter is uppercased, then lowercased where its
                // modification byte is nonzero. Residues past the end of the array count as
                // unmodified.
                char c = char.ToUpperInvariant(sequence[i]);
                if (modifications != null && i < modifications.Length && modifications[i] != 0)
                {
                    c = char.ToLowerInvariant(c);
                }
                int k = Keys.IndexOf(c);
                if (k < 0)
                {
                    return null;
                }
                counts[k]++;
            }
            return counts;
        }

        private static double Hydrophobicity(int[] counts, double[] c)
        {
            double h = 0.0;
            for (int k = 0; k < counts.Length; k++)
            {
                h += counts[k] * c[k];
            }
            return h;
        }

        /// <summary>
        /// Least-squares line of time on hydrophobicity: the sum of squared residuals and R.
        /// </summary>
        private static void Fit(int[][] counts, double[] times, double[] c, out double sse, out double r)
        {
            double[] x = counts.Select(n => Hydrophobicity(n, c)).ToArray();
            double xm = x.Length > 0 ? x.Average() : 0.0;
            double ym = times.Length > 0 ? times.Average() : 0.0;
            double sxx = 0, sxy = 0, syy = 0;
            for (int i = 0; i < x.Length; i++)
            {
                sxx += (x[i] - xm) * (x[i] - xm);
                sxy += (x[i] - xm) * (times[i] - ym);
                syy += (times[i] - ym) * (times[i] - ym);
            }
            // If all scores are equal, sxx is 0, so the slope is 0 and sse becomes syy.
            double slope = sxx > 0 ? sxy / sxx : 0.0;
            // For a least-squares line the residual sum is syy - slope * sxy; Math.Max keeps
            // rounding from making it slightly negative.
            sse = Math.Max(0.0, syy - slope * sxy);
            r = sxy / Math.Sqrt(sxx * syy);
        }

        /// <summary>
        /// Pooled RMSD: each list has its own line, since gradients differ between files.
        /// </summary>
        private double Error(double[] c)
        {
            double sse = 0.0;
            int n = 0;
            for (int i = 0; i < dataCounts.Count; i++)
            {
                double s, r;
                Fit(dataCounts[i], dataTimes[i], c, out s, out r);
                sse += s;
                n += dataTimes[i].Length;
            }
            // Squared residuals from all lists are summed and divided by the total point count; n
            // = 0 gives NaN, which Run checks for.
            return Math.Sqrt(sse / n);
        }
    }
}
