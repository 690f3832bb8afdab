/*
 * Drives TrainGUIForm as a user would, but reaches its private controls, fields and handlers by
 * reflection instead of simulated input. Each test shows a real form, pumps the message queue and
 * checks one area: the graph setup, saving and loading a project file, removing a file with
 * Delete, closing during a test run, or the help file shipped beside the program.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using IMP_SOLDATRO.Elutator.RT;
using Xunit;
using ZedGraph;

namespace Elutator.RTTrainer.Tests
{
    /// <summary>Runs the form under the X display that the test command provides.</summary>
    public class TrainGUIFormTests
    {
        private readonly string dir = TestData.NewDir();

        private static TrainGUIForm Start()
        {
            var form = new TrainGUIForm();
            form.Show();
            // Pumps pending messages so the form finishes loading before a test touches it.
            Application.DoEvents();
            return form;
        }

        private static T Get<T>(object o, string field)
        {
            // Non-public instance fields are looked up by name on the object's runtime type.
            return (T)o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        private static object Call(object o, string method, params object[] args)
        {
            // Invokes a non-public instance method by name, passing args as its parameters.
            return o.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, args);
        }

        [Fact]
        public void Start_DrawsThreeCurvesAndTooltipShowsModifiedResidues()
        {
            using (var form = Start())
            {
                var zg = Get<ZedGraphControl>(form, "zg1");
                var pane = zg.GraphPane;
                // The three curves are expected in this order, so index 1 below is the Points
                // curve.
                Assert.Equal(new[] { "Fitting", "Points", "Outliers" }, pane.CurveList.Select(c => c.Label.Text));
                Assert.Equal("Hydrophobicity", pane.XAxis.Title.Text);
                Assert.Equal("Retention time, min", pane.YAxis.Title.Text);

                // Byte 1 at index 3 marks the T as modified.
                var hit = new PeptideHit { Sequence = "PEPTIDE", Modifications = new byte[] { 0, 0, 0, 1, 0, 0, 0 } };
                pane.CurveList[1].AddPoint(new PointPair(12.5, 30.25, 0.0, hit));
                // Reads the handler attached to the PointValueEvent backing field and calls it
                // directly, as the graph would for a tooltip on point 0.
                var handler = Get<ZedGraphControl.PointValueHandler>(zg, "PointValueEvent");
                string tip = handler(zg, pane, pane.CurveList[1], 0);

                // The modified residue is shown in lower case, and both coordinates with two
                // decimals.
                Assert.Contains("PEPtIDE", tip);
                Assert.Contains("12.50", tip);
                Assert.Contains("30.25", tip);
            }
        }

        [Fact]
        public void Project_SaveThenLoadRestoresFilesModelAndSettings()
        {
            string a = TestData.OnLine(dir, "a.txt", 30, 7);
            string b = TestData.OnLine(dir, "b.txt", 30, 8);
            string model = Path.Combine(dir, "model.txt");
            // Only A is set, to 2.5, so after loading 'AA' must score 5.0.
            File.WriteAllText(model, "A\t2.5\n");
            string project = Path.Combine(dir, "project.xml");
            using (var form = Start())
            {
                Get<TextBox>(form, "textBoxModelFile").Text = model;
                Get<TextBox>(form, "textBoxOutDir").Text = dir;
                Get<NumericUpDown>(form, "numericUpDownGradientTime").Value = 100.5M;
                Get<NumericUpDown>(form, "numericUpDownHRFDR").Value = 0.25M;
                Get<TextBox>(form, "textBoxDecoyMark").Text = "DECOY";
                Get<NumericUpDown>(form, "numericUpDownOutlierFactor").Value = 2.5M;
                Get<ListView>(form, "listView_InFiles").Items.Add(a);
                Get<ListView>(form, "listView_InFiles").Items.Add(b);
                // The first form is disposed after saving; a fresh form then loads the file.
                Call(form, "SaveToXml", project);
            }

            using (var form = Start())
            {
                Call(form, "ReadFromXml", project);

                Assert.Equal(new[] { a, b }, Get<ListView>(form, "listView_InFiles").Items.Cast<ListViewItem>().Select(i => i.Text));
                Assert.Equal(model, Get<TextBox>(form, "textBoxModelFile").Text);
                Assert.Equal(dir, Get<TextBox>(form, "textBoxOutDir").Text);
                Assert.Equal(100.5M, Get<NumericUpDown>(form, "numericUpDownGradientTime").Value);
                Assert.Equal(0.25M, Get<NumericUpDown>(form, "numericUpDownHRFDR").Value);
                Assert.Equal("DECOY", Get<TextBox>(form, "textBoxDecoyMark").Text);
                Assert.Equal(2.5M, Get<NumericUpDown>(form, "numericUpDownOutlierFactor").Value);
                // Loading the project also loads the listed files' data and the model.
                Assert.NotNull(Get<HydroProcessor>(form, "optHolder").GetOptData(b));
                Assert.StartsWith("2 files", Get<TextBox>(form, "textBoxSummary").Text);
                Assert.Equal(5.0, Get<SSRCalcOptimizer>(form, "optShow").ScoreSequence("AA", null));
            }
        }

        [Fact]
        public void DeleteKey_RemovesTheSelectedFileFromListDataAndSummary()
        {
            string a = TestData.OnLine(dir, "a.txt", 30, 7);
            string b = TestData.OnLine(dir, "b.txt", 30, 8);
            using (var form = Start())
            {
                var list = Get<ListView>(form, "listView_InFiles");
                list.Items.Add(a);
                list.Items.Add(b);
                // Apply loads both files before the deletion, so the test can check that b's data
                // is removed too.
                Call(form, "buttonApply_Click", null, EventArgs.Empty);
                // Only b is selected when Delete arrives.
                list.Items[0].Selected = false;
                list.Items[1].Selected = true;

                Call(form, "listView_InFiles_KeyUp", list, new KeyEventArgs(Keys.Delete));

                Assert.Equal(new[] { a }, list.Items.Cast<ListViewItem>().Select(i => i.Text));
                Assert.Null(Get<HydroProcessor>(form, "optHolder").GetOptData(b));
                Assert.NotNull(Get<HydroProcessor>(form, "optHolder").GetOptData(a));
                Assert.StartsWith("1 files", Get<TextBox>(form, "textBoxSummary").Text);
            }
        }

        [Fact]
        public void Close_DuringPreOptimizationTestsWaitsForThemToEnd()
        {
            string a = TestData.OnLine(dir, "a.txt", 30, 7);
            using (var form = Start())
            {
                Get<ListView>(form, "listView_InFiles").Items.Add(a);
                Call(form, "buttonApply_Click", null, EventArgs.Empty);

                Call(form, "buttonTest_Click", null, EventArgs.Empty);
                // Close returns with the form still alive while the test run is in progress.
                form.Close();

                Assert.False(form.IsDisposed);
                // Pumps messages for up to 500 rounds of 10 ms, about 5 seconds, for the close to
                // complete.
                for (int i = 0; i < 500 && !form.IsDisposed; i++)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(10);
                }
                Assert.True(form.IsDisposed);
            }
        }

        [Fact]
        public void Help_FileBesideTheProgramIsAnHtmlHelpFile()
        {
            // CodeBase is a URI; the help file is looked up in the directory of the assembly that
            // holds TrainGUIForm.
            string path = Path.Combine(Path.GetDirectoryName(new Uri(typeof(TrainGUIForm).Assembly.CodeBase).LocalPath), "ElutatorRT.chm");
            // Compares the first four bytes, read as characters, with a fixed signature.
            Assert.Equal("ITSF", new string(File.ReadAllBytes(path).Take(4).Select(b => (char)b).ToArray()));
        }
    }
}
