/*
 * Windows Forms front end that loads tab-delimited peptide match files and an optional model file,
 * plots each file's hydrophobicity against retention time with a fitted line and outliers, and
 * runs an optimization in the background. Per-file data lives in one HydroProcessor. The optShow
 * optimizer supplies the parameters used for plotting, while optWork runs on a Task. A non-null
 * optWorkTask marks a run in progress: it blocks new runs, delays closing, and keeps a polling
 * worker blinking the status label. The task's continuation posts back to the UI thread to unlock
 * the controls and load the newest model. Settings and file lists are saved to and loaded from an
 * XML project file with paths relative to the project's folder.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;

using ZedGraph;

using IMP_SOLDATRO.Elutator.RT;


namespace Elutator.RTTrainer
{
  public partial class TrainGUIForm : Form
  {
    #region Fields
    /// <summary>
    /// Log sink handed to the processor and both optimizers; it may be called from the worker task,
    /// so each line is posted to the UI thread with BeginInvoke and the caller does not wait for it
    /// to be shown.
    /// </summary>
    internal class TrainGUIForm_SSRCalcLogger : ISSRCalcLogger {
      private TrainGUIForm host;
      private delegate void LogStringDelegate(string myString);
      private LogStringDelegate logStringDelegate;
      internal TrainGUIForm_SSRCalcLogger(TrainGUIForm _host) {
        host = _host;
        logStringDelegate = new LogStringDelegate(host.LogWriteLine);
      }

      /// <summary>
      /// BeginInvoke needs the form's window handle, which exists by the time Load creates this
      /// logger.
      /// </summary>
      void ISSRCalcLogger.WriteLine(string value) {
        host.BeginInvoke(logStringDelegate, value);
      }

      /// <summary>
      /// Formatting happens on the calling thread, so the posted string already holds the argument
      /// values as they were at the call.
      /// </summary>
      void ISSRCalcLogger.WriteLine(string format, params object[] arg) {
        host.BeginInvoke(logStringDelegate, string.Format(format, arg));
      }
    }

    /// <summary>
    /// Created in Load and shared by optHolder, optShow and optWork, so all their messages end up
    /// in textBoxLog.
    /// </summary>
    private TrainGUIForm_SSRCalcLogger logger;
    // this data holds all experimental data needed for retention time processing
    private HydroProcessor optHolder;
    // for validation and for some show purposes (refresh all data processing, but no actual optimization)
    private SSRCalcOptimizer optShow;

    /// <summary>
    /// Reads data and parameters only when Start or Test is clicked; GetLastModelFile is later
    /// asked for the newest model it wrote.
    /// </summary>
    private SSRCalcOptimizer optWork;
    /// <summary>
    /// Non-null from Start or Test until DoOnOptRunFinished clears it on the UI thread; Start,
    /// Test, FormClosing and IndicatorTaskWoker all read it as the busy flag.
    /// </summary>
    private Task optWorkTask;
    /// <summary>
    /// A new instance is made for each Start; Test leaves it null.
    /// </summary>
    private SSRCalcStopper optWorkStopper;

    /// <summary>
    /// -1 idle, 1 and 2 alternate while working, 3 and 4 alternate while stopping; see
    /// DoIndicatorTaskWoker.
    /// </summary>
    private int IndicatorState = -1;

    #endregion

    private SetPredictableEnvironment xSetPredictableEnvironment = new SetPredictableEnvironment();


    #region GUI handlers
    /// <summary>
    /// Only builds the controls; the logger, processor and optimizers are made in Load, so no
    /// handler that uses them can run before then.
    /// </summary>
    public TrainGUIForm() {
      InitializeComponent();
    }

    /// <summary>
    /// Creates the shared objects, then adds three curves in a fixed order: index 0 is the fitted
    /// line, 1 the reliable points and 2 the outliers. ShowSelectedGraph reaches them by these
    /// indexes, so the order must stay.
    /// </summary>
    private void TrainGUIForm_Load(object sender, EventArgs e) {
      logger = new TrainGUIForm_SSRCalcLogger(this);
      optHolder = new HydroProcessor(logger);
      optShow = new SSRCalcOptimizer(logger);
      optWork = new SSRCalcOptimizer(logger);

      // Get a reference to the GraphPane
      GraphPane pane = zg1.GraphPane;

      // Set the Titles
      pane.Title.Text = "";
      // Points are plotted with hydrophobicity on X and retention time in minutes on Y.
      pane.XAxis.Title.Text = "Hydrophobicity";
      pane.YAxis.Title.Text = "Retention time, min";

      // Empty point lists, filled when a file is selected
      PointPairList flist = new PointPairList();
      PointPairList list = new PointPairList();
      PointPairList listOut = new PointPairList();

      // Hidden because the three curves are told apart by colour and symbol alone.
      pane.Legend.IsVisible = false;

      // Generate a red fitting line without symbols
      LineItem myCurve = pane.AddCurve("Fitting",
          flist, Color.Red, SymbolType.None);
      myCurve.Line.Width = 2.0F;
      myCurve.Symbol.Fill = new Fill(Color.White);

      // Generate blue circle symbols without a line
      LineItem myCurve2 = pane.AddCurve("Points",
          list, Color.Blue, SymbolType.Circle);
      myCurve2.Line.IsVisible = false;
      myCurve2.Symbol.Fill = new Fill(Color.Blue);
      myCurve2.Symbol.Size = 3.0f;

      // Generate red circle symbols without a line
      LineItem myCurve3 = pane.AddCurve("Outliers",
          listOut, Color.Red, SymbolType.Circle);
      myCurve3.Line.IsVisible = false;
      myCurve3.Symbol.Fill = new Fill(Color.Red);
      myCurve3.Symbol.Size = 3.0f;

      // Show the x axis grid
      pane.XAxis.MajorGrid.IsVisible = true;

      // Adds 5% of the data range as margin on each side, so edge points are not drawn on the
      // axis.
      pane.XAxis.Scale.MinGrace = 0.05;
      pane.XAxis.Scale.MaxGrace = 0.05;
      pane.YAxis.MajorGrid.IsZeroLine = false;
      pane.YAxis.MajorGrid.IsVisible = true;
      // Tick labels are drawn inside the chart area.
      pane.YAxis.Scale.Align = AlignP.Inside;
      pane.YAxis.Scale.MinGrace = 0.05;
      pane.YAxis.Scale.MaxGrace = 0.05;

      // Fill the axis background with a gradient
      pane.Chart.Fill = new Fill(Color.White, Color.LightGray, 45.0f);

      zg1.IsShowHScrollBar = true;
      zg1.IsShowVScrollBar = true;
      zg1.IsAutoScrollRange = true;
      zg1.IsScrollY2 = false;
      // Enables hover tooltips, whose text comes from MyPointValueHandler.
      zg1.IsShowPointValues = true;
      zg1.PointValueEvent += new ZedGraphControl.PointValueHandler(MyPointValueHandler);
      zg1.ContextMenuBuilder += new ZedGraphControl.ContextMenuBuilderEventHandler(MyContextMenuBuilder);
      zg1.ZoomEvent += new ZedGraphControl.ZoomEventHandler(MyZoomEvent);

      // Calculate the Axis Scale Ranges
      zg1.AxisChange();
      zg1.Invalidate();
    }

    /// <summary>
    /// Returns the hit's sequence with every position whose modification code is non-zero in lower
    /// case, for example Sequence "PEPTIDE" with Modifications {0,0,1,0,0,0,0} gives "PEpTIDE". A
    /// tag that is not a PeptideHit gives "". Modifications must be no longer than Sequence.
    /// </summary>
    private string PeptideHit2seq(object tag) {
      if (!(tag is PeptideHit)) return "";
      PeptideHit h = tag as PeptideHit;

      if (h.Modifications == null) {
        return h.Sequence;
      } else {
        StringBuilder s = new StringBuilder(h.Sequence);
        string shl = h.Sequence.ToLower();
        for (int i = 0; i < h.Modifications.Length; i++) {
          if (h.Modifications[i] == 0) continue;
          s[i] = shl[i];
        }

        return s.ToString();
      }
    }

    /// <summary>
    /// The tooltip of a point: its peptide, hydrophobicity and retention time.
    /// </summary>
    string MyPointValueHandler(ZedGraphControl control, GraphPane pane, CurveItem curve, int iPt) {
      // A point whose Tag is not a PeptideHit gets an empty first line.
      PointPair pt = curve[iPt];
      return string.Format("{0}\r\nHydrophobicity = {1:F2}; RT = {2:F2} min", PeptideHit2seq(pt.Tag), pt.X, pt.Y);
    }

    void MyContextMenuBuilder(ZedGraphControl control, ContextMenuStrip menuStrip, Point mousePt, ZedGraphControl.ContextMenuObjectState objState) {
      // Removes the page setup and print entries by their keys and leaves the rest of ZedGraph's
      // menu.
      menuStrip.Items.RemoveByKey("page_setup");
      menuStrip.Items.RemoveByKey("print");
    }

    void MyZoomEvent(ZedGraphControl control, ZoomState oldState, ZoomState newState) {
    }

    private void button1_MouseClick(object sender, MouseEventArgs e) {

    }

    /// <summary>
    /// Adds chosen files that are not yet listed, comparing full paths without regard to case. If
    /// the list was empty, the whole data set is rebuilt, which also loads the model into optShow.
    /// Otherwise only the new files go to the holder, and only the names AddOptData returns are
    /// listed.
    /// </summary>
    private void buttonBrowseData_Click(object sender, EventArgs e) {
      openFileDialog_SelectFiles.Multiselect = true;
      openFileDialog_SelectFiles.Filter = "Tab delimited text files|*.txt";
      openFileDialog_SelectFiles.FileName = "";

      // Read before the dialog opens and before any file is added.
      bool bFirstDataAdd = listView_InFiles.Items.Count == 0;

      List<string> l = new List<string>();

      if (DialogResult.OK != openFileDialog_SelectFiles.ShowDialog()) {
        return;
      }

      foreach (string s in openFileDialog_SelectFiles.FileNames) {
        bool bFound = false;
        foreach (ListViewItem item in listView_InFiles.Items) {
          if (0 == string.Compare(s, item.Text, true)) {
            bFound = true;
            break;
          }
        }
        if (!bFound) {
          l.Add(s);
        }
      }

      // If every chosen file was already listed, nothing is reprocessed.
      if (l.Count() > 0) {
        try {
          Cursor.Current = Cursors.WaitCursor;

          if (bFirstDataAdd) {
            ReConstructOptDataSet(l);
          } else {
            List<string> added = AddToOptDataSet(l);
            ListViewItem FirstItem = null;
            foreach (string s in added) {
              ListViewItem item = listView_InFiles.Items.Add(s);
              if (FirstItem == null) {
                FirstItem = item;
              }
            }
            // Selecting raises SelectedIndexChanged, which plots the first file just added.
            if (FirstItem != null)
              FirstItem.Selected = true;
          }
        } finally {
          Cursor.Current = Cursors.Default;
        }
      }
      listView_InFiles.AutoResizeColumn(0, ColumnHeaderAutoResizeStyle.ColumnContent);
    }

    /// <summary>
    /// Picking a model rebuilds every file's data, so plots and outlier sets are computed with the
    /// new parameters.
    /// </summary>
    private void buttonBrowseModel_Click(object sender, EventArgs e) {
      openFileDialog_SelectFiles.Multiselect = false;
      openFileDialog_SelectFiles.Filter = "Model files|*.txt";
      openFileDialog_SelectFiles.FileName = "";

      if (DialogResult.OK != openFileDialog_SelectFiles.ShowDialog()) {
        return;
      }

      textBoxModelFile.Text = openFileDialog_SelectFiles.FileName;
      // An empty output directory defaults to the model file's folder; an existing entry is kept.
      if (textBoxOutDir.Text.Length == 0) {
        textBoxOutDir.Text = Path.GetDirectoryName(openFileDialog_SelectFiles.FileName);
      }
      Cursor.Current = Cursors.WaitCursor;
      try {
        ReConstructOptDataSet();
      } finally {
        Cursor.Current = Cursors.Default;
      }
    }

    /// <summary>
    /// Delete (key code 0x2E) without Ctrl or Shift removes the selected files from both the holder
    /// and the list. The loop runs from the end, so RemoveAt never shifts an index not yet visited.
    /// </summary>
    private void listView_InFiles_KeyUp(object sender, KeyEventArgs e) {
      if (e.KeyValue == 0x2E && !e.Control && !e.Shift) { // DELETE is pressed
        int N = listView_InFiles.Items.Count;
        int newSelect = -1;

        int i = N;
        while (--i >= 0) {
          if (listView_InFiles.Items[i].Selected) {
            optHolder.RemoveOptData(listView_InFiles.Items[i].Text);
            listView_InFiles.Items.RemoveAt(i);
            // Going downward, the first removal found has the highest index. With 5 items and
            // index 4 removed, newSelect is 4 and is clamped below to 3.
            if (-1 == newSelect) {
              newSelect = i;
            }
          }
        }
        listView_InFiles.AutoResizeColumn(0, ColumnHeaderAutoResizeStyle.ColumnContent);

        if (newSelect >= listView_InFiles.Items.Count) {
          newSelect = listView_InFiles.Items.Count - 1;
        }
        if (-1 != newSelect) {
          listView_InFiles.Items[newSelect].Selected = true;
        }
      }

      // Runs on every key release, not only after Delete.
      ShowSummaryText();
    }

    #endregion

    /// <summary>
    /// Adds files to the existing data set with the current settings and returns the names the
    /// holder accepted. An empty list returns an empty result, because the first load goes through
    /// ReConstructOptDataSet.
    /// </summary>
    private List<string> AddToOptDataSet(List<string> flist) {
      if (listView_InFiles.Items.Count == 0) {
        return new List<string>();
      }

      // The control holds a percentage: 0.1 becomes 0.001.
      double validfdr = 0.01 * (double)numericUpDownHRFDR.Value;
      List<string> ret;

      ret = optHolder.AddOptData(flist, (double)numericUpDownGradientTime.Value, validfdr, textBoxDecoyMark.Text, optShow, (double)numericUpDownOutlierFactor.Value);
      ShowSummaryText();

      return ret;
    }

    /// <summary>
    /// Rebuilds the holder from nothing, using _flist or, if it is null, the files now listed. A
    /// model path naming a missing file aborts before anything changes, and so does an empty file
    /// list. Otherwise the list is refilled with the names AddOptData returns, and the earlier
    /// selection is restored or the first item is selected.
    /// </summary>
    private void ReConstructOptDataSet(List<string> _flist = null) {
      string model = textBoxModelFile.Text;

      if (model.Length > 0) {
        if (!File.Exists(model)) {
          MessageBox.Show(this, string.Format("Model file '{0}' not exist", model));
          return;
        }
      }

      List<string> fiin = _flist;
      string lastSelectedFile = null;
      if (fiin == null) {
        fiin = new List<string>();
        foreach (ListViewItem item in listView_InFiles.Items) {
          fiin.Add(item.Text);
          // select selected, but we need only one selected
          if (item.Selected && lastSelectedFile == null) {  // in multiple selection it is undefined what will be the first selected
            lastSelectedFile = item.Text; // rarely called for multiple selected: only when remove from list
          }
        }
      }

      if (fiin.Count() == 0) {
        return;
      }

      listView_InFiles.Items.Clear();

      double validfdr = 0.01 * (double)numericUpDownHRFDR.Value;

      // With no model given, optShow keeps the parameters it already had.
      if (model.Length > 0) {
        optShow.ParamReadSet(model);
      }
      // Cleared so the reload replaces the old data instead of adding to it.
      optHolder.Clear();

      foreach (string s in optHolder.AddOptData(fiin, (double)numericUpDownGradientTime.Value, validfdr, textBoxDecoyMark.Text, optShow, (double)numericUpDownOutlierFactor.Value)) {
        listView_InFiles.Items.Add(s);
      }

      // Matched without regard to case; if the remembered file was not accepted again, nothing is
      // selected.
      if (!string.IsNullOrEmpty(lastSelectedFile)) {
        foreach (ListViewItem item in listView_InFiles.Items) {
          if (0 == string.Compare(item.Text, lastSelectedFile, true)) {
            item.Selected = true;
            break;
          }
        }
      } else if (listView_InFiles.Items.Count > 0) {
        listView_InFiles.Items[0].Selected = true;
      }

      ShowSummaryText();
    }

    /// <summary>
    /// The settings only take effect when data is rebuilt or added, so Apply rebuilds every file
    /// with the current values.
    /// </summary>
    private void buttonApply_Click(object sender, EventArgs e) {
      Cursor.Current = Cursors.WaitCursor;
      try {
        ReConstructOptDataSet();
      } finally {
        Cursor.Current = Cursors.Default;
      }
    }

    /// <summary>
    /// Set by ReadFromXml so selection changes during a load do not redraw; the load draws once at
    /// its end.
    /// </summary>
    bool bInReadOperation = false;
    /// <summary>
    /// Plots the first selected file. Hits and outliers get their hydrophobicity from optShow's
    /// current parameters, CalcFittingRefPoints returns the fitted line's points with RMSD and R,
    /// and the three curves made in Load get the new points. The selected file's name is shown
    /// first, so when the holder has no data for it the previous curves stay.
    /// </summary>
    private void ShowSelectedGraph() {
      if (listView_InFiles.Items.Count == 0) {
        return;
      }

      string fileButton = "";
      foreach (ListViewItem item in listView_InFiles.Items) {
        if (item.Selected) {
          fileButton = item.Text;
          break;
        }
      }
      if (fileButton.Length == 0) {
        return;
      }

      textBoxFileSelected.Text = Path.GetFileName(fileButton);

      HydroProcessor.HitsAndOutliers set = optHolder.GetOptData(fileButton);
      if (set == null) {
        return;
      }

      PointPairList datafull = set.CalculateHydrophobicity(optShow);
      PointPairList dataoutl = set.CalculateHydrophobicityForOutliers(optShow);

      double[] xp, yp;
      double rmsd, r;
      HydroProcessor.CalcFittingRefPoints(datafull, out xp, out yp, out rmsd, out r);
      PointPairList line = new PointPairList(xp, yp);

      PointPairList data = datafull;
      PointPairList data_out = dataoutl;


      // Get a reference to the GraphPane
      GraphPane myPane = zg1.GraphPane;

      CurveItem crve = myPane.CurveList[0];
      crve.Clear();
      CurveItem curveReg = myPane.CurveList[1];
      curveReg.Clear();
      CurveItem curveOut = myPane.CurveList[2];
      curveOut.Clear();

      crve.Points = line;
      curveReg.Points = data;
      curveOut.Points = data_out;

      // Restores automatic ranges, which a zoom by the user may have fixed.
      myPane.XAxis.Scale.MinAuto = true;
      myPane.XAxis.Scale.MaxAuto = true;
      myPane.YAxis.Scale.MinAuto = true;
      myPane.YAxis.Scale.MaxAuto = true;

      myPane.AxisChange();
      zg1.AxisChange();
      zg1.Refresh();

      string s = string.Format("{0} highly reliable matches; {1} outliers\r\nRMSD = {2} ; correlation R = {3}",
        data.Count(), data_out.Count(), rmsd, r);
      textBoxAnnotation.Text = s;
    }

    private void ShowSummaryText() {
      int nFiles, nMatches, nUniquePep, nOutliers;
      optHolder.CalculateSummary(out nFiles, out nMatches, out nUniquePep, out nOutliers);
      string s = string.Format("{0} files\r\n{1} highly reliable matches\r\n{2} unique sequences\r\n{3} outliers",
        nFiles, nMatches, nUniquePep, nOutliers);
      textBoxSummary.Text = s;
    }

    private void listView_InFiles_SelectedIndexChanged(object sender, EventArgs e) {
      // Skipped during a project load; see bInReadOperation.
      if (bInReadOperation) return;
      Cursor.Current = Cursors.WaitCursor;
      try {
        ShowSelectedGraph();
      } finally {
        Cursor.Current = Cursors.Default;
      }
    }

    private void LogWriteLine(string txt) {
      int nL = textBoxLog.Lines.Count();
      if (nL >= 2000) {
        int startidx = nL - 2000 + 500;
        textBoxLog.Lines = textBoxLog.Lines.Where((s, i) => i >= startidx).ToArray();
      }

      textBoxLog.AppendText("\r\n"+txt);
    }

    private void buttonBrowseOutDir_Click(object sender, EventArgs e) {
      // The browser opens at the folder already entered.
      if (textBoxOutDir.Text.Length > 0) {
        folderBrowserDialog_OutDir.SelectedPath = textBoxOutDir.Text;
      }
      if (DialogResult.OK != folderBrowserDialog_OutDir.ShowDialog()) {
        return;
      }
      textBoxOutDir.Text = folderBrowserDialog_OutDir.SelectedPath;
    }

    /// <summary>
    /// During a run only Refresh and Stop are enabled, and every setting is read-only. The file
    /// list stays usable, so graphs can still be viewed.
    /// </summary>
    private void LockGUIInterface() {
      buttonRefresh.Enabled = true;
      buttonStart.Enabled = false;
      buttonApply.Enabled = false;
      buttonBrowseData.Enabled = false;
      buttonBrowseModel.Enabled = false;
      buttonBrowseOutDir.Enabled = false;
      buttonStop.Enabled = true;
      buttonTest.Enabled = false;

      textBoxModelFile.ReadOnly = true;
      textBoxOutDir.ReadOnly = true;
      textBoxDecoyMark.ReadOnly = true;
      numericUpDownGradientTime.ReadOnly = true;
      numericUpDownHRFDR.ReadOnly = true;
      numericUpDownOutlierFactor.ReadOnly = true;
    }

    private void UnLockGUIInterface() {
      buttonRefresh.Enabled = false;
      buttonStart.Enabled = true;
      buttonApply.Enabled = true;
      buttonBrowseData.Enabled = true;
      buttonBrowseModel.Enabled = true;
      buttonBrowseOutDir.Enabled = true;
      buttonStop.Enabled = false;
      buttonTest.Enabled = true;

      textBoxModelFile.ReadOnly = false;
      textBoxOutDir.ReadOnly = false;
      textBoxDecoyMark.ReadOnly = false;
      numericUpDownGradientTime.ReadOnly = false;
      numericUpDownHRFDR.ReadOnly = false;
      numericUpDownOutlierFactor.ReadOnly = false;
    }

    /// <summary>
    /// Needs an existing output directory and loaded data. It loads the model into optWork when the
    /// file exists, hands it all hits, and runs optWork.Run on a pool thread. The controls are
    /// locked and the blinking label starts after the task starts.
    /// </summary>
    private void buttonStart_Click(object sender, EventArgs e) {
      if (optWorkTask != null) {
        // already started ?
        return;
      }

      string odir = textBoxOutDir.Text;
      if (odir.Length == 0) {
        MessageBox.Show( this, "Specify output directory for model files!");
        textBoxOutDir.Select();
        return;
      }
      if (!Directory.Exists(odir)) {
        MessageBox.Show( this, string.Format("Output directory '{0}' not exists", odir));
        textBoxOutDir.Select();
        return;
      }

      List<List<PeptideHit>> inData = optHolder.GetAllOptimizationData();
      if (inData == null || inData.Count() == 0) {
        MessageBox.Show( this, "Specify experimental data, which will be used for optimization!"); 
        return;
      }

      // With no model file or a missing one, optWork keeps the parameters it already holds.
      if (textBoxModelFile.Text.Length > 0 && File.Exists(textBoxModelFile.Text)) {
        optWork.ParamReadSet(textBoxModelFile.Text);
      }

      optWork.Construct(inData);
      optWork.SetOutDirectory(odir);
      optWorkStopper = new SSRCalcStopper();
      optWorkStopper.StopRequested = false;

      // The stopper is created before the task starts, so Run sees the same instance that Stop and
      // FormClosing later set. The continuation runs whether Run finishes, is stopped or throws,
      // so the GUI is always unlocked; an exception from Run is logged first.
      optWorkTask = Task.Factory.StartNew(() => optWork.Run(optWorkStopper));
      optWorkTask.ContinueWith(task => {
        if (task.IsFaulted) {
          ((ISSRCalcLogger)logger).WriteLine("Optimization failed: {0}", task.Exception.GetBaseException().Message);
        }
        OnOptRunFinished();
      });

      LockGUIInterface();
      IndicatorState = 1;
      // A fresh indicator worker for this run; it ends once optWorkTask is null.
      Task.Factory.StartNew(() => IndicatorTaskWoker(this));
    }

    /// <summary>
    /// Called from the task continuation on a pool thread, so the UI work is posted to the form's
    /// thread.
    /// </summary>
    private void OnOptRunFinished() {
      this.BeginInvoke((Action)DoOnOptRunFinished);
    }

    /// <summary>
    /// Clears the busy state. If a close was put off by FormClosing, the form closes now, and
    /// optWorkTask is already null so the close goes through. Otherwise the last model written by
    /// optWork is loaded for plotting.
    /// </summary>
    private void DoOnOptRunFinished() {
      UnLockGUIInterface();
      optWorkTask = null;
      optWorkStopper = null;
      IndicatorState = -1;
      labelIndicator.Text = "";

      if (bFormMustBeClosed) {
        Close();
        return;
      }

      Cursor.Current = Cursors.WaitCursor;
      try {
        string lastModel = optWork.GetLastModelFile();
        if (lastModel != null) {
          UpdateModelFileForShow(lastModel);
        }
      } finally {
        Cursor.Current = Cursors.Default;
      }
    }

    /// <summary>
    /// Only raises the stop flag; the controls unlock later, when the task's continuation runs.
    /// </summary>
    private void buttonStop_Click(object sender, EventArgs e) {
      if (optWorkStopper != null) {
        optWorkStopper.StopRequested = true;
        buttonStop.Enabled = false;
        IndicatorState = 3;
      }
    }

    /// <summary>
    /// Set by FormClosing while a task runs; read by DoOnOptRunFinished.
    /// </summary>
    private bool bFormMustBeClosed = false;
    /// <summary>
    /// Cancels a close while a task runs, asks it to stop, and leaves DoOnOptRunFinished to close
    /// the form once the task ends.
    /// </summary>
    private void TrainGUIForm_FormClosing(object sender, FormClosingEventArgs e) {
      if (optWorkTask != null) {
        // A Test run has no stopper; its close waits for the check to end.
        if (optWorkStopper != null) optWorkStopper.StopRequested = true;
        buttonStop.Enabled = false;
        labelIndicator.Text = "STOPPING";
        IndicatorState = 3;
        bFormMustBeClosed = true;
        e.Cancel = true;
      }
    }

    /// <summary>
    /// Puts the model into optShow and the text box, then redraws the selected file with it.
    /// </summary>
    private void UpdateModelFileForShow(string actualModel) {
      textBoxModelFile.Text = actualModel;
      optShow.ParamReadSet(actualModel);
      ShowSelectedGraph();
    }

    /// <summary>
    /// Enabled only during a run; it plots the newest model optWork has written so far.
    /// </summary>
    private void buttonRefresh_Click(object sender, EventArgs e) {
      Cursor.Current = Cursors.WaitCursor;
      try {
        string lastModel = optWork.GetLastModelFile();
        if (lastModel != null) {
          UpdateModelFileForShow(lastModel);
        }
      } finally {
        Cursor.Current = Cursors.Default;
      }
    }

    /// <summary>
    /// Runs on a pool thread and every 700 ms posts one indicator step to the UI thread, until
    /// optWorkTask is null.
    /// </summary>
    private static void IndicatorTaskWoker(TrainGUIForm host) {
      while(true) {
        System.Threading.Thread.Sleep(700);
        if (host.optWorkTask == null) {
          return;
        }

        host.BeginInvoke((Action)host.DoIndicatorTaskWoker);
      }

    }

    /// <summary>
    /// Each call switches between the text and a blank, so the label blinks: 1 and 2 show WORKING,
    /// 3 and 4 show STOPPING, and -1 clears it.
    /// </summary>
    private void DoIndicatorTaskWoker() {
      if (-1 == IndicatorState) {
        labelIndicator.Text = "";
      } else if (1 == IndicatorState) {
        labelIndicator.Text = "WORKING";
        IndicatorState = 2;
      } else if (2 == IndicatorState) {
        labelIndicator.Text = "";
        IndicatorState = 1;
      } else if (3 == IndicatorState) {
        labelIndicator.Text = "STOPPING";
        IndicatorState = 4;
      } else if (4 == IndicatorState) {
        labelIndicator.Text = "";
        IndicatorState = 3;
      }
    }

    /// <summary>
    /// Makes paths relative to the project file's folder. With project C:\proj\p.xml,
    /// C:\proj\data\a.txt becomes data\a.txt and C:\proj itself becomes "". C:\proj2\b.txt is
    /// unchanged because the next character is not a backslash. The prefix match is case-sensitive.
    /// </summary>
    private List<string> FullPath2RelativePath(List<string> fdataFilesFull, string fprojectPath) {
      List<string> fdataFilesRelative = new List<string>();

      string projectName = Path.GetDirectoryName(fprojectPath);
      foreach (string f in fdataFilesFull) {
        string frr = f;
        if (f.Length >= projectName.Length && string.Compare(f, 0, projectName, 0, projectName.Length) == 0) {
          if (f.Length == projectName.Length) {
            frr = "";
          } else if ('\\' == f[projectName.Length]) {
            frr = f.Substring(projectName.Length + 1);
          }
        }
        fdataFilesRelative.Add(frr);
      }

      return fdataFilesRelative;
    }

    /// <summary>
    /// Reverses FullPath2RelativePath. Paths with a drive letter (':' second) or starting with "\\"
    /// are kept as they are; "" becomes the project folder and anything else is joined to it. So an
    /// empty output directory in a project loads as the project's own folder.
    /// </summary>
    private List<string> RelativePath2FullPath(List<string> fdataFilesRelative, string fprojectPath) {
      List<string> fdataFilesFull = new List<string>();

      string projectName = Path.GetDirectoryName(fprojectPath);
      foreach (string f in fdataFilesRelative) {
        string frr = f;
        if (f.Length < 2 || (':' != f[1] && ('\\' != f[0] || '\\' != f[1]))) {
          if (string.IsNullOrEmpty(f)) {
            frr = projectName;
          } else {
            frr = Path.Combine(projectName, f);
          }
        }


        fdataFilesFull.Add(frr);
      }

      return fdataFilesFull;
    }

    /// <summary>
    /// Writes the root "etrainer" with datafiles, modelfile, optimization (endtime, fdr, decoy,
    /// outliers) and outdir. The model and output paths go to slots 0 and 1 so a single call
    /// converts every path, and then they are taken off again. Numbers use the current culture's
    /// format, the same one decimal.Parse uses in ReadFromXml.
    /// </summary>
    private void SaveToXml(string fileXml) {
      XmlDocument doc = new XmlDocument();

      XmlNode root = doc.CreateElement("etrainer");
      doc.AppendChild(root);

      List<string> paths = new List<string>();
      paths.Add(textBoxModelFile.Text);
      paths.Add(textBoxOutDir.Text);
      foreach (ListViewItem item in listView_InFiles.Items) {
        paths.Add(item.Text);
      }
      paths = FullPath2RelativePath(paths, fileXml);
      string w;
      string w2;
      w = paths[0];
      w2 = paths[1];
      paths.RemoveAt(1);
      paths.RemoveAt(0);
      XmlNode files = doc.CreateElement("datafiles");
      foreach (string f in paths) {
        XmlNode file = doc.CreateElement("datafile");
        file.InnerText = f;
        files.AppendChild(file);
      }
      root.AppendChild(files);

      XmlNode model = doc.CreateElement("modelfile");
      model.InnerText = w;
      root.AppendChild(model);

      XmlNode opt = doc.CreateElement("optimization");
      XmlNode time = doc.CreateElement("endtime");
      time.InnerText = numericUpDownGradientTime.Value.ToString();
      opt.AppendChild(time);
      XmlNode fdr = doc.CreateElement("fdr");
      fdr.InnerText = numericUpDownHRFDR.Value.ToString();
      opt.AppendChild(fdr);
      XmlNode decoy = doc.CreateElement("decoy");
      decoy.InnerText = textBoxDecoyMark.Text;
      opt.AppendChild(decoy);
      XmlNode outliers = doc.CreateElement("outliers");
      outliers.InnerText = numericUpDownOutlierFactor.Value.ToString();
      opt.AppendChild(outliers);
      root.AppendChild(opt);

      XmlNode odir = doc.CreateElement("outdir");
      odir.InnerText = w2;
      root.AppendChild(odir);

      doc.Save(fileXml);
    }

    /// <summary>
    /// Loads a project. Options missing from the file keep the defaults set here, and only a model,
    /// output directory or data file that exists is taken. The data is rebuilt and drawn once at
    /// the end, and the read flag and cursor are reset even if parsing throws. A missing root
    /// element throws.
    /// </summary>
    private void ReadFromXml(string fileXml) {
      try {
        bInReadOperation = true;

        Cursor.Current = Cursors.WaitCursor;

        XmlDocument doc = new XmlDocument();
        // No resolver, so the load does not fetch external DTDs or entities.
        doc.XmlResolver = null;
        doc.Load(fileXml);

        XmlNode root = doc.SelectSingleNode("etrainer");

        XmlNode files = root.SelectSingleNode("datafiles");
        listView_InFiles.Items.Clear(); // we want to clear even in exception cases
        List<string> paths = new List<string>();
        if (files != null) {
          foreach (XmlNode file in files.SelectNodes("datafile")) {
            paths.Add(file.InnerText);
          }
        }

        XmlNode model = root.SelectSingleNode("modelfile");
        if (model != null) {
          // The model and output directory are placed at 0 and 1, as in SaveToXml, so one
          // conversion covers all paths.
          paths.Insert(0, model.InnerText);
        } else {
          paths.Insert(0, "");
        }

        // These are the same starting values the designer gives the controls.
        numericUpDownGradientTime.Value = 120.0M;// default
        numericUpDownHRFDR.Value = 0.1M;// default
        textBoxDecoyMark.Text = "REV";// default
        numericUpDownOutlierFactor.Value = 3.0M;// default
        XmlNode opt = root.SelectSingleNode("optimization");
        if (opt != null) {
          XmlNode time = opt.SelectSingleNode("endtime");
          // decimal.Parse throws on text that is not a number, and NumericUpDown.Value throws
          // outside its range: 0-1000 for time, 0-10 for FDR, 0-50 for the outlier factor.
          if (time != null)
            numericUpDownGradientTime.Value = decimal.Parse(time.InnerText);
          XmlNode validhrfdr = opt.SelectSingleNode("fdr");
          if (validhrfdr != null)
            numericUpDownHRFDR.Value = decimal.Parse(validhrfdr.InnerText);
          XmlNode decoy = opt.SelectSingleNode("decoy");
          if (decoy != null)
            textBoxDecoyMark.Text = decoy.InnerText;
          XmlNode outl = opt.SelectSingleNode("outliers");
          if (outl != null)
            numericUpDownOutlierFactor.Value = decimal.Parse(outl.InnerText);
        }

        XmlNode odir = root.SelectSingleNode("outdir");
        if (odir != null) {
          paths.Insert(1, odir.InnerText);
        } else {
          paths.Insert(1, "");
        }
        paths = RelativePath2FullPath(paths, fileXml);
        if (!string.IsNullOrEmpty(paths[0]) && File.Exists(paths[0])) {
          textBoxModelFile.Text = paths[0];
        } else {
          textBoxModelFile.Text = "";
        }
        if (!string.IsNullOrEmpty(paths[1]) && Directory.Exists(paths[1])) {
          textBoxOutDir.Text = paths[1];
        } else {
          textBoxOutDir.Text = "";
        }

        paths.RemoveAt(1);
        paths.RemoveAt(0);
        foreach (string f in paths) {
          if (!string.IsNullOrEmpty(f) && File.Exists(f)) {
            listView_InFiles.Items.Add(f);
          }
        }
        listView_InFiles.AutoResizeColumn(0, ColumnHeaderAutoResizeStyle.ColumnContent);
        // No redraw happens here because of bInReadOperation, but ReConstructOptDataSet keeps this
        // selection.
        if (listView_InFiles.Items.Count > 0) {
          listView_InFiles.Items[0].Selected = true;
        }

        // Called with no list, so it reads the files just listed and the model checked above.
        ReConstructOptDataSet();

        ShowSelectedGraph();
      } finally {
        bInReadOperation = false;
        Cursor.Current = Cursors.Default;
      }
    }

    private void saveProjectToolStripMenuItem_Click(object sender, EventArgs e) {
      saveFileDialog_SaveProject.Filter = "Project files|*.xml";
      openFileDialog_SelectFiles.FileName = "";

      if (DialogResult.OK != saveFileDialog_SaveProject.ShowDialog()) {
        return;
      }

      SaveToXml(saveFileDialog_SaveProject.FileName);
    }

    private void loadProjecToolStripMenuItem_Click(object sender, EventArgs e) {
      openFileDialog_SelectFiles.Filter = "Project files|*.xml";
      openFileDialog_SelectFiles.Multiselect = false;
      openFileDialog_SelectFiles.FileName = "";

      if (DialogResult.OK != openFileDialog_SelectFiles.ShowDialog()) {
        return;
      }

      ReadFromXml(openFileDialog_SelectFiles.FileName);
    }

    /// <summary>
    /// Like Start, but runs optWork.Check; it needs no output directory and creates no stopper.
    /// </summary>
    private void buttonTest_Click(object sender, EventArgs e) {
      if (optWorkTask != null) {
        // already started ?
        return;
      }

      List<List<PeptideHit>> inData = optHolder.GetAllOptimizationData();
      if (inData == null || inData.Count() == 0) {
        MessageBox.Show(this, "Specify experimental data, which will be used for optimization!");
        return;
      }

      if (textBoxModelFile.Text.Length > 0 && File.Exists(textBoxModelFile.Text)) {
        optWork.ParamReadSet(textBoxModelFile.Text);
      }

      optWork.Construct(inData);
      optWorkTask = Task.Factory.StartNew(() => optWork.Check());
      optWorkTask.ContinueWith(task => OnOptRunFinished());

      LockGUIInterface();
      IndicatorState = 1;
      Task.Factory.StartNew(() => IndicatorTaskWoker(this));
    }

    /// <summary>
    /// Opens ElutatorRT.chm from the executable's folder at its contents page, and does nothing if
    /// the file is missing.
    /// </summary>
    private void helpToolStripMenuItem_Click(object sender, EventArgs e) {
      // full path of the running executable
      String sExePath = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;
      // now we return the path without the filename
      String sExeFolder = Path.GetDirectoryName(sExePath);
      // help file next to the executable
      String sPath = Path.Combine(sExeFolder, "ElutatorRT.chm");
      // check if file exists
      if (File.Exists(sPath)) {
        //Show Help from this application
        Help.ShowHelp(null, "file://" + sPath, HelpNavigator.TableOfContents);
      }
    }

  }
}
