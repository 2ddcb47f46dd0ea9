/*
 * Runs a fixed-size dialog for building or editing a combined watchlist: the user marks each
 * component watchlist as included or excluded, picks union or intersection, and, when creating,
 * types a new name. The constructor fills the grid and tags each row by which watchlist file
 * exists under Api.WatchlistPath. It then clears inPageLoad so later grid edits and radio changes
 * can recompute the constituent count. Each recompute copies every grid row into
 * CombinedWatchLists and hands that list to a scratch Watchlist, which supplies ConstituentCount.
 * On OK, the name, rows and combine method are copied into SelectedName, CombinedWatchLists and
 * CombineType for the caller to read once DialogResult is OK.
 */
using EllaRel.DataAccess;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace EllaRel.WatchListLibrary
{
    internal class FormWatchListCombineEdit : Form
    {
        /// <summary>
        /// Names the typed name is compared against, ignoring case, to reject duplicates in create
        /// mode.
        /// </summary>
        private List<string> allExistingWatchLists;
        /// <summary>
        /// Scratch watchlist with a fresh GUID-based .wls name, used here only to count
        /// constituents for the current grid state.
        /// </summary>
        private Watchlist fakeWorkingWatchlist;
        /// <summary>
        /// True while the constructor sets the radio buttons and fills the grid, so
        /// refreshConstituentCount and setupCorrectOKButtonState return early instead of reacting
        /// to those setup changes.
        /// </summary>
        private bool inPageLoad;
        /// <summary>
        /// Holds every grid row, included or excluded; it is rebuilt on each refresh and again on
        /// save.
        /// </summary>
        private List<WatchListCombineItem> combinedWatchLists;
        private WatchListCombineType combineType;
        private string selectedName;
        private bool doEdit;
        private IContainer components;
        private GroupBox gbFileName;
        private Label lblWlName;
        private TextBox tbWatchlistName;
        private Button btnOK;
        private Button btnCancel;
        private DataGridView dataGridView1;
        private Label labelCombineIncludeByTheir;
        private RadioButton rdoUnion;
        private RadioButton rdoIntersection;
        private Label label2;
        private Label lblNumConstituents;
        private DataGridViewTextBoxColumn colWLName;
        private DataGridViewTextBoxColumn WLType;
        private DataGridViewComboBoxColumn colIncluded;
        private Panel panel1;

        public string SelectedName
        {
            get
            {
                return this.selectedName;
            }
            set
            {
                this.selectedName = value;
            }
        }

        public List<WatchListCombineItem> CombinedWatchLists
        {
            get
            {
                return this.combinedWatchLists;
            }
            set
            {
                this.combinedWatchLists = value;
            }
        }

        public WatchListCombineType CombineType
        {
            get
            {
                return this.combineType;
            }
        }

        public bool DoEdit
        {
            get
            {
                return this.doEdit;
            }
            set
            {
                // doEdit is assigned before Text because setting Text raises
                // tbWatchlistName_TextChanged, which must see the new mode. In edit mode that
                // handler returns at once; in create mode the empty name leaves OK disabled.
                this.doEdit = value;
                if (this.doEdit)
                    this.tbWatchlistName.Text = this.SelectedName;
                else
                    this.tbWatchlistName.Text = "";
                this.tbWatchlistName.Enabled = !this.doEdit;
                this.lblWlName.Hide();
            }
        }

        public FormWatchListCombineEdit(string selectedName, List<string> listOfAllWL, List<WatchListCombineItem> selectedWL, bool edit, WatchListCombineType combType)
        {
            // Set before anything that can raise CheckedChanged or CellValueChanged, so none of
            // those handlers recompute during setup.
            this.inPageLoad = true;
            this.combineType = combType;
            this.InitializeComponent();
            // Mono creates the binding context on the first combo edit and ends that edit with an
            // empty value; made here, before any edit, it leaves the Included/Excluded cells alone.
            this.BindingContext = new BindingContext();
            Application.DoEvents();
            // Checking rdoIntersection raises rdoIntersection_CheckedChanged, which does nothing
            // here because inPageLoad is still true.
            if (this.combineType == WatchListCombineType.Intersection)
                this.rdoIntersection.Checked = true;
            else
                this.rdoUnion.Checked = true;
            // Must be set before DoEdit below, since the DoEdit setter copies SelectedName into
            // the name box.
            this.SelectedName = selectedName;
            this.allExistingWatchLists = listOfAllWL;
            this.tbWatchlistName.Text = "";
            this.fakeWorkingWatchlist = new Watchlist(Guid.NewGuid().ToString() + ".wls");
            // Any exception while filling the grid is swallowed, so the grid keeps whatever rows
            // were added before the failure.
            try
            {
                foreach (WatchListCombineItem watchListCombineItem in selectedWL)
                {
                    string typeText = "Combined";
                    // findWLType returns Defaults when none of the three file kinds exists, and
                    // that falls through to "Missing".
                    WatchListType watchListType = this.findWLType(watchListCombineItem.Name);
                    if (watchListType == WatchListType.Static)
                        typeText = "Static";
                    else if (watchListType == WatchListType.Dynamic)
                        typeText = "Dynamic";
                    else if (watchListType == WatchListType.Set)
                        typeText = "Combined";
                    else
                        typeText = "Missing";
                    // The third cell must hold exactly "Included" or "Excluded": these match the
                    // combo items, and the later readers treat any other value as excluded.
                    this.dataGridView1.Rows.Add(watchListCombineItem.Name, typeText, watchListCombineItem.Included ? "Included" : "Excluded");
                }
            }
            catch
            {
            }
            this.lblWlName.Hide();
            this.DoEdit = edit;
            // Cleared before the single refresh so the count and the enabled state of the radio
            // buttons reflect the filled grid.
            this.inPageLoad = false;
            this.refreshConstituentCount();
            Application.DoEvents();
            // OK always starts disabled. In edit mode only a later grid or radio change enables
            // it; in create mode only a valid name does.
            this.btnOK.Enabled = false;
        }

        /// <summary>
        /// Probes .wls, then .wld, then .wlc, and the first file found wins. For example, if both
        /// foo.wls and foo.wlc exist, foo is reported as Static.
        /// </summary>
        private WatchListType findWLType(string wlname)
        {
            WatchListType watchListType = EllaRel.DataAccess.WatchListType.Set;
            if (File.Exists(Path.Combine(Api.WatchlistPath, wlname + ".wls")))
                watchListType = EllaRel.DataAccess.WatchListType.Static;
            else if (File.Exists(Path.Combine(Api.WatchlistPath, wlname + ".wld")))
                watchListType = EllaRel.DataAccess.WatchListType.Dynamic;
            else if (File.Exists(Path.Combine(Api.WatchlistPath, wlname + ".wlc")))
                watchListType = EllaRel.DataAccess.WatchListType.Set;
            else
                watchListType = EllaRel.DataAccess.WatchListType.Defaults;
            return watchListType;
        }

        /// <summary>
        /// Tries the .wls file, then the .wld file; .wlc files are not considered. Returns null
        /// when neither exists or the loaded watchlist reports Found as false.
        /// </summary>
        private Watchlist loadWatchlistFromName(string name)
        {
            bool fileFound = true;
            string watchlistName = Path.Combine(Api.WatchlistPath, name + ".wls");
            if (!File.Exists(watchlistName))
            {
                watchlistName = Path.Combine(Api.WatchlistPath, name + ".wld");
                if (!File.Exists(watchlistName))
                    fileFound = false;
            }
            if (fileFound)
            {
                Watchlist watchlist = new Watchlist(watchlistName);
                if (watchlist.Found)
                    return watchlist;
            }
            return null;
        }

        /// <summary>
        /// Edit mode always passes, because the name box is disabled there. Otherwise any character
        /// from Path.GetInvalidFileNameChars, placed in an escaped character class, fails the test.
        /// </summary>
        private bool IsValidFilename(string testName)
        {
            if (this.doEdit)
                return true;
            if (new Regex("[" + Regex.Escape(new string(Path.GetInvalidFileNameChars())) + "]").IsMatch(testName))
                return false;
            return true;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // The warning depends on the label text that refreshConstituentCount last wrote.
            if (this.lblNumConstituents.Text == "0")
            {
                // Choosing Cancel returns and leaves the dialog open; choosing OK takes the same
                // save path as a non-empty list.
                if (MessageBox.Show("The Combined Watchlist has been modified in such a way as to leave it without any constituents.\n\nClick \"OK\" to continue or \"Cancel\" to return to the Modify dialog.", "Warning! Watchlist has no constituents.", MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) != DialogResult.OK)
                    return;
                this.saveAndCloseDialog();
            }
            else
                this.saveAndCloseDialog();
        }

        private void saveAndCloseDialog()
        {
            this.SelectedName = this.tbWatchlistName.Text;
            this.CombinedWatchLists = new List<WatchListCombineItem>();
            for (int index = 0; index < this.dataGridView1.Rows.Count; ++index)
            {
                // Column 0 holds the name and column 2 the combo text; only the exact string
                // "Included" sets Included.
                WatchListCombineItem watchListCombineItem = new WatchListCombineItem(this.dataGridView1.Rows[index].Cells[0].Value.ToString(), this.dataGridView1.Rows[index].Cells[2].Value.ToString() == "Included");
                this.CombinedWatchLists.Add(watchListCombineItem);
            }
            if (this.rdoIntersection.Checked)
                this.combineType = WatchListCombineType.Intersection;
            else
                this.combineType = WatchListCombineType.Union;
            // Setting DialogResult before Close makes ShowDialog return OK to the caller.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void tbWatchlistName_TextChanged(object sender, EventArgs e)
        {
            // The first alternative turns a trailing run of dots, together with any invalid
            // characters before it, into one "_". The second turns each run of invalid characters
            // into one "_". For example, "a<>c" becomes "a_c" and "abc..." becomes "abc_".
            string makeValidFileName(string name)
            {
                string invalidChars = Regex.Escape(new string(Path.GetInvalidFileNameChars()));
                string pattern = string.Format("([{0}]*\\.+$)|([{0}]+)", invalidChars);
                return Regex.Replace(name, pattern, "_");
            }
            Color color = Color.Black;
            if (this.doEdit)
                return;
            bool nameExists = false;
            string text = this.tbWatchlistName.Text;
            // Assigning Text can re-enter this handler. The nested call finds the text already
            // clean, so it does not change it again.
            this.tbWatchlistName.Text = makeValidFileName(this.tbWatchlistName.Text);
            if (text != this.tbWatchlistName.Text)
            {
                // Replacing the text moves the caret, so it is put back at the end to let typing
                // continue.
                this.tbWatchlistName.SelectionStart = this.tbWatchlistName.Text.Length;
                this.tbWatchlistName.SelectionLength = 0;
            }
            using (List<string>.Enumerator enumerator = this.allExistingWatchLists.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    if (enumerator.Current.ToLower() == this.tbWatchlistName.Text.ToLower())
                    {
                        nameExists = true;
                        break;
                    }
                }
            }
            // Checks run in order: duplicate name, then disallowed character, then blank. Only the
            // first failing check sets the message.
            if (nameExists)
            {
                color = this.tbWatchlistName.ForeColor;
                this.tbWatchlistName.ForeColor = Color.Red;
                this.lblWlName.Text = "The Watchlist name already exists. Try another.";
                this.lblWlName.Show();
                this.btnOK.Enabled = false;
            }
            else if (!this.IsValidFilename(this.tbWatchlistName.Text))
            {
                color = this.tbWatchlistName.ForeColor;
                this.tbWatchlistName.ForeColor = Color.Red;
                this.lblWlName.Text = "Disallowed character in Watchlist name.";
                this.lblWlName.Show();
                this.btnOK.Enabled = false;
            }
            else if (this.tbWatchlistName.Text.ToLower().Trim() == "")
            {
                this.tbWatchlistName.ForeColor = color;
                this.lblWlName.Hide();
                this.btnOK.Enabled = false;
            }
            else
            {
                this.tbWatchlistName.ForeColor = color;
                this.lblWlName.Hide();
                this.btnOK.Enabled = true;
            }
        }

        private void dataGridView1_CellEnter(object sender, DataGridViewCellEventArgs e)
        {
            // Entering the Constituents combo cell sends F4 to open its drop-down, so one click is
            // enough to choose a value.
            if (((DataGridView)sender).CurrentCell.EditType != typeof(DataGridViewComboBoxEditingControl))
                return;
            SendKeys.Send("{F4}");
        }

        private void rdoIntersection_CheckedChanged(object sender, EventArgs e)
        {
            this.refreshConstituentCount();
            this.setupCorrectOKButtonState();
        }

        private void setupCorrectOKButtonState()
        {
            // Only edit mode enables OK here, and only after setup. In create mode, OK is
            // controlled by the name handler.
            if (this.inPageLoad || !this.doEdit)
                return;
            this.btnOK.Enabled = true;
        }

        private void refreshConstituentCount()
        {
            if (this.inPageLoad)
                return;
            // Must be a fresh list because getIncludeWLCount appends every row to it as a side
            // effect.
            this.CombinedWatchLists = new List<WatchListCombineItem>();
            int includeWlCount = this.getIncludeWLCount();
            if (this.rdoIntersection.Checked)
                this.combineType = WatchListCombineType.Intersection;
            else
                this.combineType = WatchListCombineType.Union;
            this.fakeWorkingWatchlist.CombinedWatchlists = this.CombinedWatchLists;
            this.fakeWorkingWatchlist.CombineMethod = this.combineType;
            this.fakeWorkingWatchlist.WatchListType = EllaRel.DataAccess.WatchListType.Set;
            this.fakeWorkingWatchlist.BuildAssetListFromCombined();
            this.lblNumConstituents.Text = this.fakeWorkingWatchlist.ConstituentCount.ToString();
            // Union and intersection only matter with two or more included lists. With one
            // included row, the label and both radio buttons are disabled.
            this.labelCombineIncludeByTheir.Enabled = includeWlCount > 1;
            this.rdoIntersection.Enabled = includeWlCount > 1;
            this.rdoUnion.Enabled = includeWlCount > 1;
        }

        /// <summary>
        /// Returns how many rows say "Included" while appending all rows to CombinedWatchLists. For
        /// example, rows Included, Excluded, Included give 2, and the list holds 3 items.
        /// </summary>
        private int getIncludeWLCount()
        {
            int includedCount = 0;
            for (int index = 0; index < this.dataGridView1.Rows.Count; ++index)
            {
                WatchListCombineItem watchListCombineItem = new WatchListCombineItem(this.dataGridView1.Rows[index].Cells[0].Value.ToString(), this.dataGridView1.Rows[index].Cells[2].Value.ToString() == "Included");
                if (watchListCombineItem.Included)
                    ++includedCount;
                this.CombinedWatchLists.Add(watchListCombineItem);
            }
            return includedCount;
        }

        private void dataGridView1_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            if (!this.dataGridView1.IsCurrentCellDirty)
                return;
            // Commits a combo choice at once, so CellValueChanged, and with it the count refresh,
            // fires without waiting for the user to leave the cell.
            this.dataGridView1.CommitEdit(DataGridViewDataErrorContexts.Commit);
        }

        private void dataGridView1_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            this.refreshConstituentCount();
            this.setupCorrectOKButtonState();
        }

        private void dataGridView1_SelectionChanged(object sender, EventArgs e)
        {
            // Clears every selection as it happens, so no row stays highlighted.
            this.dataGridView1.ClearSelection();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
                this.components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Only rdoIntersection has a CheckedChanged handler; switching between the two radio
        /// buttons changes rdoIntersection as well, so that handler covers both. btnCancel carries
        /// DialogResult.Cancel and is the form's CancelButton, so Esc closes the dialog with
        /// Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(FormWatchListCombineEdit));
            this.gbFileName = new GroupBox();
            this.lblWlName = new Label();
            this.tbWatchlistName = new TextBox();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.dataGridView1 = new DataGridView();
            this.colWLName = new DataGridViewTextBoxColumn();
            this.WLType = new DataGridViewTextBoxColumn();
            this.colIncluded = new DataGridViewComboBoxColumn();
            this.labelCombineIncludeByTheir = new Label();
            this.rdoUnion = new RadioButton();
            this.rdoIntersection = new RadioButton();
            this.label2 = new Label();
            this.panel1 = new Panel();
            this.lblNumConstituents = new Label();
            this.gbFileName.SuspendLayout();
            ((ISupportInitialize)this.dataGridView1).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            this.gbFileName.Anchor = AnchorStyles.Top;
            this.gbFileName.Controls.Add(this.lblWlName);
            this.gbFileName.Controls.Add(this.tbWatchlistName);
            this.gbFileName.Location = new Point(13, 303);
            this.gbFileName.Name = "gbFileName";
            this.gbFileName.Size = new Size(332, 81);
            this.gbFileName.TabIndex = 25;
            this.gbFileName.TabStop = false;
            this.gbFileName.Text = "Watchlist Name";
            this.lblWlName.Anchor = AnchorStyles.Top;
            this.lblWlName.ForeColor = Color.Red;
            this.lblWlName.Location = new Point(13, 54);
            this.lblWlName.Name = "lblWlName";
            this.lblWlName.Size = new Size(303, 24);
            this.lblWlName.TabIndex = 24;
            this.lblWlName.Text = "Disallowed character in Watchlist name";
            this.lblWlName.TextAlign = ContentAlignment.TopCenter;
            this.lblWlName.Visible = false;
            this.tbWatchlistName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.tbWatchlistName.Location = new Point(16, 21);
            this.tbWatchlistName.Name = "tbWatchlistName";
            this.tbWatchlistName.Size = new Size(300, 20);
            this.tbWatchlistName.TabIndex = 0;
            this.tbWatchlistName.TextChanged += new EventHandler(this.tbWatchlistName_TextChanged);
            this.btnOK.Anchor = AnchorStyles.Top;
            this.btnOK.Enabled = false;
            this.btnOK.Location = new Point(13, 402);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(140, 25);
            this.btnOK.TabIndex = 24;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            this.btnCancel.Anchor = AnchorStyles.Top;
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(205, 402);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(140, 25);
            this.btnCancel.TabIndex = 26;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.AllowUserToResizeColumns = false;
            this.dataGridView1.AllowUserToResizeRows = false;
            this.dataGridView1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.dataGridView1.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(this.colWLName, this.WLType, this.colIncluded);
            this.dataGridView1.Location = new Point(13, 13);
            this.dataGridView1.MultiSelect = false;
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dataGridView1.ShowEditingIcon = false;
            this.dataGridView1.ShowRowErrors = false;
            this.dataGridView1.Size = new Size(331, 181);
            this.dataGridView1.TabIndex = 27;
            this.dataGridView1.CellEnter += new DataGridViewCellEventHandler(this.dataGridView1_CellEnter);
            this.dataGridView1.CellValueChanged += new DataGridViewCellEventHandler(this.dataGridView1_CellValueChanged);
            this.dataGridView1.CurrentCellDirtyStateChanged += new EventHandler(this.dataGridView1_CurrentCellDirtyStateChanged);
            this.dataGridView1.SelectionChanged += new EventHandler(this.dataGridView1_SelectionChanged);
            this.colWLName.FillWeight = 152.7481f;
            this.colWLName.HeaderText = "Component Watchlists";
            this.colWLName.Name = "colWLName";
            this.colWLName.ReadOnly = true;
            this.WLType.FillWeight = 68.52792f;
            this.WLType.HeaderText = "Type";
            this.WLType.Name = "WLType";
            this.WLType.ReadOnly = true;
            this.colIncluded.DisplayStyle = DataGridViewComboBoxDisplayStyle.ComboBox;
            this.colIncluded.FillWeight = 78.72401f;
            this.colIncluded.HeaderText = "Constituents";
            this.colIncluded.Items.AddRange(new object[2]
            {
        "Included",
        "Excluded"
            });
            this.colIncluded.Name = "colIncluded";
            this.labelCombineIncludeByTheir.AutoSize = true;
            this.labelCombineIncludeByTheir.Location = new Point(12, 213);
            this.labelCombineIncludeByTheir.Name = "labelCombineIncludeByTheir";
            this.labelCombineIncludeByTheir.Size = new Size(251, 13);
            this.labelCombineIncludeByTheir.TabIndex = 29;
            this.labelCombineIncludeByTheir.Text = "Combine included Watchlists/constituents by their ..";
            this.rdoUnion.AutoSize = true;
            this.rdoUnion.Checked = true;
            this.rdoUnion.Location = new Point(270, 209);
            this.rdoUnion.Name = "rdoUnion";
            this.rdoUnion.Size = new Size(53, 17);
            this.rdoUnion.TabIndex = 30;
            this.rdoUnion.TabStop = true;
            this.rdoUnion.Text = "Union";
            this.rdoUnion.UseVisualStyleBackColor = true;
            this.rdoIntersection.AutoSize = true;
            this.rdoIntersection.Location = new Point(270, 232);
            this.rdoIntersection.Name = "rdoIntersection";
            this.rdoIntersection.Size = new Size(80, 17);
            this.rdoIntersection.TabIndex = 31;
            this.rdoIntersection.Text = "Intersection";
            this.rdoIntersection.UseVisualStyleBackColor = true;
            this.rdoIntersection.CheckedChanged += new EventHandler(this.rdoIntersection_CheckedChanged);
            this.label2.AutoSize = true;
            this.label2.Location = new Point(12, 266);
            this.label2.Name = "label2";
            this.label2.Size = new Size(116, 13);
            this.label2.TabIndex = 32;
            this.label2.Text = "Number of constituents";
            this.panel1.BorderStyle = BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.lblNumConstituents);
            this.panel1.Location = new Point(270, 261);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(74, 23);
            this.panel1.TabIndex = 34;
            this.lblNumConstituents.AutoSize = true;
            this.lblNumConstituents.Location = new Point(3, 4);
            this.lblNumConstituents.Name = "lblNumConstituents";
            this.lblNumConstituents.Size = new Size(13, 13);
            this.lblNumConstituents.TabIndex = 0;
            this.lblNumConstituents.Text = "0";
            this.AutoScaleDimensions = new SizeF(96f, 96f);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(356, 440);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.rdoIntersection);
            this.Controls.Add(this.rdoUnion);
            this.Controls.Add(this.labelCombineIncludeByTheir);
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.gbFileName);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Icon = (Icon)componentResourceManager.GetObject("$this.Icon");
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormWatchListCombineEdit";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Watchlist Combination";
            this.gbFileName.ResumeLayout(false);
            this.gbFileName.PerformLayout();
            ((ISupportInitialize)this.dataGridView1).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
