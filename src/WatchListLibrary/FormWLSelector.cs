/*
 * Shows a window where the user browses a navigation tree or a saved watchlist, sees the matching
 * securities in a virtual list with code and name search boxes, and sees a tabbed filter panel
 * beside it. The constructor runs InitializeComponent and then init, which builds the tree roots
 * and starts timerTv. The first tick of timerTv creates the tab list and the FilterPanel, then
 * calls RefreshFilterPanel. That call syncs the tabs and refills the list through
 * PopulateCandidateLv, which runs loadSearchState, then populateLv2, then timedFilter. A change of
 * tree selection restarts timerTv2, whose tick moves g.WatchList.NavidSelected or loads a
 * watchlist's assets, while processingNavtreeChange stops tab selection from refreshing a second
 * time. State is shared through g, and window size, splitters and column widths are read from
 * Settings in init and written back on closing.
 */
#region using statements

using BrightIdeasSoftware;
using EllaRel.DataAccess;
using EllaRel.DataAccess.Properties;

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;

#endregion

namespace EllaRel.WatchListLibrary
{
	/// <summary>
	/// The tree sits top left in scLHS with the contents list below it, and the filter group box
	/// fills the right panel of scMain.
	/// </summary>
	internal class FormWLSelector : Form
	{
		/// <summary>
		/// Imports the Win32 ShowScrollBar function from user32.dll, which shows or hides a
		/// window's scroll bar; wBar chooses which bar.
		/// </summary>
		[DllImport("user32.dll", EntryPoint = "ShowScrollBar")]
		public static extern bool ShowScrollBar(IntPtr hWnd, int wBar, bool bShow);

		public string WlName = "";

		/// <summary>
		/// Decides in FormWLSelector_Resize whether the current scMain width is stored as the
		/// maximised or the minimised sidebar size.
		/// </summary>
		private bool sidebarIsMaximised = true;

		private MyVirtualObjectListview lvSelectedAssets;

		private int selectedID = 1;

		private IContainer components = null;

		/// <summary>
		/// Set only around the OnPanelSizeChange calls in the two click handlers, so resizes they
		/// cause are not stored as sidebar sizes.
		/// </summary>
		private bool shrinking = false;

		private int sidebarSizeMinimised;

		private int sidebarSizeMaximised;

		/// <summary>
		/// Shared state holder; its WatchList, NavIdSelected and TT are read by this form and by
		/// the FilterTabPageList and FilterPanel built from it.
		/// </summary>
		private GlobalsForNavtreeStuff g;


		private GroupBox gbFilters;

		private GroupBox gbContents;

		private TextBox tbNameSearch2;

		private TextBox tbCodeSearch2;

		private ToolTip ttFilterPanel;

		private StatusStrip ss;

		private ToolStripStatusLabel tssl;

		private ToolStripProgressBar tspb;

		private ContextMenuStrip cmsTv;

		private ToolStripMenuItem tsmiExpand;

		private ToolStripMenuItem tsmiCollapse;

		private ToolStripMenuItem tsmiExpandAll;

		private ToolStripMenuItem tsmiCollapseAll;

		/// <summary>
		/// Current data source of lvSelectedAssets; each population replaces it with a new instance
		/// rather than updating it.
		/// </summary>
		private VirtualListDataSource vds2;

		/// <summary>
		/// When set, the next ClearListViews call only clears this flag and leaves the list as it
		/// is.
		/// </summary>
		private bool watchlistJustLoaded;

		/// <summary>
		/// One-shot timer (500 ms): init enables it and its first tick disables it, so the filter
		/// panel is built after construction has finished.
		/// </summary>
		private Timer timerTv;

		private FilterTabPageList fpTabList;

		private FilterPanel filterPanel;

		/// <summary>
		/// Matches 100 characters followed by one whitespace character; the cell tooltip uses it to
		/// add a line break after each such run.
		/// </summary>
		private Regex rgx = new Regex("(.{100}\\s)");

		private OLVColumn lv2Code;

		private OLVColumn lv2Name;

		/// <summary>
		/// Set while clearLV2Selection deselects rows, so lv2_SelectionChanged ignores the
		/// selection events that this raises.
		/// </summary>
		private bool clearingLV2;

		private TabControlEx tc;

		/// <summary>
		/// Lets the Resize handler tell a change of window state, such as maximise or restore, from
		/// an ordinary resize.
		/// </summary>
		private FormWindowState lastWindowState;
		private TreeListView tvTreeList;
		private OLVColumn olvColumn1;
		private CellBorderDecoration cellDecoration;

		/// <summary>
		/// Set as the last step of init; tv_SizeChanged does nothing before that, because layout
		/// during construction raises size events.
		/// </summary>
		private bool initialized;
		private SplitContainer scLHS;

		/// <summary>
		/// True while timerTv2_Tick runs; tc_Selecting then skips its own refresh, because the tick
		/// calls RefreshFilterPanel itself.
		/// </summary>
		private bool processingNavtreeChange;
		private SplitContainer scMain;
		
		private Panel panelTopLeft;
		private Timer timerTv2;
		private Timer timerLv1;

		private Panel panelContentListOnly;

		/// <summary>
		/// NewSize is a width in pixels; IsShrink is true when the right panel is being collapsed.
		/// </summary>
		public delegate void PanelSizeChanged(int NewSize, bool IsShrink);

		public delegate void SelectAssetHandler(ref Security selectedSecurity);

		private delegate void populateHandler();

		private delegate void refreshTabsHandler(TabPage tp);

		public event PanelSizeChanged OnPanelSizeChange;
		private event populateHandler onPopulate;
		/// <summary>
		/// Raised by lv2_ItemSelectionChanged when a row of the contents list becomes selected.
		/// </summary>
		public event SelectAssetHandler OnSelectAsset;

		/// <summary>
		/// Creates its own GlobalsForNavtreeStuff; InitializeComponent has to run first because
		/// init uses the designer's controls.
		/// </summary>
		public FormWLSelector()
		{
			InitializeComponent();
			g = new GlobalsForNavtreeStuff();
			DoubleBuffered = true;
			init();
		}

		/// <summary>
		/// Uses the caller's shared state; the height of 1000 can still be replaced by the window
		/// size that init reads from Settings.
		/// </summary>
		internal FormWLSelector(GlobalsForNavtreeStuff g)
		{
			InitializeComponent();
			DoubleBuffered = true;
			this.g = g;
			Height = 1000;
			init();
		}

		~FormWLSelector()
		{
		}

