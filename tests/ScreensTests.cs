/*
 * Drives the watchlist editor, the selector and the product-code dialog through their real
 * controls on shown forms. The tests check the securities listed, the files and settings saved,
 * and the code read back from the registry. The forms work through timers and delayed refreshes,
 * so after each action the tests pump the message loop with Until or Pump before asserting.
 * Filter-button clicks and search keystrokes reach the forms' non-public handlers through
 * reflection. Dialogs raised by Close or a button are answered through Helpers.Answering. Tests
 * that create lists or change the product code undo this in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using BrightIdeasSoftware;
using EllaRel.DataAccess;
using EllaRel.WatchListLibrary;
using Microsoft.Win32;
using Xunit;
using static EllaRel.Tests.Helpers;

namespace EllaRel.Tests
{
	/// <summary>The watchlist editors, the selector and the product-code screen, driven through their controls on the sample data.</summary>
	[Collection("data")]
	public class ScreensTests
	{
		/// <summary>
		/// Pumps window messages every 10 ms until done returns true or ms milliseconds pass. done
		/// is checked only after one pump, so queued events always run at least once.
		/// </summary>
		static void Until(Func<bool> done, int ms = 5000)
		{
			var sw = Stopwatch.StartNew();
			do
			{
				Application.DoEvents();
				Thread.Sleep(10);
			}
			while (!done() && sw.ElapsedMilliseconds < ms);
		}

		/// <summary>
		/// A condition that is never true turns Until into a fixed pump of ms milliseconds, so
		/// timers can fire while the test holds the UI thread.
		/// </summary>
		static void Pump(int ms) => Until(() => false, ms);

		/// <summary>
		/// Collects every descendant of type T, each control before its own children, in Controls
		/// order. This lets the filter buttons be matched by Text rather than by name.
		/// </summary>
		static T[] All<T>(Control c) => c.Controls.Cast<Control>().SelectMany(k => (k is T t ? new[] { t } : new T[0]).Concat(All<T>(k))).ToArray();

		/// <summary>
		/// OnClick is protected. Invoking it raises Click as a mouse click would, which is needed
		/// because CheckBox has no PerformClick.
		/// </summary>
		static readonly System.Reflection.MethodInfo OnClick = typeof(Control).GetMethod("OnClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);

		/// <summary>Focuses the filter button, then clicks it as the mouse does.</summary>
		static void Click(Control c)
		{
			// Focus comes first, and pumping both before and after lets the click's follow-up work
			// finish before the caller asserts.
			c.Select();
			Pump(50);
			OnClick.Invoke(c, new object[] { EventArgs.Empty });
			Pump(100);
		}

		/// <summary>
		/// Setting a search box's Text does not raise KeyUp, so the tests call this non-public
		/// handler directly, with the box as sender. Both search boxes go through it.
		/// </summary>
		static readonly System.Reflection.MethodInfo KeyUp = typeof(FormWLMaker).GetMethod("tbSearch_KeyUp", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);

		/// <summary>
		/// The symbols are sorted ordinally so that assertions do not depend on display order. '$'
		/// sorts before letters.
		/// </summary>
		static string[] Symbols(ObjectListView lv) => lv.Objects.Cast<Security>().Select(s => s.Symbol).OrderBy(s => s, StringComparer.Ordinal).ToArray();

		/// <summary>Shows the form and waits for its one-shot timer to build the filter panel.</summary>
		static T Open<T>(T f) where T : Form
		{
			f.Show();
			// A fixed wait, not a polled one, gives the form's timer time to fire before the
			// caller reads the tabs.
			Pump(800);
			return f;
		}

		/// <summary>Picks a root of the nav tree as a click does, and waits for the debounced refresh.</summary>
		static void Pick(TreeListView tv, Func<NavTreeItem, bool> which)
		{
			// First takes the first root that matches and throws if none does.
			tv.SelectedObject = tv.Objects.Cast<NavTreeItem>().First(which);
			Pump(600);
		}

		static void Select(ObjectListView lv, params string[] symbols)
		{
			// The old selection is cleared first, so only the given symbols end up selected.
			lv.SelectedIndices.Clear();
			var objs = lv.Objects.Cast<Security>().ToList();
			foreach (string s in symbols)
				lv.SelectedIndices.Add(objs.FindIndex(o => o.Symbol == s));
			Pump(100);
		}

		[Fact]
		public void StaticEditorMovesSecuritiesAndSavesTheList()
		{
			const string name = "Test Static";
			try
			{
				// With true, the boolean constructor opens the editor whose list is saved as .wls
				// and reopened below as Static.
				using (var f = Open(new FormWLMaker(new GlobalsForNavtreeStuff(), true, "")))
				{
					var tv = Find<TreeListView>(f, "tv");
					var lv1 = Find<ObjectListView>(f, "lv1");
					var lv2 = Find<ObjectListView>(f, "lv2");
					Assert.Contains(tv.Objects.Cast<NavTreeItem>(), n => n.Description == "US Stocks");
					// Picking the root with NavID 100 fills the candidate list lv1 with five
					// securities.
					Pick(tv, n => n.NavID == 100);
					Assert.Equal(new[] { "ARVX", "BLQN", "CPRZ", "DWLT", "EMBQ" }, Symbols(lv1));

					// A click on a filter button of another tab: the candidates follow it.
					var tc = Find<TabControlEx>(f, "tc");
					// On tab 2, the first click on Energy drops EMBQ. The second click restores
					// it, so later steps see all five.
					tc.SelectedIndex = 2;
					Pump(200);
					Click(All<CheckBox>(tc.SelectedTab).Single(c => c.Text == "Energy"));
					Assert.Equal(new[] { "ARVX", "BLQN", "CPRZ", "DWLT" }, Symbols(lv1));
					Click(All<CheckBox>(tc.SelectedTab).Single(c => c.Text == "Energy"));

					// The code search narrows the candidates.
					var search = Find<TextBox>(f, "tbCodeSearch1");
					search.Focus();
					Pump(50);
					// Typing W leaves DWLT, the only candidate code containing W. Clearing the box
					// and raising KeyUp with Back restores the list.
					search.Text = "W";
					KeyUp.Invoke(f, new object[] { search, new KeyEventArgs(Keys.W) });
					Assert.Equal(new[] { "DWLT" }, Symbols(lv1));
					search.Text = "";
					KeyUp.Invoke(f, new object[] { search, new KeyEventArgs(Keys.Back) });

					// Members come from two roots: three stocks from NavID 100 and $USXSOFT from
					// NavID 500.
					Select(lv1, "ARVX", "DWLT", "EMBQ");
					Find<Button>(f, "btnAdd").PerformClick();
					Pick(tv, n => n.NavID == 500);
					Select(lv1, "$USXSOFT");
					Find<Button>(f, "btnAdd").PerformClick();
					Assert.Equal(new[] { "$USXSOFT", "ARVX", "DWLT", "EMBQ" }, Symbols(lv2));
					lv2.Focus();
					Select(lv2, "EMBQ");
					Find<Button>(f, "btnRemove").PerformClick();
					Assert.Equal(new[] { "$USXSOFT", "ARVX", "DWLT" }, Symbols(lv2));

					var save = Find<Button>(f, "btnSave");
					// Save stays disabled until a name is typed.
					Assert.False(save.Enabled);
					Find<TextBox>(f, "tbWatchlistName").Text = name;
					Assert.True(save.Enabled);
					// Saving writes both the .wls file and its text export, which are checked
					// after the form is disposed.
					save.PerformClick();

					// An edit after saving asks again before closing.
					lv2.Focus();
					Select(lv2, "DWLT");
					Find<Button>(f, "btnRemove").PerformClick();
					// The removal after saving marks the list modified, so Close asks first. Yes
					// closes without saving, which is why the export below still holds DWLT.
					Answering(f.Close, d => Press(d, "Yes"));
				}
				Assert.True(File.Exists(Path.Combine(Api.WatchlistPath, name + ".wls")));
				// The text export holds one symbol per line.
				Assert.Equal(new[] { "$USXSOFT", "ARVX", "DWLT" }, File.ReadAllLines(Path.Combine(Api.WatchlistPath, "txt", name + ".txt")).OrderBy(s => s, StringComparer.Ordinal));

				// Reopening by type and name loads the saved members into lv2.
				using (var f = Open(new FormWLMaker(new GlobalsForNavtreeStuff(), WatchListType.Static, name)))
				{
					Assert.Equal(new[] { "$USXSOFT", "ARVX", "DWLT" }, Symbols(Find<ObjectListView>(f, "lv2")));
					Assert.Equal(7, Find<ObjectListView>(f, "lv1").GetItemCount());
					f.Close();
				}
			}
			finally
			{
				// Removes the list and its text export even when an assertion failed.
				DeleteWatchlists(name + ".wls");
			}
		}

		[Fact]
		public void DynamicEditorFollowsTheFiltersAndSavesTheirState()
		{
			const string name = "Test Dynamic";
			int lhs;
			try
			{
				using (var f = Open(new FormWLMaker(new GlobalsForNavtreeStuff(), WatchListType.Dynamic, "")))
				{
					var tv = Find<TreeListView>(f, "tv");
					var lv2 = Find<ObjectListView>(f, "lv2");
					var tc = Find<TabControlEx>(f, "tc");
					// The root with NavID 800 gives three tabs. The All tab shows every filter
					// group, and tab 2 shows only the two sector groups.
					Pick(tv, n => n.NavID == 800);
					Assert.Equal(new[] { "All", "Security", "Sector" }, tc.TabPages.Cast<TabPage>().Select(p => p.Text));
					Assert.Equal(new[] { "Listing status", "Sector", "Materials industry" }, All<GroupBox>(tc.SelectedTab).Select(g => g.Text));
					// In the dynamic editor, lv2 holds the securities that pass the filters: 7
					// before any button is unticked.
					Assert.Equal(7, lv2.GetItemCount());
					tc.SelectedIndex = 2;
					Pump(200);
					Assert.Equal(new[] { "Sector", "Materials industry" }, All<GroupBox>(tc.SelectedTab).Select(g => g.Text));

					// Each click rebuilds the buttons, so they are looked up anew.
					foreach (string off in new[] { "Energy", "Industrials", "Consumer", "Information Technology", "Paper & Forest Products" })
						Click(All<CheckBox>(tc.SelectedTab).Single(c => c.Text == off.Replace("&", "&&")));
					// After five buttons are unticked, two stocks remain.
					Assert.Equal(new[] { "CPRZ", "TNDR.ca" }, Symbols(lv2));
					// BuildQuery turns the panel's checked buttons into query text. Its second
					// output is not needed here.
					All<FilterPanel>(f).Single().BuildQuery(out string qs, out _);
					Assert.Contains("(s1.gicscode/1000000=15)", qs); // the shown Sector group's one checked button

					// A radio group: one button checked, the default first.
					Pick(tv, n => n.NavID == 500);
					var radios = All<RadioButton>(tc.SelectedTab);
					Assert.Equal(new[] { "All indices" }, radios.Where(r => r.Checked).Select(r => r.Text));
					Assert.Equal(7, lv2.GetItemCount());
					// Picking Price indices unchecks All indices and narrows lv2 to $USX500.
					Click(radios.Single(r => r.Text == "Price indices"));
					Assert.Equal(new[] { "$USX500" }, Symbols(lv2));
					Assert.Equal(new[] { "Price indices" }, All<RadioButton>(tc.SelectedTab).Where(r => r.Checked).Select(r => r.Text));

					Find<TextBox>(f, "tbWatchlistName").Text = name;
					Find<Button>(f, "btnSave").PerformClick();
					f.Size = new System.Drawing.Size(1200, 900); // the user enlarges the window: the splitters part
					Pump(100);
					// The left splitter position is kept after the resize so the next editor can
					// be compared against it.
					lhs = Find<SplitContainer>(f, "scLHS").SplitterDistance;
					f.Close();
				}
				// The next dynamic editor puts the splitter where this one left it.
				using (var f = Open(new FormWLMaker(new GlobalsForNavtreeStuff(), WatchListType.Dynamic, name)))
				{
					// The splitter position is saved when the dynamic editor closes and is
					// restored when the next one opens.
					Assert.Equal(lhs, Find<SplitContainer>(f, "scLHS").SplitterDistance);
					f.Close();
				}
				var (rc, wl) = Api.GetWatchlist(name);
				Assert.Equal(OperationResult.Success, rc);
				// The saved list records the picked root and each filter's checked state, indexed
				// by filter id. Loading it rebuilds the contents from these, giving $USX500 again.
				Assert.Equal(500, wl.NavidSelected);
				Assert.True(wl.FilterList[202].Checked);
				Assert.False(wl.FilterList[201].Checked);
				Assert.Equal(OperationResult.Success, wl.GetSecurityList(out var items));
				Assert.Equal(new[] { "$USX500" }, items.Select(s => s.Symbol));
			}
			finally
			{
				DeleteWatchlists(name + ".wld");
			}
		}

		[Fact]
		public void SelectorRaisesOnSelectAssetWithThePickedSecurity()
		{
			var picked = new List<string>();
			using (var f = Open(new FormWLSelector()))
			{
				// OnSelectAsset passes the Security by ref. The handler only records its symbol.
				f.OnSelectAsset += (ref Security s) => picked.Add(s.Symbol);
				var tv = Find<TreeListView>(f, "tvTreeList");
				var lv = Find<ObjectListView>(f, "lvSelectedAssets");
				Pick(tv, n => n.NavID == 100);
				Assert.Equal(new[] { "ARVX", "BLQN", "CPRZ", "DWLT", "EMBQ" }, Symbols(lv));
				// Selecting one row raises OnSelectAsset exactly once, with that security.
				lv.SelectedObject = lv.Objects.Cast<Security>().Single(s => s.Symbol == "CPRZ");
				Pump(100);
				Assert.Equal(new[] { "CPRZ" }, picked);

				// The watchlists folder lists the lists; picking one shows its securities.
				var folder = tv.Objects.Cast<NavTreeItem>().Single(n => n.NavID == -1);
				tv.Expand(folder);
				Assert.Contains(tv.Objects.Cast<NavTreeItem>(), n => n.Description == "NA Miners");
				Pick(tv, n => n.Description == "US Tech");
				Assert.Equal(new[] { "$USXSOFT", "ARVX", "DWLT" }, Symbols(lv));

				// Back to the category picked before: its securities and filters return.
				Pick(tv, n => n.NavID == 100);
				Assert.Equal(new[] { "ARVX", "BLQN", "CPRZ", "DWLT", "EMBQ" }, Symbols(lv));
				Assert.Contains(All<GroupBox>(f), b => b.Text == "Sector");
				f.Close();
			}
		}

		[Fact]
		public void SetButtonReturnsTheTickedBitsAsTheProductCode()
		{
			// LastUpdate is the product code in use. It is kept so that finally can restore it.
			ulong before = APIHelper.LastUpdate;
			try
			{
				using (var f = Open(new FormWLMaker(new GlobalsForNavtreeStuff(), true, "")))
				{
					var code = Find<TextBox>(f, "tbPlastUpdate");
					Assert.Equal("1048575", code.Text);
					string shown = null;
					// The Set button sits on the team's hidden debug panel.
					Find<GroupBox>(f, "gbDebug").Visible = true;
					Answering(() => Find<Button>(f, "btnSet").PerformClick(), d =>
					{
						var lv = Find<ObjectListView>(d, "lv");
						// 17 rows start ticked for the current code.
						Assert.Equal(17, lv.CheckedObjects.Count);
						lv.GetItem(2).Checked = false; // US, bit 2
						shown = Find<TextBox>(d, "tb").Text;
						Find<Button>(d, "btnPcodeSave").PerformClick();
					});
					Assert.Equal("589819", shown); // bits 0-15 and 19, less bit 2
					Assert.Equal("589819", code.Text);
					// Saving updates the text box and APIHelper.LastUpdate straight away.
					Assert.Equal(589819UL, APIHelper.LastUpdate);
					Pick(Find<TreeListView>(f, "tv"), n => n.NavID == 100);
					// With the US bit cleared, the root with NavID 100 lists nothing, so the code
					// limits what the editors show.
					Assert.Equal(0, Find<ObjectListView>(f, "lv1").GetItemCount());
					f.Close();
				}
				// The next editor reads the code back from the registry: only the roots it selects.
				using (var f = Open(new FormWLMaker(new GlobalsForNavtreeStuff(), true, "")))
				{
					Assert.Equal("589819", Find<TextBox>(f, "tbPlastUpdate").Text);
					Assert.Equal(new[] { "US History", "Australian Stocks", "Canadian Stocks", "North America", "Futures" }, Find<TreeListView>(f, "tv").Objects.Cast<NavTreeItem>().Select(n => n.Description));
					f.Close();
				}
			}
			finally
			{
				// Registry key names are case-insensitive, so this is the key the library tests
				// use. Writing the DWORD and refreshing APIHelper hands later tests the code they
				// started with.
				Registry.CurrentUser.CreateSubKey(@"software\ndu\alvolix").SetValue("plastupdate", (int)before, RegistryValueKind.DWord);
				APIHelper.RefreshPlastupdate();
			}
		}

		[Fact]
		public void NewEditorKeepsItsMinimumSizeRefusesTakenNamesAndKeepsDynamicContentsUnselected()
		{
			// With the saved dynamic size cleared, the editor opens at its own default size.
			EllaRel.DataAccess.Properties.Settings.Default.DynamicFwlSize = System.Drawing.Size.Empty;
			using (var f = Open(new FormWLMaker(new GlobalsForNavtreeStuff(), false, "")))
			{
				Assert.Equal(f.MinimumSize, f.Size); // no size saved yet: Windows keeps a form at least its MinimumSize
				Pick(Find<TreeListView>(f, "tv"), n => n.NavID == 100);
				var lv2 = Find<ObjectListView>(f, "lv2");
				// A selection made in the dynamic editor's contents is undone, so lv2 keeps no
				// selected rows.
				lv2.SelectedIndices.Add(0);
				Pump(100);
				Assert.Empty(lv2.SelectedIndices);

				var name = Find<TextBox>(f, "tbWatchlistName");
				var save = Find<Button>(f, "btnSave");
				// Names are compared without regard to case. 'us TECH' matches the existing US
				// Tech list, so the warning label shows and Save is disabled.
				name.Text = "us TECH";
				Assert.True(Find<Label>(f, "lblWlName").Visible);
				Assert.False(save.Enabled);
				// '/' and '.' are replaced with '_' as the text changes, so 'a/b.' becomes the
				// free name 'a_b_'.
				name.Text = "a/b.";
				Assert.Equal("a_b_", name.Text);
				Assert.False(Find<Label>(f, "lblWlName").Visible);
				Assert.True(save.Enabled);
			}
		}

		[Fact]
		public void ContentsSearchStaysInTheListAndClosingUnsavedChangesAsksFirst()
		{
			using (var f = Open(new FormWLMaker(new GlobalsForNavtreeStuff(), WatchListType.Static, "US Tech")))
			{
				var lv2 = Find<ObjectListView>(f, "lv2");
				// This box searches the list's contents, not the candidates. 'soft' keeps two of
				// the three members.
				var search = Find<TextBox>(f, "tbNameSearch2");
				search.Focus();
				Pump(50);
				search.Text = "soft";
				KeyUp.Invoke(f, new object[] { search, new KeyEventArgs(Keys.T) });
				Assert.Equal(new[] { "$USXSOFT", "DWLT" }, Symbols(lv2));
				search.Text = "";
				KeyUp.Invoke(f, new object[] { search, new KeyEventArgs(Keys.Back) });
				Assert.Equal(new[] { "$USXSOFT", "ARVX", "DWLT" }, Symbols(lv2));

				// Removing ARVX marks the list modified, so Close asks first. No keeps the form
				// open, and Yes closes it without saving.
				Select(lv2, "ARVX");
				Find<Button>(f, "btnRemove").PerformClick();
				string asked = null;
				Answering(f.Close, d => { asked = d.Text; Press(d, "No"); });
				Assert.Equal("Watchlist Modified", asked);
				Assert.True(f.Visible);
				Answering(f.Close, d => Press(d, "Yes"));
				Assert.False(f.Visible);
			}
			// US Tech still holds its three assets, so the removal was discarded.
			var (rc, wl) = Api.GetWatchlist("US Tech");
			Assert.Equal(3, wl.AssetIdList.Count);
		}

		[Fact]
		public void ProductCodeScreenTicksTheGivenBitsOrTheRegistrys()
		{
			// Given the code text 5, the dialog ticks ASX and US. btnRegLoad then loads the
			// registry's code, which equals LastUpdate, and ticks 17 rows.
			using (var d = new FormPlastUpdate("5"))
			{
				d.Show();
				Pump(100);
				var lv = Find<ObjectListView>(d, "lv");
				Assert.Equal(new[] { "ASX", "US" }, lv.CheckedObjects.Cast<object>().Select(o => o.ToString()));
				Find<Button>(d, "btnRegLoad").PerformClick();
				Assert.Equal(APIHelper.LastUpdate.ToString(), Find<TextBox>(d, "tb").Text);
				Assert.Equal(17, lv.CheckedObjects.Count);
			}
		}
	}
}
