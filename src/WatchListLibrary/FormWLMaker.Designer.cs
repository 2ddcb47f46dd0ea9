using BrightIdeasSoftware;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using EllaRel.DataAccess;

namespace EllaRel.WatchListLibrary
{
    partial class FormWLMaker 
    { 
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormWLMaker));
            gbFilters = new System.Windows.Forms.GroupBox();
            tc = new TabControlEx();
            cmsTv = new ContextMenuStrip(components);
            tsmiExpand = new ToolStripMenuItem();
            tsmiCollapse = new ToolStripMenuItem();
            tsmiExpandAll = new ToolStripMenuItem();
            tsmiCollapseAll = new ToolStripMenuItem();
            gbContents = new GroupBox();
            panelContentListOnly = new Panel();
            tbCodeSearch2 = new System.Windows.Forms.TextBox();
            tbNameSearch2 = new System.Windows.Forms.TextBox();
            lv2 = new MyVirtualObjectListview();
            lv2Code = new OLVColumn();
            lv2Name = new OLVColumn();
            btnDebug = new System.Windows.Forms.Button();
            btnRemove = new System.Windows.Forms.Button();
            btnAdd = new System.Windows.Forms.Button();
            gbDebug = new System.Windows.Forms.GroupBox();
            gbPcode = new System.Windows.Forms.GroupBox();
            btnSet = new System.Windows.Forms.Button();
            tbPlastUpdate = new System.Windows.Forms.TextBox();
            tbQuery = new System.Windows.Forms.TextBox();
            ttFilterPanel = new ToolTip(components);
            ss = new StatusStrip();
            tssl = new ToolStripStatusLabel();
            tspb = new ToolStripProgressBar();
            btnSave = new System.Windows.Forms.Button();
            timerTv = new Timer(components);
            gbCandidates = new GroupBox();
            lv1 = new MyVirtualObjectListview();
            lv1Code = new OLVColumn();
            lv1Name = new OLVColumn();
            tbNameSearch1 = new System.Windows.Forms.TextBox();
            tbCodeSearch1 = new System.Windows.Forms.TextBox();
            tv = new TreeListView();
            olvColumn1 = new OLVColumn();
            lblWlName = new System.Windows.Forms.Label();
            tbWatchlistName = new System.Windows.Forms.TextBox();
            scLHS = new System.Windows.Forms.SplitContainer();
            panelTopLeft = new System.Windows.Forms.Panel();
            scMain = new System.Windows.Forms.SplitContainer();
            scRHS = new System.Windows.Forms.SplitContainer();
            panelTopRight = new System.Windows.Forms.Panel();
            panelBottomRight = new System.Windows.Forms.Panel();
            pnlSave = new System.Windows.Forms.Panel();
            lblFileName = new System.Windows.Forms.Label();
            btnExitWithoutSaving = new System.Windows.Forms.Button();
            timerTv2 = new Timer(components);
            timerLv1 = new Timer(components);
            gbFilters.SuspendLayout();
            cmsTv.SuspendLayout();
            gbContents.SuspendLayout();
            panelContentListOnly.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)lv2).BeginInit();
            gbDebug.SuspendLayout();
            gbPcode.SuspendLayout();
            ss.SuspendLayout();
            gbCandidates.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)lv1).BeginInit();
            ((System.ComponentModel.ISupportInitialize)tv).BeginInit();
            ((System.ComponentModel.ISupportInitialize)scLHS).BeginInit();
            scLHS.Panel1.SuspendLayout();
            scLHS.Panel2.SuspendLayout();
            scLHS.SuspendLayout();
            panelTopLeft.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)scMain).BeginInit();
            scMain.Panel1.SuspendLayout();
            scMain.Panel2.SuspendLayout();
            scMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)scRHS).BeginInit();
            scRHS.Panel1.SuspendLayout();
            scRHS.Panel2.SuspendLayout();
            scRHS.SuspendLayout();
            panelTopRight.SuspendLayout();
            panelBottomRight.SuspendLayout();
            pnlSave.SuspendLayout();
            SuspendLayout();
            // 
            // gbFilters
            // 
            gbFilters.BackColor = Color.FromArgb(204, 222, 243);
            gbFilters.Controls.Add(tc);
            gbFilters.Dock = DockStyle.Fill;
            gbFilters.FlatStyle = FlatStyle.Flat;
            gbFilters.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            gbFilters.Location = new Point(0, 0);
            gbFilters.Name = "gbFilters";
            gbFilters.Size = new Size(670, 201);
            gbFilters.TabIndex = 0;
            gbFilters.TabStop = false;
            gbFilters.Text = "Filters";
            // 
            // tc
            // 
            tc.Dock = DockStyle.Fill;
            tc.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            tc.Location = new Point(3, 16);
            tc.Name = "tc";
            tc.SelectedIndex = 0;
            tc.Size = new Size(664, 182);
            tc.TabIndex = 0;
            tc.SelectedIndexChanged += tc_SelectedIndexChanged;
            tc.Selecting += tc_Selecting;
            tc.Deselecting += tc_Deselecting;
            // 
            // cmsTv
            // 
            cmsTv.Items.AddRange(new ToolStripItem[] { tsmiExpand, tsmiCollapse, tsmiExpandAll, tsmiCollapseAll });
            cmsTv.Name = "cmsCandidates";
            cmsTv.Size = new Size(68, 92);
            // 
            // tsmiExpand
            // 
            tsmiExpand.Name = "tsmiExpand";
            tsmiExpand.Size = new Size(67, 22);
            // 
            // tsmiCollapse
            // 
            tsmiCollapse.Name = "tsmiCollapse";
            tsmiCollapse.Size = new Size(67, 22);
            // 
            // tsmiExpandAll
            // 
            tsmiExpandAll.Name = "tsmiExpandAll";
            tsmiExpandAll.Size = new Size(67, 22);
            // 
            // tsmiCollapseAll
            // 
            tsmiCollapseAll.Name = "tsmiCollapseAll";
            tsmiCollapseAll.Size = new Size(67, 22);
            // 
            // gbContents
            // 
            gbContents.Controls.Add(panelContentListOnly);
            gbContents.Controls.Add(btnDebug);
            gbContents.Controls.Add(btnRemove);
            gbContents.Controls.Add(btnAdd);
            gbContents.Dock = DockStyle.Fill;
            gbContents.FlatStyle = FlatStyle.Flat;
            gbContents.Location = new Point(0, 0);
            gbContents.Name = "gbContents";
            gbContents.Size = new Size(670, 392);
            gbContents.TabIndex = 12;
            gbContents.TabStop = false;
            gbContents.Text = "Contents";
            gbContents.UseCompatibleTextRendering = true;
            // 
            // panelContentListOnly
            // 
            panelContentListOnly.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            panelContentListOnly.Controls.Add(tbCodeSearch2);
            panelContentListOnly.Controls.Add(tbNameSearch2);
            panelContentListOnly.Controls.Add(lv2);
            panelContentListOnly.Location = new Point(81, 17);
            panelContentListOnly.Name = "panelContentListOnly";
            panelContentListOnly.Size = new Size(584, 374);
            panelContentListOnly.TabIndex = 26;
            // 
            // tbCodeSearch2
            // 
            tbCodeSearch2.Enabled = false;
            tbCodeSearch2.Location = new Point(3, 3);
            tbCodeSearch2.Name = "tbCodeSearch2";
            tbCodeSearch2.Size = new Size(100, 20);
            tbCodeSearch2.TabIndex = 5;
            tbCodeSearch2.Tag = "20";
            tbCodeSearch2.Text = "Search";
            tbCodeSearch2.Enter += tbSearch_Enter;
            tbCodeSearch2.KeyUp += tbSearch_KeyUp;
            // 
            // tbNameSearch2
            // 
            tbNameSearch2.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            tbNameSearch2.Enabled = false;
            tbNameSearch2.Location = new Point(109, 3);
            tbNameSearch2.Name = "tbNameSearch2";
            tbNameSearch2.Size = new Size(474, 20);
            tbNameSearch2.TabIndex = 6;
            tbNameSearch2.Tag = "21";
            tbNameSearch2.Text = "Search";
            tbNameSearch2.Enter += tbSearch_Enter;
            tbNameSearch2.KeyUp += tbSearch_KeyUp;
            // 
            // lv2
            // 
            lv2.Alignment = ListViewAlignment.Left;
            lv2.AllColumns.Add(lv2Code);
            lv2.AllColumns.Add(lv2Name);
            lv2.AlternateRowBackColor = Color.FromArgb(242, 246, 251);
            lv2.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            lv2.BorderStyle = BorderStyle.FixedSingle;
            lv2.Columns.AddRange(new ColumnHeader[] { lv2Code, lv2Name });
            lv2.CopySelectionOnControlC = false;
            lv2.CopySelectionOnControlCUsesDragSource = false;
            lv2.Cursor = Cursors.Default;
            lv2.FullRowSelect = true;
            lv2.Location = new Point(3, 27);
            lv2.Name = "lv2";
            lv2.SelectAllOnControlA = false;
            lv2.SelectColumnsMenuStaysOpen = false;
            lv2.SelectColumnsOnRightClick = false;
            lv2.SelectColumnsOnRightClickBehaviour = ObjectListView.ColumnSelectBehaviour.None;
            lv2.ShowGroups = false;
            lv2.ShowImagesOnSubItems = true;
            lv2.ShowItemToolTips = true;
            lv2.Size = new Size(580, 344);
            lv2.TabIndex = 8;
            lv2.Tag = "2";
            lv2.UseAlternatingBackColors = true;
            lv2.UseCellFormatEvents = true;
            lv2.UseCompatibleStateImageBehavior = false;
            lv2.UseFilterIndicator = true;
            lv2.UseFiltering = true;
            lv2.View = View.Details;
            lv2.VirtualMode = true;
            lv2.CellClick += lv_CellClick;
            lv2.CellToolTipShowing += lv_CellToolTipShowing;
            lv2.FormatCell += lv_FormatCell;
            lv2.HeaderCheckBoxChanging += lv2_HeaderCheckBoxChanging;
            lv2.HeaderToolTipShowing += lv_HeaderToolTipShowing;
            lv2.SelectionChanged += lv2_SelectionChanged;
            lv2.ItemSelectionChanged += lv2_ItemSelectionChanged;
            lv2.SizeChanged += lv_SizeChanged;
            lv2.Enter += lv2_Enter;
            // 
            // lv2Code
            // 
            lv2Code.AspectName = "Code";
            lv2Code.HeaderCheckBox = true;
            lv2Code.HeaderCheckBoxUpdatesRowCheckBoxes = false;
            lv2Code.Text = "Ticker";
            lv2Code.Width = 79;
            // 
            // lv2Name
            // 
            lv2Name.AspectName = "Name";
            lv2Name.HeaderCheckBoxUpdatesRowCheckBoxes = false;
            lv2Name.Text = "Security Name";
            lv2Name.Width = 277;
            // 
            // btnDebug
            // 
            btnDebug.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            btnDebug.BackColor = SystemColors.Info;
            btnDebug.Location = new Point(6, 305);
            btnDebug.Name = "btnDebug";
            btnDebug.Size = new Size(75, 66);
            btnDebug.TabIndex = 25;
            btnDebug.Text = "Show Debug Panel";
            btnDebug.UseVisualStyleBackColor = false;
            btnDebug.Visible = false;
            btnDebug.Click += btnDebug_Click;
            btnDebug.MouseUp += btnDebug_MouseUp;
            // 
            // btnRemove
            // 
            btnRemove.AutoSize = true;
            btnRemove.Enabled = false;
            btnRemove.Location = new Point(6, 41);
            btnRemove.Name = "btnRemove";
            btnRemove.Size = new Size(69, 23);
            btnRemove.TabIndex = 14;
            btnRemove.Text = "<- Remove";
            btnRemove.UseVisualStyleBackColor = true;
            btnRemove.Click += btnRemove_Click;
            // 
            // btnAdd
            // 
            btnAdd.AutoSize = true;
            btnAdd.Enabled = false;
            btnAdd.Location = new Point(6, 17);
            btnAdd.Name = "btnAdd";
            btnAdd.Size = new Size(69, 23);
            btnAdd.TabIndex = 13;
            btnAdd.Text = "Add ->";
            btnAdd.UseVisualStyleBackColor = true;
            btnAdd.Click += btnAdd_Click;
            // 
            // gbDebug
            // 
            gbDebug.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            gbDebug.Controls.Add(gbPcode);
            gbDebug.Controls.Add(tbQuery);
            gbDebug.Location = new Point(670, 595);
            gbDebug.Name = "gbDebug";
            gbDebug.Size = new Size(374, 134);
            gbDebug.TabIndex = 24;
            gbDebug.TabStop = false;
            gbDebug.Text = "Team Debug Panel";
            gbDebug.Visible = false;
            // 
            // gbPcode
            // 
            gbPcode.Anchor = AnchorStyles.Left;
            gbPcode.Controls.Add(btnSet);
            gbPcode.Controls.Add(tbPlastUpdate);
            gbPcode.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            gbPcode.Location = new Point(24, 17);
            gbPcode.Name = "gbPcode";
            gbPcode.Size = new Size(77, 93);
            gbPcode.TabIndex = 1;
            gbPcode.TabStop = false;
            gbPcode.Text = "pCode";
            // 
            // btnSet
            // 
            btnSet.Location = new Point(6, 56);
            btnSet.Name = "btnSet";
            btnSet.Size = new Size(61, 23);
            btnSet.TabIndex = 18;
            btnSet.Text = "Set";
            btnSet.UseVisualStyleBackColor = true;
            btnSet.Click += btnSet_Click;
            // 
            // tbPlastUpdate
            // 
            tbPlastUpdate.Location = new Point(6, 29);
            tbPlastUpdate.Name = "tbPlastUpdate";
            tbPlastUpdate.ScrollBars = ScrollBars.Both;
            tbPlastUpdate.Size = new Size(61, 21);
            tbPlastUpdate.TabIndex = 17;
            tbPlastUpdate.Leave += tbPcode_Leave;
            // 
            // tbQuery
            // 
            tbQuery.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            tbQuery.Location = new Point(117, 17);
            tbQuery.Multiline = true;
            tbQuery.Name = "tbQuery";
            tbQuery.ScrollBars = ScrollBars.Both;
            tbQuery.Size = new Size(238, 107);
            tbQuery.TabIndex = 16;
            tbQuery.Visible = false;
            // 
            // ttFilterPanel
            // 
            ttFilterPanel.AutoPopDelay = 30000;
            ttFilterPanel.InitialDelay = 100;
            ttFilterPanel.ReshowDelay = 100;
            ttFilterPanel.UseAnimation = false;
            ttFilterPanel.UseFading = false;
            // 
            // ss
            // 
            ss.Items.AddRange(new ToolStripItem[] { tssl, tspb });
            ss.Location = new Point(0, 789);
            ss.Name = "ss";
            ss.Size = new Size(1484, 22);
            ss.TabIndex = 17;
            ss.Text = "statusStrip1";
            ss.Visible = false;
            // 
            // tssl
            // 
            tssl.Name = "tssl";
            tssl.Size = new Size(0, 17);
            // 
            // tspb
            // 
            tspb.Name = "tspb";
            tspb.Size = new Size(100, 16);
            tspb.Style = ProgressBarStyle.Marquee;
            tspb.Visible = false;
            // 
            // btnSave
            // 
            btnSave.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            btnSave.AutoSize = true;
            btnSave.Enabled = false;
            btnSave.Location = new Point(316, 13);
            btnSave.Name = "btnSave";
            btnSave.Size = new Size(71, 23);
            btnSave.TabIndex = 19;
            btnSave.Text = "Save";
            btnSave.UseVisualStyleBackColor = true;
            btnSave.Click += btnSave_Click;
            // 
            // timerTv
            // 
            timerTv.Interval = 500;
            timerTv.Tick += timerTv_Tick;
            // 
            // gbCandidates
            // 
            gbCandidates.Controls.Add(lv1);
            gbCandidates.Controls.Add(tbNameSearch1);
            gbCandidates.Controls.Add(tbCodeSearch1);
            gbCandidates.Dock = DockStyle.Fill;
            gbCandidates.FlatStyle = FlatStyle.Flat;
            gbCandidates.Location = new Point(0, 0);
            gbCandidates.Name = "gbCandidates";
            gbCandidates.Size = new Size(451, 393);
            gbCandidates.TabIndex = 10;
            gbCandidates.TabStop = false;
            gbCandidates.Text = "Candidates";
            gbCandidates.UseCompatibleTextRendering = true;
            // 
            // lv1
            // 
            lv1.Alignment = ListViewAlignment.Left;
            lv1.AllColumns.Add(lv1Code);
            lv1.AllColumns.Add(lv1Name);
            lv1.AlternateRowBackColor = Color.FromArgb(242, 246, 251);
            lv1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            lv1.BorderStyle = BorderStyle.FixedSingle;
            lv1.Columns.AddRange(new ColumnHeader[] { lv1Code, lv1Name });
            lv1.CopySelectionOnControlC = false;
            lv1.CopySelectionOnControlCUsesDragSource = false;
            lv1.FullRowSelect = true;
            lv1.Location = new Point(8, 43);
            lv1.Name = "lv1";
            lv1.OverlayText.Alignment = ContentAlignment.MiddleCenter;
            lv1.OverlayText.BorderColor = Color.FromArgb(0, 0, 64);
            lv1.OverlayText.BorderWidth = 1F;
            lv1.OverlayText.Font = new Font("Microsoft Sans Serif", 18F, FontStyle.Regular, GraphicsUnit.Point, 0);
            lv1.OverlayText.Text = "";
            lv1.OverlayText.TextColor = Color.SteelBlue;
            lv1.SelectColumnsMenuStaysOpen = false;
            lv1.SelectColumnsOnRightClick = false;
            lv1.SelectColumnsOnRightClickBehaviour = ObjectListView.ColumnSelectBehaviour.None;
            lv1.ShowGroups = false;
            lv1.ShowImagesOnSubItems = true;
            lv1.ShowItemToolTips = true;
            lv1.Size = new Size(437, 347);
            lv1.TabIndex = 9;
            lv1.Tag = "1";
            lv1.UseAlternatingBackColors = true;
            lv1.UseCellFormatEvents = true;
            lv1.UseCompatibleStateImageBehavior = false;
            lv1.UseFilterIndicator = true;
            lv1.UseFiltering = true;
            lv1.View = View.Details;
            lv1.VirtualMode = true;
            lv1.CellClick += lv_CellClick;
            lv1.CellToolTipShowing += lv_CellToolTipShowing;
            lv1.FormatCell += lv_FormatCell;
            lv1.HeaderCheckBoxChanging += lv1_HeaderCheckBoxChanging;
            lv1.HeaderToolTipShowing += lv_HeaderToolTipShowing;
            lv1.SelectionChanged += lv1_SelectionChanged;
            lv1.SizeChanged += lv_SizeChanged;
            lv1.Enter += lv1_Enter;
            // 
            // lv1Code
            // 
            lv1Code.AspectName = "Code";
            lv1Code.HeaderCheckBox = true;
            lv1Code.HeaderCheckBoxUpdatesRowCheckBoxes = false;
            lv1Code.Text = "Ticker";
            lv1Code.Width = 80;
            // 
            // lv1Name
            // 
            lv1Name.AspectName = "Name";
            lv1Name.HeaderCheckBoxUpdatesRowCheckBoxes = false;
            lv1Name.Text = "Security Name";
            lv1Name.Width = 314;
            // 
            // tbNameSearch1
            // 
            tbNameSearch1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            tbNameSearch1.Enabled = false;
            tbNameSearch1.Location = new Point(109, 20);
            tbNameSearch1.Name = "tbNameSearch1";
            tbNameSearch1.Size = new Size(336, 20);
            tbNameSearch1.TabIndex = 6;
            tbNameSearch1.Tag = "11";
            tbNameSearch1.Text = "Search";
            tbNameSearch1.Enter += tbSearch_Enter;
            tbNameSearch1.KeyUp += tbSearch_KeyUp;
            // 
            // tbCodeSearch1
            // 
            tbCodeSearch1.Enabled = false;
            tbCodeSearch1.Location = new Point(9, 20);
            tbCodeSearch1.Name = "tbCodeSearch1";
            tbCodeSearch1.Size = new Size(88, 20);
            tbCodeSearch1.TabIndex = 5;
            tbCodeSearch1.Tag = "10";
            tbCodeSearch1.Text = "Search";
            tbCodeSearch1.Enter += tbSearch_Enter;
            tbCodeSearch1.KeyUp += tbSearch_KeyUp;
            // 
            // tv
            // 
            tv.AllColumns.Add(olvColumn1);
            tv.AlternateRowBackColor = Color.FromArgb(242, 246, 251);
            tv.BorderStyle = BorderStyle.FixedSingle;
            tv.CheckBoxes = true;
            tv.Columns.AddRange(new ColumnHeader[] { olvColumn1 });
            tv.Dock = DockStyle.Fill;
            tv.HeaderStyle = ColumnHeaderStyle.None;
            tv.HideSelection = false;
            tv.HierarchicalCheckboxes = true;
            tv.LabelWrap = false;
            tv.Location = new Point(0, 0);
            tv.MultiSelect = false;
            tv.Name = "tv";
            tv.OwnerDraw = true;
            tv.ShowGroups = false;
            tv.ShowImagesOnSubItems = true;
            tv.Size = new Size(451, 200);
            tv.TabIndex = 22;
            tv.UnfocusedHighlightBackgroundColor = SystemColors.Highlight;
            tv.UnfocusedHighlightForegroundColor = Color.White;
            tv.UseAlternatingBackColors = true;
            tv.UseCompatibleStateImageBehavior = false;
            tv.View = View.Details;
            tv.VirtualMode = true;
            tv.Collapsed += tv_Collapsed;
            tv.ItemSelectionChanged += Tv_ItemSelectionChanged;
            tv.SizeChanged += tv_SizeChanged;
            // 
            // olvColumn1
            // 
            olvColumn1.AspectName = "Description";
            olvColumn1.AutoCompleteEditor = false;
            olvColumn1.AutoCompleteEditorMode = AutoCompleteMode.None;
            olvColumn1.FillsFreeSpace = true;
            olvColumn1.Groupable = false;
            olvColumn1.HeaderCheckBoxUpdatesRowCheckBoxes = false;
            olvColumn1.IsVisible = false;
            olvColumn1.ShowTextInHeader = false;
            olvColumn1.Text = "";
            olvColumn1.Width = 285;
            // 
            // lblWlName
            // 
            lblWlName.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            lblWlName.AutoSize = true;
            lblWlName.ForeColor = Color.Red;
            lblWlName.Location = new Point(117, 39);
            lblWlName.Name = "lblWlName";
            lblWlName.Size = new Size(130, 13);
            lblWlName.TabIndex = 24;
            lblWlName.Text = "Duplicate Watchlist Name";
            lblWlName.Visible = false;
            // 
            // tbWatchlistName
            // 
            tbWatchlistName.Location = new Point(109, 15);
            tbWatchlistName.Name = "tbWatchlistName";
            tbWatchlistName.Size = new Size(196, 20);
            tbWatchlistName.TabIndex = 0;
            tbWatchlistName.TextChanged += tbWatchlistName_TextChanged;
            // 
            // scLHS
            // 
            scLHS.BackColor = SystemColors.ControlLight;
            scLHS.Dock = DockStyle.Fill;
            scLHS.FixedPanel = FixedPanel.Panel2;
            scLHS.Location = new Point(0, 0);
            scLHS.Name = "scLHS";
            scLHS.Orientation = Orientation.Horizontal;
            // 
            // scLHS.Panel1
            // 
            scLHS.Panel1.BackColor = Color.FromArgb(204, 222, 243);
            scLHS.Panel1.Controls.Add(panelTopLeft);
            scLHS.Panel1MinSize = 100;
            // 
            // scLHS.Panel2
            // 
            scLHS.Panel2.BackColor = Color.FromArgb(204, 222, 243);
            scLHS.Panel2.Controls.Add(gbCandidates);
            scLHS.Panel2MinSize = 100;
            scLHS.Size = new Size(451, 599);
            scLHS.SplitterDistance = 200;
            scLHS.SplitterWidth = 6;
            scLHS.TabIndex = 26;
            // 
            // panelTopLeft
            // 
            panelTopLeft.Controls.Add(tv);
            panelTopLeft.Dock = DockStyle.Fill;
            panelTopLeft.Location = new Point(0, 0);
            panelTopLeft.Name = "panelTopLeft";
            panelTopLeft.Size = new Size(451, 200);
            panelTopLeft.TabIndex = 23;
            // 
            // scMain
            // 
            scMain.BackColor = SystemColors.ControlLight;
            scMain.Dock = DockStyle.Fill;
            scMain.Location = new Point(0, 0);
            scMain.Name = "scMain";
            // 
            // scMain.Panel1
            // 
            scMain.Panel1.Controls.Add(scLHS);
            scMain.Panel1MinSize = 210;
            // 
            // scMain.Panel2
            // 
            scMain.Panel2.BackColor = Color.FromArgb(204, 222, 243);
            scMain.Panel2.Controls.Add(scRHS);
            scMain.Panel2MinSize = 210;
            scMain.Size = new Size(1127, 599);
            scMain.SplitterDistance = 451;
            scMain.SplitterWidth = 6;
            scMain.TabIndex = 27;
            // 
            // scRHS
            // 
            scRHS.BackColor = SystemColors.ControlLight;
            scRHS.Dock = DockStyle.Fill;
            scRHS.FixedPanel = FixedPanel.Panel2;
            scRHS.Location = new Point(0, 0);
            scRHS.Name = "scRHS";
            scRHS.Orientation = Orientation.Horizontal;
            // 
            // scRHS.Panel1
            // 
            scRHS.Panel1.BackColor = Color.FromArgb(204, 222, 243);
            scRHS.Panel1.Controls.Add(panelTopRight);
            scRHS.Panel1.Resize += scRHS_Panel1_Resize;
            scRHS.Panel1MinSize = 100;
            // 
            // scRHS.Panel2
            // 
            scRHS.Panel2.BackColor = Color.FromArgb(204, 222, 243);
            scRHS.Panel2.Controls.Add(panelBottomRight);
            scRHS.Panel2MinSize = 100;
            scRHS.Size = new Size(670, 599);
            scRHS.SplitterDistance = 201;
            scRHS.SplitterWidth = 6;
            scRHS.TabIndex = 0;
            // 
            // panelTopRight
            // 
            panelTopRight.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            panelTopRight.Controls.Add(gbFilters);
            panelTopRight.Dock = DockStyle.Fill;
            panelTopRight.Location = new Point(0, 0);
            panelTopRight.Name = "panelTopRight";
            panelTopRight.Size = new Size(670, 201);
            panelTopRight.TabIndex = 1;
            // 
            // panelBottomRight
            // 
            panelBottomRight.Controls.Add(gbContents);
            panelBottomRight.Dock = DockStyle.Fill;
            panelBottomRight.Location = new Point(0, 0);
            panelBottomRight.Name = "panelBottomRight";
            panelBottomRight.Size = new Size(670, 392);
            panelBottomRight.TabIndex = 13;
            // 
            // pnlSave
            // 
            pnlSave.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            pnlSave.Controls.Add(lblFileName);
            pnlSave.Controls.Add(btnExitWithoutSaving);
            pnlSave.Controls.Add(lblWlName);
            pnlSave.Controls.Add(tbWatchlistName);
            pnlSave.Controls.Add(btnSave);
            pnlSave.Dock = DockStyle.Bottom;
            pnlSave.Location = new Point(0, 599);
            pnlSave.Name = "pnlSave";
            pnlSave.Size = new Size(1127, 60);
            pnlSave.TabIndex = 26;
            // 
            // lblFileName
            // 
            lblFileName.AutoSize = true;
            lblFileName.Location = new Point(12, 18);
            lblFileName.Name = "lblFileName";
            lblFileName.Size = new Size(82, 13);
            lblFileName.TabIndex = 26;
            lblFileName.Text = "Watchlist Name";
            // 
            // btnExitWithoutSaving
            // 
            btnExitWithoutSaving.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            btnExitWithoutSaving.AutoSize = true;
            btnExitWithoutSaving.Location = new Point(393, 13);
            btnExitWithoutSaving.Name = "btnExitWithoutSaving";
            btnExitWithoutSaving.Size = new Size(71, 23);
            btnExitWithoutSaving.TabIndex = 25;
            btnExitWithoutSaving.Text = "Exit";
            btnExitWithoutSaving.UseVisualStyleBackColor = true;
            btnExitWithoutSaving.Click += btnExitWithoutSaving_Click;
            // 
            // timerTv2
            // 
            timerTv2.Interval = 300;
            timerTv2.Tick += timerTv2_Tick;
            // 
            // FormWLMaker
            // 
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = Color.FromArgb(207, 221, 238);
            ClientSize = new Size(1127, 659);
            Controls.Add(gbDebug);
            Controls.Add(scMain);
            Controls.Add(ss);
            Controls.Add(pnlSave);
            DoubleBuffered = true;
            Icon = (Icon)resources.GetObject("$this.Icon");
            MinimizeBox = false;
            MinimumSize = new Size(500, 400);
            Name = "FormWLMaker";
            SizeGripStyle = SizeGripStyle.Show;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Watchlist";
            FormClosing += FormWLMaker_FormClosing;
            Shown += FormWLMaker_Shown;
            Leave += FormWLMaker_Leave;
            Resize += FormWLMaker_Resize;
            gbFilters.ResumeLayout(false);
            cmsTv.ResumeLayout(false);
            gbContents.ResumeLayout(false);
            gbContents.PerformLayout();
            panelContentListOnly.ResumeLayout(false);
            panelContentListOnly.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)lv2).EndInit();
            gbDebug.ResumeLayout(false);
            gbDebug.PerformLayout();
            gbPcode.ResumeLayout(false);
            gbPcode.PerformLayout();
            ss.ResumeLayout(false);
            ss.PerformLayout();
            gbCandidates.ResumeLayout(false);
            gbCandidates.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)lv1).EndInit();
            ((System.ComponentModel.ISupportInitialize)tv).EndInit();
            scLHS.Panel1.ResumeLayout(false);
            scLHS.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)scLHS).EndInit();
            scLHS.ResumeLayout(false);
            panelTopLeft.ResumeLayout(false);
            scMain.Panel1.ResumeLayout(false);
            scMain.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)scMain).EndInit();
            scMain.ResumeLayout(false);
            scRHS.Panel1.ResumeLayout(false);
            scRHS.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)scRHS).EndInit();
            scRHS.ResumeLayout(false);
            panelTopRight.ResumeLayout(false);
            panelBottomRight.ResumeLayout(false);
            pnlSave.ResumeLayout(false);
            pnlSave.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        [DllImport("user32.dll")]
        internal static extern bool ShowScrollBar(IntPtr hWnd, int wBar, bool bShow);
        private GroupBox gbFilters;
        private GroupBox gbContents;
        private TextBox tbNameSearch2;
        private TextBox tbCodeSearch2;
        private Button btnAdd;
        private Button btnRemove;
        private TextBox tbQuery;
        private GroupBox gbPcode;
        private TextBox tbPlastUpdate;
        private ToolTip ttFilterPanel;
        private StatusStrip ss;
        private ToolStripStatusLabel tssl;
        private ToolStripProgressBar tspb;
        private ContextMenuStrip cmsTv;
        private ToolStripMenuItem tsmiExpand;
        private ToolStripMenuItem tsmiCollapse;
        private ToolStripMenuItem tsmiExpandAll;
        private ToolStripMenuItem tsmiCollapseAll;
        private Button btnSave;
        private Timer timerTv;
        private MyVirtualObjectListview lv2;
        private OLVColumn lv2Code;
        private OLVColumn lv2Name;
        private GroupBox gbCandidates;
        private MyVirtualObjectListview lv1;
        private OLVColumn lv1Code;
        private OLVColumn lv1Name;
        private TextBox tbNameSearch1;
        private TextBox tbCodeSearch1;

        private Button btnSet;

        private delegate void populateHandler();

        private event populateHandler onPopulate;

        private TabControlEx tc;
        private TreeListView tv;
        private OLVColumn olvColumn1;
        private Label lblWlName;
        private TextBox tbWatchlistName;
        private GroupBox gbDebug;
        private Button btnDebug;

        private SplitContainer scLHS;
        private SplitContainer scMain;
        private SplitContainer scRHS;
        private Panel pnlSave;

        private delegate void refreshTabsHandler(TabPage tp);
        private Timer timerTv2;
        private Timer timerLv1;
        private Button btnExitWithoutSaving;
        private Panel panelTopLeft;
        private Panel panelTopRight;
        private Panel panelBottomRight;
        private Label lblFileName;
        private Panel panelContentListOnly;
    }
}