		/// <summary>
		/// Gives g a new Watchlist built from a fixed identifier, then styles the lists, builds the
		/// tree and restores window size, splitter positions and column widths. Every Settings read
		/// has its own try, so a read that fails keeps the value already in place. The large outer
		/// try only writes failures to the console, so the steps after it still run. The method
		/// ends by enabling timerTv.
		/// </summary>
		private void init()
		{
			new Panel();
			g.WatchList = new Watchlist("FAKE-57D39EFC-1E68-4361-B2D6-25B9D877786E", false);

			try
			{
				onPopulate += PopulateCandidateLv;
				DoubleBuffered = true;
				ControlExtensions.DoubleBuffered(gbFilters, true);
				// Replaces the group box's default painting with PaintBorderlessGroupBox, so only
				// its caption is drawn and no frame.
				gbContents.Paint += PaintBorderlessGroupBox;

				// Thin light-blue cell border with no fill, no padding and square corners.
				cellDecoration = new CellBorderDecoration();
				cellDecoration.BorderPen = new Pen(Color.FromArgb(196, 217, 246));
				cellDecoration.FillBrush = null;
				cellDecoration.BoundsPadding = Size.Empty;
				cellDecoration.CornerRounding = 0f;

				// Must follow the assignment of g.WatchList above, because the tree's roots and
				// lookups read its NavTreeList.
				initNavTree();

				lvSelectedAssets.CellToolTip.AutoPopDelay = 32000;
				lvSelectedAssets.CellToolTip.IsBalloon = true;

				Size size = Size;
				try
				{
					size = Settings.Default.DynamicFwlSize;
				}
				catch
				{
				}
				Size = size;
				int splitterDistance = scMain.SplitterDistance;
				try
				{
					splitterDistance = Settings.Default.DynamicScMainPos;
				}
				catch
				{
				}
				// A stored distance of zero or less is ignored, so the designer's value (451 for
				// scMain, 252 for scLHS) stays.
				if (splitterDistance > 0)
				{
					scMain.SplitterDistance = splitterDistance;
				}
				splitterDistance = scLHS.SplitterDistance;
				try
				{
					splitterDistance = Settings.Default.DynamicScLhsPos;
				}
				catch
				{
				}
				if (splitterDistance > 0)
				{
					scLHS.SplitterDistance = splitterDistance;
				}
				try
				{
					splitterDistance = Settings.Default.DynamicScRhsPos;
				}
				catch
				{
				}
				// The starting maximised width is scMain's width after the saved window size has
				// been applied.
				sidebarSizeMaximised = scMain.Width;
				lvSelectedAssets.MultiSelect = false;
				panelContentListOnly.Dock = DockStyle.Fill;
				lv2Code.HeaderCheckBox = false;
				lvSelectedAssets.CheckBoxes = false;
				lvSelectedAssets.SelectedForeColor = lvSelectedAssets.ForeColor;
				g.TT = ttFilterPanel;
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
			}
			try
			{
				_ = Settings.Default.LeftColumnOne;
			}
			catch
			{
			}
			try
			{
				_ = Settings.Default.LeftColumnTwo;
			}
			catch
			{
			}
			int rightColumnOneWidth = 0;
			try
			{
				rightColumnOneWidth = Settings.Default.RightColumnOne;
			}
			catch
			{
			}
			int rightColumnTwoWidth = 0;
			try
			{
				rightColumnTwoWidth = Settings.Default.RightColumnTwo;
			}
			catch
			{
			}
			// A zero for either width, including the 0 left when a read fails, sends both columns
			// through AutosizeColumns instead.
			if (rightColumnOneWidth == 0 || rightColumnTwoWidth == 0)
			{
				AutosizeColumns(lvSelectedAssets);
			}
			else
			{
				lvSelectedAssets.Columns[0].Width = rightColumnOneWidth;
				lvSelectedAssets.Columns[1].Width = rightColumnTwoWidth;
			}
			tc.SelectedIndexChanged += tc_SelectedIndexChanged;

			HeaderStateStyle headerStateStyle = new HeaderStateStyle();
			headerStateStyle.BackColor = Color.FromArgb(242, 246, 251);
			headerStateStyle.FrameColor = Color.FromArgb(196, 217, 246);
			headerStateStyle.ForeColor = Color.DarkBlue;
			headerStateStyle.FrameWidth = 0.5f;
			HeaderFormatStyle headerFormatStyle = new HeaderFormatStyle();
			headerFormatStyle.Normal = headerStateStyle;
			// Check state is stored on each Security's IsSelected, not in the list control, so it
			// survives a rebuild of the data source.
			lvSelectedAssets.BooleanCheckStateGetter = delegate (object x)
			{
				return ((Security)x).IsSelected;
			};
			lvSelectedAssets.BooleanCheckStatePutter = delegate (object x, bool newValue)
			{
				((Security)x).IsSelected = newValue;
				return newValue;
			};
			// The Ticker column shows Symbol and the name column shows Name, read directly from
			// each Security.
			lv2Code.AspectGetter = delegate (object x)
			{
				return ((Security)x).Symbol;
			};
			lv2Name.AspectGetter = delegate (object x)
			{
				return ((Security)x).Name;
			};
			lvSelectedAssets.HeaderFormatStyle = headerFormatStyle;
			lastWindowState = WindowState;

			// The filter panel is built on the timer's first tick, after this constructor returns.
			timerTv.Enabled = true;
			initialized = true;
		}

		/// <summary>
		/// Clears the whole box in its parent's colour, then draws the caption in black at the top
		/// left corner; the child controls paint themselves over this.
		/// </summary>
		private void PaintBorderlessGroupBox(object sender, PaintEventArgs p)
		{
			GroupBox groupBox = (GroupBox)sender;
			p.Graphics.Clear(groupBox.Parent.BackColor);
			p.Graphics.DrawString(groupBox.Text, groupBox.Font, Brushes.Black, 0f, 0f);
		}

		/// <summary>
		/// Each column ends at the larger of its original width and its content width. For example,
		/// original 79 and content 120 gives 120, while original 200 and content 120 keeps 200.
		/// </summary>
		private void AutosizeColumns(MyVirtualObjectListview lvwl)
		{
			foreach (ColumnHeader column in lvwl.Columns)
			{
				int originalWidth = column.Width;
				column.AutoResize(ColumnHeaderAutoResizeStyle.HeaderSize);
				int headerWidth = column.Width;
				column.AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);
				int contentWidth = column.Width;
				if (headerWidth > contentWidth)
				{
					column.AutoResize(ColumnHeaderAutoResizeStyle.HeaderSize);
				}
				if (originalWidth > contentWidth)
				{
					column.Width = originalWidth;
				}
				else
				{
					column.Width = contentWidth;
				}
			}
		}

        /// <summary>
        /// Puts the saved mask into the box for its column and "Search" into the other box; a ColNr
        /// other than 0 or 1 leaves both boxes showing "Search". Nothing happens when there is no
        /// saved state or when LvNr is not 2.
        /// </summary>
        private void loadSearchState()
        {
            if (g.WatchList.SearchState == null)
            {
                return;
            }
            string codeMask = "Search";
            string nameMask = "Search";
            SearchState searchState = g.WatchList.SearchState;
            switch (searchState.ColNr)
            {
                case 0:
                    codeMask = searchState.Mask;
                    break;
                case 1:
                    nameMask = searchState.Mask;
                    break;
            }
            if (searchState.LvNr == 2)
            {
                tbCodeSearch2.Text = codeMask;
                tbNameSearch2.Text = nameMask;
            }
        }

        /// <summary>
        /// "Search" is the placeholder meaning that no search is typed. Only one SearchState is
        /// kept, so if both boxes hold text the name mask wins because it is assigned second. For
        /// example, code "AB" and name "Bank" give SearchState(2, 1, "Bank").
        /// </summary>
        private void saveSearchState()
        {
            g.WatchList.SearchState = null;
            string nameMask = tbNameSearch2.Text;
            string codeMask = tbCodeSearch2.Text;
            byte lvNr = 2;
            g.WatchList.SearchState = null;
            if (!codeMask.Equals("Search"))
            {
                g.WatchList.SearchState = new SearchState(lvNr, 0, codeMask);
            }
            if (!nameMask.Equals("Search"))
            {
                g.WatchList.SearchState = new SearchState(lvNr, 1, nameMask);
            }
            checkBtnEnablement();
        }

