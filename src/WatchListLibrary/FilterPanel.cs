/*
 * Builds the Windows Forms filter area of a watch-list navigator, turns the user's filter button
 * choices into an SQL query, and decides which filter tabs are visible. FilterPanel rebuilds a
 * vertical stack of FilterGroupBox controls for the selected tab, one per filter group, each
 * holding FilterCheckBox or FilterGroupRadioButton buttons. All of these read and write the shared
 * filter state held on the GlobalsForNavtreeStuff object, so a button click changes that state
 * directly before the refreshTabs callback is called. BuildQuery later reads the same state to
 * assemble a SELECT over asset ids plus the list of usable databases. DrawingControl brackets each
 * rebuild so the panel repaints once instead of once per control.
 */
using EllaRel.DataAccess;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace EllaRel.WatchListLibrary
{
    /// <summary>
    /// Panel that hosts the filter group boxes for the current tab, relayouts them on demand and
    /// handles their button events.
    /// </summary>
    internal class FilterPanel : Panel
    {
        public delegate void PopulateHandler();
        public delegate void RefreshTabsHandler(TabPage tp, bool resetDelisted);

        /// <summary>
        /// Shared navigator state: watch list, filter groups, filters, tooltip component and button
        /// colours.
        /// </summary>
        private GlobalsForNavtreeStuff g;
        private PopulateHandler populate;
        /// <summary>
        /// Called after any filter button changes, with this panel's parent tab page.
        /// </summary>
        private RefreshTabsHandler refreshTabs;

        /// <summary>
        /// Its selected tab's text chooses which filter groups are laid out.
        /// </summary>
        private TabControlEx tc;
        private GroupBox gbFilters;

        /// <summary>
        /// One-shot timer used by Redraw to delay a relayout by 50 ms.
        /// </summary>
        private System.Windows.Forms.Timer timerRedraw;

        public FilterPanel(GlobalsForNavtreeStuff g, PopulateHandler populate, RefreshTabsHandler refreshTabs, TabControlEx tc, GroupBox gbFilters)
        {
            this.g = g;
            this.populate = populate;
            this.refreshTabs = refreshTabs;
            // The title is moved onto a separate centred label before the custom paint handler is
            // attached, so the group box itself paints an empty title.
            CenterGroupBoxTitle(gbFilters, "Filters");
            this.gbFilters = gbFilters;
            this.gbFilters.Paint += new PaintEventHandler(PaintBorderlessGroupBox);
            this.tc = tc;

            this.AutoScroll = false;
            this.AutoSize = true;
            this.HorizontalScroll.Enabled = false;
            this.HorizontalScroll.Visible = false;
            this.VerticalScroll.Enabled = false;
            this.VerticalScroll.Visible = false;
            this.DoubleBuffered = true;
            this.Dock = DockStyle.Fill;
            this.BorderStyle = BorderStyle.None;
            // Same colour as each FilterGroupBox gets in adjustControls, so boxes blend into the
            // panel.
            this.BackColor = Color.FromArgb(204, 222, 243); 

            this.MouseEnter += new EventHandler(panel_MouseEnter);

            this.timerRedraw = new System.Windows.Forms.Timer();
            this.timerRedraw.Enabled = false;
            this.timerRedraw.Interval = 50;
            this.timerRedraw.Tick += new EventHandler(TimerRedraw_Tick);
        }

        /// <summary>
        /// Paints the group box without its frame by clearing it to the parent's colour and drawing
        /// its text at the top-left corner; the box must have a parent.
        /// </summary>
        private void PaintBorderlessGroupBox(Object sender, PaintEventArgs p)
        {
            GroupBox box = (GroupBox)sender;
            p.Graphics.Clear(box.Parent.BackColor);
            p.Graphics.DrawString(box.Text, box.Font, Brushes.Black, 0, 0);
        }

        /// <summary>
        /// Adds a 9 pt label to the group box's parent, centred on the box's width and 2 px below
        /// its top, then blanks the box's own text. Example: box width 200 and label width 50 give
        /// Left = 75.
        /// </summary>
        private void CenterGroupBoxTitle(GroupBox groupbox, string text)
        {
            Label label = new Label(); label.Text = text; label.AutoSize = true; label.BackColor = Color.Transparent; label.Font = new Font("Microsoft Sans Serif", 9.0F, FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0))); groupbox.Text = ""; label.Refresh();
            label.Left = (groupbox.Width - label.Width) / 2; label.Top = groupbox.Top + 2; label.FlatStyle = FlatStyle.Flat; label.Parent = groupbox.Parent; label.Refresh(); label.BringToFront();
        }

        private void TimerRedraw_Tick(object sender, EventArgs e)
        {
            // Disabled first so a tick relayouts only once per Redraw call.
            timerRedraw.Enabled = false;
            adjustControls();            
        }

        /// <summary>
        /// Sets ShowTab on each page from getTabPageStatus, then applies the two-tab rule: when
        /// exactly two pages qualify, the first of them is hidden, leaving a single visible tab.
        /// </summary>
        public void SetTabPagesVisibilityStatus(ref FilterTabPageList tpList)
        {
            List<FilterTabPage> activePages = new List<FilterTabPage>();

            foreach(FilterTabPage tp in tpList)
            {
                bool show = getTabPageStatus(tp.TabGrpID);
                tp.ShowTab = show;
                if(show)
                {
                    activePages.Add(tp);
                }
            }
            
            // With the list order FilterTabPageList builds, the first qualifying page is the "All"
            // tab whenever it qualifies, so "All" plus one group tab collapses to just the group
            // tab.
            if(activePages.Count == 2)
            {
                activePages[0].ShowTab = false;
            }
        }

        /// <summary>
        /// Shows only the tab titled "All"; the two-tab rule below is kept in step with
        /// SetTabPagesVisibilityStatus.
        /// </summary>
        public void SetTabPagesVisibilityStatusALL(ref FilterTabPageList tpList)
        {
            // Same flow as SetTabPagesVisibilityStatus, but a page qualifies only by an exact,
            // case-sensitive "All" title.
            List<FilterTabPage> activePages = new List<FilterTabPage>();

            foreach (FilterTabPage tp in tpList)
            {
                bool show = false;
                if (tp.Text.Equals("All")) show = true;
                tp.ShowTab = show;
                if (show)
                {
                    activePages.Add(tp);
                }
            }

            if (activePages.Count == 2)
            {
                activePages[0].ShowTab = false;
            }
        }


        /// <summary>
        /// True when at least one filter group on this tab includes the selected navigator item and
        /// is shown on tab pages. An id of 0, the "All" tab's id, matches every group.
        /// </summary>
        private bool getTabPageStatus(int tgID)
        {
            var count = 0;

            foreach (NavTreeFilterGroup fg in g.WatchList.FilterGrpList.Values)
            {
                if(tgID == 0 || fg.TabGrpID == tgID)
                {
                    if (fg.IncludedNavids.Contains(g.WatchList.NavidSelected) && fg.ShowGroupOnThisTabPage)
                    {
                        count++;
                    }
                }
                                 
            }
            return count > 0;
        }

        /// <summary>
        /// Relayouts immediately, unlike Redraw which waits for the timer.
        /// </summary>
        public void RenderPanel()
        {
            adjustControls();
        }

        /// <summary>
        /// Rebuilds every group box for the selected tab and stacks them vertically; tooltips are
        /// cleared first because each new button registers its own.
        /// </summary>
        private void adjustControls()
        {
            try
            {

                // clear all existing tooltips first
                g.TT.RemoveAll();
                g.FilterPanelWidth = this.ClientSize.Width;
                
                // Both controls are suspended here and resumed on the normal and the exception
                // path, so neither is left unable to repaint.
                DrawingControl.SuspendDrawing(gbFilters);
                DrawingControl.SuspendDrawing(this);

                List<FilterGroupBox> gbList = new List<FilterGroupBox>();

                // With no selected tab the text stays empty, which only matches groups whose
                // TabGroup is empty.
                string tabText = "";
                if (this.tc.SelectedTab != null)
                {
                    tabText = this.tc.SelectedTab.Text;
                }

                foreach (NavTreeFilterGroup fg in g.WatchList.FilterGrpList.Values)
                {
                    if (fg.ShowGroupOnThisTabPage)
                    {
                        // The "All" tab lists every displayed group; any other tab needs an exact
                        // match between the group's TabGroup and the tab's text.
                        if ((tabText.Equals("All")) || (fg.TabGroup.Equals(tabText)))
                        {                            
                            gbList.Add(new FilterGroupBox(g, fg.FilterGroupID, new EventHandler(cb_CheckedChanged), new EventHandler(rb_Clicked), new EventHandler(rb_CheckChanged)));
                        }                        
                    }
                }

                // The children are copied out before Clear so the old group boxes can be disposed
                // afterwards; Clear alone only detaches them.
                List<Control> old = this.Controls.Cast<Control>().ToList();
                this.Controls.Clear();
                old.ForEach(c => c.Dispose());

                foreach (FilterGroupBox gb in gbList)
                {
                    gb.BackColor = Color.FromArgb(204, 222, 243);
                    this.Controls.Add(gb);
                }

                var start = 0;

                // Every child is a FilterGroupBox here because Controls was just refilled from
                // gbList. Each box is sized to the panel width and placed 5 px from the left edge;
                // the next box starts 5 px below its bottom. Example: a first box 60 px high sits
                // at y 0, so the second starts at y 65.
                foreach (Control c in this.Controls)
                {
                    ((FilterGroupBox)c).RefreshSize(this.ClientSize.Width);
                    c.Location = new Point(5, start);
                    start = c.Bottom + 5;
                }

                DrawingControl.ResumeDrawing(gbFilters);
                DrawingControl.ResumeDrawing(this);
            }
            catch (Exception e)
            {
                // Layout errors are written to the console and swallowed, so a failed rebuild
                // leaves the panel empty or partly filled rather than throwing to the caller.
                Console.WriteLine("adjustControls() exception");
                Console.WriteLine(e.ToString());
                DrawingControl.ResumeDrawing(gbFilters);
                DrawingControl.ResumeDrawing(this);
            }
        }

        /// <summary>
        /// Builds "SELECT a1.assetid FROM ... WHERE ...;" for the selected navigator item from its
        /// own tables and condition plus every restricting filter group, each group's checked
        /// filters ORed and all conditions ANDed. If the item isn't in NavTreeList both outputs are
        /// null; if some shown group has no checked filter, qs is empty and the database list stays
        /// empty.
        /// </summary>
        public void BuildQuery(out string qs, out List<Database> validDbList)
        {
            qs = null;
            validDbList = null;

            // Returning here leaves qs null, which callers can tell apart from the empty string
            // produced when a group rules out every record.
            if (!g.WatchList.NavTreeList.ContainsKey(g.WatchList.NavidSelected)) return;

            qs = "";
            validDbList = new List<Database>();
            NavTreeItem nti = g.WatchList.NavTreeList[g.WatchList.NavidSelected];

            // handle special case where none of the filters in a CheckBox group are checked...
            // this condition should never happen with RadioButton groups ( one must always be checked )
            // if this condition exists, we won't return any records regardless of selections...
            bool ret = true;

            // assemble list of where clauses from set of filter groups, as appropriate
            List<string> tables = new List<string>();
            // Base table under alias a1; the select list always names a1.assetid.
            tables.Add("asset a1");

            // The WHERE list starts with a bit test of a1.pcode against APIHelper.LastUpdate, so
            // it is never empty when the clauses are joined at the end.
            List<string> where = new List<string>();
            where.Add(string.Format("(a1.pcode&{0}>0)", APIHelper.LastUpdate));

            // add tables/where clause from NavTreeItem
            if (nti.Tables.Length > 0)
            {
                // Table names are deduplicated by exact string, without trimming, so "x" and " x"
                // would both be kept.
                var nt = nti.Tables.Split(',');
                foreach(var t in nt)
                {
                    if (!tables.Contains(t))
                    {
                        tables.Add(t);
                    }
                }
            }

            // The item's own condition is wrapped in parentheses so it ANDs cleanly with the other
            // clauses.
            if (nti.TablesWhere.Length > 0)
                where.Add(string.Format("({0})", nti.TablesWhere));
                        

            // iterate over each FilterGroup to which the item belongs
            // we logically AND the outcome of each FilterGroup
            foreach (NavTreeFilterGroup fg in g.WatchList.FilterGrpList.Values)
            {
                // Once a group has made the result empty, the remaining groups are skipped.
                if (ret)
                {
                    // see if all the filter check boxes in the group are checked
                    // if so, we disregard this group
                    var restricts = true;
                    // A checkbox group with every filter checked selects everything, so it adds no
                    // clause.
                    if (fg.FilterGroupType == FilterGroupType.CheckBox)
                    {
                        if (allFiltersActive(fg.FilterGroupID))
                        {
                            restricts = false;
                        }
                    }

                    // we also disregard the SLD filter group ( radiobutton group ) if disabled            
                    if (fg.FilterGroupID == 13 && !fg.IsActiveFilterGroup)
                    {
                        restricts = false;
                    }

                    // Inactive groups never restrict, whatever their type.
                    if (!fg.IsActiveFilterGroup) restricts = false;
                    
                    // check if FilterGroup has been "turned off" to display buttons in FilterPanel
                    // this is done to implement the special case of the SLD filter group

                    // combine all filter check boxes with OR
                    if (fg.ShowGroupOnThisTabPage)
                    {
                        // Only groups shown as buttons on tab pages add where clauses here.
                        if (restricts)
                        {
                            // Conditions of this group's checked filters, later ORed together into
                            // one clause.
                            List<string> fgWhere = new List<string>();
                            // get ids of all shown filters in group
                            List<long> shownFilters = g.WatchList.FilterList.GetShownFilters(fg.FilterGroupID);
                            // get ids of the filters that are checked
                            List<long> checkedFilters = shownFilters.FindAll(i => g.WatchList.FilterList[i].Checked == true);

                            // Example with 3 shown filters: 3 checked adds nothing, 0 checked
                            // empties the whole result, 2 checked adds those two conditions ORed.
                            if (checkedFilters.Count < shownFilters.Count)
                            {
                                if (checkedFilters.Count == 0)
                                    ret = false;
                                else
                                {
                                    foreach (long fId in checkedFilters)
                                    {
                                        int filterId = (int)fId;
                                        NavTreeFilter ntf = g.WatchList.FilterList[filterId];
                                        // A filter's comma-separated tables join the FROM list,
                                        // with empty entries skipped and duplicates dropped.
                                        if (ntf.Tables.Length > 0)
                                        {
                                            var nt = ntf.Tables.Split(',');
                                            foreach (var t in nt)
                                            {
                                                if (t.Length > 0)
                                                {
                                                    if (!tables.Contains(t))
                                                    {
                                                        tables.Add(t);
                                                    }
                                                }
                                            }
                                        }

                                        // The join condition is added once per distinct text, and
                                        // only when the filter's Tables has at least one non-empty
                                        // entry.
                                        if (ntf.JoinWhere.Length > 0)
                                        {                                       
                                            var nt = ntf.Tables.Split(',');                                           
                                            foreach (var t in nt)
                                            {
                                                if ((t.Length > 0) && (!where.Contains(ntf.JoinWhere)))
                                                    where.Add(string.Format("{0}", ntf.JoinWhere));
                                            }                                            
                                        }

                                        if (ntf.FilterWhere.Length > 0)
                                        {                                           
                                            fgWhere.Add(string.Format("{0}", ntf.FilterWhere));
                                        }
                                    }

                                    // Example: conditions "x=1" and "y=2" become "((x=1) OR
                                    // (y=2))".
                                    if (fgWhere.Count > 0)
                                    {
                                        StringBuilder sb = new StringBuilder();
                                        foreach (String s in fgWhere)
                                        {
                                            sb.Append(string.Format("({0}) OR ", s));
                                        }
                                        // Drops the trailing " OR ", which is 4 characters.
                                        sb.Length = sb.Length - 4;

                                        where.Add(string.Format("({0})", sb.ToString()));
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // finally, we AND our groups of where clauses to assemble
            // final query with respect to all these filters...
            if (ret)
            {
                // Tables always holds "asset a1", so trimming the last comma never cuts a name.
                StringBuilder fromList = new StringBuilder();
                foreach (string s in tables)
                { 
                    fromList.Append(s + ",");
                }

                fromList.Length -= 1;
                StringBuilder wc = new StringBuilder();
                foreach(string s in where)
                {
                    wc.Append(string.Format("{0}\r\nAND ", s));
                }
                // Drops the trailing "\r\nAND ", which is 6 characters.
                wc.Length -= 6;
                // Example: tables "asset a1,t2" and clauses A and B give "SELECT a1.assetid
                // \r\nFROM asset a1,t2 \r\nWHERE A\r\nAND B;".
                qs = "SELECT a1.assetid \r\nFROM {0} \r\nWHERE {1};";
                qs = string.Format(qs, fromList.ToString(), wc.ToString());

                validDbList = new List<Database>();

                // The item's Dbs value is a comma-separated list of Database enum names.
                var dbList = nti.Dbs.Split(',');
                foreach (var item in dbList)
                {
                    // Only exact, case-sensitive enum names pass, so Parse cannot throw here; a
                    // name that passes is kept only if Api.DBAvailable reports it available.
                    if (Enum.IsDefined(typeof(Database), item))
                    {
                        Database database = (Database)Enum.Parse(typeof(Database), item);
                        if (Api.DBAvailable(database))
                        {
                            validDbList.Add(database);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// True when every filter id of the group is checked in the shared filter list; a group
        /// with no filter ids also gives true.
        /// </summary>
        private bool allFiltersActive(long fgID)
        {
            bool ret = true;

            NavTreeFilterGroup ntfg = g.WatchList.FilterGrpList[fgID];
            foreach (long filterID in ntfg.FilterIDs)
            {
                if (!g.WatchList.FilterList[filterID].Checked)
                {
                    ret = false;
                }
            }

            return ret;
        }
                
        /// <summary>
        /// Starts the one-shot timer; several calls within 50 ms produce a single relayout on the
        /// next tick.
        /// </summary>
        public void Redraw()
        {
            timerRedraw.Enabled = true;
        }

        private void panel_MouseEnter(object sender, EventArgs e)
        {
            if (sender.GetType() == typeof(Panel))
            {
                ((Panel)sender).Focus();
            }
        }

        /// <summary>
        /// Handler for checkbox filter buttons: recolours the button, stores its state in the
        /// shared filter list and refreshes tabs while keeping the scroll position.
        /// </summary>
        private void cb_CheckedChanged(object sender, EventArgs e)
        {
            FilterCheckBox cb = sender as FilterCheckBox;
            if (cb != null)
            {
                DrawingControl.SuspendDrawing(gbFilters);

                // #1273 - Filter Buttons Jump Around
                // hold scroll position... when checkbox changes
                Point origPos = this.AutoScrollPosition;
                // AutoScrollPosition reads back negative offsets, so its Y is negated when the
                // saved position is restored after the refresh.
                this.VerticalScroll.Value = 0;

                Tools.SetBtnColor(sender, cb.Checked, this.g);
                g.WatchList.FilterList[cb.FilterID].Checked = cb.Checked;
                // The panel's parent must be a TabPage, otherwise this cast throws.
                refreshTabs((TabPage)this.Parent, false);

                // #1273 - Filter Buttons Jump Around
                // revert to original position of controls...           
                this.AutoScrollPosition = new Point(origPos.X, -origPos.Y);
                DrawingControl.ResumeDrawing(gbFilters);
            }
        }

        /// <summary>
        /// Handler for radio filter buttons: makes the clicked filter the only checked one in its
        /// group within the shared filter list, then refreshes tabs.
        /// </summary>
        private void rb_Clicked(object sender, EventArgs e)
        {            
            FilterGroupRadioButton rb = sender as FilterGroupRadioButton;
            if (rb != null)
            {                
                DrawingControl.SuspendDrawing(gbFilters);

                // hold scroll position... when a radio button is changed
                Point origPos = this.AutoScrollPosition;
                this.VerticalScroll.Value = 0;

                
                NavTreeFilter ntf = g.WatchList.FilterList[rb.FilterID];
                // Every filter of the group is unchecked first so exactly one stays checked after
                // the clicked filter is set.
                foreach (long ID in g.WatchList.FilterGrpList[ntf.FilterGroupID].FilterIDs)
                {
                    g.WatchList.FilterList[ID].Checked = false;
                }
                ntf.Checked = true;

                refreshTabs((TabPage)this.Parent, false);

                // revert to original position of controls...
                this.AutoScrollPosition = new Point(origPos.X, -origPos.Y);
                DrawingControl.ResumeDrawing(gbFilters);
            }
        }

        /// <summary>
        /// Recolours a radio button for its checked state; the radio button constructor also calls
        /// it directly, with null event args, to set the initial colour.
        /// </summary>
        private void rb_CheckChanged(object sender, EventArgs e)
        {
            FilterGroupRadioButton rb = ((FilterGroupRadioButton)sender);
            if (rb != null)
            {
                Tools.SetBtnColor(sender, rb.Checked, this.g);
            }
        }
    }

    /// <summary>
    /// Group box for one filter group: a flow panel of checkbox or radio buttons built from the
    /// group's active filter ids.
    /// </summary>
    internal class FilterGroupBox : GroupBox
    {
        public List<int> IncludedNavIds;
        public long FilterGroupID = -1;
        /// <summary>
        /// Number of buttons created by the constructor.
        /// </summary>
        public int BtnCount;

        private GlobalsForNavtreeStuff g;
        private FlowLayoutPanel flp;

        /// <summary>
        /// Reads the group from the shared filter group list by id and creates a button for each of
        /// its active filters, wiring the handlers FilterPanel supplies.
        /// </summary>
        public FilterGroupBox(GlobalsForNavtreeStuff g, long fgID, EventHandler checkBoxCheckedChanged, EventHandler radioClicked, EventHandler radioCheckedChanged)
        {
            this.DoubleBuffered = true;
            this.Paint += new PaintEventHandler(PaintBorderlessGroupBox);
            this.FlatStyle = FlatStyle.Flat;            
            NavTreeFilterGroup fg = g.WatchList.FilterGrpList[fgID];
            this.Name = fg.FilterGroupName;
            this.Text = this.Name;
            this.g = g;
            this.IncludedNavIds = fg.IncludedNavids;
            this.FilterGroupID = fg.FilterGroupID;
            // Flow panel filling the box, wrapping buttons left to right with scrolling turned
            // off, so RefreshSize sizes the box from its preferred size.
            this.flp = new FlowLayoutPanel();
            this.flp.Parent = this;
            ControlExtensions.DoubleBuffered(this.flp, true);
            this.flp.WrapContents = true;
            this.flp.AutoScroll = false;
            this.flp.HorizontalScroll.Enabled = false;
            this.flp.HorizontalScroll.Visible = false;
            this.flp.VerticalScroll.Enabled = false;
            this.flp.VerticalScroll.Visible = false;
            this.flp.AutoSize = true;
            this.flp.FlowDirection = FlowDirection.LeftToRight;
            this.flp.Dock = DockStyle.Fill;
            // Right-clicks on the flow panel widen the box.
            this.flp.MouseClick += new MouseEventHandler(FilterGroupBox_MouseClick);

            var end = fg.ActiveFilterIDs.Count;
            for (var i = 0; i < end; i++)
            {
                NavTreeFilter ntf = g.WatchList.FilterList[fg.ActiveFilterIDs[i]];
                // The group type decides the button kind; every non-CheckBox group gets radio
                // buttons.
                if (fg.FilterGroupType == FilterGroupType.CheckBox)
                {
                    FilterCheckBox cb = new FilterCheckBox(g, ntf, checkBoxCheckedChanged);
                    cb.Parent = this.flp;
                    g.TT.SetToolTip(cb, ntf.FilterDesc);
                }
                else
                {
                    FilterGroupRadioButton rb = new FilterGroupRadioButton(g, ntf, radioClicked, radioCheckedChanged);
                    rb.Parent = this.flp;
                    g.TT.SetToolTip(rb, ntf.FilterDesc);
                }
                this.BtnCount++;
            }

            if (fg.FilterGroupType == FilterGroupType.RadioButton)
            {
                // Counts checked radio buttons before anything is changed, so both tests below use
                // the state read from the filter list.
                var count = 0;
                foreach (var c in this.flp.Controls)
                {
                    if (c.GetType() == typeof(FilterGroupRadioButton))
                    {
                        var radioButton = c as FilterGroupRadioButton;
                        if (radioButton.Checked)
                            count++;
                    }
                }

                // if there is only 1 button then must set it
                if (BtnCount == 1)
                {
                    ((FilterGroupRadioButton)this.flp.Controls[0]).Checked = true;
                }

                // there is more than 1 button here therefore if there are any buttons existing and
                // none are checked then set a default, or if there are more than 1 button 
                // and more than 1 is checked then re-set them to the correct default..
                if ((this.BtnCount > 0 && count == 0) || (this.BtnCount > 1 && count > 1))
                {
                    //set the default button..
                    foreach (var c in this.flp.Controls)
                    {
                        if (c.GetType() == typeof(FilterGroupRadioButton))
                        {
                            var radioButton = c as FilterGroupRadioButton;
                            if (radioButton.FilterID == fg.DefaultFilterId)
                            {
                                radioButton.Checked = true;
                            }
                            else
                            {
                                radioButton.Checked = false;
                            }

                            // The shared filter list is updated too, so BuildQuery sees the same
                            // selection the buttons show.
                            g.WatchList.FilterList[radioButton.FilterID].Checked = radioButton.Checked;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sizes the box from the flow panel's preferred size for the given width, plus 25 px
        /// padding each way, and never narrower than the title needs.
        /// </summary>
        public void RefreshSize(int width)
        {
            Size s = this.flp.GetPreferredSize(new Size(width, 300));
            this.Width = s.Width + 25;

            SizeF size;
            using (Bitmap b = new Bitmap(1, 1))
            using (Graphics g = Graphics.FromImage(b))
            {
                size = g.MeasureString(this.Text, this.Font);
            }

            // Example: a title measuring 100 px gives minWidth 135; a box narrower than that
            // becomes 160 px wide.
            var minWidth = (int)(size.Width * 1.35f);
            if (this.Width < minWidth)
            {
                this.Width = minWidth + 25;
            }

            this.Height = s.Height + 25;
        }

        /// <summary>
        /// A right-click adds 10 px to the width; the next RefreshSize recomputes it.
        /// </summary>
        private void FilterGroupBox_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                Width += 10;
            }
        }

        private void PaintBorderlessGroupBox(Object sender, PaintEventArgs p)
        {
            GroupBox box = (GroupBox)sender;
            // Mono still paints a box that adjustControls has removed from the panel (Windows parks it unseen).
            if (box.Parent == null) return;
            p.Graphics.Clear(box.Parent.BackColor);
            p.Graphics.DrawString(box.Text, box.Font, Brushes.Black, 0, 0);
        }
    }

    /// <summary>
    /// Toggle-style checkbox button for one filter, coloured by Tools.SetBtnColor.
    /// </summary>
    internal class FilterCheckBox : CheckBox
    {
        private GlobalsForNavtreeStuff g;
        public long FilterID;

        public FilterCheckBox(GlobalsForNavtreeStuff g, NavTreeFilter filter, EventHandler checkedChanged)
        {
            this.FlatStyle = FlatStyle.Flat;
            this.FlatAppearance.BorderSize = 0;
            this.FlatAppearance.BorderColor = Color.Gray;
            this.g = g;
            this.Name = filter.FilterName;
            this.Text = this.Name;
            this.FilterID = filter.FilterID;
            this.Appearance = Appearance.Button;
            this.AutoSize = true;
            this.Font = new Font(FontFamily.GenericSansSerif, 9, FontStyle.Regular);
            // Checked is set before the CheckedChanged handler is attached, so the initial state
            // doesn't raise it.
            this.Checked = filter.Checked;
            Tools.SetBtnColor(this, this.Checked, this.g);
            this.TextAlign = ContentAlignment.MiddleCenter;

            this.CheckedChanged += checkedChanged;

            // Hover shows a 1 px border, white on a checked button and black on an unchecked one;
            // leaving hides it again.
            this.MouseHover += (s, e) =>
            {
                this.FlatAppearance.BorderSize = 1;
                if(this.Checked)
                {
                    this.FlatAppearance.BorderColor = Color.White;
                }
                else
                {
                    this.FlatAppearance.BorderColor = Color.Black;
                }
            };

            this.MouseLeave += (s, e) =>
            {
                this.FlatAppearance.BorderSize = 0;
            };
        }
    }

    /// <summary>
    /// Toggle-style radio button for one filter in a radio group.
    /// </summary>
    internal class FilterGroupRadioButton : RadioButton
    {
        private GlobalsForNavtreeStuff g;
        public long FilterID;
        public long FilterGroupID;

        public FilterGroupRadioButton(GlobalsForNavtreeStuff g, NavTreeFilter filter, EventHandler click, EventHandler chkChanged)
        {
            this.FlatStyle = FlatStyle.Flat;
            this.FlatAppearance.BorderSize = 0;
            this.g = g;
            this.Name = filter.FilterName;
            this.Text = this.Name;
            this.FilterID = filter.FilterID;
            this.FilterGroupID = filter.FilterGroupID;
            this.Appearance = Appearance.Button;
            this.AutoSize = true;
            this.Font = new Font(FontFamily.GenericSansSerif, 9, FontStyle.Regular);
            this.Checked = filter.Checked;
            // The colour handler is run once by hand because it is only subscribed at the end of
            // the constructor.
            chkChanged(this, null);

            this.Height = 30;
            this.Width = 800;
            this.TextAlign = ContentAlignment.MiddleCenter;

            this.MouseHover += (s, e) =>
            {
                this.FlatAppearance.BorderSize = 1;
                if (this.Checked)
                {
                    this.FlatAppearance.BorderColor = Color.White;
                }
                else
                {
                    this.FlatAppearance.BorderColor = Color.Black;
                }
            };

            this.MouseLeave += (s, e) =>
            {
                this.FlatAppearance.BorderSize = 0;
            };

            // Both handlers are attached last, so setting the initial Checked state raises
            // neither.
            this.Click += click;
            this.CheckedChanged += chkChanged;
        }
    }

    /// <summary>
    /// Tab page for one filter tab group, carrying its id, visibility flag and sort order.
    /// </summary>
    internal class FilterTabPage : TabPage
    {
        /// <summary>
        /// Gets or sets a Data Group's ID, this is most likely the database id from processdb.
        /// </summary>
        public int TabGrpID { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether the tab should be shown or not.
        /// </summary>
        public bool ShowTab { get; set; }
        public int PrintOrder { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="FilterTabPage"/> class.
        /// </summary>
        /// <param name="id">The ID for this tab, Typically this is the ID from processdb.</param>
        /// <param name="text">The display name of the tab.</param>
        /// <param name="po">The sort order for filter tabs</param>
        public FilterTabPage(int id, string text, int po)
        {
            this.Text = text;
            this.TabGrpID = id;
            // Name is "tp" followed by the id, e.g. "tp5".
            this.Name = "tp" + id;
            this.PrintOrder = po;
            this.ShowTab = false;
            this.Tag = id; // this is required
        }
    }

    /// <summary>
    /// Object for handling the list of Filter Tab Pages.
    /// </summary>
    internal class FilterTabPageList : List<FilterTabPage>
    {
        /// <summary>
        /// Order: "All" with id 0 first, then the tab groups returned by Api.GetFilterTabGroupList,
        /// then "Active" with id 999.
        /// </summary>
        public FilterTabPageList(GlobalsForNavtreeStuff g)
        {
            add(0, "All", 0);
            foreach (Api.TabGrpInfo inf in Api.GetFilterTabGroupList())
            {
                add(inf.TabGrpID, inf.TabGrpName, inf.PrintOrder);
            }

            add(999, "Active", 999);
        }

        private void add(int id, string text,int po)
        {
            Add(new FilterTabPage(id, text, po));
        }

        /// <summary>
        /// Gets the number of visible tabs.
        /// </summary>
        public int ActiveTabs
        {
            // Counts pages with ShowTab set.
            get
            {
                var count = 0;
                foreach (var tabPage in this)
                {
                    if (tabPage.ShowTab)
                    {
                        count++;
                    }
                }

                return count;
            }
        }

        /// <summary>
        /// A page counts as active only when it is in this list and marked shown; null gives false.
        /// </summary>
        public bool IsActive(TabPage tp)
        {
            if (tp == null)
            {
                return false;
            }

            // Any non-null argument must be a FilterTabPage, otherwise this cast throws. IndexOf
            // compares references.
            var tp2 = (FilterTabPage)tp;
            var i = IndexOf(tp2);
            if (i < 0)
            {
                return false;
            }

            return this[i].ShowTab;
        }
    }

    /// <summary>
    /// Turns window repainting off and back on with the Win32 WM_SETREDRAW message; calls must be
    /// paired.
    /// </summary>
    internal class DrawingControl
    {
        const int WM_SETREDRAW = 11;

        [DllImport("user32.dll")]
        public static extern int SendMessage(IntPtr hWnd, Int32 wMsg, bool wParam, Int32 lParam);

        public static void SuspendDrawing(Control parent)
        {
            if (parent != null)
            {
                // Reading Handle creates the window handle if the control has none yet.
                SendMessage(parent.Handle, WM_SETREDRAW, false, 0);
            }
        }

        public static void ResumeDrawing(Control parent)
        {
            if (parent != null)
            {
                SendMessage(parent.Handle, WM_SETREDRAW, true, 0);
                // Forces a repaint, since re-enabling redraw alone shows nothing of what changed
                // while suspended.
                parent.Refresh();
            }
        }
    }

    static class Tools
    {
        /// <summary>
        /// Checked buttons get the global fore and back colours swapped; unchecked buttons use them
        /// as given with a GhostWhite hover colour.
        /// </summary>
        public static void SetBtnColor(object sender, bool isChecked, GlobalsForNavtreeStuff g)
        {
            // The sender must be a ButtonBase or null; any other type makes the cast throw.
            var btn = (ButtonBase)sender;
            if (btn != null)
            {
                if (isChecked)
                {
                    btn.ForeColor = g.BtnBackColor;
                    btn.BackColor = g.BtnForeColor;
                    btn.FlatAppearance.CheckedBackColor = g.BtnForeColor;
                    btn.FlatAppearance.MouseOverBackColor = g.CheckBackColorMouseOver;
                }
                else
                {
                    btn.ForeColor = g.BtnForeColor;
                    btn.BackColor = g.BtnBackColor;
                    btn.FlatAppearance.CheckedBackColor = g.BtnForeColor;
                    btn.FlatAppearance.MouseOverBackColor = Color.GhostWhite;
                }
            }
        }
    }
}
