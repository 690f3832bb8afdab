/*
 * Tests SSRCalcOptimizer through its public calls and its log output. Model files and hit lists
 * are generated in a per-test temporary directory. The synthetic lists follow a known coefficient
 * set, so Run has a target it can approach, and pooled RMSD is read back by parsing Check's log
 * line.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IMP_SOLDATRO.Elutator.RT;
using Xunit;

namespace Elutator.RTTrainer.Tests
{
    public class SSRCalcOptimizerTests
    {
        private readonly ListLogger log = new ListLogger();
        private readonly string dir = TestData.NewDir();

        private string Model(string name, params string[] lines)
        {
            string path = Path.Combine(dir, name);
            File.WriteAllLines(path, lines);
            return path;
        }

        /// <summary>Hit lists whose times follow the start model with W and K changed, one gradient each.</summary>
        private List<List<PeptideHit>> Data(int lists)
        {
            // Start model with W = 3.0 and K = 2.0. List l gets times 5 + (l + 1) × score, so
            // lists 0, 1 and 2 have slopes 1, 2 and 3.
            var truth = new SSRCalcOptimizer(null);
            truth.ParamReadSet(Model("truth.txt", "W\t3.0", "K\t2.0"));
            return Enumerable.Range(0, lists).Select(l => TestData.Peptides(60, 10 + l)
                .Select(p => new PeptideHit { Sequence = p, RetentionTime = 5.0 + (l + 1) * truth.ScoreSequence(p, null).Value })
                .ToList()).ToList();
        }

        private double PooledRmsd(SSRCalcOptimizer opt)
        {
            log.Lines.Clear();
            opt.Check();
            string line = log.Lines.Single(l => l.StartsWith("Pooled RMSD = "));
            // The line reads 'Pooled RMSD = x min', so the fourth space-separated word is the
            // number.
            return double.Parse(line.Split(' ')[3]);
        }

        [Fact]
        public void ParamReadSet_ChangesScoresAndKeepsThemOnBadFiles()
        {
            var opt = new SSRCalcOptimizer(log);
            Assert.Equal(4.0, opt.ScoreSequence("AA", null).Value, 9);

            opt.ParamReadSet(Model("good.txt", "# a comment", "A\t10.5", "", "m\t-1"));
            // A = 10.5 gives 2 × 10.5 = 21.0; the comment and blank lines are skipped.
            Assert.Equal(21.0, opt.ScoreSequence("AA", null).Value, 9);

            // The valid first line is discarded too, since any malformed line rejects the whole
            // file; C stays 2.6.
            opt.ParamReadSet(Model("bad.txt", "C\t1", "A\tten"));
            opt.ParamReadSet(Path.Combine(dir, "missing.txt"));
            Assert.Equal(21.0, opt.ScoreSequence("AA", null).Value, 9);
            Assert.Equal(2.6, opt.ScoreSequence("C", null).Value, 9);
            Assert.Equal(2, log.Lines.Count);
        }

        [Fact]
        public void ScoreSequence_UsesModifiedKeysAndRejectsUnknownResidues()
        {
            var opt = new SSRCalcOptimizer(null);
            opt.ParamReadSet(Model("mod.txt", "m\t100", "s\t50"));

            // The modification bytes turn the third letter into m and the fourth into s: A 2.0 + M
            // 5.5 + m 100 + s 50.
            Assert.Equal(2.0 + 5.5 + 100.0 + 50.0, opt.ScoreSequence("amMs", new byte[] { 0, 0, 1, 1 }).Value, 9);
            // The one-byte array covers only A, so M counts as unmodified.
            Assert.Equal(7.5, opt.ScoreSequence("AM", new byte[] { 0 }).Value, 9);
            Assert.Null(opt.ScoreSequence("AXA", null));
            Assert.Null(opt.ScoreSequence("AC", new byte[] { 0, 1 }));
            Assert.Null(opt.ScoreSequence("", null));
        }

        [Fact]
        public void Run_LowersPooledRmsdAndWritesModelFiles()
        {
            var data = Data(2);
            var opt = new SSRCalcOptimizer(log);
            opt.Construct(data);
            double before = PooledRmsd(opt);
            opt.SetOutDirectory(dir);

            opt.Run(new SSRCalcStopper());

            string last = opt.GetLastModelFile();
            var written = Directory.GetFiles(dir, "rtmodel_*.txt").OrderBy(f => f).ToList();
            Assert.True(written.Count > 1);
            Assert.Equal(written.Last(), last);
            Assert.Contains(log.Lines, l => l.StartsWith("Optimization finished"));

            var reread = new SSRCalcOptimizer(log);
            reread.ParamReadSet(last);
            reread.Construct(data);
            double after = PooledRmsd(reread);
            // Reloading the written file must give less than half the starting error, and
            // identical scores, since values are saved with round-trip formatting.
            Assert.True(after < before / 2, string.Format("{0} -> {1}", before, after));
            Assert.Equal(opt.ScoreSequence("WKLEGAK", null), reread.ScoreSequence("WKLEGAK", null));
        }

        [Fact]
        public void Run_EndsAtOnceWhenStopIsAlreadyRequested()
        {
            var opt = new SSRCalcOptimizer(log);
            opt.Construct(Data(1));
            opt.SetOutDirectory(dir);

            // The flag is read before the first trial, so no pass completes and no file is
            // written.
            opt.Run(new SSRCalcStopper { StopRequested = true });

            Assert.Null(opt.GetLastModelFile());
            Assert.Empty(Directory.GetFiles(dir, "rtmodel_*.txt"));
            Assert.Contains(log.Lines, l => l.StartsWith("Optimization stopped after 0 passes"));
        }

        [Fact]
        public void Check_ReportsEveryListAndUntrainableCoefficients()
        {
            var data = Data(3);
            // AXK cannot be scored, so list 3 reports 61 hits but 60 scorable.
            data[2].Add(new PeptideHit { Sequence = "AXK", RetentionTime = 1.0 });
            var opt = new SSRCalcOptimizer(log);
            opt.Construct(data);

            opt.Check();

            // log.Lines[0] holds the opening summary, so the three lists follow at indices 1 to 3.
            Assert.Contains("Data set 1: 60 hits, 60 scorable", log.Lines[1]);
            Assert.Contains("Data set 2: 60 hits, 60 scorable", log.Lines[2]);
            Assert.Contains("Data set 3: 61 hits, 60 scorable", log.Lines[3]);
            // Generated peptides never contain M, so M has no data to train it.
            Assert.Contains(log.Lines, l => l.StartsWith("M: used by 0 residues; WARNING"));
            Assert.Contains(log.Lines, l => l.StartsWith("W: used by") && !l.Contains("WARNING"));
        }
    }
}