        /// <summary>
        /// Children are found lazily: ChildrenGetter scans NavTreeList for items whose ParentID
        /// equals the expanded node's NavID. The roots are the items with ParentID 0, plus a
        /// Watchlists folder with NavID -1 added at the end.
        /// </summary>
        private void initNavTree()
		{			
			ControlExtensions.DoubleBuffered(tvTreeList, true);

			tvTreeList.CheckBoxes = false;
			tvTreeList.CanExpandGetter = delegate (object x)
			{
				return ((NavTreeItem)x).HasChildren;
			};
			tvTreeList.ChildrenGetter = delegate (object x)
			{
				NavTreeItem navTreeItem = (NavTreeItem)x;

				// Make the folder for watchlists pretty:
				if (navTreeItem.NavID == -1 && navTreeItem.Description == "Watchlists") // this is the toplevel folder for watchlists:
				{
					ArrayList watchlistItems = new ArrayList();

					(OperationResult result, List<Watchlist> watchlists) = Api.GetAllWatchlists();
					if (result.IsSuccess() && watchlists.Count > 0)
					{
						foreach (Watchlist wl in watchlists)
						{
							// NavID -2 marks the node as a watchlist, and its name is what
							// timerTv2_Tick looks up. If the call fails or
							// returns nothing, the folder expands to an empty list.
							watchlistItems.Add(new NavTreeItem(-2, wl.Name, wl.NavidSelected.ToString(), -1, "", "", false));

						}
					}
					return watchlistItems;
				}

				ArrayList children = new ArrayList();
				foreach (NavTreeItem value in g.WatchList.NavTreeList.Values)
				{
					if (value.ParentID == navTreeItem.NavID)
					{
						children.Add(value);
					}
				}
				return children;
			};
			tvTreeList.TreeColumnRenderer.LinePen = new Pen(Color.Firebrick, 0.5f);
			ArrayList roots = new ArrayList();
			foreach (NavTreeItem item in g.WatchList.NavTreeList.Values)
			{
				if (item.ParentID == 0)
				{
					roots.Add(item);
				}
			}
			// The folder has ParentID 0 and HasChildren true, so it can always be expanded, even
			// when there are no watchlists.
			roots.Add(new NavTreeItem(-1, "Watchlists", "", 0, "", "", true));
			tvTreeList.Roots = roots;
			try
			{
				// A saved node is reopened only when its id is positive and present in
				// NavTreeList. Otherwise the search is cleared, and timedFilter then resets both
				// boxes to "Search".
				if (g.WatchList.NavidSelected > 0 && g.WatchList.NavTreeList.ContainsKey(g.WatchList.NavidSelected))
				{
					NavTreeItem model = g.WatchList.NavTreeList[g.WatchList.NavidSelected];
					expandNodes(model);
					tvTreeList.SelectedObject = model;
					tvTreeList.EnsureModelVisible(model);
				}
				else
				{
					g.WatchList.SearchState = null;
					timedFilter();
				}
			}
			catch
			{
				// Any exception while restoring the selection only sounds a beep, and construction
				// continues.
				Console.Beep();
			}
		}

		/// <summary>
		/// Recurses up to the top ancestor first and expands on the way back, so each parent is
		/// opened before its child. For example, node 30 with parent 12, whose parent is 0, expands
		/// 12 and then 30.
		/// </summary>
		private void expandNodes(object model)
		{
			NavTreeItem navTreeItem = model as NavTreeItem;
			if (navTreeItem.ParentID > 0)
			{
				expandNodes(g.WatchList.NavTreeList[navTreeItem.ParentID]);
			}
			tvTreeList.Expand(model);
		}

		/// <summary>
		/// Drawing of the filter group stops here and resumes in tc_SelectedIndexChanged, so a tab
		/// switch is painted once.
		/// </summary>
		private void tc_Deselecting(object sender, TabControlCancelEventArgs e)
		{
			DrawingControl.SuspendDrawing(gbFilters);
		}

		/// <summary>
		/// Scrolls the filter panel back to the top for the new tab and rebuilds it, unless a tree
		/// change is already doing so.
		/// </summary>
		private void tc_Selecting(object sender, TabControlCancelEventArgs e)
		{
			if (e.TabPage != null)
			{
				filterPanel.AutoScrollPosition = new Point(0, 0);
				if (!processingNavtreeChange)
				{
                    RefreshFilterPanel(e.TabPage, false);
                }
			}
		}

		/// <summary>
		/// One FilterPanel is shared by all tabs, so it is moved onto whichever tab becomes
		/// selected.
		/// </summary>
		private void tc_SelectedIndexChanged(object sender, EventArgs e)
		{
			filterPanel.Parent = tc.SelectedTab;
			DrawingControl.ResumeDrawing(gbFilters);
			if (filterPanel != null)
			{
				filterPanel.Redraw();
			}
		}

		public void RefreshFilterPanel(TabPage tp, bool resetDelisted)
		{
			RefreshFilterPanel(tp, resetDelisted, showAllFilters: false);
		}

		/// <summary>
		/// Reloads the filter groups, clears the search highlight renderers, decides which tabs are
		/// visible, then adds or removes tab pages to match. It selects a page, renders the panel,
		/// and always refills the list at the end.
		/// </summary>
		public void RefreshFilterPanel(TabPage tp, bool resetDelisted, bool showAllFilters)
		{
			g.WatchList.RefreshFilterGroupsAndLists(resetDelisted);
			lvSelectedAssets.GetColumn(0).Renderer = null;
			lvSelectedAssets.GetColumn(1).Renderer = null;
			if (showAllFilters)
			{
				filterPanel.SetTabPagesVisibilityStatusALL(ref fpTabList);
			}
			else
			{
				filterPanel.SetTabPagesVisibilityStatus(ref fpTabList);
			}
			tc.SuspendLayout();
			if (fpTabList.ActiveTabs > 0)
			{
				foreach (FilterTabPage fpTab in fpTabList)
				{
					if (fpTab.ShowTab)
					{
						if (!tc.TabPages.ContainsKey(fpTab.Name))
						{
							int nr = 0;
							// Finds the first page whose Tag is not smaller than the new tab's
							// Tag, which keeps pages in ascending Tag order. For example, with
							// Tags 1, 3 and 5, a tab with Tag 4 stops at index 2 and is inserted
							// before 5. Every Tag must hold a boxed int for these casts.
							for (; nr < tc.TabPages.Count && (int)tc.TabPages[nr].Tag < (int)fpTab.Tag; nr++)
							{
							}
							if (nr < tc.TabCount)
							{
								tc.TabPages.Insert(nr, fpTab);
							}
							else
							{
								tc.TabPages.Add(fpTab);
							}
						}
					}
					else if (tc.TabPages.ContainsKey(fpTab.Name))
					{
						tc.TabPages.RemoveByKey(fpTab.Name);
					}
				}
				// Falls back to the first page when no page was passed or when the passed page is
				// not active.
				if ((tp == null && tc.TabCount > 0) || !fpTabList.IsActive(tp))
				{
					tp = tc.TabPages[0];
				}
				tc.ResumeLayout();
				filterPanel.Parent = tp;
				filterPanel.Text = tp.Text;
				tc.SelectedTab = tp;
				// In show-all mode, or while a watchlist (NavID -2) is shown, every filter is
				// turned off and every group is hidden before rendering.
				if (showAllFilters || g.NavIdSelected == -2)
				{
					foreach (long filter in g.WatchList.FilterList.Keys)
					{
						g.WatchList.FilterList[filter].IsActiveFilter = false;
					}
					foreach (NavTreeFilterGroup value in g.WatchList.FilterGrpList.Values)
					{
						value.ShowGroupOnThisTabPage = false;
					}
				}
				filterPanel.RenderPanel();
			}
			else
			{
				// With no active tabs at all, every page is removed and the list is cleared.
				tc.TabPages.Clear();
				ClearListViews();
			}
			PopulateCandidateLv();
			DrawingControl.ResumeDrawing(filterPanel);
			DrawingControl.ResumeDrawing(tc);
		}

