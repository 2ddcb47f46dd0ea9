/*
 * Shows every watchlist in a three-column list sorted by name, and runs the new, edit and delete
 * actions on the selected rows. RefreshList rereads the watchlists through Api, refills the list
 * view with each Watchlist kept in its item's Tag, and keeps the watchlists field, whose names the
 * combined-list editor offers. Each action opens a dialog and then calls RefreshList with the name
 * to select, so the view shows what was saved or deleted. Edit and Delete are enabled only while
 * exactly one row is selected, while a new combined list takes all selected rows as its parts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using EllaRel.DataAccess;

namespace EllaRel.WatchListLibrary
{
	/// <summary>The watchlist library screen: lists the watchlists and opens the dialogs that make, edit and delete them.</summary>
	public class WatchlistLibraryUserControl : UserControl
	{
		/// <summary>A combined watchlist and one watchlist it includes.</summary>
		public class CombinedWLContainingWL
		{
			public CombinedWLContainingWL(string combineWLName, string wlName)
			{
				CombineWLName = combineWLName;
				WLName = wlName;
			}

			public string CombineWLName { get; }
			public string WLName { get; }
		}

		private ListView lvWatchlists;
		private ColumnHeader colName;
		private ColumnHeader colType;
		private ColumnHeader colCount;
		private FlowLayoutPanel panelButtons;
		private Button btnNew;
		private Button btnEdit;
		private Button btnDelete;
		/// <summary>
		/// Kept in step with the rows by RefreshList; editCombined offers these names as the parts
		/// to choose from.
		/// </summary>
		private List<Watchlist> watchlists = new List<Watchlist>();

		public WatchlistLibraryUserControl()
		{
			// InitializeComponent has to run first, since RefreshList reads lvWatchlists and the
			// Edit and Delete buttons.
			InitializeComponent();
			RefreshList();
		}

		/// <summary>Reads the watchlists again and shows them by name; selects the named list, or keeps the selected one.</summary>
		public void RefreshList(string select = null)
		{
			// The selection is read before Items.Clear drops it; a null select keeps the single
			// selected row, and with several rows selected no name is carried over.
			select = select ?? (lvWatchlists.SelectedItems.Count == 1 ? lvWatchlists.SelectedItems[0].Text : null);
			watchlists = Api.GetAllWatchlists(Watchlist.WLLoadType.Fast).data.OrderBy(w => w.Name, StringComparer.OrdinalIgnoreCase).ToList();
			lvWatchlists.BeginUpdate();
			lvWatchlists.Items.Clear();
			foreach (Watchlist wl in watchlists)
			{
				var item = new ListViewItem(new[] { wl.Name, kindOf(wl.WatchListType), wl.ConstituentCount.ToString() }) { Tag = wl };
				lvWatchlists.Items.Add(item);
				item.Selected = wl.Name == select;
			}
			lvWatchlists.EndUpdate();
			setButtonStates();
		}

		/// <summary>
		/// Any type other than Static or Dynamic, Set among them, shows as "Combined".
		/// </summary>
		private static string kindOf(WatchListType t) => t == WatchListType.Static ? "Static" : t == WatchListType.Dynamic ? "Dynamic" : "Combined";

		private List<Watchlist> selectedWatchlists() => lvWatchlists.SelectedItems.Cast<ListViewItem>().Select(i => (Watchlist)i.Tag).ToList();

		private void setButtonStates()
		{
			// Also runs on each SelectedIndexChanged, so the buttons follow every change of
			// selection.
			btnEdit.Enabled = btnDelete.Enabled = lvWatchlists.SelectedItems.Count == 1;
		}

		private void btnNew_Click(object sender, EventArgs e)
		{
			string saved = null;
			using (var f = new FormNewWatchlist())
			{
				if (f.ShowDialog(this) != DialogResult.OK)
					return;
				// ButtonID 0 and 1 are cast straight to WatchListType for the maker; 2 makes a
				// union of the selected rows; 3 only manages the defaults and leaves saved null,
				// so RefreshList keeps the current selection.
				switch (f.ButtonID)
				{
					case 0:
					case 1:
						saved = editInMaker((WatchListType)f.ButtonID, "");
						break;
					case 2:
						var picked = selectedWatchlists();
						if (picked.Count == 0)
						{
							MessageBox.Show("Select the watchlists to combine in the library first (Ctrl+click selects several).", "New Combined Watchlist", MessageBoxButtons.OK, MessageBoxIcon.Information);
							return;
						}
						saved = editCombined("", picked.Select(w => new WatchListCombineItem(w.Name, true)).ToList(), false, WatchListCombineType.Union);
						break;
					case 3:
						using (var d = new FormWatchListManageDefaults())
							d.ShowDialog(this);
						break;
				}
			}
			RefreshList(saved);
		}

		private void btnEdit_Click(object sender, EventArgs e)
		{
			// Also the list's double-click handler.
			if (lvWatchlists.SelectedItems.Count != 1)
				return;
			Watchlist wl = selectedWatchlists()[0];
			// Combined lists are saved here by editCombined; static and dynamic ones are saved by
			// the maker itself. A null CombinedWatchlists opens the editor with no parts.
			if (wl.WatchListType == WatchListType.Set)
				editCombined(wl.Name, wl.CombinedWatchlists ?? new List<WatchListCombineItem>(), true, wl.CombineMethod);
			else
				editInMaker(wl.WatchListType, wl.Name);
			RefreshList(wl.Name);
		}

		/// <summary>Opens the static or dynamic editor, which saves the list itself; returns the name it was saved under.</summary>
		private string editInMaker(WatchListType type, string name)
		{
			using (var f = new FormWLMaker(new GlobalsForNavtreeStuff(), type, name))
			{
				f.ShowDialog(this);
				return f.WlName;
			}
		}

		/// <summary>Opens the combined-list editor and saves the .wlc from its results; returns the name saved, or null.</summary>
		private string editCombined(string name, List<WatchListCombineItem> items, bool edit, WatchListCombineType combineType)
		{
			using (var f = new FormWatchListCombineEdit(name, watchlists.Select(w => w.Name).ToList(), items, edit, combineType))
			{
				if (f.ShowDialog(this) != DialogResult.OK)
					return null;
				var wl = new Watchlist(f.SelectedName, WatchListType.Set, Watchlist.WLLoadType.Fast);
				wl.CombinedWatchlists = f.CombinedWatchLists;
				wl.CombineMethod = f.CombineType;
				// The combined list's assets are built from its parts before Save writes the file;
				// a failed Save returns null, so RefreshList falls back to the current selection.
				wl.BuildAssetListFromCombined();
				return wl.Save() ? wl.Name : null;
			}
		}

		/// <summary>Deletes the selected list and its text export, unless a combined list includes it.</summary>
		private void btnDelete_Click(object sender, EventArgs e)
		{
			Watchlist wl = selectedWatchlists()[0];
			List<string> names = null;
			// Each entry returned names a combined watchlist that includes this one, by its
			// CombineWLName.
			var users = FormWatchListManageDefaults.checkForDeleteAffectingCombinedWatchlists(wl.Name, ref names);
			if (users.Count > 0)
			{
				MessageBox.Show("Watchlist \"" + wl.Name + "\" is part of " + string.Join(", ", users.Select(c => "\"" + c.CombineWLName + "\"")) +
					".\n\nA watchlist cannot be deleted if it is a component of a combined watchlist - the combined watchlist needs to be deleted first.",
					"Unable to delete watchlist", MessageBoxButtons.OK, MessageBoxIcon.Stop);
				return;
			}
			if (MessageBox.Show("Delete the watchlist \"" + wl.Name + "\"?", "Delete watchlist", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
				return;
			File.Delete(wl.FullPathName);
			string txt = Path.Combine(Api.WatchlistPath, "txt", wl.Name + ".txt");
			if (File.Exists(txt))
			{
				// File.Delete refuses a read-only file, so the attributes are cleared first.
				File.SetAttributes(txt, FileAttributes.Normal);
				File.Delete(txt);
			}
			RefreshList();
		}

		private void InitializeComponent()
		{
			this.lvWatchlists = new ListView();
			this.colName = new ColumnHeader();
			this.colType = new ColumnHeader();
			this.colCount = new ColumnHeader();
			this.panelButtons = new FlowLayoutPanel();
			this.btnNew = new Button();
			this.btnEdit = new Button();
			this.btnDelete = new Button();
			this.panelButtons.SuspendLayout();
			this.SuspendLayout();
			this.colName.Text = "Watchlist";
			this.colName.Width = 200;
			this.colType.Text = "Type";
			this.colType.Width = 80;
			this.colCount.Text = "Constituents";
			this.colCount.TextAlign = HorizontalAlignment.Right;
			this.colCount.Width = 80;
			this.lvWatchlists.Columns.AddRange(new[] { this.colName, this.colType, this.colCount });
			this.lvWatchlists.Dock = DockStyle.Fill;
			this.lvWatchlists.FullRowSelect = true;
			this.lvWatchlists.HideSelection = false;
			this.lvWatchlists.Name = "lvWatchlists";
			this.lvWatchlists.TabIndex = 0;
			this.lvWatchlists.View = View.Details;
			this.lvWatchlists.SelectedIndexChanged += (s, e) => setButtonStates();
			this.lvWatchlists.DoubleClick += this.btnEdit_Click;
			this.panelButtons.Dock = DockStyle.Bottom;
			this.panelButtons.Height = 35;
			this.panelButtons.Padding = new Padding(0, 3, 0, 0);
			this.panelButtons.Controls.AddRange(new Control[] { this.btnNew, this.btnEdit, this.btnDelete });
			int tab = 1;
			foreach (var (b, name, text, click) in new (Button, string, string, EventHandler)[] {
				(this.btnNew, "btnNew", "New...", this.btnNew_Click), (this.btnEdit, "btnEdit", "Edit...", this.btnEdit_Click),
				(this.btnDelete, "btnDelete", "Delete", this.btnDelete_Click) })
			{
				b.Name = name;
				b.Text = text;
				b.Size = new System.Drawing.Size(85, 25);
				b.TabIndex = tab++;
				b.UseVisualStyleBackColor = true;
				b.Click += click;
			}
			this.Controls.Add(this.lvWatchlists);
			this.Controls.Add(this.panelButtons);
			this.Name = "WatchlistLibraryUserControl";
			this.Size = new System.Drawing.Size(400, 500);
			this.panelButtons.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
