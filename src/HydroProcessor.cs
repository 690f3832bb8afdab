/*
 * Reads tab-separated peptide-spectrum match tables and keeps the confident, unambiguous,
 * earliest-eluting identifications from each file, stored per file for retention time
 * hydrophobicity training. AddOptData drives the whole path. It maps the header columns, parses
 * rows into PeptideHitW objects, and filters them in turn by target-decoy FDR, by modification and
 * site rules, down to one hit per sequence and modification text, and by a retention time cap.
 * When a hydrophobicity calculator is given, it also removes outliers from a straight-line fit of
 * retention time against score. Results accumulate in optSet across calls until Clear or
 * RemoveOptData, and the other public methods read from it. LinearRegress is an ordinary
 * least-squares fit used by both the outlier filter and CalcFittingRefPoints.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Elutator.RTTrainer
{
    internal class HydroProcessor
    {
        /// <summary>
        /// Defaults to a do-nothing logger, so every Logger.WriteLine call works even when the
        /// constructor is given null.
        /// </summary>
        private IMP_SOLDATRO.Elutator.RT.ISSRCalcLogger Logger = IMP_SOLDATRO.Elutator.RT.NoLogger.Get();

        /// <summary>
        /// Ordinary least-squares fit with an intercept. Train1 and Predict1 use one predictor and
        /// two coefficients; Train2 and Predict2 use two predictors and three coefficients. The
        /// predict methods check the coefficient count, which rejects a model trained the other
        /// way.
        /// </summary>
        private class LinearRegress
        {
            /// <summary>
            /// Fitted coefficients, intercept first; stays null until a Train call passes its input
            /// checks, which is exactly what IsOk reports.
            /// </summary>
            private MathNet.Numerics.LinearAlgebra.Vector<double> coef;
            /// <summary>
            /// Residual standard error of the last successful fit; stays 0 on an instance that was
            /// never trained.
            /// </summary>
            private double sigma;
            public MathNet.Numerics.LinearAlgebra.Vector<double> Coef
            {
                get { return coef; }
            }
            public double Sigma
            {
                get { return sigma; }
            }
            /// <summary>
            /// Solves the normal equations coef = (XᵀX)⁻¹ Xᵀy by explicit matrix inversion;
            /// LeftMultiply(inY) gives yᵀX, which holds the same numbers as Xᵀy.
            /// </summary>
            private void Train(MathNet.Numerics.LinearAlgebra.Double.DenseMatrix inX, MathNet.Numerics.LinearAlgebra.Double.DenseVector inY)
            {
                var Xt = (MathNet.Numerics.LinearAlgebra.Matrix<double>)inX;
                var IXX = Xt.TransposeThisAndMultiply(Xt).Inverse();
                var XY = Xt.LeftMultiply(inY);

                coef = IXX.Multiply(XY);
                // Predictions on the training rows themselves, used only to build the residual sum
                // of squares below.
                var pred = Xt.Multiply(coef);

                // calculate estimate of sigma^2:
                //    see http://en.wikipedia.org/wiki/Linear_least_squares_%28mathematics%29
                double s = 0.0;
                for (int i = 0; i < inY.Count; ++i)
                {
                    double d = inY[i] - pred[i];
                    s += d * d;
                }
                // Residual standard error divides by n minus the number of coefficients; e.g. 12
                // points and 2 columns give sqrt(SSE / 10). Callers require at least 2 (or 3)
                // points; with exactly that many the fit is exact and the divisor is kept at 1.
                sigma = Math.Sqrt(s / Math.Max(inY.Count - Xt.ColumnCount, 1));
            }
            /// <summary>
            /// Design matrix whose first column is all ones for the intercept; e.g. x = {2, 5}
            /// gives rows [1, 2] and [1, 5].
            /// </summary>
            private MathNet.Numerics.LinearAlgebra.Double.DenseMatrix ConstructInX(double[] x)
            {
                var dx = new MathNet.Numerics.LinearAlgebra.Double.DenseMatrix(x.Length, 2);
                for (int i = 0; i < x.Length; ++i)
                {
                    dx[i, 0] = 1.0;
                    dx[i, 1] = x[i];
                }
                return dx;
            }
            /// <summary>
            /// Three-column version for two predictors; rows are taken from x1's length, and both
            /// callers check that x2 has the same length first.
            /// </summary>
            private MathNet.Numerics.LinearAlgebra.Double.DenseMatrix ConstructInX(double[] x1, double[] x2)
            {
                var dx = new MathNet.Numerics.LinearAlgebra.Double.DenseMatrix(x1.Length, 3);
                for (int i = 0; i < x1.Length; ++i)
                {
                    dx[i, 0] = 1.0;
                    dx[i, 1] = x1[i];
                    dx[i, 2] = x2[i];
                }
                return dx;
            }
            /// <summary>
            /// Bad input (null arrays, unequal lengths or fewer than two points) returns without
            /// error and without touching coef, so callers learn of it only through IsOk.
            /// </summary>
            public void Train1(double[] x, double[] y)
            {
                if (x == null || y == null)
                {
                    return;
                }
                if (x.Length != y.Length)
                {
                    return;
                }
                if (x.Length < 2)
                {
                    return;
                }
                var dx = ConstructInX(x);
                var dy = new MathNet.Numerics.LinearAlgebra.Double.DenseVector(y);
                Train(dx, dy);
            }
            /// <summary>
            /// Batch prediction returns null instead of throwing when there is no model, the model
            /// has two predictors, or x is null or empty; otherwise it returns one value per input.
            /// </summary>
            public double[] Predict1(double[] x)
            {
                if (coef == null)
                {
                    return null;
                }
                if (2 != coef.Count)
                {
                    return null;
                }
                if (x == null)
                {
                    return null;
                }
                if (x.Length == 0)
                {
                    return null;
                }
                var dx = ConstructInX(x);
                var pred = dx.Multiply(coef);
                return pred.ToArray();
            }
            /// <summary>
            /// Unlike the batch overload this one throws on a missing or wrong-shaped model, so
            /// callers check IsOk first; the result is coef[0] + coef[1]·x.
            /// </summary>
            public double Predict1(double x)
            {
                if (coef == null)
                {
                    throw new Exception("LinearRegress.Predict1");
                }
                if (2 != coef.Count)
                {
                    throw new Exception("LinearRegress.Predict1");
                }

                var v = new MathNet.Numerics.LinearAlgebra.Double.DenseVector(new double[2] { 1.0, x });
                var pred = v.DotProduct(coef);
                return pred;
            }


            /// <summary>
            /// Needs at least three points, one per coefficient; other bad input returns silently
            /// as in Train1.
            /// </summary>
            public void Train2(double[] x1, double[] x2, double[] y)
            {
                if (x1 == null || x2 == null || y == null)
                {
                    return;
                }
                if (x1.Length != y.Length || x2.Length != y.Length)
                {
                    return;
                }
                if (x1.Length < 3)
                {
                    return;
                }
                var dx = ConstructInX(x1, x2);
                var dy = new MathNet.Numerics.LinearAlgebra.Double.DenseVector(y);
                Train(dx, dy);
            }
            /// <summary>
            /// Returns null for unequal lengths, no model, a one-predictor model or empty input.
            /// </summary>
            public double[] Predict2(double[] x1, double[] x2)
            {
                if (x1.Length != x2.Length)
                {
                    return null;
                }
                if (coef == null)
                {
                    return null;
                }
                if (3 != coef.Count)
                {
                    return null;
                }
                if (x1.Length == 0)
                {
                    return null;
                }
                var dx = ConstructInX(x1, x2);
                var pred = dx.Multiply(coef);
                return pred.ToArray();
            }
            /// <summary>
            /// Returns coef[0] + coef[1]·x1 + coef[2]·x2 and throws when the model is missing or
            /// was trained with one predictor.
            /// </summary>
            public double Predict2(double x1, double x2)
            {
                if (coef == null)
                {
                    throw new Exception("LinearRegress.Predict2");
                }
                if (3 != coef.Count)
                {
                    throw new Exception("LinearRegress.Predict2");
                }

                var v = new MathNet.Numerics.LinearAlgebra.Double.DenseVector(new double[3] { 1.0, x1, x2 });
                var pred = v.DotProduct(coef);
                return pred;
            }

            /// <summary>
            /// True once any Train call has succeeded on this instance; it does not tell which of
            /// the two model shapes was fitted.
            /// </summary>
            public bool IsOk()
            {
                return (coef != null);
            }
        }

        /// <summary>
        /// One file's result: hits are the points kept for training and outliers the ones set
        /// aside; FilterOutliers moves hits between the two lists.
        /// </summary>
        public class HitsAndOutliers
        {
            public string fileName;
            public List<IMP_SOLDATRO.Elutator.RT.PeptideHit> hits = new List<IMP_SOLDATRO.Elutator.RT.PeptideHit>();
            public List<IMP_SOLDATRO.Elutator.RT.PeptideHit> outliers = new List<IMP_SOLDATRO.Elutator.RT.PeptideHit>();

            /// <summary>
            /// Builds chart points with the hydrophobicity score as X, retention time as Y, 0 as Z
            /// and the hit itself as the tag. Hits the calculator cannot score are left out, so the
            /// list can be shorter than hlist.
            /// </summary>
            private static ZedGraph.PointPairList CalculateHydrophobicity_Internal(IMP_SOLDATRO.Elutator.RT.SSRCalcOptimizer hydroCalc, List<IMP_SOLDATRO.Elutator.RT.PeptideHit> hlist)
            {
                var ppl = new ZedGraph.PointPairList();
                var tlist = ppl;
                foreach (var h in hlist)
                {
                    var hydop = hydroCalc.ScoreSequence(h.Sequence, h.Modifications);
                    if (hydop.HasValue)
                    {
                        tlist.Add(new ZedGraph.PointPair(hydop.Value, h.RetentionTime, 0.0, h));
                    }
                }
                return ppl;
            }

            public ZedGraph.PointPairList CalculateHydrophobicity(IMP_SOLDATRO.Elutator.RT.SSRCalcOptimizer hydroCalc)
            {
                return CalculateHydrophobicity_Internal(hydroCalc, hits);
            }
            public ZedGraph.PointPairList CalculateHydrophobicityForOutliers(IMP_SOLDATRO.Elutator.RT.SSRCalcOptimizer hydroCalc)
            {
                return CalculateHydrophobicity_Internal(hydroCalc, outliers);
            }
            public void FilterOutliers(IMP_SOLDATRO.Elutator.RT.SSRCalcOptimizer hydroCalc, double limitFDR, double outlierFactor)
            {
                // Merging outliers back first makes every call start from the full set, so a new
                // factor or calculator is applied afresh rather than on top of an earlier removal.
                hits.AddRange(outliers);
                outliers.Clear();

                // A factor of zero or below switches filtering off and leaves every hit in hits.
                if (outlierFactor <= 0.0)
                {
                    return;
                }

                // Arrays are sized before unscorable hits are removed and cut to the scored hits
                // before Train1.
                var tdh = new double[hits.Count()];
                var tdt = new double[hits.Count()];
                // Unscorable hits go straight to outliers. After RemoveAt the index steps back, so
                // the next hit is read at the same position and tdh and tdt stay aligned with the
                // shrinking hits list.
                for (int iHit = 0; iHit < hits.Count(); iHit++)
                {
                    var hhh = hydroCalc.ScoreSequence(hits[iHit].Sequence, hits[iHit].Modifications);
                    if (!hhh.HasValue)
                    {
                        outliers.Add(hits[iHit]);
                        hits.RemoveAt(iHit);
                        iHit--;
                        continue;
                    }
                    tdh[iHit] = hhh.Value;
                    tdt[iHit] = hits[iHit].RetentionTime;
                }
                Array.Resize(ref tdh, hits.Count());
                Array.Resize(ref tdt, hits.Count());
                var tmpLinF = new LinearRegress();
                // With fewer than two scorable hits the fit fails and the method stops; only the
                // unscorable hits have then been moved.
                tmpLinF.Train1(tdh, tdt);
                if (!tmpLinF.IsOk())
                {
                    return;
                }

                // Absolute vertical distance of each hit from the fitted line, in retention time
                // units.
                var residual = new double[hits.Count()];
                for (int iHit = 0; iHit < hits.Count(); iHit++)
                {
                    residual[iHit] = Math.Abs(tdt[iHit] - tmpLinF.Predict1(tdh[iHit]));
                }
                var tempList = residual.OrderByDescending(d => d).ToArray();
                // Expected number of wrong hits, scaled by the factor and capped at half the hits;
                // e.g. limitFDR·outlierFactor·count = 7.6 gives 7, and for 100 hits the cap is 50.
                int outlierCntEst = (int)Math.Floor(limitFDR * outlierFactor * hits.Count());
                outlierCntEst = Math.Min(outlierCntEst, hits.Count() / 2);
                // The threshold is the residual at index outlierCntEst of the descending list, and
                // every hit at or above it is removed. At least outlierCntEst + 1 hits therefore
                // go, more on ties; e.g. with 7, every hit at or above the eighth-largest residual
                // is removed.
                double outlierVal = tempList[outlierCntEst];
                // Walking backwards keeps RemoveAt from shifting hits not yet visited, so
                // residual[iHit] still belongs to hits[iHit]; as a result outliers are appended in
                // reverse order.
                for (int iHit = hits.Count(); (--iHit) >= 0; )
                {
                    if (residual[iHit] < outlierVal)
                    {
                        continue;
                    }
                    outliers.Add(hits[iHit]);
                    hits.RemoveAt(iHit);
                }
            }
        }

        /// <summary>
        /// A phospho site whose probability entry in the site column is below this value rejects
        /// the whole hit in IsSiteLocationOk.
        /// </summary>
        private const double SiteLocationThreshold = 95.0;

        /// <summary>
        /// Matches modification text such as M12(Oxidation) and captures the 1-based position as
        /// group 1.
        /// </summary>
        private static Regex[] reggieModifMOxoid = new Regex[1]{  // methionine oxidation
            new Regex(@"M(\d+)[(]Oxidation[)]")
        };
        private static Regex[] reggieModifExclude = reggieModifMOxoid;

        private static Regex[] reggieModifInclude = new Regex[1] {
            new Regex(@"C(\d+)[(]Carbamidomethyl[)]")
        };

        private static Regex[] reggieModifPh = new Regex[2] {
            new Regex(@"S(\d+)[(]Phospho[)]"),
            new Regex(@"T(\d+)[(]Phospho[)]")
        };
        /// <summary>
        /// Same sites as reggieModifPh but followed by a colon, whitespace and a number, capturing
        /// position and probability. The array indexes line up with reggieModifPh, serine first and
        /// threonine second.
        /// </summary>
        private static Regex[] reggieModifPhSite = new Regex[2] {
            new Regex(@"S(\d+)[(]Phospho[)]:\s(\d+\.?\d*)"),
            new Regex(@"T(\d+)[(]Phospho[)]:\s(\d+\.?\d*)")
        };

        /// <summary>
        /// Parsed row with extra data used only while filtering: the decoy flag, the raw
        /// modification and site probability text, and the running FDR at the hit's rank.
        /// </summary>
        internal class PeptideHitW : IMP_SOLDATRO.Elutator.RT.PeptideHit
        {
            public bool Decoy;
            public string strModifications = "";
            public string BestSiteProbabilities = "";
            public double runtimeFDR;
        }

        /// <summary>
        /// Accepted per-file results; AddOptData appends, Clear and RemoveOptData shrink it, and
        /// the read methods see whatever it currently holds.
        /// </summary>
        private List<HitsAndOutliers> optSet = new List<HitsAndOutliers>();
        public HydroProcessor(IMP_SOLDATRO.Elutator.RT.ISSRCalcLogger logger)
        {
            if (logger != null)
            {
                this.Logger = logger;
            }
        }

        /// <summary>
        /// Used when there is no modification column: a lower-case s or t flags that index as 1,
        /// and every other character, lower-case m included, stays 0.
        /// </summary>
        private byte[] getModificationsFromSequence(string sequence)
        {
            byte[] modif = new byte[sequence.Length];
            for (int i = 0; i < sequence.Length; i++)
            {
                if ('s' == sequence[i])  // serine phospho
                {
                    modif[i] = 1;
                    continue;
                }
                if ('t' == sequence[i])  // threonine phospho
                {
                    modif[i] = 1;
                    continue;
                }
            }
            return modif;
        }
        /// <summary>
        /// Builds per-residue flags from the modification text. Oxidised M and phospho S/T
        /// positions are 1-based, so each sets index position − 1. Positions outside 1..sequence
        /// length are ignored, and the residue letter in the text is not checked against the
        /// sequence.
        /// </summary>
        private byte[] getModifications(string sequence, string pd_modification)
        {
            byte[] modif = new byte[sequence.Length];
            foreach (Regex reggieModifOx in reggieModifMOxoid)
            {
                foreach (Match m in reggieModifOx.Matches(pd_modification))
                {
                    int position = int.Parse(m.Groups[1].Value);
                    if (position <= 0) continue;
                    if (position > sequence.Length) continue;

                    modif[position - 1] = 1;
                }
            }
            foreach (Regex reggieModifPh_ in reggieModifPh)
            {
                foreach (Match m in reggieModifPh_.Matches(pd_modification))
                {
                    int position = int.Parse(m.Groups[1].Value);
                    if (position <= 0) continue;
                    if (position > sequence.Length) continue;

                    modif[position - 1] = 1;
                }
            }
            return modif;
        }
        /// <summary>
        /// Pairs each annotated phospho site with the probability entries of the same residue type
        /// and position. One entry below SiteLocationThreshold rejects the hit; sites without a
        /// matching entry, and text with no phospho site, pass.
        /// </summary>
        private bool IsSiteLocationOk(string sequence, string pd_modification, string ptmRSProbabilities)
        {
            for (int iphos = 0, phosMax = reggieModifPh.Count(); iphos < phosMax; iphos++)
            {
                var mc1 = reggieModifPh[iphos].Matches(pd_modification);
                var mc2 = reggieModifPhSite[iphos].Matches(ptmRSProbabilities);
                foreach (var m1 in mc1)
                {
                    int position1 = int.Parse(((Match)m1).Groups[1].Value);
                    foreach (Match m2 in mc2)
                    {
                        int position2 = int.Parse(m2.Groups[1].Value);
                        if (position1 != position2)
                        {
                            continue;
                        }
                        double posProb = double.Parse(m2.Groups[2].Value);
                        if (posProb < SiteLocationThreshold)
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Example: for PMAMK (M at indexes 1 and 3) with only index 1 flagged, cntTot is 2 and
        /// cntMod 1, so the hit is ambiguous. Relies on Modifications being as long as Sequence, as
        /// getModifications builds it.
        /// </summary>
        private bool IsAmbiguousSiteLocation(PeptideHitW ph)
        {
            int cntTot = 0;
            int cntMod = 0;
            for (int i = 0; i < ph.Sequence.Length; i++)
            {
                if (ph.Sequence[i] != 'm' && ph.Sequence[i] != 'M')
                {
                    continue;
                }
                cntTot++;
                if (ph.Modifications[i] == 1)
                {
                    cntMod++;
                }
            }
            // no methionine oxidation found
            if (cntMod == 0)
            {
                return false;
            }
            // some methionines were not explicitly annotated as modified
            if (cntTot != cntMod)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// The protein field is a semicolon-separated accession list; the hit is a decoy if any
        /// trimmed accession starts with decoyMark, even when others are targets.
        /// </summary>
        private bool IsDecoyMatch(string proteins, string decoyMark)
        {
            var protArr = proteins.Split(';');
            foreach (string s in protArr)
            {
                if (s.Trim().StartsWith(decoyMark))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Orders by SpectrumID, then score descending, then longer sequence first, then decoys
        /// before targets, because true compares above false and the sign is flipped.
        /// CalculateFDRforPSMs keeps the first hit of each scan, so a full tie keeps the decoy.
        /// </summary>
        internal static int CompareHitsByScanScore(PeptideHitW a, PeptideHitW b)
        {
            int cmp = 0;

            if ((cmp = a.SpectrumID.CompareTo(b.SpectrumID)) != 0)
            {
                return cmp;
            }

            if ((cmp = a.AmandaScore.CompareTo(b.AmandaScore)) != 0)
            {
                return -cmp;
            }

            if ((cmp = a.Sequence.Length.CompareTo(b.Sequence.Length)) != 0)
            {
                return -cmp;
            }

            cmp = a.Decoy.CompareTo(b.Decoy);
            return -cmp;
        }
        /// <summary>
        /// Score descending, then longer sequence first, then targets before decoys because the
        /// last comparison is not negated; the running FDR is counted in this order.
        /// </summary>
        internal static int CompareHitsByScore(PeptideHitW a, PeptideHitW b)
        {
            int cmp = 0;
            if ((cmp = a.AmandaScore.CompareTo(b.AmandaScore)) != 0)
            {
                return -cmp;
            }

            if ((cmp = a.Sequence.Length.CompareTo(b.Sequence.Length)) != 0)
            {
                return -cmp;
            }

            cmp = a.Decoy.CompareTo(b.Decoy);
            return cmp;
        }
        /// <summary>
        /// Puts identical sequence and modification text next to each other with the earliest
        /// retention time first, which SelectFirstTimeMatches depends on.
        /// </summary>
        internal static int CompareHitsBySequenceRt(PeptideHitW a, PeptideHitW b)
        {
            int cmp = 0;
            if ((cmp = a.Sequence.CompareTo(b.Sequence)) != 0)
            {
                return cmp;
            }
            if ((cmp = a.strModifications.CompareTo(b.strModifications)) != 0)
            {
                return cmp;
            }

            cmp = a.RetentionTime.CompareTo(b.RetentionTime);
            return cmp;
        }

        /// <summary>
        /// Sorts the input in place and keeps one best hit per spectrum, then sorts the survivors
        /// by score. Each hit gets decoys over targets counted from the top down to itself; e.g. 1
        /// decoy among the first 51 hits gives 1/50 = 0.02, and a decoy at the top gives 1.0
        /// because the divisor is at least 1.
        /// </summary>
        private static List<PeptideHitW> CalculateFDRforPSMs(List<PeptideHitW> hitsw)
        {
            hitsw.Sort(CompareHitsByScanScore);
            var hitsUniqueScan = new List<PeptideHitW>();

            hitsUniqueScan.Add(hitsw[0]);
            for (int i = 1; i < hitsw.Count(); i++)
            {
                if (hitsUniqueScan.Last().SpectrumID == hitsw[i].SpectrumID)
                {
                    continue;
                }
                hitsUniqueScan.Add(hitsw[i]);
            }
            hitsUniqueScan.Sort(CompareHitsByScore);

            int tdfdrT = 0, tdfdrD = 0;
            for (int i = 0; i < hitsUniqueScan.Count(); i++)
            {
                if (hitsUniqueScan[i].Decoy)
                {
                    tdfdrD++;
                }
                else
                {
                    tdfdrT++;
                }
                hitsUniqueScan[i].runtimeFDR = (double)tdfdrD / (double)Math.Max(tdfdrT, 1);
            }
            return hitsUniqueScan;
        }
        /// <summary>
        /// Returns the inclusive last index of the score-sorted list to keep for the FDR limit;
        /// AddOptData keeps 1 + index hits, so the top hit is always kept.
        /// </summary>
        private static int CalculateReliableLastIdx(List<PeptideHitW> featuresR1Sorted, double toFDR)
        {
            // calculate the last most reliable PSM
            var stabilityFdr = 0.5 * toFDR;
            // The search for the first crossing of the full limit starts just before the FDR first
            // passes half the limit, so crossings of toFDR before that point are ignored.
            var stabilizerCutIdx1 = featuresR1Sorted.FindIndex(f => f.runtimeFDR > stabilityFdr) - 1;
            if (stabilizerCutIdx1 < 0)
            {
                stabilizerCutIdx1 = 0;
            }
            // With no hit above the limit, the first crossing is past the end of the list.
            var stabilizerCutIdx = featuresR1Sorted.FindIndex(stabilizerCutIdx1, r => r.runtimeFDR > toFDR);
            stabilizerCutIdx = (stabilizerCutIdx < 0 ? featuresR1Sorted.Count : stabilizerCutIdx) - 1;
            if (stabilizerCutIdx < 0)
            {
                stabilizerCutIdx = 0;
            }
            // Last position anywhere in the list still at or under the limit; it can lie beyond a
            // stretch where the FDR rose above it.
            var stabilizerCutIdx2 = featuresR1Sorted.FindLastIndex(r => r.runtimeFDR <= toFDR);
            if (stabilizerCutIdx2 < 0)
            {
                stabilizerCutIdx2 = 0;
            }

            // When the two cut points differ, the result is their midpoint, moved to the nearest
            // hit strictly under the limit. The search checks mid+i before mid−i, for i up to the
            // distance back to stabilizerCutIdx. E.g. cuts 99 and 151 give 125 and up to 26 steps,
            // and 125 stays if none qualifies.
            int resultIdx = stabilizerCutIdx;
            if (stabilizerCutIdx != stabilizerCutIdx2)
            {
                resultIdx = (stabilizerCutIdx + stabilizerCutIdx2) / 2;
                int d = resultIdx - stabilizerCutIdx;
                for (int i = 0; i <= d; ++i)
                {
                    if (featuresR1Sorted[resultIdx + i].runtimeFDR < toFDR)
                    {
                        resultIdx += i;
                        break;
                    }
                    if (featuresR1Sorted[resultIdx - i].runtimeFDR < toFDR)
                    {
                        resultIdx -= i;
                        break;
                    }
                }
            }
            return resultIdx;
        }
        /// <summary>
        /// Sorts the input in place and keeps the earliest-eluting hit of each sequence and
        /// modification text, then upper-cases the sequences. Grouping happens before upper-casing,
        /// so lower-case phospho markers still separate sequences, and getModificationsFromSequence
        /// must run before this call.
        /// </summary>
        private List<PeptideHitW> SelectFirstTimeMatches(List<PeptideHitW> hitsw)
        {
            var resultList = new List<PeptideHitW>();
            if (hitsw.Count() == 0)
            {
                return resultList;
            }
            hitsw.Sort(CompareHitsBySequenceRt);
            resultList.Add(hitsw[0]);
            for (int i = 1; i < hitsw.Count(); i++)
            {
                // Equal groups are adjacent after the sort, so comparing with the last kept hit is
                // enough, and the first of each group has the smallest retention time.
                if (resultList.Last().Sequence.CompareTo(hitsw[i].Sequence) != 0
                    || resultList.Last().strModifications.CompareTo(hitsw[i].strModifications) != 0)
                {
                    resultList.Add(hitsw[i]);
                    continue;
                }
            }
            foreach (var ph in resultList)
            {
                ph.Sequence = ph.Sequence.ToUpper();
            }
            return resultList;
        }

        public void Clear()
        {
            optSet.Clear();
        }

        /// <summary>
        /// Returns only the files accepted in this call, and earlier entries stay, so a file read
        /// twice is stored twice. Files dropped for too few hits are not logged.
        /// </summary>
        public List<string> AddOptData(IList<string> file_names, double limitRtGradient, double limitFDR, string decoyMark, IMP_SOLDATRO.Elutator.RT.SSRCalcOptimizer hydroCalc, double outlierFactor)
        {
            int nOriginalCount = optSet.Count();
            var parsedFiles = new List<string>();
            foreach (string file_name in file_names)
            {
                if (!System.IO.File.Exists(file_name))
                {
                    Logger.WriteLine("Specified file does not exist: {0}", file_name);
                    continue;
                }
                // ReadLines is lazy: Count walks the file once, and the loop below reads it again;
                // a header line plus at least one row is required.
                var lines = System.IO.File.ReadLines(file_name);
                if (lines.Count() <= 1)
                {
                    Logger.WriteLine("No sequences are found in file {0}", file_name);
                    continue;
                }
                var hitsw = new List<PeptideHitW>();

                // Column slots are 0 scan, 1 sequence, 2 retention time (all three required), 3
                // score, 4 rank, 5 protein accessions, 6 modification text and 7 site
                // probabilities. -1 marks a missing column, and a later header alias for the same
                // slot overwrites an earlier one.
                int[] icols = new int[8] { -1, -1, -1, -1, -1, -1, -1, -1 };
                bool bFirst = true;
                foreach (string line in lines)
                {
                    if (bFirst)
                    {
                        var cols = line.Split('\t');
                        for (int i = 0; i < cols.Count(); i++)
                        {
                            string coln = cols[i].Trim('\"');
                            if (string.Compare(coln, "First Scan") == 0)
                            {
                                icols[0] = i;
                                continue;
                            }
                            if (string.Compare(coln, "FirstScan") == 0)
                            {
                                icols[0] = i;
                                continue;
                            }
                            if (string.Compare(coln, "SpectrumID") == 0)
                            {
                                icols[0] = i;
                                continue;
                            }
                            if (string.Compare(coln, "Sequence") == 0)
                            {
                                icols[1] = i;
                                continue;
                            }
                            if (string.Compare(coln, "Annotated Sequence") == 0)
                            {
                                icols[1] = i;
                                continue;
                            }
                            if (string.Compare(coln, "RT [min]") == 0)
                            {
                                icols[2] = i;
                                continue;
                            }
                            if (string.Compare(coln, "RT_min") == 0)
                            {
                                icols[2] = i;
                                continue;
                            }
                            if (string.Compare(coln, "Amanda Score") == 0)
                            {
                                icols[3] = i;
                                continue;
                            }
                            if (string.Compare(coln, "Search Engine Rank") == 0)
                            {
                                icols[4] = i;
                                continue;
                            }
                            if (string.Compare(coln, "Protein Group Accessions") == 0)
                            {
                                icols[5] = i;
                                continue;
                            }
                            if (string.Compare(coln, "Protein Accessions") == 0)
                            {
                                icols[5] = i;
                                continue;
                            }
                            if (string.Compare(coln, "Modifications") == 0)
                            {
                                icols[6] = i;
                                continue;
                            }
                            // Only this header is matched by substring, so any column whose name
                            // contains the phrase fills slot 7.
                            if (coln.Contains("Best Site Probabilities"))
                            {
                                icols[7] = i;
                                continue;
                            }
                        }

                        bool bColumnsOk = true;
                        for (int i = 0; i < 3; i++)
                        {
                            if (-1 != icols[i])
                            {
                                continue;
                            }
                            bColumnsOk = false;
                            break;
                        }
                        if (!bColumnsOk)
                        {
                            Logger.WriteLine("Not all requited data columns are found in file '{0}'; file skipped", file_name);
                            Logger.WriteLine("Required data are ‘First Scan’, ‘Sequence’, ‘RT [min]’");
                            // Ends the row loop for this file, so none of its data rows are
                            // parsed.
                            break;
                        }
                        bFirst = false;
                        continue;
                    }
                    var vals = line.Split('\t');
                    var ph = new PeptideHitW();
                    // Any row that fails to parse or has too few fields is dropped by the catch;
                    // double.Parse reads retention time and score in the current culture.
                    try
                    {
                        ph.SpectrumID = int.Parse(vals[icols[0]].Trim('\"'));
                        ph.Sequence = vals[icols[1]].Trim('\"');
                        ph.RetentionTime = double.Parse(vals[icols[2]].Trim('\"'));
                        if (icols[3] >= 0)
                        {
                            ph.AmandaScore = double.Parse(vals[icols[3]].Trim('\"'));
                        }
                        if (icols[4] >= 0)
                        {
                            ph.SearchEngineRank = int.Parse(vals[icols[4]].Trim('\"'));
                        }
                        else
                        {
                            // Without a rank column each hit counts as rank 1, and without a
                            // protein column each counts as a target.
                            ph.SearchEngineRank = 1;
                        }
                        if (icols[5] >= 0)
                        {
                            ph.Decoy = IsDecoyMatch(vals[icols[5]].Trim('\"'), decoyMark);
                        }
                        else
                        {
                            ph.Decoy = false;
                        }
                        if (icols[6] >= 0)
                        {
                            ph.strModifications = vals[icols[6]].Trim('\"');
                        }
                        if (icols[7] >= 0)
                        {
                            ph.BestSiteProbabilities = vals[icols[7]].Trim('\"');
                        }
                    }
                    catch { continue; }

                    hitsw.Add(ph);
                }
                // FDR filtering needs both a score and a protein column.
                if (icols[3] >= 0 && icols[5] >= 0)
                {
                    hitsw = CalculateFDRforPSMs(hitsw);
                    // Cutting at the reliable index happens before decoys are removed, so decoys
                    // shape the FDR but are never kept.
                    int resultIdx = CalculateReliableLastIdx(hitsw, limitFDR);
                    var reliablePsms = hitsw.GetRange(0, 1 + resultIdx);
                    reliablePsms.RemoveAll(h => h.Decoy);
                    hitsw = reliablePsms;
                }
                // With modification text, hits are filtered on phospho site probability when that
                // column exists, and otherwise on partial methionine oxidation. Without
                // modification text, flags come from lower-case letters and nothing is filtered
                // here.
                if (icols[6] >= 0)
                {
                    var reliableFilter = new List<PeptideHitW>();
                    foreach (var ph in hitsw)
                    {
                        ph.Modifications = getModifications(ph.Sequence, ph.strModifications);
                        if (ph.Modifications.Contains((byte)255))
                        {
                            continue; // exclude sequences with unacceptable modifications
                        }
                        if (icols[7] >= 0)
                        {
                            if (!IsSiteLocationOk(ph.Sequence, ph.strModifications, ph.BestSiteProbabilities))
                            {
                                continue;
                            }
                        }
                        else
                        {
                            if (IsAmbiguousSiteLocation(ph))
                            {
                                continue;
                            }
                        }
                        reliableFilter.Add(ph);
                    }
                    hitsw = reliableFilter;
                }
                else
                {
                    foreach (var ph in hitsw)
                    {
                        ph.Modifications = getModificationsFromSequence(ph.Sequence);
                    }
                }
                // From here sequences are upper case, with one hit per sequence and modification
                // text.
                hitsw = SelectFirstTimeMatches(hitsw);

                // filter hits with excessive retention times
                // (usually detected at the end of gradient flush)
                hitsw = hitsw.Where(t => t.RetentionTime <= limitRtGradient).ToList();
                // More than 10 hits are needed both before and after outlier filtering for the
                // file to be stored; a null hydroCalc skips outlier filtering.
                if (hitsw.Count() > 10)
                {
                    var thao = new HitsAndOutliers();
                    thao.fileName = file_name;
                    thao.hits.AddRange(hitsw);

                    if (hydroCalc != null)
                    {
                        thao.FilterOutliers(hydroCalc, limitFDR, outlierFactor);
                    }

                    if (thao.hits.Count() > 10)
                    {
                        optSet.Add(thao);
                    }
                }
            }
            // Only entries appended during this call are counted, logged and returned.
            if (optSet.Count() > nOriginalCount)
            {
                Logger.WriteLine("Successfully read {0} files; {1} highly reliable PSMs are estimated"
                    , optSet.Count() - nOriginalCount
                    , optSet.Where((hx, i) => i >= nOriginalCount).Sum(o => o.hits.Count()));
                for (int i = nOriginalCount; i < optSet.Count(); i++)
                {
                    parsedFiles.Add(optSet[i].fileName);
                    Logger.WriteLine("{0} highly reliable PSMs from {1}", optSet[i].hits.Count(), optSet[i].fileName);
                }
            }
            return parsedFiles;
        }

        /// <summary>
        /// Returns the first entry whose file name matches ignoring case, or null when none does.
        /// </summary>
        public HitsAndOutliers GetOptData(string fileName)
        {
            foreach (var pair in optSet)
            {
                if (string.Compare(pair.fileName, fileName, true) == 0)
                {
                    return pair;
                }
            }
            return null;
        }
        /// <summary>
        /// Removes every entry whose file name matches ignoring case, not just the first.
        /// </summary>
        public void RemoveOptData(string fileName)
        {
            optSet.RemoveAll(h => string.Compare(h.fileName, fileName, true) == 0);
        }
        /// <summary>
        /// totalUnique counts distinct sequence strings of kept hits across all files, ignoring
        /// modification text; e.g. A, A, B gives 2. Outliers add only to totalOutliers.
        /// </summary>
        public void CalculateSummary(out int totalFiles, out int totalPoints, out int totalUnique, out int totalOutliers)
        {
            totalFiles = optSet.Count();
            totalPoints = optSet.Sum(d => d.hits.Count());
            totalOutliers = optSet.Sum(d => d.outliers.Count());

            var seqList = new List<string>();
            foreach (var d in optSet)
            {
                seqList.AddRange(d.hits.Select(sq => sq.Sequence));
            }
            seqList.Sort();

            int uniqCount = seqList.Count() > 0 ? 1 : 0;
            for (int i = 1; i < seqList.Count(); i++)
            {
                if (string.Compare(seqList[i - 1], seqList[i]) != 0)
                {
                    uniqCount++;
                }
            }
            totalUnique = uniqCount;
        }
        /// <summary>
        /// Returns null rather than an empty list when nothing is loaded. The inner lists are each
        /// entry's own hits list rather than copies, so changes to them show up in optSet.
        /// </summary>
        public List<List<IMP_SOLDATRO.Elutator.RT.PeptideHit>> GetAllOptimizationData()
        {
            if (optSet.Count() == 0)
            {
                return null;
            }
            return
                optSet.Select(o => o.hits).ToList();
        }

        /// <summary>
        /// Fits retention time against score and returns the line's end points at the smallest and
        /// largest score, for drawing. With fewer than two points ref_t is all zeros and sigma 0.
        /// </summary>
        public static void CalcFittingRefPoints(ZedGraph.PointPairList ht, out double[] ref_h, out double[] ref_t, out double sigma, out double corr)
        {
            var linF = new LinearRegress();
            double[] tdh = ht.Select(h => h.X).ToArray();
            double[] tdt = ht.Select(h => h.Y).ToArray();
            linF.Train1(tdh, tdt);
            ref_h = new double[2];
            if (linF.IsOk())
            {
                ref_h[0] = tdh.Min();
                ref_h[1] = tdh.Max();
                ref_t = linF.Predict1(ref_h);
            }
            else
            {
                ref_t = new double[2];
            }
            sigma = linF.Sigma;

            // Pearson correlation from centred sums, xyv / √(xxv·yyv); it is computed directly
            // from the points, not from the fitted model.
            double xm = tdh.Average();
            double ym = tdt.Average();
            double xyv = 0;
            double xxv = 0;
            double yyv = 0;
            for (int i = 0, max = tdh.Count(); i < max; i++)
            {
                double xp = tdh[i] - xm;
                double yp = tdt[i] - ym;
                xyv += xp * yp;
                xxv += xp * xp;
                yyv += yp * yp;
            }
            corr = xyv / Math.Sqrt(xxv * yyv);
        }
    }
}