		public void ClearListViews()
		{
			if (watchlistJustLoaded)
			{
				watchlistJustLoaded = false;
				return;
			}
			lv2Code.HeaderCheckState = CheckState.Unchecked;
			if (vds2 != null)
			{
				vds2.Clear();
				lvSelectedAssets.RebuildColumns();
			}
			gbContents.Text = "Contents";
		}

		/// <summary>
		/// Depth-first search of a TreeNode tree for a node whose Tag equals navid, compared as a
		/// boxed int; returns null when no node matches.
		/// </summary>
		private TreeNode fromID(int navid, TreeNode rootNode)
		{
			if (rootNode.Tag.Equals(navid))
			{
				return rootNode;
			}
			foreach (TreeNode node in rootNode.Nodes)
			{
				if (node.Tag.Equals(navid))
				{
					return node;
				}
				TreeNode treeNode = fromID(navid, node);
				if (treeNode != null)
				{
					return treeNode;
				}
			}
			return null;
		}

		/// <summary>
		/// DoEvents lets pending window messages run before the rebuild. Then the selection is
		/// cleared, the list scrolls to the top, and the watchlist's candidate list is wrapped in a
		/// new data source.
		/// </summary>
		private void populateLv2()
		{
			Application.DoEvents();
			lvSelectedAssets.SelectedObject = null;
			// A very large negative vertical amount scrolls to the top wherever the list currently
			// is.
			lvSelectedAssets.LowLevelScroll(0, -10000000);
			g.WatchList.ReturnCandidateList(out var sourceList);
			vds2 = new VirtualListDataSource(lvSelectedAssets, sourceList);
			refreshLv2();
		}

		/// <summary>
		/// Scrolls back to the top only when the old source held rows, then shows the given list.
		/// </summary>
		private void populateLv2(ref SecurityList items)
		{
			if (vds2 != null && vds2.GetObjectCount() > 0)
			{
				lvSelectedAssets.SelectedObject = null;
				lvSelectedAssets.LowLevelScroll(0, -10000000);
			}
			vds2 = new VirtualListDataSource(lvSelectedAssets, items);
			refreshLv2();
		}

		/// <summary>
		/// Resets the header check and the remembered clicked row, attaches vds2 and rebuilds the
		/// list, then writes the count into the caption, for example "Contents (42 securities)".
		/// </summary>
		private void refreshLv2()
		{
			lv2Code.HeaderCheckState = CheckState.Unchecked;
			lvSelectedAssets.PreviousRowClicked = -1;
			lvSelectedAssets.VirtualListDataSource = vds2;
			lvSelectedAssets.BuildList();
			gbContents.Text = $"Contents ({vds2.GetObjectCount()} securities)";
			lvSelectedAssets.CheckedCount = vds2.GetObjectCount();
			lvSelectedAssets.Invalidate();
			checkBtnEnablement();
		}

		private void timedFilter(ref VirtualObjectListView lv)
		{
			int num = Convert.ToInt32((string)lv.Tag);
		}

		/// <summary>
		/// Does not filter rows; it only highlights matches of the active search box's text in its
		/// column. When no search is saved, both boxes are reset to "Search". Otherwise the state
		/// must have LvNr 2 and ColNr 0 or 1, the only pairs that saveSearchState writes.
		/// </summary>
		private void timedFilter()
		{
			SearchState searchState = g.WatchList.SearchState;
			if (searchState == null)
			{
				tbCodeSearch2.Text = "Search";
				tbNameSearch2.Text = "Search";
				return;
			}
			TextBox tb = null;
			if (searchState.LvNr == 2 && searchState.ColNr == 0)
			{
				tb = tbCodeSearch2;
			}
			else if (searchState.LvNr == 2 && searchState.ColNr == 1)
			{
				tb = tbNameSearch2;
			}
			string text = tb.Text;
			VirtualObjectListView virtualObjectListView = lvSelectedAssets;
			TextMatchFilter textMatchFilter = TextMatchFilter.Contains(virtualObjectListView, text);
			virtualObjectListView.GetColumn(0).Renderer = null;
			virtualObjectListView.GetColumn(1).Renderer = null;
			OLVColumn column = virtualObjectListView.GetColumn(searchState.ColNr);
			if (!text.Equals("Search"))
			{
				HighlightTextRenderer renderer = new HighlightTextRenderer(textMatchFilter)
				{
					FramePen = Pens.RoyalBlue,
					FillBrush = Brushes.LightSteelBlue,
					TextBrush = Brushes.White
				};
				column.Renderer = renderer;
			}
		}

		/// <summary>
		/// The highlight step runs last, because it reads the box text that loadSearchState has
		/// just written into the rebuilt list.
		/// </summary>
		public void PopulateCandidateLv()
		{
			loadSearchState();
			populateLv2();
			timedFilter();
		}

		/// <summary>
		/// Shows a rotated "Removing Securities" overlay when none is shown or its text is empty,
		/// and removes the overlay otherwise.
		/// </summary>
		private void toggleLv2Overlay()
		{
			if (lvSelectedAssets.OverlayText == null || lvSelectedAssets.OverlayText.Text == null || lvSelectedAssets.OverlayText.Text == "")
			{
				TextOverlay textOverlay = new TextOverlay();
				textOverlay.Alignment = ContentAlignment.MiddleCenter;
				textOverlay.Font = new Font("Microsoft Sans Serif", 18f);
				textOverlay.TextColor = Color.Blue;
				textOverlay.BorderColor = Color.Blue;
				textOverlay.BorderWidth = 2f;
				textOverlay.Rotation = -45;
				textOverlay.Text = "Removing Securities";
				lvSelectedAssets.OverlayText = textOverlay;
			}
			else
			{
				lvSelectedAssets.OverlayText = null;
			}
		}

		/// <summary>
		/// Turning timerTv2 off and on restarts it, so a burst of selection changes produces one
		/// tick, 300 ms after the last change.
		/// </summary>
		private void tv_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
		{
			Application.DoEvents();
			timerTv2.Enabled = false;
			timerTv2.Enabled = true;
		}

		/// <summary>
		/// If nothing is selected after the collapse, the node of the collapsed branch becomes the
		/// selection.
		/// </summary>
		private void tv_Collapsed(object sender, TreeBranchCollapsedEventArgs e)
		{
			if (tvTreeList.SelectedObject == null)
			{
				tvTreeList.SelectedObject = e.Model;
			}
		}

