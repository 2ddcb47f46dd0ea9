/*
 * Edits one watchlist: a navigation tree (tv) picks a category, a filter panel narrows it, the
 * candidate list shows the matching securities, and in static mode the checked candidates are
 * copied into the contents list (lv2) and saved. A constructor calls Init, which builds
 * g.WatchList, wires the tree, applies the static or dynamic layout, restores saved sizes and
 * starts the one-shot timerTv; its tick builds the FilterTabPageList and FilterPanel and calls
 * RefreshFilterPanel, which ends in PopulateCandidateLv. Each tree selection restarts timerTv2,
 * whose tick moves NavidSelected and runs RefreshFilterPanel again. In dynamic mode lv2 is moved
 * under the tree and shows the candidate list itself. The shared flag modified, together with
 * vds2's count, decides through checkBtnEnablement whether Save is enabled, and closing the form
 * stores layout and column widths in the settings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Microsoft.Win32;
using BrightIdeasSoftware;
using EllaRel.WatchListLibrary;
using Alvolix.Utils;
using Timer = System.Windows.Forms.Timer;
using EllaRel.DataAccess;

namespace EllaRel.WatchListLibrary
{
    internal partial class FormWLMaker : Form
    {
        /// <summary>
        /// Matches a run of 100 characters followed by one whitespace character.
        /// lv_CellToolTipShowing replaces each match with itself plus a newline, so long tooltip
        /// lines break just after roughly every 100 characters. For a 250-character line with
        /// spaces at positions 100 and 201, breaks go after both spaces.
        /// </summary>
        readonly Regex rgx = new Regex("(.{100}\\s)");

        /// <summary>
        /// Shared context for the form and the filter classes: g.WatchList is the model that the
        /// tree, the filters and both lists read and write, and g.TT carries the filter-panel
        /// tooltip. FilterTabPageList and FilterPanel receive this same object in timerTv_Tick.
        /// </summary>
        private GlobalsForNavtreeStuff g;
        /// <summary>
        /// Chooses the layout and data flow. True: candidates in lv1, contents in lv2, Add/Remove
        /// between them. False: lv2 shows the candidate list and the Add/Remove buttons are hidden.
        /// </summary>
        public bool isStatic;

        /// <summary>
        /// Set in Init when WlName is empty; checkBtnEnablement then keeps Save disabled until a
        /// name is typed.
        /// </summary>
        public bool isNew;

        /// <summary>
        /// Data source behind lv1, replaced by each populateLv1. It is null until the first
        /// candidate population, which handlers such as btnAdd_Click and lv1_HeaderCheckBoxChanging
        /// use without a check.
        /// </summary>
        VirtualListDataSource vds1;

        /// <summary>
        /// Data source behind lv2: the contents in static mode, the candidate list in dynamic mode.
        /// Its count gates Save and the prompt shown on close.
        /// </summary>
        VirtualListDataSource vds2;

        /// <summary>
        /// When true, ClearListViews returns without clearing and resets the flag, so one clear is
        /// skipped.
        /// </summary>
        bool watchlistJustLoaded;
        FilterTabPageList fpTabList;
        FilterPanel filterPanel;

        /// <summary>
        /// Guards raised while clearLV1Selection or clearLV2Selection deselects rows in code, so
        /// the SelectionChanged handlers return at once instead of rewriting IsSelected and the
        /// header check state on each change.
        /// </summary>
        private bool clearingLV1 = false;
        private bool clearingLV2 = false;

        public string WlName = "";

        /// <summary>
        /// Defaults means the watchlist is built from WlName and isStatic; any other value is
        /// passed to the Watchlist constructor with a full load.
        /// </summary>
        public WatchListType expectedWLType = WatchListType.Defaults;

        /// <summary>
        /// Lower-cased file names without extension, collected in Init and compared in
        /// tbWatchlistName_TextChanged to flag duplicate names.
        /// </summary>
        List<string> existingWatchlistNames;

        /// <summary>
        /// Original text color of the name box, restored when the typed name is no longer a
        /// duplicate.
        /// </summary>
        Color watchlistNameColor;

        int selectedID = 1;

        /// <summary>
        /// Compared in FormWLMaker_Resize so the tree is invalidated only when the window state
        /// (normal, minimized, maximized) changes, not on every resize.
        /// </summary>
        FormWindowState lastWindowState;
        private CellBorderDecoration cellDecoration;
        /// <summary>
        /// Set by populating, adding, removing and search edits; cleared after a successful save
        /// and at the end of timerTv_Tick. Save is enabled only while it is true, and closing asks
        /// for confirmation only while it is true.
        /// </summary>
        private bool modified = false;
        private bool saved = false;
        /// <summary>
        /// Set as the last step of Init; tv_SizeChanged ignores resizes that happen before then.
        /// </summary>
        bool initialized = false;
        /// <summary>
        /// Raised in tc_Selecting and consumed in tc_SelectedIndexChanged, so the filter panel is
        /// moved only when Selecting has run first for a non-null page.
        /// </summary>
        private bool changingFilterPanelTab = false;
        private bool processingNavtreeChange = false;

        /// <summary>
        /// Lays out the controls and installs the borderless group-box painting only. Init is not
        /// called, so no watchlist, tree, getters or filter panel are set up and timerTv stays
        /// disabled.
        /// </summary>
        public FormWLMaker()
        {
            InitializeComponent();

            g = new GlobalsForNavtreeStuff();
            isStatic = true;
            gbContents.Paint += PaintBorderlessGroupBox;
            gbCandidates.Paint += PaintBorderlessGroupBox;
        }

        /// <summary>
        /// Replaces the standard group-box drawing: the whole box is filled with the parent's back
        /// color and the caption is drawn at the top-left corner, so no frame line appears. Child
        /// controls still paint themselves on top.
        /// </summary>
        private void PaintBorderlessGroupBox(object sender, PaintEventArgs p)
        {
            GroupBox box = (GroupBox)sender;
            p.Graphics.Clear(box.Parent.BackColor);
            p.Graphics.DrawString(box.Text, box.Font, Brushes.Black, 0, 0);
        }

        /// <summary>
        /// Used when only static versus dynamic is known. expectedWLType stays Defaults, so Init
        /// builds the watchlist from the name and isStatic. Height 1000 is only a starting value;
        /// Init replaces Size with the saved size when the setting can be read.
        /// </summary>
        internal FormWLMaker(GlobalsForNavtreeStuff g, bool isStatic, string wlName)
        {
            InitializeComponent();
            DoubleBuffered = true;
            this.g = g;
            Height = 1000;
            this.isStatic = isStatic;
            WlName = wlName;
            Init();
        }

        /// <summary>
        /// isStatic is true only for WatchListType.Static; every other type gets the dynamic
        /// layout, and the type is passed on to the Watchlist constructor.
        /// </summary>
        internal FormWLMaker(GlobalsForNavtreeStuff g, WatchListType wltype, string wlName)
        {
            InitializeComponent();
            DoubleBuffered = true;
            this.g = g;
            Height = 1000;
            isStatic = wltype == WatchListType.Static;
            expectedWLType = wltype;
            WlName = wlName;
            Init();
        }

        ~FormWLMaker()
        {
        }

        /// <summary>
        /// Builds the model and the whole layout in a fixed order: watchlist, then tree (which
        /// reads the watchlist), then mode layout and saved sizes, then column widths, check/aspect
        /// getters and header style, and last the timer that builds the filter panel. The filter
        /// panel is deferred to timerTv's first tick so it is created after Init returns.
        /// </summary>
        private void Init()
        {
            // The parameterised constructors reach these Paint subscriptions only through here.
            gbContents.Paint += PaintBorderlessGroupBox;
            gbCandidates.Paint += PaintBorderlessGroupBox;

            var f = new Panel();
            lv1.MultiSelect = true;
            lv2.MultiSelect = true;

            // A failure anywhere in this block is written to the console and Init carries on with
            // the following blocks, so the form can open with only part of this setup done.
            try
            {
                if (expectedWLType == WatchListType.Defaults)
                {
                    g.WatchList = new Watchlist(WlName, isStatic);
                }
                else
                {
                    g.WatchList = new Watchlist(WlName, expectedWLType, Watchlist.WLLoadType.Full);
                }

                onPopulate += PopulateCandidateLv;
                DoubleBuffered = true;
                gbFilters.DoubleBuffered(true);

                cellDecoration = new CellBorderDecoration();
                cellDecoration.BorderPen = new Pen(Color.FromArgb(196, 217, 246));
                cellDecoration.FillBrush = null;
                cellDecoration.BoundsPadding = Size.Empty;
                cellDecoration.CornerRounding = 0;

                // Must follow the Watchlist construction above, because the tree getters and roots
                // read g.WatchList.NavTreeList.
                initNavTree();

                isNew = WlName.Length == 0;
                btnSave.Enabled = false;
                lv1.CellToolTip.AutoPopDelay = 32000;
                lv1.CellToolTip.IsBalloon = true;

                lv2.CellToolTip.AutoPopDelay = 32000;

                lv2.CellToolTip.IsBalloon = true;
                if (isStatic)
                {
                    gbCandidates.Dock = DockStyle.Fill;

                    if (WlName == "")
                    {
                        Text = "New Static Watchlist";
                        tbWatchlistName.Enabled = true;
                    }
                    else
                    {
                        Text = "Static Watchlist:  " + WlName;
                        tbWatchlistName.Enabled = false;
                        tbWatchlistName.Text = WlName;
                    }


                    // Each saved value is read in its own try, so a missing or unreadable setting
                    // keeps the current value. Splitter positions are applied only when greater
                    // than 0, so a stored 0 leaves the designer distances (451, 200, 201).
                    Size fwlSize = Size;
                    try
                    {
                        fwlSize = EllaRel.DataAccess.Properties.Settings.Default.StaticFwlSize;
                    }
                    catch
                    {
                    }
                     
                    Size = fwlSize;


                    int splitterDistance = scMain.SplitterDistance;
                    try
                    {
                        splitterDistance = EllaRel.DataAccess.Properties.Settings.Default.StaticScMainPos;
                    }
                    catch
                    {
                    }

                    if (splitterDistance > 0)
                        scMain.SplitterDistance = splitterDistance;
                    splitterDistance = scLHS.SplitterDistance;
                    try
                    {
                        splitterDistance = EllaRel.DataAccess.Properties.Settings.Default.StaticScLhsPos;
                    }
                    catch
                    {
                    }
                    if (splitterDistance > 0)
                        scLHS.SplitterDistance = splitterDistance;
                    splitterDistance = scRHS.SplitterDistance;
                    try
                    {
                        splitterDistance = EllaRel.DataAccess.Properties.Settings.Default.StaticScRhsPos;
                    }
                    catch
                    {
                    }
                    if (splitterDistance > 0)
                        scRHS.SplitterDistance = splitterDistance;

                    if (isNew)
                    {
                        pnlSave.Visible = true;
                    }
                }
                else
                {
                    if (WlName == "")
                    {
                        tbWatchlistName.Enabled = true;
                        Text = "New Dynamic Watchlist";

                    }
                    else
                    {
                        Text = "Dynamic Watchlist:  " + WlName;
                        tbWatchlistName.Enabled = false;
                        tbWatchlistName.Text = WlName;


                    }

                    Size dynFwlSize = Size;
                    try
                    {
                        dynFwlSize = EllaRel.DataAccess.Properties.Settings.Default.DynamicFwlSize;
                    }
                    catch
                    {
                    }
                    Size = dynFwlSize;

                    int splitterDistance = scMain.SplitterDistance;
                    try
                    {
                        splitterDistance = EllaRel.DataAccess.Properties.Settings.Default.DynamicScMainPos;
                    }
                    catch
                    {
                    }

                    if (splitterDistance > 0)
                        scMain.SplitterDistance = splitterDistance;
                    splitterDistance = scLHS.SplitterDistance;
                    try
                    {
                        splitterDistance = EllaRel.DataAccess.Properties.Settings.Default.DynamicScLhsPos;
                    }
                    catch
                    {
                    }

                    if (splitterDistance > 0)
                        scLHS.SplitterDistance = splitterDistance;
                    splitterDistance = scRHS.SplitterDistance;
                    try
                    {
                        splitterDistance = EllaRel.DataAccess.Properties.Settings.Default.DynamicScRhsPos;
                    }
                    catch
                    {
                    }

                    if (splitterDistance > 0)
                        scRHS.SplitterDistance = splitterDistance;

                    // Dynamic layout: the contents pane is collapsed and the candidates box
                    // hidden, and panelBottomRight (holding lv2) is moved into the lower-left pane
                    // under the tree, filling it. lv2 becomes single-select without checkboxes,
                    // and its selected text color matches the normal color.
                    lv2.MultiSelect = false;
                    scRHS.Panel2Collapsed = true;
                    gbCandidates.Hide();
                    panelBottomRight.Parent = scLHS.Panel2;
                    panelBottomRight.Dock = DockStyle.Fill;
                    btnAdd.Visible = false;
                    btnRemove.Visible = false;
                    panelContentListOnly.Dock = DockStyle.Fill;
                    lv2Code.HeaderCheckBox = false;
                    lv2.CheckBoxes = false;
                    lv2.SelectedForeColor = lv2.ForeColor;
                }

                g.WatchList.Name = WlName;
                g.TT = ttFilterPanel;
                
                existingWatchlistNames = new List<string>();

                // Collects existing names from the watchlist folder: files matching "*.wl?"
                // (extension wl plus one character) that are non-empty and do not end in "wlh". A
                // non-empty "Growth.wld" yields "growth"; an empty file or "Growth.wlh" is
                // skipped.
                var di = new DirectoryInfo(Api.WatchlistPath);
                foreach (var fi in di.GetFiles("*.wl?"))
                    if ((fi.Length > 0) && (!fi.FullName.EndsWith("wlh")))
                        existingWatchlistNames.Add(fi.Name.Replace(fi.Extension, "").ToLower());
                watchlistNameColor = tbWatchlistName.ForeColor;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            try
            {
                // Loads the current last-update value into the debug text box; any failure only
                // beeps.
                APIHelper.RefreshPlastupdate();
                tbPlastUpdate.Text = APIHelper.LastUpdate.ToString();
            }
            catch
            {
                Console.Beep();
            }
            Int32 scrollWidth = SystemInformation.VerticalScrollBarWidth;
            int lvWidth = lv1.ClientSize.Width;
            int col1Width = 0;
            int col2Width = 0;
            try
            {
                col1Width = EllaRel.DataAccess.Properties.Settings.Default.LeftColumnOne;
            }
            catch { }

            try
            {
                col2Width = EllaRel.DataAccess.Properties.Settings.Default.LeftColumnTwo;
            }
            catch { }

            // Widths come from settings unless either stored width is 0, in which case both
            // columns are auto-sized instead.
            if ((col1Width == 0) || (col2Width == 0))
            {
                AutosizeColumns(lv1);
            }
            else
            {
                lv1.Columns[0].Width = col1Width;
                lv1.Columns[1].Width = col2Width;
            }

            col1Width = 0;
            col2Width = 0;
            try
            {
                col1Width = EllaRel.DataAccess.Properties.Settings.Default.RightColumnOne;
            }
            catch { }

            try
            {
                col2Width = EllaRel.DataAccess.Properties.Settings.Default.RightColumnTwo;
            }
            catch { }

            if ((col1Width == 0) || (col2Width == 0))
            {
                AutosizeColumns(lv2);
            }
            else
            {
                lv2.Columns[0].Width = col1Width;
                lv2.Columns[1].Width = col2Width;
            }

            tc.SelectedIndexChanged += tc_SelectedIndexChanged;

            var style = new HeaderStateStyle();
            style.BackColor = Color.FromArgb(242, 246, 251);
            style.FrameColor = Color.FromArgb(196, 217, 246);
            style.ForeColor = Color.DarkBlue;
            style.FrameWidth = 0.5f;
            var headerStyle = new HeaderFormatStyle();
            headerStyle.Normal = style;

            // Row check state is stored on the model: the getter reads and the putter writes
            // Security.IsSelected. The selection handlers write the same flag, so selecting and
            // checking a row are kept as one state.
            lv1.BooleanCheckStateGetter = delegate (Object x)
                                              {
                                                  return ((Security)x).IsSelected;
                                              };
            lv1.BooleanCheckStatePutter = delegate (Object x, bool newValue)
                                              {
                                                  var security = (Security)x;
                                                  security.IsSelected = newValue;
                                                  return newValue;                                                  
                                              };

            // These getters show Symbol and Name and take precedence over the AspectName values
            // set on the columns.
            lv1Code.AspectGetter = delegate (Object x)
                                              {
                                                  return ((Security)x).Symbol;
                                              };
            lv1Name.AspectGetter = delegate (Object x)
                                              {
                                                  return ((Security)x).Name;
                                              };

            lv1.HeaderFormatStyle = headerStyle;

            lv2.BooleanCheckStateGetter = delegate (Object x)
            {
                return ((Security)x).IsSelected;
            };
            lv2.BooleanCheckStatePutter = delegate (Object x, bool newValue)
            {
                var security = (Security)x;
                security.IsSelected = newValue;
                return newValue;
            };

            lv2Code.AspectGetter = delegate (Object x)
            {
                return ((Security)x).Symbol;
            };
            lv2Name.AspectGetter = delegate (Object x)
            {
                return ((Security)x).Name;
            };

            lv2.HeaderFormatStyle = headerStyle;

            lastWindowState = WindowState;
            // Routes errors reported by the data-access layer into TbQueryAppend.
            Api.WriteError = TbQueryAppend;

            // timerTv fires once after 500 ms (its tick disables it) and builds the filter panel
            // then.
            timerTv.Enabled = true;

            initialized = true;
        }

        /// <summary>
        /// For each column, measures the header width and the content width. The final width is the
        /// larger of the width before resizing and the content width; the header-size step is
        /// overwritten by the last assignment. Example: prior 80, header 95, content 40 gives 80;
        /// prior 80, content 120 gives 120.
        /// </summary>
        private void AutosizeColumns(MyVirtualObjectListview lvwl)
        {
            foreach (ColumnHeader ch in lvwl.Columns)
            {
                var sizePreAutoResize = ch.Width;
                ch.AutoResize(ColumnHeaderAutoResizeStyle.HeaderSize);

                var wHdr = ch.Width;

                ch.AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);
                var wCol = ch.Width;

                if (wHdr > wCol)
                    ch.AutoResize(ColumnHeaderAutoResizeStyle.HeaderSize);

                if (sizePreAutoResize > wCol)
                {
                        ch.Width = sizePreAutoResize;
                }
                else
                {
                    ch.Width = wCol;
                }
            }
        }

        /// <summary>
        /// Restores the saved search text into one box of the pair named by LvNr and leaves the
        /// other showing "Search". ColNr 0 is the code box, 1 the name box. Example: LvNr 1, ColNr
        /// 1, Mask "bank" sets tbCodeSearch1 to "Search" and tbNameSearch1 to "bank". No saved
        /// state leaves the boxes unchanged.
        /// </summary>
        private void loadSearchState()
        {
            if (g.WatchList.SearchState == null)
            {
                return;
            }

            string cd = "Search";
            string nm = "Search";
            SearchState ss = g.WatchList.SearchState;
            switch (ss.ColNr)
            {
                case 0:
                    cd = ss.Mask;
                    break;
                case 1:
                    nm = ss.Mask;
                    break;
            }

            switch (ss.LvNr)
            {
                case 1:
                    tbCodeSearch1.Text = cd;
                    tbNameSearch1.Text = nm;
                    break;
                case 2:
                    tbCodeSearch2.Text = cd;
                    tbNameSearch2.Text = nm;
                    break;
            }
        }
        /// <summary>
        /// Reads the pair of boxes over the list that holds candidates (pair 1 when static, pair 2
        /// when dynamic). "Search" is the placeholder and means no filter. If both boxes hold text,
        /// the name box wins because it is assigned last. Always marks the watchlist modified.
        /// </summary>
        private void saveSearchState()
        {
            g.WatchList.SearchState = null;
            string nm = tbNameSearch2.Text;
            string cd = tbCodeSearch2.Text;
            byte lvnr = 2;
            if (isStatic)
            {
                lvnr = 1;
                nm = tbNameSearch1.Text;
                cd = tbCodeSearch1.Text;
            }

            g.WatchList.SearchState = null;
            if (!cd.Equals("Search"))
                g.WatchList.SearchState = new SearchState(lvnr, 0, cd);
            if (!nm.Equals("Search"))
                g.WatchList.SearchState = new SearchState(lvnr, 1, nm);

            modified = true;
            checkBtnEnablement();
        }
        /// <summary>
        /// Builds the tree from the flat NavTreeList dictionary: items with ParentID 0 are roots,
        /// and children are found by scanning every item for a matching ParentID each time a node
        /// is expanded.
        /// </summary>
        private void initNavTree()
        {
            tv.DoubleBuffered(true);
            tv.CheckBoxes = false;
            tv.CanExpandGetter =
                delegate (Object x)
                    {
                        return ((NavTreeItem)x).HasChildren;
                    };
            tv.ChildrenGetter = delegate (Object x)
            {
                NavTreeItem parent = (NavTreeItem)x;
                var children = new ArrayList();
                foreach (NavTreeItem ntt in g.WatchList.NavTreeList.Values)
                    if (ntt.ParentID == parent.NavID)
                        children.Add(ntt);
                return children;
            };

            tv.TreeColumnRenderer.LinePen = new Pen(Color.Firebrick, 0.5f);

            var rootObjects = new ArrayList();
            foreach (NavTreeItem ntt in g.WatchList.NavTreeList.Values)
                if (ntt.ParentID == 0)
                    rootObjects.Add(ntt);
            tv.Roots = rootObjects;

            try
            {
                // With a stored selection that exists in the list, expands its ancestors, selects
                // it and scrolls it into view. Otherwise the search state is cleared and
                // timedFilter resets all four search boxes to "Search". Failures only beep.
                if ((g.WatchList.NavidSelected > 0) && (g.WatchList.NavTreeList.ContainsKey(g.WatchList.NavidSelected)))
                {
                    var selectedItem = g.WatchList.NavTreeList[g.WatchList.NavidSelected];
                    expandNodes(selectedItem);
                    tv.SelectedObject = selectedItem;
                    tv.EnsureModelVisible(selectedItem);
                }
                else
                {
                    g.WatchList.SearchState = null;
                    timedFilter();
                }
            }
            catch
            {
                Console.Beep();
            }
        }

        /// <summary>
        /// Walks up through ParentID first and then expands on the way back down, so each ancestor
        /// is expanded before its child. Every positive ParentID must be a key in NavTreeList.
        /// </summary>
        private void expandNodes(Object model)
        {
            var ntt = model as NavTreeItem;
            if (ntt.ParentID > 0)
                expandNodes(g.WatchList.NavTreeList[ntt.ParentID]);
            tv.Expand(model);
        }
        /// <summary>
        /// Paired with tc_SelectedIndexChanged, which resumes drawing of gbFilters after the filter
        /// panel has moved to the new tab.
        /// </summary>
        private void tc_Deselecting(object sender, TabControlCancelEventArgs e)
        {
            if (e.TabPage != null)
            {
                DrawingControl.SuspendDrawing(gbFilters);
            }
        }
        /// <summary>
        /// Scrolls the filter panel back to the top before the switch and raises the flag that lets
        /// SelectedIndexChanged move the panel.
        /// </summary>
        private void tc_Selecting(object sender, TabControlCancelEventArgs e)
        {
            if (e.TabPage == null)
                return;

            filterPanel.AutoScrollPosition = new Point(0, 0);
            changingFilterPanelTab = true;
        }
        /// <summary>
        /// There is a single FilterPanel, reparented onto whichever tab page is selected, rather
        /// than one panel per tab.
        /// </summary>
        private void tc_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!changingFilterPanelTab)
                return;

            if (tc.SelectedTab == null) return;
            filterPanel.Parent = tc.SelectedTab;
            DrawingControl.ResumeDrawing(gbFilters);
            if (filterPanel != null) filterPanel.Redraw();
            changingFilterPanelTab = false;
        }

        /// <summary>
        /// Recomputes the filter groups, clears both lists' highlight renderers, rebuilds the
        /// visible tabs, places and renders the filter panel on the chosen page, and then
        /// repopulates the candidate list (plus the contents when static). Called with null from
        /// timerTv_Tick, with the current tab from timerTv2_Tick, and handed to FilterPanel as a
        /// callback.
        /// </summary>
        public void RefreshFilterPanel(TabPage tp, bool resetDelisted)
        {
            g.WatchList.RefreshFilterGroupsAndLists(resetDelisted);
            
            lv1.GetColumn(0).Renderer = null;
            lv1.GetColumn(1).Renderer = null;

            lv2.GetColumn(0).Renderer = null;
            lv2.GetColumn(1).Renderer = null;
            filterPanel.SetTabPagesVisibilityStatus(ref fpTabList);

            tc.SuspendLayout();
            // With no active tabs all pages are removed and the lists cleared; no panel is
            // rendered, but the candidate list is still repopulated below.
            if (fpTabList.ActiveTabs == 0)
            {
                tc.TabPages.Clear();
                ClearListViews();
            }
            else
            {
                // Only tabs flagged ShowTab are added, in ascending PrintOrder; PrintOrder values
                // 3, 1, 2 give tabs in order 1, 2, 3.
                var sorted = fpTabList.FindAll(a => a.ShowTab == true);
                sorted.Sort((a, b) => a.PrintOrder.CompareTo(b.PrintOrder));
                tc.TabPages.Clear();
                foreach (FilterTabPage ftp in sorted)
                {
                    if (ftp.ShowTab)
                    {
                        if (!tc.TabPages.ContainsKey(ftp.Name))
                        {
                            for (int i = 0; i < tc.TabPages.Count; i++)
                                if ((int)tc.TabPages[i].Tag >= (int)ftp.Tag) break;

                                tc.TabPages.Add(ftp);
                        }
                    }
                    else
                    {
                        if (tc.TabPages.ContainsKey(ftp.Name))
                            tc.TabPages.RemoveByKey(ftp.Name);
                    }
                }
                // A null page means the first tab; a page that is no longer active is also
                // replaced by the first tab.
                if ((tp == null) && !(tc.TabCount == 0))
                {
                    tp = tc.TabPages[0];

                }
                else
                {
                    if (!fpTabList.IsActive(tp))
                    {
                        tp = tc.TabPages[0];
                    }
                }
                
                tc.ResumeLayout();
                filterPanel.Parent = tp;
                filterPanel.Text = tp.Text;
                tc.SelectedTab = tp;
                // Times the render so the figure can be passed to TbQueryAppend.
                var sw = Stopwatch.StartNew();
                filterPanel.RenderPanel();
                var renderPanel = sw.ElapsedMilliseconds;
                sw.Restart();
                TbQueryAppend(1, $"\r\nRender FilterPanel took {renderPanel}ms\r\n");
                TbQueryAppend(1, $"Populate ListView(s) took {sw.ElapsedMilliseconds}ms\r\n");
            }
            PopulateCandidateLv();
            if (isStatic)
                populateLv2();
            // Resumes drawing that was suspended elsewhere for these controls.
            DrawingControl.ResumeDrawing(filterPanel);
            DrawingControl.ResumeDrawing(tc);
            DrawingControl.ResumeDrawing(lv1);
        }

        /// <summary>
        /// Empties the candidate list and unchecks both headers. lv2 is cleared only in dynamic
        /// mode, where it holds candidates; static contents are kept.
        /// </summary>
        public void ClearListViews()
        {
            if (watchlistJustLoaded == true)
            {
                watchlistJustLoaded = false;
                return;
            }
            lv1Code.HeaderCheckState = CheckState.Unchecked;
            lv2Code.HeaderCheckState = CheckState.Unchecked;
            if (vds1 != null)
            {
                vds1.Clear();
                lv1.RebuildColumns();
            }
            gbCandidates.Text = "Candidates";
            if (!isStatic)
            {
                if (vds2 != null)
                {
                    vds2.Clear();
                    lv2.RebuildColumns();
                }
                gbContents.Text = "Contents";
            }
        }
        public void TbQueryAppend(int id, string s)
        {
        }
        /// <summary>
        /// Depth-first search for the node whose Tag equals navid, checking the given node first.
        /// Tag holds a boxed int, so Equals compares values. Returns null when nothing matches.
        /// </summary>
        private TreeNode fromID(int navid, TreeNode rootNode)
        {
            if (rootNode.Tag.Equals(navid))
                return rootNode;

            foreach (TreeNode tn in rootNode.Nodes)
            {
                if (tn.Tag.Equals(navid))
                    return tn;
                var ftn = fromID(navid, tn);
                if (ftn != null)
                    return ftn;
            }
            return null;
        }


        /// <summary>
        /// Clears the selection, scrolls to the top with a large negative delta, wraps the items in
        /// a new data source and marks the watchlist modified before refreshing.
        /// </summary>
        private void populateLv1(ref SecurityList items)
        {
            Application.DoEvents();
            lv1.SelectedObject = null;
            lv1.LowLevelScroll(0, -10000000);
            vds1 = new VirtualListDataSource(lv1, items);
            modified = true;
            refreshLv1();
        }

        /// <summary>
        /// Binds vds1 and rebuilds lv1, resetting the header checkbox, the remembered clicked row
        /// and the checked count. The caption shows the count, e.g. 250 items gives "Candidates
        /// (250 securities)".
        /// </summary>
        private void refreshLv1()
        {
            lv1Code.HeaderCheckState = CheckState.Unchecked;
            lv1.PreviousRowClicked = -1;
            lv1.VirtualListDataSource = vds1;
            lv1.BuildList();
            gbCandidates.Text =string.Format("Candidates ({0} securities)",vds1.GetObjectCount());
            lv1.CheckedCount = 0;
            checkBtnEnablement();
        }

        /// <summary>
        /// The list source depends on the mode: the watchlist contents when static, the candidate
        /// list when dynamic.
        /// </summary>
        private void populateLv2()
        {
            Application.DoEvents();
            lv2.SelectedObject = null;
            lv2.LowLevelScroll(0, -10000000);
            SecurityList items;
            if (isStatic)
                g.WatchList.ReturnContentsList(out items);
            else
                g.WatchList.ReturnCandidateList(out items);
            vds2 = new VirtualListDataSource(lv2, items);
            modified = true;
            refreshLv2();
        }

        /// <summary>
        /// Scrolls to the top only when the previous list had items.
        /// </summary>
        private void populateLv2(ref SecurityList items)
        {
            if (vds2 != null)
                if (vds2.GetObjectCount() > 0)
                {
                    lv2.SelectedObject = null;
                    lv2.LowLevelScroll(0, -10000000);
                }
            vds2 = new VirtualListDataSource(lv2, items);
            modified = true;
            refreshLv2();
        }

        /// <summary>
        /// In dynamic mode every shown item is counted as checked, since the whole candidate list
        /// is the watchlist.
        /// </summary>
        private void refreshLv2()
        {
            lv2Code.HeaderCheckState = CheckState.Unchecked;
            lv2.PreviousRowClicked = -1;

            lv2.VirtualListDataSource = vds2;
            lv2.BuildList();

            gbContents.Text = string.Format("Contents ({0} securities)", vds2.GetObjectCount());
            if (!isStatic)
                lv2.CheckedCount = vds2.GetObjectCount();
            lv2.Invalidate();
            checkBtnEnablement();
        }

        private void timedFilter(ref VirtualObjectListView lv)
        {
            int lvnr = Convert.ToInt32((string)lv.Tag);
        }

        /// <summary>
        /// Only sets the highlight renderer on the searched column; rows are filtered elsewhere.
        /// With no search state it resets all four boxes. (LvNr, ColNr) picks the box and list,
        /// e.g. (2, 0) uses tbCodeSearch2 and lv2 column 0. LvNr must be 1 or 2 and ColNr 0 or 1,
        /// or no box is chosen. The placeholder "Search" gets no highlight.
        /// </summary>
        private void timedFilter()
        {

            SearchState ss = g.WatchList.SearchState;
            if (ss == null)
            {
                tbCodeSearch1.Text = "Search";
                tbNameSearch1.Text = "Search";
                tbCodeSearch2.Text = "Search";
                tbNameSearch2.Text = "Search";
                return;
            }

            TextBox tb = null;

            if ((ss.LvNr == 1) && (ss.ColNr == 0))
                tb = tbCodeSearch1;
            if ((ss.LvNr == 1) && (ss.ColNr == 1))
                tb = tbNameSearch1;
            if ((ss.LvNr == 2) && (ss.ColNr == 0))
                tb = tbCodeSearch2;
            if ((ss.LvNr == 2) && (ss.ColNr == 1))
                tb = tbNameSearch2;
            string searchText = tb.Text;
            BrightIdeasSoftware.VirtualObjectListView lvw = lv1;
            if (ss.LvNr == 2)
            {
                lvw = lv2;
            }
            TextMatchFilter filter = TextMatchFilter.Contains(lvw, searchText);
            lvw.GetColumn(0).Renderer = null;
            lvw.GetColumn(1).Renderer = null;

            OLVColumn c = lvw.GetColumn(ss.ColNr);
            if (!searchText.Equals("Search"))
            {
                var renderer = new HighlightTextRenderer(filter);
                renderer.FramePen = Pens.RoyalBlue;
                renderer.FillBrush = Brushes.LightSteelBlue;
                renderer.TextBrush = Brushes.White;
                c.Renderer = renderer;
            }
        }


        /// <summary>
        /// Restores the search boxes first, so timedFilter at the end reads the restored text. The
        /// candidate list goes to lv1 when static; in dynamic mode populateLv2 fetches the
        /// candidate list again itself. This method is registered with onPopulate and passed to
        /// FilterPanel.
        /// </summary>
        public void PopulateCandidateLv()
        {
            loadSearchState();
            SecurityList items;
            g.WatchList.ReturnCandidateList(out items);
            TbQueryAppend(1, string.Format("\r\n{0}\r\n\r\n", g.WatchList.SqlText));
            if (isStatic)
                populateLv1(ref items);
            else
                populateLv2();
            timedFilter();
        }

        /// <summary>
        /// Shows the "Loading Candidate List" overlay when none is set and removes it otherwise, so
        /// calls must come in pairs.
        /// </summary>
        private void toggleLv1Overlay()
        {
            if ((lv1.OverlayText == null) ||
                 (lv1.OverlayText.Text == null) ||
                 (lv1.OverlayText.Text == ""))
            {
                var textOverlay = new TextOverlay();
                textOverlay.Alignment = ContentAlignment.MiddleCenter;

                textOverlay.Font = new Font("Microsoft Sans Serif", 18);
                textOverlay.TextColor = Color.Blue;
                textOverlay.BorderColor = Color.Blue;
                textOverlay.BorderWidth = 2.0f;
                textOverlay.Rotation = -45;
                textOverlay.Text = "Loading Candidate List";
                lv1.OverlayText = textOverlay;

            }
            else
            {
                lv1.OverlayText = null;
            }

        }

        /// <summary>
        /// Same toggle as above for lv2, with the "Removing Securities" text.
        /// </summary>
        private void toggleLv2Overlay()
        {

            if ((lv2.OverlayText == null) ||
                 (lv2.OverlayText.Text == null) ||
                 (lv2.OverlayText.Text == ""))
            {
                var textOverlay = new TextOverlay();
                textOverlay.Alignment = ContentAlignment.MiddleCenter;
                textOverlay.Font = new Font("Microsoft Sans Serif", 18);
                textOverlay.TextColor = Color.Blue;
                textOverlay.BorderColor = Color.Blue;
                textOverlay.BorderWidth = 2.0f;
                textOverlay.Rotation = -45;
                textOverlay.Text = "Removing Securities";
                lv2.OverlayText = textOverlay;
            }
            else
            {
                lv2.OverlayText = null;
            }

        }

        /// <summary>
        /// Debounce: each change restarts the 300 ms timerTv2, so a quick run of selection changes
        /// triggers a single refresh after the last one.
        /// </summary>
        private void Tv_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            System.Windows.Forms.Application.DoEvents();
            timerTv2.Enabled = false;
            timerTv2.Enabled = true;
        }


        /// <summary>
        /// If collapsing hid the selected child and left nothing selected, the collapsed node
        /// becomes the selection.
        /// </summary>
        private void tv_Collapsed(object sender, TreeBranchCollapsedEventArgs e)
        {
            if (tv.SelectedObject == null)
                tv.SelectedObject = e.Model;
        }

        /// <summary>
        /// Appends the checked candidates to the contents (creating vds2 on first use), unchecks
        /// everything in both lists, rebuilds both, and copies the contents' asset ids into the
        /// watchlist. Example: 3 checked candidates added to 10 contents gives a caption of
        /// "Contents (13 securities)".
        /// </summary>
        private void btnAdd_Click(object sender, EventArgs e)
        {
            vds1.CheckedItems(out var objs);

            if (vds2 == null)
                vds2 = new VirtualListDataSource(lv2, objs);
            else
                vds2.MyAddRange(objs);

            lv2.VirtualListDataSource = vds2;
            lv2Code.HeaderCheckState = CheckState.Unchecked;
            vds2.ChangeCheckOnAllItems(false);
            lv2.BuildList();

            lv1Code.HeaderCheckState = CheckState.Unchecked;
            vds1.ChangeCheckOnAllItems(false);
            lv1.CheckedCount = 0;
            lv1.VirtualListDataSource = vds1;
            lv1.BuildList();

            vds2.GetAssetIdList(out g.WatchList.AssetIdList);
            gbContents.Text = string.Format("Contents ({0} securities)", vds2.GetObjectCount());
            modified = true;
            lv2.PreviousRowClicked = -1;
            clearLV1Selection();
            checkBtnEnablement();
        }

        /// <summary>
        /// Removes the checked contents rows, then rebuilds the watchlist's asset id set from what
        /// remains, so the model always matches lv2 after a removal.
        /// </summary>
        private void btnRemove_Click(object sender, EventArgs e)
        {
            Application.DoEvents();
            var count = vds2.GetObjectCount();
            vds2.RemoveObjects(lv2.CheckedObjects);
            vds2.AllItems(out HashSet<Security> allItems);
            HashSet<int> assetidset = new HashSet<int>();
            foreach (Security s in allItems)
            {
                assetidset.Add(s.AssetId);
            }
            g.WatchList.AssetIdList = assetidset;
            lv2.BuildList();
            lv2Code.HeaderCheckState = CheckState.Unchecked;
            gbContents.Text = string.Format("Contents ({0} securities)", vds2.GetObjectCount());
            lv2.CheckedCount = lv2.CheckedObjects.Count;

            modified = true;
            lv2.PreviousRowClicked = -1;
            checkBtnEnablement();
            if (vds2.GetObjectCount() != count)
                modified = true;
        }

        /// <summary>
        /// The input "-999" is replaced by 4294967295 and written back into the box; any other text
        /// is parsed as an unsigned 32-bit number. The value is then stored in the current user's
        /// registry as a DWORD. Non-numeric or negative input throws, only beeps, and nothing is
        /// stored.
        /// </summary>
        private void tbPcode_Leave(object sender, EventArgs e)
        {
            try
            {
                if (tbPlastUpdate.Text == "-999")
                {
                    APIHelper.LastUpdate = 4294967295L;
                    tbPlastUpdate.Text = Convert.ToString(APIHelper.LastUpdate);
                }
                else
                    APIHelper.LastUpdate = Convert.ToUInt32(tbPlastUpdate.Text);
                Registry.CurrentUser.CreateSubKey(@"software\ndu\alvolix").SetValue("plastupdate", tbPlastUpdate.Text, RegistryValueKind.DWord);
            }
            catch
            {
                Console.Beep();
            }
        }

        /// <summary>
        /// A registry flag equal to 1 sets the author field. The name box is used only when the
        /// watchlist has no name yet. Asset ids are rebuilt from every object in lv2 (the contents
        /// when static, the candidates when dynamic), and filter check states are stored before
        /// saving. Only a successful Save clears modified and refreshes the constituent text files.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            btnSave.Enabled = false;
            tssl.Text = "Saving watchlist...";
            Application.DoEvents();

            if (Convert.ToUInt32(Alvolix.Utils.NgRegUtils.readRegValue(Registry.CurrentUser, NduApiGlobals.NduRegistryHive, "SaveWatchlistsWithAlvolixAuthor", 0)) == 1)
            {
                g.WatchList.Author = "Alvolix";
            }

            if (g.WatchList.Name.Length == 0)
            {
                g.WatchList.Name = tbWatchlistName.Text;
            }

            WlName = tbWatchlistName.Text;

            HashSet<int> assetids = new HashSet<int>();
            foreach (Security s in lv2.Objects)
            {
                assetids.Add(s.AssetId);
            }
            g.WatchList.AssetIdList = assetids;
            g.WatchList.FilterCheckedStateSave();
            if (g.WatchList.Save())
            {
                modified = false;
                UpdateWatchlistConstituents.RefreshTextfiles(WlName);
            }
            btnSave.Enabled = true;

            tssl.Text = "";
            tv.Focus();
        }

        /// <summary>
        /// One-shot: builds the filter tab list and filter panel once Init has finished and the
        /// watchlist exists, with drawing of the whole form suspended. RefreshFilterPanel with null
        /// selects the first tab. modified is reset afterwards so the initial population does not
        /// count as an edit.
        /// </summary>
        private void timerTv_Tick(object sender, EventArgs e)
        {
            timerTv.Enabled = false;
            DrawingControl.SuspendDrawing(this);

            fpTabList = new FilterTabPageList(g);
            filterPanel = new FilterPanel(g, PopulateCandidateLv, RefreshFilterPanel, tc, gbFilters);

            tc.BackColor = Color.FromArgb(204, 222, 243);
            tc.ForeColor = Color.FromArgb(204, 222, 243);

            var page = tc.SelectedTab;
            if (tc.TabCount > 0)
                page = tc.SelectedTab;

            if (tc.TabCount > 0)
            {
                tc.SelectedIndex = 0;
                filterPanel.Parent = tc.SelectedTab;
            }

            RefreshFilterPanel(null, false);

            modified = false;
            checkBtnEnablement();
            DrawingControl.ResumeDrawing(this);

        }
         
        /// <summary>
        /// Re-selecting the current node does nothing. resetDelisted is true only when the delisted
        /// status differs between old and new node, e.g. moving from a delisted node to a listed
        /// one. Moving under a different root clears the search and returns every filter to its
        /// default check.
        /// </summary>
        private void timerTv2_Tick(object sender, EventArgs e)
        {
            timerTv2.Enabled = false;
            processingNavtreeChange = true;
            tv.Refresh();
            var sw = Stopwatch.StartNew();               
            NavTreeItem selectedItem = null;
            if (tv.SelectedObject != null)
            {
                selectedItem = tv.SelectedObject as NavTreeItem;
            }
            if (selectedItem == null)
                return;

            if (selectedItem.NavID == g.WatchList.NavidSelected)
            {
                processingNavtreeChange = false;
                return;
            }

            int previousRoot = g.WatchList.NavTreeList.RootParent(g.WatchList.NavidSelected);
            bool currentDelisted = g.WatchList.IsDelistedNavid(g.WatchList.NavidSelected);
            bool newDelisted = g.WatchList.IsDelistedNavid(selectedItem.NavID);
            bool resetDelisted = true;
            if (currentDelisted == newDelisted)
                resetDelisted = false;

            g.WatchList.NavidSelected = selectedItem.NavID;
            TbQueryAppend(1, $"\r\nNavid={selectedItem.NavID}");

            if (g.WatchList.NavTreeList.RootParent(g.WatchList.NavidSelected) != previousRoot)
            {
                g.WatchList.SearchState = null;
                foreach (NavTreeFilter ntf in g.WatchList.FilterList.Values)
                {
                    ntf.Checked = ntf.DefaultCheck;
                }
            }

            // Scrolls the candidate list to the top for the new node.
            lv1.LowLevelScroll(0, -10000000);//When user clicks new candidate contents, always scroll to the top

            RefreshFilterPanel(tc.SelectedTab, resetDelisted);
            TbQueryAppend(1, $"tv_ItemSelectionChanged method took {sw.ElapsedMilliseconds}ms\r\n");
            TbQueryAppend(2, $"{selectedItem.Description}\r\n");
            // In dynamic mode the tree node defines the watchlist, so changing it counts as an
            // edit.
            if (!isStatic)
                modified = true;
            checkBtnEnablement();

            ActiveControl = tv;
            processingNavtreeChange = false;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Edits the value in a dialog and stores it through the same path as leaving the text box.
        /// </summary>
        private void btnSet_Click(object sender, EventArgs e)
        {
            var f = new FormPlastUpdate(tbPlastUpdate.Text);
            f.ShowDialog();
            tbPlastUpdate.Text = f.PlastUpdate;
            tbPcode_Leave(null, null);
        }

        /// <summary>
        /// Invalid file-name characters are replaced as the user types. Assigning Text raises this
        /// handler again, and that nested pass finds nothing to change, so it stops after one
        /// level. The caret is moved to the end after a change. Duplicates are matched
        /// case-insensitively, turn the text red and show the warning label, which blocks Save.
        /// </summary>
        private void tbWatchlistName_TextChanged(object sender, EventArgs e)
        {
            var isDuplicate = false;
            var typedName = tbWatchlistName.Text;

            tbWatchlistName.Text = makeValidFileName(tbWatchlistName.Text);

            if (typedName != tbWatchlistName.Text)
            {
                tbWatchlistName.SelectionStart = tbWatchlistName.Text.Length;
                tbWatchlistName.SelectionLength = 0;
            }

            if (existingWatchlistNames != null)
            {
                foreach (var wlname in existingWatchlistNames)
                    if (wlname.ToLower() == tbWatchlistName.Text.ToLower())
                    {
                        isDuplicate = true;
                        break;
                    }
            }

            if (isDuplicate)
            {
                tbWatchlistName.ForeColor = Color.Red;
                lblWlName.Show();
            }
            else
            {
                tbWatchlistName.ForeColor = watchlistNameColor;
                lblWlName.Hide();
            }
            checkBtnEnablement();
        }

        /// <summary>
        /// First alternative: a trailing run of dots (optionally preceded by invalid characters) at
        /// the end; second: any run of invalid characters. Each match becomes one "_". Example on
        /// Windows: "a:b?c." gives "a_b_c_", and "a::" gives "a_".
        /// </summary>
        private static string makeValidFileName(string name)
        {
            string invalidChars = System.Text.RegularExpressions.Regex.Escape(new string(Path.GetInvalidFileNameChars()));
            string invalidPattern = string.Format(@"([{0}]*\.+$)|([{0}]+)", invalidChars);

            return System.Text.RegularExpressions.Regex.Replace(name, invalidPattern, "_");
        }

        /// <summary>
        /// Tree is invalidated only when the window state changes; the split containers are
        /// repainted on every resize.
        /// </summary>
        private void FormWLMaker_Resize(object sender, EventArgs e)
        {
            if (WindowState != lastWindowState)
            {
                lastWindowState = WindowState;
                tv.Invalidate();
            }
            scMain.Invalidate(true);
        }

        private void btnDebug_Click(object sender, EventArgs e)
        {
        }

        private void lv_SizeChanged(object sender, EventArgs e)
        {
        }

        private void lv_FormatCell(object sender, FormatCellEventArgs e)
        {
        }

        private void FormWLMaker_Leave(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Asks before closing only when the user closes the window, something changed since the last
        /// successful save, and the contents list is not empty.
        /// </summary>
        private void FormWLMaker_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Asks only for user-initiated closes with unsaved edits and a non-empty contents
            // list; answering No cancels and skips storing the layout. Otherwise splitter
            // positions, window size and column widths are stored under the static or dynamic
            // keys, and any failure while storing is ignored.
            if ((e.CloseReason == CloseReason.UserClosing) && modified)
            {
                if (!saved)
                {
                    if (vds2 != null)
                    {
                        if (vds2.GetObjectCount() > 0)
                        {
                            DialogResult diagResult = MessageBox.Show("Confirm close without saving",
                                "Watchlist Modified",
                                MessageBoxButtons.YesNo,
                                MessageBoxIcon.Question);

                            if (diagResult == DialogResult.No)
                            {
                                e.Cancel = true;
                                return;
                            }
                        }
                    }
                }
            }

            try
            {
                if (isStatic)
                {
                    EllaRel.DataAccess.Properties.Settings.Default.StaticScMainPos = scMain.SplitterDistance;
                    EllaRel.DataAccess.Properties.Settings.Default.StaticScLhsPos = scLHS.SplitterDistance;
                    EllaRel.DataAccess.Properties.Settings.Default.StaticScRhsPos = scRHS.SplitterDistance;
                    EllaRel.DataAccess.Properties.Settings.Default.StaticFwlSize = Size;
                }
                else
                {
                    EllaRel.DataAccess.Properties.Settings.Default.DynamicScMainPos = scMain.SplitterDistance;
                    EllaRel.DataAccess.Properties.Settings.Default.DynamicScLhsPos = scLHS.SplitterDistance;
                    EllaRel.DataAccess.Properties.Settings.Default.DynamicScRhsPos = scRHS.SplitterDistance;
                    EllaRel.DataAccess.Properties.Settings.Default.DynamicFwlSize = Size;
                }

                if (lv1 != null)
                {
                    if (lv1.Columns != null)
                    {
                        if (lv1.Columns.Count >= 2)
                        {
                            EllaRel.DataAccess.Properties.Settings.Default.LeftColumnOne = lv1.Columns[0].Width;
                            EllaRel.DataAccess.Properties.Settings.Default.LeftColumnTwo = lv1.Columns[1].Width;
                        }
                    }
                }

                if (lv2 != null)
                {
                    if (lv2.Columns != null)
                    {
                        if (lv2.Columns.Count >= 2)
                        {
                            EllaRel.DataAccess.Properties.Settings.Default.RightColumnOne = lv2.Columns[0].Width;
                            EllaRel.DataAccess.Properties.Settings.Default.RightColumnTwo = lv2.Columns[1].Width;
                        }
                    }
                }

                EllaRel.DataAccess.Properties.Settings.Default.Save();
            }

            catch
            { }
        }


        /// <summary>
        /// Checks or unchecks every candidate in the data source and selects or deselects every row
        /// to match, inside BeginUpdate/EndUpdate so the list repaints once. The checked count
        /// becomes the full count or 0.
        /// </summary>
        private void lv1_HeaderCheckBoxChanging(object sender, HeaderCheckBoxChangingEventArgs e)
        {
            lv1.PreviousRowClicked = -1;
            vds1.ChangeCheckOnAllItems(e.NewCheckState == CheckState.Checked);
            lv1.BeginUpdate();
            for (int i = 0; i < lv1.Items.Count ; i ++)
            {
                lv1.Items[i].Selected = e.NewCheckState == CheckState.Checked;                                   
            }

            lv1.EndUpdate();
            lv1.Focus();
            lv1.Refresh();
            if(e.NewCheckState == CheckState.Checked)
            lv1.CheckedCount = vds1.GetObjectCount();
            if(e.NewCheckState == CheckState.Unchecked)
                lv1.CheckedCount = 0;
            
            checkBtnEnablement();
        }

        /// <summary>
        /// Same as the candidate header, applied to the contents list; both lists' columns are
        /// rebuilt afterwards.
        /// </summary>
        private void lv2_HeaderCheckBoxChanging(object sender, HeaderCheckBoxChangingEventArgs e)
        {
            
            lv2.PreviousRowClicked = -1;
            vds2.ChangeCheckOnAllItems(e.NewCheckState == CheckState.Checked);
            for (int i = 0; i < lv2.Items.Count; i++)
            {
                lv2.Items[i].Selected = e.NewCheckState == CheckState.Checked;
            }
            lv2.RebuildColumns();
            lv1.RebuildColumns();
            lv2.Focus();
            lv2.Refresh();
            if (e.NewCheckState == CheckState.Checked)
                lv2.CheckedCount = vds2.GetObjectCount();
            if (e.NewCheckState == CheckState.Unchecked)
                lv2.CheckedCount = 0;
            checkBtnEnablement();
        }


        /// <summary>
        /// Keeps the selected node visible after a resize.
        /// </summary>
        private void tv_SizeChanged(object sender, EventArgs e)
        {
            if (!initialized) return;
            if (tv.SelectedObject != null)
                tv.EnsureModelVisible(tv.SelectedObject);
            tv.Refresh();
        }

        /// <summary>
        /// filterPanel is null until timerTv's first tick, hence the check.
        /// </summary>
        private void scRHS_Panel1_Resize(object sender, EventArgs e)
        {
            if(filterPanel != null) filterPanel.Redraw();
        }

        private void lv_CellClick(object sender, CellClickEventArgs e)
        {

        }

        private void lv2_MouseDown(object sender, MouseEventArgs e)
        {

        }

        /// <summary>
        /// Only the first (ticker) column gets a tooltip; setting Text to null suppresses the
        /// others. The business summary is fetched for each tooltip shown. A summary starting with
        /// "n/a" in any case gives a fixed message; otherwise a line break follows each ". " and
        /// long lines are wrapped with rgx.
        /// </summary>
        private void lv_CellToolTipShowing(object sender, ToolTipShowingEventArgs e)
        {
            
            if (e.ColumnIndex > 0)
            {
                e.Text = null;
                return;
            }
            Security s = e.Item.RowObject as Security;
            var summaryResult = EllaRel.DataAccess.Api.GetBusinessSummary(s.AssetId);
            var busSummary = summaryResult.Item2;
            if(busSummary.ToLower().StartsWith("n/a"))
            {
                e.Text = "No info for this security";
                return;
            }
            busSummary = busSummary.Replace(". ", ".\r\n");
            busSummary = rgx.Replace(busSummary, "$1\n");

            e.Text = busSummary;
        }

        /// <summary>
        /// Runs only on a right-click and only when the machine name equals one fixed value; the
        /// button itself is hidden by default.
        /// </summary>
        private void btnDebug_MouseUp(object sender, MouseEventArgs e)
        {
            if ((e.Button == MouseButtons.Right) && (Environment.MachineName == "devhost.example"))
            {
                UpdateWatchlistConstituents.ProcessWatchlist(g.WatchList.FullPathName);
                UpdateWatchlistConstituents.RefreshTextfiles("*");
            }
        }

        /// <summary>
        /// Tag's first digit is the list number ("10" gives list 1, "21" gives list 2). Acts only
        /// on the first entry, while the box still shows "Search": the box is emptied and its
        /// sibling reset. For static contents lv2 is rebuilt unfiltered; otherwise the now-empty
        /// search state is saved and the candidates repopulated.
        /// </summary>
        private void tbSearch_Enter(object sender, EventArgs e)
        {
            TextBox tb = sender as TextBox;
            string t = (string)tb.Tag;
            int lvnr = Convert.ToInt32(t[0]) - Convert.ToInt32('0');

            //Clear the search criteria on the first entry into the search box
            if (!tb.Text.Equals("Search")) return;
            tb.Text = "";
            switch (tb.Name)
            {
                case "tbCodeSearch1":
                    tbNameSearch1.Text = "Search";
                    break;
                case "tbNameSearch1":
                    tbCodeSearch1.Text = "Search";
                    break;
                case "tbCodeSearch2":
                    tbNameSearch2.Text = "Search";
                    break;
                case "tbNameSearch2":
                    tbCodeSearch2.Text = "Search";
                    break;
            }
            if (isStatic && (lvnr == 2))
            {
                lv2.GetColumn(0).Renderer = null;
                lv2.GetColumn(1).Renderer = null;
                populateLv2();
                return;
            }

            saveSearchState();
            lv1.GetColumn(0).Renderer = null;
            lv1.GetColumn(1).Renderer = null;
            PopulateCandidateLv();
        }

        /// <summary>
        /// Tag digits give list and column: "21" means list 2, column 1 (name). Boxes over the
        /// candidate list (pair 1 when static, pair 2 when dynamic) save the search and repopulate
        /// on every key release. Boxes over the static contents filter vds2 in place and highlight
        /// the typed text in that column.
        /// </summary>
        private void tbSearch_KeyUp(object sender, KeyEventArgs e)
        {
            TextBox tb = sender as TextBox;
            string t = tb.Tag as string;
            int lvnr = Convert.ToInt32(t[0]) - Convert.ToInt32('0');
            int colnr = Convert.ToInt32(t[1]) - Convert.ToInt32('0');
            if ((isStatic && (lvnr == 1)) || ((!isStatic) && (lvnr == 2)))
            {
                saveSearchState();
                PopulateCandidateLv();
                return;
            }

            //Contents List when Static
            if (isStatic && (lvnr == 2))
            {
                vds2.ApplyMyFilters(colnr, tb.Text);
                TextMatchFilter filter = TextMatchFilter.Contains(lv2, tb.Text);
                lv2.GetColumn(0).Renderer = null;
                lv2.GetColumn(1).Renderer = null;
                lv2.GetColumn(colnr).Renderer = new HighlightTextRenderer(filter);
                refreshLv2();
            }
        }

        /// <summary>
        /// Explains the header checkbox for 3 seconds, on the first column only.
        /// </summary>
        private void lv_HeaderToolTipShowing(object sender, ToolTipShowingEventArgs e)
        {
            if (e.ColumnIndex != 0)
                return;
            e.AutoPopDelay = 3000;
            e.Text = "Tick the checkbox to select/deselect all items in the list";
        }

        private void btnExitWithoutSaving_Click(object sender, EventArgs e)
        {
            Close();
        }


        /// <summary>
        /// Copies each row's selection into its Security's IsSelected, keeping selection and check
        /// state as one. The header shows checked when every row is selected; an empty list counts
        /// as all selected, since 0 is not less than 0.
        /// </summary>
        private void lv1_SelectionChanged(object sender, EventArgs e)
        {
            if (clearingLV1 == true) return;
            for (int i = 0; i < lv1.Items.Count; i++)
            {
                var security = ((Security)(lv1.GetItem(i).RowObject));
                if (security != null)
                {
                    if (lv1.Items[i].Selected)
                    {

                        security.IsSelected = true;
                    }
                    else
                    {
                        security.IsSelected = false;
                    }
                }
            }

            lv1Code.HeaderCheckState = (lv1.SelectedObjects.Count < lv1.GetItemCount()) ? CheckState.Unchecked : CheckState.Checked;
            lv2Code.HeaderCheckState = (lv2.SelectedObjects.Count < lv2.GetItemCount()) ? CheckState.Unchecked : CheckState.Checked;

            lv1.HeaderControl.Invalidate();
            
            checkBtnEnablement();
            
        }

        /// <summary>
        /// Same mirroring as lv1_SelectionChanged, for the contents list.
        /// </summary>
        private void lv2_SelectionChanged(object sender, EventArgs e)
        {

            if (clearingLV2 == true) return;
            for (int i = 0; i < lv2.Items.Count; i++)
            {
                var security = ((Security)(lv2.GetItem(i).RowObject));
                if (security != null)
                {
                    if (lv2.Items[i].Selected)
                    {

                        security.IsSelected = true;
                    }
                    else
                    {
                        security.IsSelected = false;
                    }
                }
            }
            lv1Code.HeaderCheckState = (lv1.SelectedObjects.Count < lv1.GetItemCount()) ? CheckState.Unchecked : CheckState.Checked;
            lv2Code.HeaderCheckState = (lv2.SelectedObjects.Count < lv2.GetItemCount()) ? CheckState.Unchecked : CheckState.Checked;

            lv2.HeaderControl.Invalidate();
            checkBtnEnablement();
        }

        /// <summary>
        /// Entering one list clears the other's selection, so rows are selected in at most one list
        /// at a time.
        /// </summary>
        private void lv2_Enter(object sender, EventArgs e)
        {
            clearLV1Selection();
        }

        private void clearLV1Selection()
        {
            clearingLV1 = true;
            setListViewObjectEnabledState(lv1, false);
            clearingLV1 = false;
        }


        /// <summary>
        /// Deselects every row of lvToSet and clears each row's IsSelected. Callers raise a
        /// clearing flag around it so the SelectionChanged handler does not react to each row.
        /// </summary>
        private void setListViewObjectEnabledState(MyVirtualObjectListview lvToSet, bool state)
        {
            for (int i = 0; i < lvToSet.Items.Count; i++)
            {
                var security = ((Security)(lvToSet.GetItem(i).RowObject));
                lvToSet.Items[i].Selected = false;
                if (security != null)
                {
                    security.IsSelected = false;
                }
            }
        }



        private void lv1_Enter(object sender, EventArgs e)
        {
            clearLV2Selection();
        }

        private void clearLV2Selection()
        {
            clearingLV2 = true;
            setListViewObjectEnabledState(lv2, false);
            clearingLV2 = false;
        }

        /// <summary>
        /// In dynamic mode any row selection in lv2 is undone at once, so its rows cannot stay
        /// selected.
        /// </summary>
        private void lv2_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            if (isStatic) return;
            if (e.IsSelected)
            {
                e.Item.Selected = false;
            }
        }

        /// <summary>
        /// Sets TopMost briefly to bring the form in front of other windows, then clears it so the
        /// form behaves normally.
        /// </summary>
        private void FormWLMaker_Shown(object sender, EventArgs e)
        {

            this.TopMost = true;
            this.Focus();
            this.BringToFront();
            Application.DoEvents();
            this.TopMost = false;
        }

        /// <summary>
        /// Save needs a name when the watchlist is new, a non-empty contents list, no
        /// duplicate-name warning and unsaved edits. Add needs selected candidates and Remove needs
        /// selected contents. The search boxes, disabled at design time, are enabled on the first
        /// call.
        /// </summary>
        private void checkBtnEnablement()
        {
            bool canSave = true;
            bool canAdd = true;
            bool canRemove = true;
            if((isNew )&&(tbWatchlistName.Text.Length == 0))
            {
                canSave = false;
            }
            if (lv1.SelectedObjects.Count == 0)
            {
                canAdd = false;
            }
            if (lv2.SelectedObjects.Count == 0)
            {
                canRemove = false;
            }
            if ((vds2 == null) || (vds2.GetObjectCount() == 0))
            {
                canSave = false;
            }
            if(lblWlName.Visible)
            {
                canSave = false;
            }
            if (!modified)
            {
                canSave = false;
            }
            btnSave.Enabled = canSave;
            btnAdd.Enabled = canAdd;
            btnRemove.Enabled = canRemove;

            tbCodeSearch1.Enabled = true;
            tbNameSearch1.Enabled = true;

            tbCodeSearch2.Enabled = true;
            tbNameSearch2.Enabled = true;

        }
    }
}
