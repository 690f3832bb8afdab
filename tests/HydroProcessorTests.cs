/*
 * Tests HydroProcessor, which loads tab-separated hit files into per-file data sets through
 * AddOptData. Here AddOptData is always called with 120.0, 0.01 and 'REV', plus an outlier factor
 * that each test chooses. The files hold hits whose times lie on 20 + 0.5 × start-model
 * hydrophobicity, plus extra rows. The assertions check which hits land in hits, in outliers or
 * nowhere, which files are accepted, and what is logged and summarised.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IMP_SOLDATRO.Elutator.RT;
using Xunit;

namespace Elutator.RTTrainer.Tests
{
    public class HydroProcessorTests
    {
        /// <summary>
        /// All seven column names; rows in the first test give their values in this order.
        /// </summary>
        private const string FullHeader = "First Scan\tAnnotated Sequence\tRT [min]\tAmanda Score\tProtein Accessions\tModifications\tBest Site Probabilities";

        private readonly ListLogger log = new ListLogger();
        private readonly SSRCalcOptimizer model = new SSRCalcOptimizer(null);
        private readonly string dir = TestData.NewDir();
        private readonly HydroProcessor holder;

        public HydroProcessorTests()
        {
            // xUnit builds a new instance for each test, so every test gets a fresh logger, model,
            // holder and temporary directory.
            holder = new HydroProcessor(log);
        }

        private List<string> Load(double outlierFactor, params string[] files)
        {
            return holder.AddOptData(files, 120.0, 0.01, "REV", model, outlierFactor);
        }

        private static List<string> Targets(List<string> peptides, Func<int, string, string> row)
        {
            // Builds rows for the first 30 peptides only; callers add any other rows by hand.
            return peptides.Take(30).Select((p, i) => row(i, p)).ToList();
        }

        [Fact]
        public void AddOptData_KeepsReliableFirstElutedHitsAndSkipsBadFiles()
        {
            var p = TestData.Peptides(33, 1);
            var rows = Targets(p, (i, s) => TestData.Row(i + 1, s, TestData.Rt(s), 1000 - i, "P" + i, "", ""));
            // A row whose accession carries the REV mark, scored 500, and a target scored 400
            // below it; neither appears among the kept hits.
            rows.Add(TestData.Row(31, p[30], TestData.Rt(p[30]), 500, "REV_P1", "", ""));
            rows.Add(TestData.Row(32, p[31], TestData.Rt(p[31]), 400, "P31", "", ""));
            rows.Add(TestData.Row(33, "LLSPEGAK", 30.0, 2000, "P40", "S3(Phospho)", "S3(Phospho): 50"));
            // A second hit for p[0], 5 minutes later and with a higher score; the kept time is the
            // earlier one.
            rows.Add(TestData.Row(34, p[0], TestData.Rt(p[0]) + 5.0, 2001, "P0", "", ""));
            // Timed at 130.0, past the 120.0 passed to Load; it is absent from the kept hits.
            rows.Add(TestData.Row(35, p[32], 130.0, 2002, "P32", "", ""));
            string good = TestData.Write(dir, "good.txt", FullHeader, rows);
            // A 10-hit file; it is not among the files AddOptData returns.
            string small = TestData.OnLine(dir, "small.txt", 10, 2);
            // Has no RT column, so it is rejected with a logged message.
            string noRt = TestData.Write(dir, "nort.txt", "First Scan\tAnnotated Sequence", p.Select((s, i) => i + "\t" + s));

            var added = Load(0.0, good, small, noRt);

            Assert.Equal(new[] { good }, added);
            var set = holder.GetOptData(good);
            Assert.Equal(p.Take(30).OrderBy(s => s), set.hits.Select(h => h.Sequence).OrderBy(s => s));
            Assert.Equal(TestData.Rt(p[0]), set.hits.Single(h => h.Sequence == p[0]).RetentionTime, 6);
            Assert.Empty(set.outliers);
            int files, points, unique, outliers;
            holder.CalculateSummary(out files, out points, out unique, out outliers);
            // Files, points, unique sequences and outliers: one file with 30 distinct kept hits.
            Assert.Equal(new[] { 1, 30, 30, 0 }, new[] { files, points, unique, outliers });
            Assert.Contains(log.Lines, l => l.Contains("nort.txt") && l.StartsWith("Not all requited data columns"));
            Assert.Contains("30 highly reliable PSMs from " + good, log.Lines);
        }

        [Fact]
        public void FilterOutliers_MovesUnscorableHitsWithoutFittingThem()
        {
            var p = TestData.Peptides(40, 3);
            // Only p[7] sits 3 minutes off the line.
            var rows = p.Select((s, i) => TestData.Row(i + 1, s, TestData.Rt(s) + (i == 7 ? 3.0 : 0.0))).ToList();
            // X is not a key of the optimizer, so these five sequences cannot be scored.
            rows.AddRange(Enumerable.Range(0, 5).Select(i => TestData.Row(50 + i, "PEPXIDE" + "ACDEF"[i], 50.0)));
            string file = TestData.Write(dir, "outl.txt", "First Scan\tAnnotated Sequence\tRT [min]", rows);

            // 0.01 * 2 * 40 hits estimates no outliers, so only the largest residual goes
            Load(2.0, file);

            var set = holder.GetOptData(file);
            Assert.Equal(6, set.outliers.Count);
            // The five unscorable hits go to outliers alongside p[7].
            Assert.Equal(5, set.outliers.Count(h => h.Sequence.Contains("X")));
            Assert.Contains(set.outliers, h => h.Sequence == p[7]);
        }

        [Fact]
        public void AddOptData_FiltersByFdrWhenScoreIsTheFirstColumn()
        {
            var p = TestData.Peptides(32, 4);
            // The score comes first here, so Row arguments follow the header order: score, scan,
            // sequence, time, accession, modifications.
            var rows = Targets(p, (i, s) => TestData.Row(1000 - i, i + 1, s, TestData.Rt(s), "P" + i, ""));
            rows.Add(TestData.Row(500, 31, p[30], TestData.Rt(p[30]), "REV_P1", ""));
            rows.Add(TestData.Row(400, 32, p[31], TestData.Rt(p[31]), "P31", ""));
            // without site probabilities, oxidation on some but not all methionines is ambiguous
            rows.Add(TestData.Row(2000, 33, "MLMEGAK", 30.0, "P40", "M1(Oxidation)"));
            // Both methionines are oxidised, so the hit is kept with modification byte 1 at
            // indices 0 and 2.
            rows.Add(TestData.Row(2001, 34, "MLMEGVK", 30.0, "P41", "M1(Oxidation); M3(Oxidation)"));
            string file = TestData.Write(dir, "scorefirst.txt", "Amanda Score\tFirst Scan\tAnnotated Sequence\tRT [min]\tProtein Accessions\tModifications", rows);
            string noDecoy = TestData.Write(dir, "nodecoy.txt", "First Scan\tAnnotated Sequence\tRT [min]\tAmanda Score\tProtein Accessions",
                Targets(p, (i, s) => TestData.Row(i + 1, s, TestData.Rt(s), 1000 - i, "P" + i)));

            Load(0.0, file, noDecoy);

            // the running FDR never passes the limit, so every hit is reliable
            Assert.Equal(30, holder.GetOptData(noDecoy).hits.Count);
            var hits = holder.GetOptData(file).hits;
            // 30 targets plus MLMEGVK; the REV row, the target ranked below it and MLMEGAK are
            // gone.
            Assert.Equal(31, hits.Count);
            Assert.DoesNotContain(hits, h => h.Sequence == p[30] || h.Sequence == p[31] || h.Sequence == "MLMEGAK");
            Assert.Equal(new byte[] { 1, 0, 1, 0, 0, 0, 0 }, hits.Single(h => h.Sequence == "MLMEGVK").Modifications);
        }

        [Fact]
        public void AddOptData_DropsPoorlyLocalisedPhosphoSites()
        {
            var p = TestData.Peptides(30, 5);
            var rows = Targets(p, (i, s) => TestData.Row(i + 1, s, TestData.Rt(s), "", ""));
            // Site probability 50 is dropped, 99.5 is kept with the serine marked, and n/a is
            // kept.
            rows.Add(TestData.Row(31, "LLSPEGAK", 30.0, "S3(Phospho)", "S3(Phospho): 50"));
            rows.Add(TestData.Row(32, "LLSPEGVK", 30.0, "S3(Phospho)", "S3(Phospho): 99.5"));
            rows.Add(TestData.Row(33, "LLSPEGWK", 30.0, "S3(Phospho)", "S3(Phospho): n/a"));
            string file = TestData.Write(dir, "phospho.txt", "First Scan\tAnnotated Sequence\tRT [min]\tModifications\tBest Site Probabilities", rows);

            Load(0.0, file);

            var hits = holder.GetOptData(file).hits;
            Assert.DoesNotContain(hits, h => h.Sequence == "LLSPEGAK");
            Assert.Equal(new byte[] { 0, 0, 1, 0, 0, 0, 0, 0 }, hits.Single(h => h.Sequence == "LLSPEGVK").Modifications);
            Assert.Contains(hits, h => h.Sequence == "LLSPEGWK");
        }

        [Fact]
        public void PlotData_GivesFittedLineEndsRmsdAndCorrelation()
        {
            // Every time lies exactly on 20 + 0.5 × hydrophobicity, so the fit must be perfect.
            string file = TestData.OnLine(dir, "line.txt", 30, 6);
            Load(0.0, file);

            var points = holder.GetOptData(file).CalculateHydrophobicity(model);
            double[] h, t;
            double rmsd, r;
            HydroProcessor.CalcFittingRefPoints(points, out h, out t, out rmsd, out r);

            Assert.Equal(30, points.Count);
            // Each point carries its PeptideHit in Tag and its retention time as Y.
            Assert.All(points, pt => Assert.Equal(TestData.Rt(((PeptideHit)pt.Tag).Sequence), pt.Y, 6));
            Assert.Equal(new[] { points.Min(pt => pt.X), points.Max(pt => pt.X) }, h);
            Assert.Equal(20.0 + 0.5 * h[0], t[0], 6);
            Assert.Equal(20.0 + 0.5 * h[1], t[1], 6);
            Assert.True(rmsd < 1e-6);
            Assert.Equal(1.0, r, 6);
        }
    }
}