		private void timerTv_Tick(object sender, EventArgs e)
		{
			timerTv.Enabled = false;
			DrawingControl.SuspendDrawing(this);
			fpTabList = new FilterTabPageList(g);
			// The panel gets PopulateCandidateLv and RefreshFilterPanel as callbacks, so changes
			// made inside it can refill the list and rebuild the tabs.
			filterPanel = new FilterPanel(g, PopulateCandidateLv, RefreshFilterPanel, tc, gbFilters);
			tc.BackColor = Color.FromArgb(204, 222, 243);
			tc.ForeColor = Color.FromArgb(204, 222, 243);
			if (tc.TabCount > 0)
			{
				tc.SelectedIndex = 0;
				filterPanel.Parent = tc.SelectedTab;
			}
			RefreshFilterPanel(null, resetDelisted: false);			
			checkBtnEnablement();
			DrawingControl.ResumeDrawing(this);
		}
		
		private void timerTv2_Tick(object sender, EventArgs e)
		{
			timerTv2.Enabled = false;
			processingNavtreeChange = true;
			tvTreeList.Refresh();
			Stopwatch.StartNew();
			NavTreeItem navTreeItem = null;
			if (tvTreeList.SelectedObject != null)
			{
				navTreeItem = (tvTreeList.SelectedObject as NavTreeItem);
			}
			if (navTreeItem == null)
			{
				processingNavtreeChange = false;
				return;
			}
			// Records whether the previous selection was a watchlist before NavIdSelected is
			// overwritten.
			bool watchlistShown = g.NavIdSelected == -2;
			g.NavIdSelected = navTreeItem.NavID;

			// selected nav is actually a WL:
			if (navTreeItem.NavID == -2)
			{
				// Clears all filters first; if no watchlist has this name, or it has no assets,
				// the list keeps what this refresh filled in.
				RefreshFilterPanel(tc.SelectedTab, false, true);
				(OperationResult result, List<Watchlist> watchlists) = Api.GetAllWatchlists();
				Watchlist watchlist = null;
				if (result.IsSuccess() && watchlists.Count > 0)
				{
					foreach (Watchlist wl in watchlists)
					{
						if(wl.Name == navTreeItem.Description)
						{
							watchlist = wl;
							break;
						}
					}					
				}
				if (watchlist != null)
				{
					watchlist.GetAssetList(out SecurityList items);
					if (items.Count > 0)
					{
						vds2 = new VirtualListDataSource(lvSelectedAssets, items);
						refreshLv2();
					}
				}
				processingNavtreeChange = false;
				return;
			}

			// Choosing the node that is already current does nothing beyond clearing the guard
			// flag, unless a watchlist is shown in its place.
			if (navTreeItem.NavID == g.WatchList.NavidSelected && !watchlistShown)
			{
				processingNavtreeChange = false;
				return;
			}
			int previousRoot = g.WatchList.NavTreeList.RootParent(g.WatchList.NavidSelected);
			bool wasDelisted = g.WatchList.IsDelistedNavid(g.WatchList.NavidSelected);
			bool isDelisted = g.WatchList.IsDelistedNavid(navTreeItem.NavID);
			bool resetDelisted = true;
			// Delisted state is reset only when moving between a delisted node and a non-delisted
			// one; for example, false to true gives resetDelisted true.
			if (wasDelisted == isDelisted)
			{
				resetDelisted = false;
			}
			g.WatchList.NavidSelected = navTreeItem.NavID;
			// The saved search is dropped when the new node has a different top-level ancestor
			// from the previous node.
			if (g.WatchList.NavTreeList.RootParent(g.WatchList.NavidSelected) != previousRoot)
			{
				g.WatchList.SearchState = null;
			}
			RefreshFilterPanel(tc.SelectedTab, resetDelisted);
			checkBtnEnablement();
			// Gives focus back to the tree after the refresh, so the keyboard keeps moving through
			// the nodes.
			ActiveControl = tvTreeList;			
			processingNavtreeChange = false;
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			Close();
		}		

		/// <summary>
		/// On a change of window state, the tree is repainted. Unless a click handler is resizing
		/// the panels, the new scMain width is stored as the maximised or the minimised size, as
		/// sidebarIsMaximised chooses.
		/// </summary>
		private void FormWLSelector_Resize(object sender, EventArgs e)
		{
			if (WindowState != lastWindowState)
			{
				lastWindowState = WindowState;
				tvTreeList.Invalidate();
			}
			scMain.Invalidate(true);
			if (!shrinking)
			{
				if (sidebarIsMaximised)
				{
					sidebarSizeMaximised = scMain.Width;
				}
				else
				{
					sidebarSizeMinimised = scMain.Width;
                }
			}
		}

		private void lv_SizeChanged(object sender, EventArgs e)
		{
		}

		private void lv_FormatCell(object sender, FormatCellEventArgs e)
		{
		}

