namespace Elutator.RTTrainer
{
  partial class TrainGUIForm
  {
    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TrainGUIForm));
      this.panel1 = new System.Windows.Forms.Panel();
      this.textBoxFileSelected = new System.Windows.Forms.TextBox();
      this.textBoxAnnotation = new System.Windows.Forms.TextBox();
      this.buttonRefresh = new System.Windows.Forms.Button();
      this.zg1 = new ZedGraph.ZedGraphControl();
      this.openFileDialog_SelectFiles = new System.Windows.Forms.OpenFileDialog();
      this.menuProject = new System.Windows.Forms.MenuStrip();
      this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.saveProjectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.loadProjecToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.panel2 = new System.Windows.Forms.Panel();
      this.panel4 = new System.Windows.Forms.Panel();
      this.buttonTest = new System.Windows.Forms.Button();
      this.labelIndicator = new System.Windows.Forms.Label();
      this.textBoxOutDir = new System.Windows.Forms.TextBox();
      this.buttonBrowseOutDir = new System.Windows.Forms.Button();
      this.label6 = new System.Windows.Forms.Label();
      this.textBoxSummary = new System.Windows.Forms.TextBox();
      this.buttonStop = new System.Windows.Forms.Button();
      this.buttonStart = new System.Windows.Forms.Button();
      this.groupBox1 = new System.Windows.Forms.GroupBox();
      this.textBoxDecoyMark = new System.Windows.Forms.TextBox();
      this.label7 = new System.Windows.Forms.Label();
      this.buttonApply = new System.Windows.Forms.Button();
      this.numericUpDownGradientTime = new System.Windows.Forms.NumericUpDown();
      this.label5 = new System.Windows.Forms.Label();
      this.numericUpDownOutlierFactor = new System.Windows.Forms.NumericUpDown();
      this.label4 = new System.Windows.Forms.Label();
      this.label3 = new System.Windows.Forms.Label();
      this.numericUpDownHRFDR = new System.Windows.Forms.NumericUpDown();
      this.textBoxModelFile = new System.Windows.Forms.TextBox();
      this.buttonBrowseModel = new System.Windows.Forms.Button();
      this.label2 = new System.Windows.Forms.Label();
      this.label1 = new System.Windows.Forms.Label();
      this.buttonBrowseData = new System.Windows.Forms.Button();
      this.listView_InFiles = new System.Windows.Forms.ListView();
      this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
      this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
      this.folderBrowserDialog_OutDir = new System.Windows.Forms.FolderBrowserDialog();
      this.saveFileDialog_SaveProject = new System.Windows.Forms.SaveFileDialog();
      this.splitContainer1 = new System.Windows.Forms.SplitContainer();
      this.panel3 = new System.Windows.Forms.Panel();
      this.textBoxLog = new System.Windows.Forms.TextBox();
      this.panel1.SuspendLayout();
      this.menuProject.SuspendLayout();
      this.panel2.SuspendLayout();
      this.panel4.SuspendLayout();
      this.groupBox1.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDownGradientTime)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDownOutlierFactor)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDownHRFDR)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
      this.splitContainer1.Panel1.SuspendLayout();
      this.splitContainer1.Panel2.SuspendLayout();
      this.splitContainer1.SuspendLayout();
      this.panel3.SuspendLayout();
      this.SuspendLayout();
      // 
      // panel1
      // 
      this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                  | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.panel1.Controls.Add(this.textBoxFileSelected);
      this.panel1.Controls.Add(this.textBoxAnnotation);
      this.panel1.Controls.Add(this.buttonRefresh);
      this.panel1.Controls.Add(this.zg1);
      this.panel1.Location = new System.Drawing.Point(378, 3);
      this.panel1.Name = "panel1";
      this.panel1.Size = new System.Drawing.Size(585, 551);
      this.panel1.TabIndex = 5;
      // 
      // textBoxFileSelected
      // 
      this.textBoxFileSelected.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.textBoxFileSelected.Location = new System.Drawing.Point(33, 9);
      this.textBoxFileSelected.Name = "textBoxFileSelected";
      this.textBoxFileSelected.ReadOnly = true;
      this.textBoxFileSelected.Size = new System.Drawing.Size(544, 20);
      this.textBoxFileSelected.TabIndex = 5;
      this.textBoxFileSelected.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
      // 
      // textBoxAnnotation
      // 
      this.textBoxAnnotation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.textBoxAnnotation.BackColor = System.Drawing.SystemColors.Window;
      this.textBoxAnnotation.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.textBoxAnnotation.Location = new System.Drawing.Point(3, 497);
      this.textBoxAnnotation.Multiline = true;
      this.textBoxAnnotation.Name = "textBoxAnnotation";
      this.textBoxAnnotation.ReadOnly = true;
      this.textBoxAnnotation.Size = new System.Drawing.Size(574, 50);
      this.textBoxAnnotation.TabIndex = 4;
      this.textBoxAnnotation.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
      // 
      // buttonRefresh
      // 
      this.buttonRefresh.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("buttonRefresh.BackgroundImage")));
      this.buttonRefresh.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
      this.buttonRefresh.Enabled = false;
      this.buttonRefresh.Location = new System.Drawing.Point(3, 3);
      this.buttonRefresh.Name = "buttonRefresh";
      this.buttonRefresh.Size = new System.Drawing.Size(30, 30);
      this.buttonRefresh.TabIndex = 3;
      this.toolTip1.SetToolTip(this.buttonRefresh, "Refresh plot");
      this.buttonRefresh.UseVisualStyleBackColor = true;
      this.buttonRefresh.Click += new System.EventHandler(this.buttonRefresh_Click);
      // 
      // zg1
      // 
      this.zg1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                  | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.zg1.EditButtons = System.Windows.Forms.MouseButtons.Left;
      this.zg1.Location = new System.Drawing.Point(3, 33);
      this.zg1.Name = "zg1";
      this.zg1.PanModifierKeys = System.Windows.Forms.Keys.Shift;
      this.zg1.ScrollGrace = 0D;
      this.zg1.ScrollMaxX = 0D;
      this.zg1.ScrollMaxY = 0D;
      this.zg1.ScrollMaxY2 = 0D;
      this.zg1.ScrollMinX = 0D;
      this.zg1.ScrollMinY = 0D;
      this.zg1.ScrollMinY2 = 0D;
      this.zg1.Size = new System.Drawing.Size(574, 463);
      this.zg1.TabIndex = 2;
      // 
      // openFileDialog_SelectFiles
      // 
      this.openFileDialog_SelectFiles.FileName = "openFileDialog_SelectFiles";
      // 
      // menuProject
      // 
      this.menuProject.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.helpToolStripMenuItem});
      this.menuProject.Location = new System.Drawing.Point(0, 0);
      this.menuProject.Name = "menuProject";
      this.menuProject.Size = new System.Drawing.Size(981, 24);
      this.menuProject.TabIndex = 8;
      this.menuProject.Text = "menuStrip1";
      // 
      // fileToolStripMenuItem
      // 
      this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.saveProjectToolStripMenuItem,
            this.loadProjecToolStripMenuItem});
      this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
      this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
      this.fileToolStripMenuItem.Text = "&File";
      // 
      // saveProjectToolStripMenuItem
      // 
      this.saveProjectToolStripMenuItem.Name = "saveProjectToolStripMenuItem";
      this.saveProjectToolStripMenuItem.Size = new System.Drawing.Size(149, 22);
      this.saveProjectToolStripMenuItem.Text = "&Save project...";
      this.saveProjectToolStripMenuItem.Click += new System.EventHandler(this.saveProjectToolStripMenuItem_Click);
      // 
      // loadProjecToolStripMenuItem
      // 
      this.loadProjecToolStripMenuItem.Name = "loadProjecToolStripMenuItem";
      this.loadProjecToolStripMenuItem.Size = new System.Drawing.Size(149, 22);
      this.loadProjecToolStripMenuItem.Text = "&Load project...";
      this.loadProjecToolStripMenuItem.Click += new System.EventHandler(this.loadProjecToolStripMenuItem_Click);
      // 
      // helpToolStripMenuItem
      // 
      this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
      this.helpToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
      this.helpToolStripMenuItem.Text = "&Help";
      this.helpToolStripMenuItem.Click += new System.EventHandler(this.helpToolStripMenuItem_Click);
      // 
      // panel2
      // 
      this.panel2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                  | System.Windows.Forms.AnchorStyles.Left)));
      this.panel2.AutoScroll = true;
      this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.panel2.Controls.Add(this.panel4);
      this.panel2.Controls.Add(this.groupBox1);
      this.panel2.Controls.Add(this.textBoxModelFile);
      this.panel2.Controls.Add(this.buttonBrowseModel);
      this.panel2.Controls.Add(this.label2);
      this.panel2.Controls.Add(this.label1);
      this.panel2.Controls.Add(this.buttonBrowseData);
      this.panel2.Controls.Add(this.listView_InFiles);
      this.panel2.Location = new System.Drawing.Point(6, 3);
      this.panel2.Name = "panel2";
      this.panel2.Size = new System.Drawing.Size(366, 551);
      this.panel2.TabIndex = 10;
      // 
      // panel4
      // 
      this.panel4.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.panel4.Controls.Add(this.buttonTest);
      this.panel4.Controls.Add(this.labelIndicator);
      this.panel4.Controls.Add(this.textBoxOutDir);
      this.panel4.Controls.Add(this.buttonBrowseOutDir);
      this.panel4.Controls.Add(this.label6);
      this.panel4.Controls.Add(this.textBoxSummary);
      this.panel4.Controls.Add(this.buttonStop);
      this.panel4.Controls.Add(this.buttonStart);
      this.panel4.Location = new System.Drawing.Point(7, 355);
      this.panel4.Name = "panel4";
      this.panel4.Size = new System.Drawing.Size(350, 190);
      this.panel4.TabIndex = 16;
      // 
      // buttonTest
      // 
      this.buttonTest.Location = new System.Drawing.Point(7, 75);
      this.buttonTest.Name = "buttonTest";
      this.buttonTest.Size = new System.Drawing.Size(185, 23);
      this.buttonTest.TabIndex = 24;
      this.buttonTest.Text = "Run pre-optimization tests";
      this.buttonTest.UseVisualStyleBackColor = true;
      this.buttonTest.Click += new System.EventHandler(this.buttonTest_Click);
      // 
      // labelIndicator
      // 
      this.labelIndicator.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.labelIndicator.ForeColor = System.Drawing.Color.Red;
      this.labelIndicator.Location = new System.Drawing.Point(122, 154);
      this.labelIndicator.Name = "labelIndicator";
      this.labelIndicator.Size = new System.Drawing.Size(94, 19);
      this.labelIndicator.TabIndex = 23;
      this.labelIndicator.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      // 
      // textBoxOutDir
      // 
      this.textBoxOutDir.Location = new System.Drawing.Point(7, 124);
      this.textBoxOutDir.Name = "textBoxOutDir";
      this.textBoxOutDir.Size = new System.Drawing.Size(335, 20);
      this.textBoxOutDir.TabIndex = 22;
      // 
      // buttonBrowseOutDir
      // 
      this.buttonBrowseOutDir.Location = new System.Drawing.Point(267, 103);
      this.buttonBrowseOutDir.Name = "buttonBrowseOutDir";
      this.buttonBrowseOutDir.Size = new System.Drawing.Size(75, 23);
      this.buttonBrowseOutDir.TabIndex = 21;
      this.buttonBrowseOutDir.Text = "Browse…";
      this.buttonBrowseOutDir.UseVisualStyleBackColor = true;
      this.buttonBrowseOutDir.Click += new System.EventHandler(this.buttonBrowseOutDir_Click);
      // 
      // label6
      // 
      this.label6.AutoSize = true;
      this.label6.Location = new System.Drawing.Point(4, 108);
      this.label6.Name = "label6";
      this.label6.Size = new System.Drawing.Size(183, 13);
      this.label6.TabIndex = 20;
      this.label6.Text = "Select directory for output model files:";
      // 
      // textBoxSummary
      // 
      this.textBoxSummary.Location = new System.Drawing.Point(7, 3);
      this.textBoxSummary.Multiline = true;
      this.textBoxSummary.Name = "textBoxSummary";
      this.textBoxSummary.ReadOnly = true;
      this.textBoxSummary.Size = new System.Drawing.Size(335, 66);
      this.textBoxSummary.TabIndex = 19;
      // 
      // buttonStop
      // 
      this.buttonStop.Enabled = false;
      this.buttonStop.Location = new System.Drawing.Point(233, 153);
      this.buttonStop.Name = "buttonStop";
      this.buttonStop.Size = new System.Drawing.Size(109, 23);
      this.buttonStop.TabIndex = 16;
      this.buttonStop.Text = "Stop optimization";
      this.buttonStop.UseVisualStyleBackColor = true;
      this.buttonStop.Click += new System.EventHandler(this.buttonStop_Click);
      // 
      // buttonStart
      // 
      this.buttonStart.Location = new System.Drawing.Point(7, 153);
      this.buttonStart.Name = "buttonStart";
      this.buttonStart.Size = new System.Drawing.Size(109, 23);
      this.buttonStart.TabIndex = 15;
      this.buttonStart.Text = "Start optimization";
      this.buttonStart.UseVisualStyleBackColor = true;
      this.buttonStart.Click += new System.EventHandler(this.buttonStart_Click);
      // 
      // groupBox1
      // 
      this.groupBox1.Controls.Add(this.textBoxDecoyMark);
      this.groupBox1.Controls.Add(this.label7);
      this.groupBox1.Controls.Add(this.buttonApply);
      this.groupBox1.Controls.Add(this.numericUpDownGradientTime);
      this.groupBox1.Controls.Add(this.label5);
      this.groupBox1.Controls.Add(this.numericUpDownOutlierFactor);
      this.groupBox1.Controls.Add(this.label4);
      this.groupBox1.Controls.Add(this.label3);
      this.groupBox1.Controls.Add(this.numericUpDownHRFDR);
      this.groupBox1.Location = new System.Drawing.Point(7, 207);
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.Size = new System.Drawing.Size(350, 143);
      this.groupBox1.TabIndex = 13;
      this.groupBox1.TabStop = false;
      this.groupBox1.Text = "Optimization settings";
      // 
      // textBoxDecoyMark
      // 
      this.textBoxDecoyMark.Location = new System.Drawing.Point(264, 68);
      this.textBoxDecoyMark.Name = "textBoxDecoyMark";
      this.textBoxDecoyMark.Size = new System.Drawing.Size(80, 20);
      this.textBoxDecoyMark.TabIndex = 20;
      this.textBoxDecoyMark.Text = "REV";
      // 
      // label7
      // 
      this.label7.AutoSize = true;
      this.label7.Location = new System.Drawing.Point(22, 71);
      this.label7.Name = "label7";
      this.label7.Size = new System.Drawing.Size(70, 13);
      this.label7.TabIndex = 19;
      this.label7.Text = "Decoy mark: ";
      // 
      // buttonApply
      // 
      this.buttonApply.Location = new System.Drawing.Point(134, 114);
      this.buttonApply.Name = "buttonApply";
      this.buttonApply.Size = new System.Drawing.Size(84, 23);
      this.buttonApply.TabIndex = 18;
      this.buttonApply.Text = "Apply";
      this.buttonApply.UseVisualStyleBackColor = true;
      this.buttonApply.Click += new System.EventHandler(this.buttonApply_Click);
      // 
      // numericUpDownGradientTime
      // 
      this.numericUpDownGradientTime.DecimalPlaces = 1;
      this.numericUpDownGradientTime.Location = new System.Drawing.Point(264, 23);
      this.numericUpDownGradientTime.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
      this.numericUpDownGradientTime.Name = "numericUpDownGradientTime";
      this.numericUpDownGradientTime.Size = new System.Drawing.Size(80, 20);
      this.numericUpDownGradientTime.TabIndex = 15;
      this.numericUpDownGradientTime.Value = new decimal(new int[] {
            120,
            0,
            0,
            0});
      // 
      // label5
      // 
      this.label5.AutoSize = true;
      this.label5.Location = new System.Drawing.Point(6, 25);
      this.label5.Name = "label5";
      this.label5.Size = new System.Drawing.Size(148, 13);
      this.label5.TabIndex = 14;
      this.label5.Text = "Linear gradient end time [min]:";
      // 
      // numericUpDownOutlierFactor
      // 
      this.numericUpDownOutlierFactor.DecimalPlaces = 1;
      this.numericUpDownOutlierFactor.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
      this.numericUpDownOutlierFactor.Location = new System.Drawing.Point(264, 92);
      this.numericUpDownOutlierFactor.Maximum = new decimal(new int[] {
            50,
            0,
            0,
            0});
      this.numericUpDownOutlierFactor.Name = "numericUpDownOutlierFactor";
      this.numericUpDownOutlierFactor.Size = new System.Drawing.Size(80, 20);
      this.numericUpDownOutlierFactor.TabIndex = 13;
      this.numericUpDownOutlierFactor.Value = new decimal(new int[] {
            30,
            0,
            0,
            65536});
      // 
      // label4
      // 
      this.label4.AutoSize = true;
      this.label4.Location = new System.Drawing.Point(6, 94);
      this.label4.Name = "label4";
      this.label4.Size = new System.Drawing.Size(113, 13);
      this.label4.TabIndex = 12;
      this.label4.Text = "Outlier removal factor: ";
      // 
      // label3
      // 
      this.label3.AutoSize = true;
      this.label3.Location = new System.Drawing.Point(6, 48);
      this.label3.Name = "label3";
      this.label3.Size = new System.Drawing.Size(253, 13);
      this.label3.TabIndex = 11;
      this.label3.Text = "FDR of highly reliable matches for model training [%]:";
      // 
      // numericUpDownHRFDR
      // 
      this.numericUpDownHRFDR.DecimalPlaces = 2;
      this.numericUpDownHRFDR.Increment = new decimal(new int[] {
            1,
            0,
            0,
            131072});
      this.numericUpDownHRFDR.Location = new System.Drawing.Point(264, 46);
      this.numericUpDownHRFDR.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
      this.numericUpDownHRFDR.Name = "numericUpDownHRFDR";
      this.numericUpDownHRFDR.Size = new System.Drawing.Size(80, 20);
      this.numericUpDownHRFDR.TabIndex = 10;
      this.numericUpDownHRFDR.Value = new decimal(new int[] {
            1,
            0,
            0,
            65536});
      // 
      // textBoxModelFile
      // 
      this.textBoxModelFile.Location = new System.Drawing.Point(7, 181);
      this.textBoxModelFile.Name = "textBoxModelFile";
      this.textBoxModelFile.Size = new System.Drawing.Size(350, 20);
      this.textBoxModelFile.TabIndex = 12;
      // 
      // buttonBrowseModel
      // 
      this.buttonBrowseModel.Location = new System.Drawing.Point(282, 160);
      this.buttonBrowseModel.Name = "buttonBrowseModel";
      this.buttonBrowseModel.Size = new System.Drawing.Size(75, 23);
      this.buttonBrowseModel.TabIndex = 11;
      this.buttonBrowseModel.Text = "Browse…";
      this.buttonBrowseModel.UseVisualStyleBackColor = true;
      this.buttonBrowseModel.Click += new System.EventHandler(this.buttonBrowseModel_Click);
      // 
      // label2
      // 
      this.label2.AutoSize = true;
      this.label2.Location = new System.Drawing.Point(3, 165);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(113, 13);
      this.label2.TabIndex = 10;
      this.label2.Text = "Select initial model file:";
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point(3, 21);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(114, 13);
      this.label1.TabIndex = 3;
      this.label1.Text = "Select input data files: ";
      // 
      // buttonBrowseData
      // 
      this.buttonBrowseData.Location = new System.Drawing.Point(282, 16);
      this.buttonBrowseData.Name = "buttonBrowseData";
      this.buttonBrowseData.Size = new System.Drawing.Size(75, 23);
      this.buttonBrowseData.TabIndex = 0;
      this.buttonBrowseData.Text = "Browse…";
      this.buttonBrowseData.UseVisualStyleBackColor = true;
      this.buttonBrowseData.Click += new System.EventHandler(this.buttonBrowseData_Click);
      // 
      // listView_InFiles
      // 
      this.listView_InFiles.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
      this.listView_InFiles.FullRowSelect = true;
      this.listView_InFiles.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
      this.listView_InFiles.HideSelection = false;
      this.listView_InFiles.Location = new System.Drawing.Point(7, 37);
      this.listView_InFiles.MultiSelect = false;
      this.listView_InFiles.Name = "listView_InFiles";
      this.listView_InFiles.ShowItemToolTips = true;
      this.listView_InFiles.Size = new System.Drawing.Size(350, 110);
      this.listView_InFiles.TabIndex = 1;
      this.listView_InFiles.UseCompatibleStateImageBehavior = false;
      this.listView_InFiles.View = System.Windows.Forms.View.Details;
      this.listView_InFiles.SelectedIndexChanged += new System.EventHandler(this.listView_InFiles_SelectedIndexChanged);
      this.listView_InFiles.KeyUp += new System.Windows.Forms.KeyEventHandler(this.listView_InFiles_KeyUp);
      // 
      // columnHeader1
      // 
      this.columnHeader1.Text = "File name";
      this.columnHeader1.Width = 340;
      // 
      // splitContainer1
      // 
      this.splitContainer1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                  | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
      this.splitContainer1.Location = new System.Drawing.Point(6, 26);
      this.splitContainer1.Name = "splitContainer1";
      this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
      // 
      // splitContainer1.Panel1
      // 
      this.splitContainer1.Panel1.Controls.Add(this.panel2);
      this.splitContainer1.Panel1.Controls.Add(this.panel1);
      // 
      // splitContainer1.Panel2
      // 
      this.splitContainer1.Panel2.Controls.Add(this.panel3);
      this.splitContainer1.Size = new System.Drawing.Size(974, 792);
      this.splitContainer1.SplitterDistance = 564;
      this.splitContainer1.TabIndex = 12;
      // 
      // panel3
      // 
      this.panel3.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                  | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.panel3.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.panel3.Controls.Add(this.textBoxLog);
      this.panel3.Location = new System.Drawing.Point(6, 3);
      this.panel3.Name = "panel3";
      this.panel3.Size = new System.Drawing.Size(957, 218);
      this.panel3.TabIndex = 12;
      // 
      // textBoxLog
      // 
      this.textBoxLog.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                  | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.textBoxLog.Location = new System.Drawing.Point(7, 3);
      this.textBoxLog.Multiline = true;
      this.textBoxLog.Name = "textBoxLog";
      this.textBoxLog.ReadOnly = true;
      this.textBoxLog.ScrollBars = System.Windows.Forms.ScrollBars.Both;
      this.textBoxLog.Size = new System.Drawing.Size(942, 170);
      this.textBoxLog.TabIndex = 0;
      this.textBoxLog.WordWrap = false;
      // 
      // TrainGUIForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(981, 776);
      this.Controls.Add(this.menuProject);
      this.Controls.Add(this.splitContainer1);
      this.MainMenuStrip = this.menuProject;
      this.Name = "TrainGUIForm";
      this.Text = "Elutator RT trainer";
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.TrainGUIForm_FormClosing);
      this.Load += new System.EventHandler(this.TrainGUIForm_Load);
      this.panel1.ResumeLayout(false);
      this.panel1.PerformLayout();
      this.menuProject.ResumeLayout(false);
      this.menuProject.PerformLayout();
      this.panel2.ResumeLayout(false);
      this.panel2.PerformLayout();
      this.panel4.ResumeLayout(false);
      this.panel4.PerformLayout();
      this.groupBox1.ResumeLayout(false);
      this.groupBox1.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDownGradientTime)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDownOutlierFactor)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDownHRFDR)).EndInit();
      this.splitContainer1.Panel1.ResumeLayout(false);
      this.splitContainer1.Panel2.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
      this.splitContainer1.ResumeLayout(false);
      this.panel3.ResumeLayout(false);
      this.panel3.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion

    private System.Windows.Forms.Panel panel1;
    private ZedGraph.ZedGraphControl zg1;
    private System.Windows.Forms.OpenFileDialog openFileDialog_SelectFiles;
    private System.Windows.Forms.MenuStrip menuProject;
    private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem saveProjectToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem loadProjecToolStripMenuItem;
    private System.Windows.Forms.Panel panel2;
    private System.Windows.Forms.ListView listView_InFiles;
    private System.Windows.Forms.Button buttonBrowseData;
    private System.Windows.Forms.TextBox textBoxModelFile;
    private System.Windows.Forms.Button buttonBrowseModel;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.GroupBox groupBox1;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.NumericUpDown numericUpDownHRFDR;
    private System.Windows.Forms.NumericUpDown numericUpDownOutlierFactor;
    private System.Windows.Forms.Label label4;
    private System.Windows.Forms.Label label5;
    private System.Windows.Forms.ToolTip toolTip1;
    private System.Windows.Forms.NumericUpDown numericUpDownGradientTime;
    private System.Windows.Forms.Button buttonRefresh;
    private System.Windows.Forms.ColumnHeader columnHeader1;
    private System.Windows.Forms.TextBox textBoxAnnotation;
    private System.Windows.Forms.Panel panel4;
    private System.Windows.Forms.Button buttonStop;
    private System.Windows.Forms.Button buttonStart;
    private System.Windows.Forms.TextBox textBoxSummary;
    private System.Windows.Forms.Button buttonApply;
    private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog_OutDir;
    private System.Windows.Forms.TextBox textBoxOutDir;
    private System.Windows.Forms.Button buttonBrowseOutDir;
    private System.Windows.Forms.Label label6;
    private System.Windows.Forms.Label labelIndicator;
    private System.Windows.Forms.TextBox textBoxFileSelected;
    private System.Windows.Forms.Label label7;
    private System.Windows.Forms.TextBox textBoxDecoyMark;
    private System.Windows.Forms.SaveFileDialog saveFileDialog_SaveProject;
    private System.Windows.Forms.SplitContainer splitContainer1;
    private System.Windows.Forms.Panel panel3;
    private System.Windows.Forms.TextBox textBoxLog;
    private System.Windows.Forms.Button buttonTest;
    private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
  }
}