		private void FormWLSelector_Leave(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Saves splitter positions, window size and both column widths; any exception is
		/// discarded, so closing goes on.
		/// </summary>
		private void FormWLSelector_FormClosing(object sender, FormClosingEventArgs e)
		{
			try
			{
				Settings.Default.DynamicScMainPos = scMain.SplitterDistance;
				Settings.Default.DynamicScLhsPos = scLHS.SplitterDistance;
				Settings.Default.DynamicFwlSize = Size;
				Settings.Default.RightColumnOne = lvSelectedAssets.Columns[0].Width;
				Settings.Default.RightColumnTwo = lvSelectedAssets.Columns[1].Width;
				Settings.Default.Save();
			}
			catch
			{
			}
		}

		/// <summary>
		/// Applies the header state to every item in the data source and to each row's selection.
		/// The count becomes the full item count when Checked and 0 when Unchecked; any other state
		/// leaves the count as it was.
		/// </summary>
		private void lv2_HeaderCheckBoxChanging(object sender, HeaderCheckBoxChangingEventArgs e)
		{
			lvSelectedAssets.PreviousRowClicked = -1;
			vds2.ChangeCheckOnAllItems(e.NewCheckState == CheckState.Checked);
			for (int i = 0; i < lvSelectedAssets.Items.Count; i++)
			{
				lvSelectedAssets.Items[i].Selected = e.NewCheckState == CheckState.Checked;
			}
			lvSelectedAssets.RebuildColumns();
			lvSelectedAssets.Focus();
			lvSelectedAssets.Refresh();
			if (e.NewCheckState == CheckState.Checked)
			{
				lvSelectedAssets.CheckedCount = vds2.GetObjectCount();
			}
			if (e.NewCheckState == CheckState.Unchecked)
			{
				lvSelectedAssets.CheckedCount = 0;
			}
        checkBtnEnablement();
    }

		/// <summary>
		/// Keeps the selected node in view when the tree is resized, but only after init has
		/// finished.
		/// </summary>
		private void tv_SizeChanged(object sender, EventArgs e)
		{
			if (initialized)
            {
                if (tvTreeList.SelectedObject != null)
                {
                    tvTreeList.EnsureModelVisible(tvTreeList.SelectedObject);
                }
                tvTreeList.Refresh();
            }
		}

		private void scRHS_Panel1_Resize(object sender, EventArgs e)
		{
			if (filterPanel != null)
			{
				filterPanel.Redraw();
			}
		}

		private void lv_CellClick(object sender, CellClickEventArgs e)
		{
		}

		private void lv2_MouseDown(object sender, MouseEventArgs e)
		{
		}

		/// <summary>
		/// Only the first column shows a tooltip, fetched from Api each time it appears. A summary
		/// starting with "n/a", in any case, gets fixed text instead. Otherwise a line break goes
		/// after each ". ", and the regex breaks each line again after every 100 characters that
		/// are followed by whitespace.
		/// </summary>
		private void lv_CellToolTipShowing(object sender, ToolTipShowingEventArgs e)
		{
			if (e.ColumnIndex <= 0)
			{
				string text = Api.GetBusinessSummary((e.Item.RowObject as Security).AssetId).Item2;
				if (text.ToLower().StartsWith("n/a"))
				{
					e.Text = "No info for this security";
					return;
				}
				text = text.Replace(". ", ".\r\n");
				text = rgx.Replace(text, "$1\n");
				e.Text = text;
			}
			else
			{
				e.Text = null;
			}
		}

		/// <summary>
		/// Runs the constituent update for the current watchlist only on a right-button release on
		/// one named machine.
		/// </summary>
		private void btnDebug_MouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right && Environment.MachineName == "devhost.example")
			{
				UpdateWatchlistConstituents.ProcessWatchlist(g.WatchList.FullPathName);
				UpdateWatchlistConstituents.RefreshTextfiles("*");
			}
		}

		/// <summary>
		/// When the user enters a box that still shows "Search", it is emptied and the other box is
		/// reset to "Search", so only one column is searched. Both boxes here have Tags starting
		/// with '2', so they clear the highlights and reload the full candidate list.
		/// </summary>
		private void tbSearch_Enter(object sender, EventArgs e)
		{
			TextBox textBox = sender as TextBox;
			// Tag holds two digits, list number then column. Subtracting '0' turns the character
			// code into its digit: Tag "21" gives '2' = 50, and 50 - '0' = 2.
			int listNr = Convert.ToInt32(((string)textBox.Tag)[0]) - '0';
			// A box that already holds typed text is left as it is, so focusing it again keeps the
			// search.
			if (!textBox.Text.Equals("Search"))
			{
				return;
			}
			textBox.Text = "";
			switch (textBox.Name)
			{
				case "tbCodeSearch2":
					tbNameSearch2.Text = "Search";
					break;
				case "tbNameSearch2":
					tbCodeSearch2.Text = "Search";
					break;
			}
			if (listNr == 2)
			{
				lvSelectedAssets.GetColumn(0).Renderer = null;
				lvSelectedAssets.GetColumn(1).Renderer = null;
				populateLv2();
			}
			else
			{
				saveSearchState();
				PopulateCandidateLv();
			}
		}

		/// <summary>
		/// Each key release saves the search and rebuilds and highlights the list again.
		/// </summary>
		private void tbSearch_KeyUp(object sender, KeyEventArgs e)
		{
			string tag = (sender as TextBox).Tag as string;
			int listNr = Convert.ToInt32(tag[0]) - '0';
			_ = Convert.ToInt32(tag[1]) - '0';
			if (listNr == 2)
			{
				saveSearchState();
				PopulateCandidateLv();
			}
		}

		private void lv_HeaderToolTipShowing(object sender, ToolTipShowingEventArgs e)
		{
			if (e.ColumnIndex == 0)
			{
				e.AutoPopDelay = 3000;
				e.Text = "Tick the checkbox to select/deselect all items in the list";
			}
		}

		private void btnExitWithoutSaving_Click(object sender, EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Copies each row's selection into its Security's IsSelected. The header shows Checked
		/// only when every row is selected: 9 of 10 gives Unchecked, and an empty list gives
		/// Checked because 0 &lt; 0 is false.
		/// </summary>
		private void lv2_SelectionChanged(object sender, EventArgs e)
		{
			if (clearingLV2)
			{
				return;
			}
            
            for (int i = 0; i < lvSelectedAssets.Items.Count; i++)
            {
                Security security = lvSelectedAssets.GetItem(i).RowObject as Security;
                if (security != null)
                {
                    if (!lvSelectedAssets.Items[i].Selected) security.IsSelected = false;
                    else security.IsSelected = true;
                }
            }

            lv2Code.HeaderCheckState = lvSelectedAssets.SelectedObjects.Count < lvSelectedAssets.GetItemCount() ? CheckState.Unchecked : CheckState.Checked;
            lvSelectedAssets.HeaderControl.Invalidate();
            checkBtnEnablement();
        }

		private void lv2_Enter(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Deselects every row and clears IsSelected on each Security behind it.
		/// </summary>
		private void setListViewObjectEnabledState(MyVirtualObjectListview lvToSet, bool state)
		{
			for (int i = 0; i < lvToSet.Items.Count; i++)
			{
				Security security = lvToSet.GetItem(i).RowObject as Security;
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

		/// <summary>
		/// The flag stops lv2_SelectionChanged from writing the selection back while rows are being
		/// deselected.
		/// </summary>
		private void clearLV2Selection()
		{
			clearingLV2 = true;
			setListViewObjectEnabledState(lvSelectedAssets, state: false);
			clearingLV2 = false;
		}

		/// <summary>
		/// Raises OnSelectAsset only when a row becomes selected and the selected object is a
		/// Security.
		/// </summary>
		private void lv2_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
		{
			if (e.IsSelected && lvSelectedAssets.SelectedObject != null && lvSelectedAssets.SelectedObject is Security selectedObject && OnSelectAsset != null)
			{
				OnSelectAsset(ref selectedObject);
			}
		}

		/// <summary>
		/// The designer starts both search boxes disabled, so they become usable the first time
		/// this runs.
		/// </summary>
		private void checkBtnEnablement()
		{
			tbCodeSearch2.Enabled = true;
			tbNameSearch2.Enabled = true;
		}

		/// <summary>
		/// When a listener is attached, it is given scMain's width and the right panel is shown
		/// again; the shrinking flag keeps the resize out of the stored sidebar sizes.
		/// </summary>
		private void tvTreeList_Click(object sender, EventArgs e)
		{
			shrinking = true;
			if (OnPanelSizeChange != null)
			{
				OnPanelSizeChange(scMain.Width, IsShrink: false);
				scMain.Panel2Collapsed = false;
			}
			shrinking = false;
		}

		/// <summary>
		/// Panel1's width is read before Panel2 is collapsed, and that width is what the listener
		/// receives.
		/// </summary>
		private void lvSelectedAssets_Click(object sender, EventArgs e)
		{			
			shrinking = true;
			if (OnPanelSizeChange != null)
			{
				int panel1Width = scMain.Panel1.Width;
				scMain.Panel2Collapsed = true;
				OnPanelSizeChange(panel1Width, IsShrink: true);
			}
			shrinking = false;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the control tree and wires the events. The search boxes carry Tags "20" and "21",
		/// meaning list 2 with column 0 or 1, which the tbSearch handlers parse digit by digit.
		/// </summary>
		private void InitializeComponent()
		{
			components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(FormWLSelector));
			gbFilters = new GroupBox();
			tc = new TabControlEx();
			cmsTv = new ContextMenuStrip(components);
			tsmiExpand = new ToolStripMenuItem();
			tsmiCollapse = new ToolStripMenuItem();
			tsmiExpandAll = new ToolStripMenuItem();
			tsmiCollapseAll = new ToolStripMenuItem();
			gbContents = new GroupBox();
			panelContentListOnly = new Panel();
			tbCodeSearch2 = new TextBox();
			tbNameSearch2 = new TextBox();
			ttFilterPanel = new ToolTip(components);
			ss = new StatusStrip();
			tssl = new ToolStripStatusLabel();
			tspb = new ToolStripProgressBar();
			timerTv = new Timer(components);
			tvTreeList = new TreeListView();
			olvColumn1 = new OLVColumn();
			scLHS = new SplitContainer();
			panelTopLeft = new Panel();
			scMain = new SplitContainer();
			timerTv2 = new Timer(components);
			timerLv1 = new Timer(components);
			lvSelectedAssets = new MyVirtualObjectListview();
			lv2Code = new OLVColumn();
			lv2Name = new OLVColumn();
			gbFilters.SuspendLayout();
			cmsTv.SuspendLayout();
			gbContents.SuspendLayout();
			panelContentListOnly.SuspendLayout();
			ss.SuspendLayout();
			((ISupportInitialize)tvTreeList).BeginInit();
			((ISupportInitialize)scLHS).BeginInit();
			scLHS.Panel1.SuspendLayout();
			scLHS.Panel2.SuspendLayout();
			scLHS.SuspendLayout();
			panelTopLeft.SuspendLayout();
			((ISupportInitialize)scMain).BeginInit();
			scMain.Panel1.SuspendLayout();
			scMain.Panel2.SuspendLayout();
			scMain.SuspendLayout();
			((ISupportInitialize)lvSelectedAssets).BeginInit();
			SuspendLayout();

			gbFilters.BackColor = Color.FromArgb(204, 222, 243);
			gbFilters.Controls.Add(tc);
			gbFilters.Dock = DockStyle.Fill;
			gbFilters.FlatStyle = FlatStyle.Flat;
			gbFilters.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
			gbFilters.Location = new Point(0, 0);
			gbFilters.Name = "gbFilters";
			gbFilters.Size = new Size(670, 659);
			gbFilters.TabIndex = 0;
			gbFilters.TabStop = false;
			gbFilters.Text = "Filters";

			tc.Dock = DockStyle.Fill;
			tc.Font = new Font("Microsoft Sans Serif", 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
			tc.Location = new Point(3, 16);
			tc.Name = "tc";
			tc.SelectedIndex = 0;
			tc.Size = new Size(664, 640);
			tc.TabIndex = 0;
			tc.SelectedIndexChanged += tc_SelectedIndexChanged;
			tc.Selecting += tc_Selecting;
			tc.Deselecting += tc_Deselecting;

			cmsTv.Items.AddRange(new ToolStripItem[] { tsmiExpand, tsmiCollapse, tsmiExpandAll, tsmiCollapseAll });
			cmsTv.Name = "cmsCandidates";
			cmsTv.Size = new Size(68, 92);

			tsmiExpand.Name = "tsmiExpand";
			tsmiExpand.Size = new Size(67, 22);

			tsmiCollapse.Name = "tsmiCollapse";
			tsmiCollapse.Size = new Size(67, 22);

			tsmiExpandAll.Name = "tsmiExpandAll";
			tsmiExpandAll.Size = new Size(67, 22);

			tsmiCollapseAll.Name = "tsmiCollapseAll";
			tsmiCollapseAll.Size = new Size(67, 22);

			gbContents.Controls.Add(panelContentListOnly);
			gbContents.Dock = DockStyle.Fill;
			gbContents.FlatStyle = FlatStyle.Flat;
			gbContents.Location = new Point(0, 0);
			gbContents.Name = "gbContents";
			gbContents.Size = new Size(451, 401);
			gbContents.TabIndex = 12;
			gbContents.TabStop = false;
			gbContents.Text = "Contents";
			gbContents.UseCompatibleTextRendering = true;

			panelContentListOnly.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			panelContentListOnly.Controls.Add(tbCodeSearch2);
			panelContentListOnly.Controls.Add(tbNameSearch2);
			panelContentListOnly.Controls.Add(lvSelectedAssets);
			panelContentListOnly.Location = new Point(3, 17);
			panelContentListOnly.Name = "panelContentListOnly";
			panelContentListOnly.Size = new Size(443, 383);
			panelContentListOnly.TabIndex = 26;

			tbCodeSearch2.Enabled = false;
			tbCodeSearch2.Location = new Point(3, 3);
			tbCodeSearch2.Name = "tbCodeSearch2";
			tbCodeSearch2.Size = new Size(100, 20);
			tbCodeSearch2.TabIndex = 5;
			tbCodeSearch2.Tag = "20";
			tbCodeSearch2.Text = "Search";
			tbCodeSearch2.Enter += tbSearch_Enter;
			tbCodeSearch2.KeyUp += tbSearch_KeyUp;

			tbNameSearch2.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			tbNameSearch2.Enabled = false;
			tbNameSearch2.Location = new Point(109, 3);
			tbNameSearch2.Name = "tbNameSearch2";
			tbNameSearch2.Size = new Size(333, 20);
			tbNameSearch2.TabIndex = 6;
			tbNameSearch2.Tag = "21";
			tbNameSearch2.Text = "Search";
			tbNameSearch2.Enter += tbSearch_Enter;
			tbNameSearch2.KeyUp += tbSearch_KeyUp;

			ttFilterPanel.AutoPopDelay = 30000;
			ttFilterPanel.InitialDelay = 100;
			ttFilterPanel.ReshowDelay = 100;
			ttFilterPanel.UseAnimation = false;
			ttFilterPanel.UseFading = false;

			ss.Items.AddRange(new ToolStripItem[] { tssl, tspb });
			ss.Location = new Point(0, 789);
			ss.Name = "ss";
			ss.Size = new Size(1484, 22);
			ss.TabIndex = 17;
			ss.Text = "statusStrip1";
			ss.Visible = false;

			tssl.Name = "tssl";
			tssl.Size = new Size(0, 17);

			tspb.Name = "tspb";
			tspb.Size = new Size(100, 16);
			tspb.Style = ProgressBarStyle.Marquee;
			tspb.Visible = false;

			timerTv.Interval = 500;
			timerTv.Tick += timerTv_Tick;

			tvTreeList.AllColumns.Add(olvColumn1);
			tvTreeList.AlternateRowBackColor = Color.FromArgb(242, 246, 251);
			tvTreeList.BorderStyle = BorderStyle.FixedSingle;
			tvTreeList.CheckBoxes = true;
			tvTreeList.Columns.AddRange(new ColumnHeader[] { olvColumn1 });
			tvTreeList.Dock = DockStyle.Fill;
			tvTreeList.HeaderStyle = ColumnHeaderStyle.None;
			tvTreeList.HideSelection = false;
			tvTreeList.HierarchicalCheckboxes = true;
			tvTreeList.LabelWrap = false;
			tvTreeList.Location = new Point(0, 0);
			tvTreeList.MultiSelect = false;
			tvTreeList.Name = "tvTreeList";
			tvTreeList.OwnerDraw = true;
			tvTreeList.ShowGroups = false;
			tvTreeList.ShowImagesOnSubItems = true;
			tvTreeList.Size = new Size(451, 252);
			tvTreeList.TabIndex = 22;
			tvTreeList.UnfocusedHighlightBackgroundColor = SystemColors.Highlight;
			tvTreeList.UnfocusedHighlightForegroundColor = Color.White;
			tvTreeList.UseAlternatingBackColors = true;
			tvTreeList.UseCompatibleStateImageBehavior = false;
			tvTreeList.View = View.Details;
			tvTreeList.VirtualMode = true;
			tvTreeList.Collapsed += tv_Collapsed;
			tvTreeList.ItemSelectionChanged += tv_ItemSelectionChanged;
			tvTreeList.SizeChanged += tv_SizeChanged;
			tvTreeList.Click += tvTreeList_Click;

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

			scLHS.BackColor = SystemColors.ControlLight;
			scLHS.Dock = DockStyle.Fill;
			scLHS.FixedPanel = FixedPanel.Panel2;
			scLHS.Location = new Point(0, 0);
			scLHS.Name = "scLHS";
			scLHS.Orientation = Orientation.Horizontal;
			scLHS.Panel1.BackColor = Color.FromArgb(204, 222, 243);
			scLHS.Panel1.Controls.Add(panelTopLeft);
			scLHS.Panel1MinSize = 100;
			scLHS.Panel2.BackColor = Color.FromArgb(204, 222, 243);
			scLHS.Panel2.Controls.Add(gbContents);
			scLHS.Panel2MinSize = 100;
			scLHS.Size = new Size(451, 659);
			scLHS.SplitterDistance = 252;
			scLHS.SplitterWidth = 6;
			scLHS.TabIndex = 26;

			panelTopLeft.Controls.Add(tvTreeList);
			panelTopLeft.Dock = DockStyle.Fill;
			panelTopLeft.Location = new Point(0, 0);
			panelTopLeft.Name = "panelTopLeft";
			panelTopLeft.Size = new Size(451, 252);
			panelTopLeft.TabIndex = 23;

			scMain.BackColor = SystemColors.ControlLight;
			scMain.Dock = DockStyle.Fill;
			scMain.Location = new Point(0, 0);
			scMain.Name = "scMain";
			scMain.Panel1.Controls.Add(scLHS);
			scMain.Panel1MinSize = 0;
			scMain.Panel2.BackColor = Color.FromArgb(204, 222, 243);
			scMain.Panel2.Controls.Add(gbFilters);
			scMain.Panel2MinSize = 0;
			scMain.Size = new Size(1127, 659);
			scMain.SplitterDistance = 451;
			scMain.SplitterWidth = 6;
			scMain.TabIndex = 27;

			timerTv2.Interval = 300;
			timerTv2.Tick += timerTv2_Tick;

			lvSelectedAssets.Alignment = ListViewAlignment.Left;
			lvSelectedAssets.AllColumns.Add(lv2Code);
			lvSelectedAssets.AllColumns.Add(lv2Name);
			lvSelectedAssets.AlternateRowBackColor = Color.FromArgb(242, 246, 251);
			lvSelectedAssets.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			lvSelectedAssets.BorderStyle = BorderStyle.FixedSingle;
			lvSelectedAssets.Columns.AddRange(new ColumnHeader[] { lv2Code, lv2Name });
			lvSelectedAssets.CopySelectionOnControlC = false;
			lvSelectedAssets.CopySelectionOnControlCUsesDragSource = false;
			lvSelectedAssets.Cursor = Cursors.Default;
			lvSelectedAssets.FullRowSelect = true;
			lvSelectedAssets.Location = new Point(3, 27);
			lvSelectedAssets.Name = "lvSelectedAssets";
			lvSelectedAssets.SelectAllOnControlA = false;
			lvSelectedAssets.SelectColumnsMenuStaysOpen = false;
			lvSelectedAssets.SelectColumnsOnRightClick = false;
			lvSelectedAssets.SelectColumnsOnRightClickBehaviour = ObjectListView.ColumnSelectBehaviour.None;
			lvSelectedAssets.ShowGroups = false;
			lvSelectedAssets.ShowImagesOnSubItems = true;
			lvSelectedAssets.ShowItemToolTips = true;
			lvSelectedAssets.Size = new Size(439, 353);
			lvSelectedAssets.TabIndex = 8;
			lvSelectedAssets.Tag = "2";
			lvSelectedAssets.UseAlternatingBackColors = true;
			lvSelectedAssets.UseCellFormatEvents = true;
			lvSelectedAssets.UseCompatibleStateImageBehavior = false;
			lvSelectedAssets.UseFilterIndicator = true;
			lvSelectedAssets.UseFiltering = true;
			lvSelectedAssets.View = View.Details;
			lvSelectedAssets.VirtualMode = true;
			lvSelectedAssets.CellClick += lv_CellClick;
			lvSelectedAssets.CellToolTipShowing += lv_CellToolTipShowing;
			lvSelectedAssets.FormatCell += lv_FormatCell;
			lvSelectedAssets.HeaderCheckBoxChanging += lv2_HeaderCheckBoxChanging;
			lvSelectedAssets.HeaderToolTipShowing += lv_HeaderToolTipShowing;
			lvSelectedAssets.SelectionChanged += lv2_SelectionChanged;
			lvSelectedAssets.ItemSelectionChanged += lv2_ItemSelectionChanged;
			lvSelectedAssets.SizeChanged += lv_SizeChanged;
			lvSelectedAssets.Click += lvSelectedAssets_Click;
			lvSelectedAssets.Enter += lv2_Enter;

			lv2Code.AspectName = "Code";
			lv2Code.HeaderCheckBox = true;
			lv2Code.HeaderCheckBoxUpdatesRowCheckBoxes = false;
			lv2Code.Text = "Ticker";
			lv2Code.Width = 79;

			lv2Name.AspectName = "Name";
			lv2Name.HeaderCheckBoxUpdatesRowCheckBoxes = false;
			lv2Name.Text = "Security Name";
			lv2Name.Width = 277;

			AutoScaleDimensions = new SizeF(96f, 96f);
			AutoScaleMode = AutoScaleMode.Dpi;
			BackColor = Color.FromArgb(207, 221, 238);
			ClientSize = new Size(1127, 659);
			Controls.Add(scMain);
			Controls.Add(ss);
			DoubleBuffered = true;
			Icon = (Icon)resources.GetObject("$this.Icon");
			MinimizeBox = false;
			Name = "FormWLSelector";
			SizeGripStyle = SizeGripStyle.Show;
			StartPosition = FormStartPosition.CenterScreen;
			Text = "Watchlist";
			FormClosing += FormWLSelector_FormClosing;
			Leave += FormWLSelector_Leave;
			Resize += FormWLSelector_Resize;

			gbFilters.ResumeLayout(false);
			cmsTv.ResumeLayout(false);
			gbContents.ResumeLayout(false);
			panelContentListOnly.ResumeLayout(false);
			panelContentListOnly.PerformLayout();
			ss.ResumeLayout(false);
			ss.PerformLayout();
			((ISupportInitialize)tvTreeList).EndInit();
			scLHS.Panel1.ResumeLayout(false);
			scLHS.Panel2.ResumeLayout(false);
			((ISupportInitialize)scLHS).EndInit();
			scLHS.ResumeLayout(false);
			panelTopLeft.ResumeLayout(false);
			scMain.Panel1.ResumeLayout(false);
			scMain.Panel2.ResumeLayout(false);
			((ISupportInitialize)scMain).EndInit();
			scMain.ResumeLayout(false);
			((ISupportInitialize)lvSelectedAssets).EndInit();
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
