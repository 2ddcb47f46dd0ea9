using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using EllaRel.DataAccess;
using EllaRel.WatchListLibrary;
using Microsoft.Win32;
using Xunit;
using static EllaRel.Tests.Helpers;

namespace EllaRel.Tests
{
	/// <summary>WatchlistLibraryUserControl, the combined lists saved from FormWatchListCombineEdit and FormWatchListManageDefaults; driven through the screen's buttons on the sample.</summary>
	[Collection("data")]
	public class LibraryScreenTests
	{
		static string Wl(string file) => Path.Combine(Api.WatchlistPath, file);

		/// <summary>Shows the screen in a form and runs the test on it.</summary>
		static void OnScreen(Action<WatchlistLibraryUserControl> test)
		{
			using (var host = new Form { Width = 500, Height = 500 })
			{
				var screen = new WatchlistLibraryUserControl { Dock = DockStyle.Fill };
				host.Controls.Add(screen);
				host.Show();
				test(screen);
			}
		}

		/// <summary>Selects the named rows, then clicks the button and answers each dialog that comes up in turn with the next step.</summary>
		static void Click(WatchlistLibraryUserControl screen, string button, string[] select, params Action<Form>[] steps)
		{
			var lv = Find<ListView>(screen, "lvWatchlists");
			if (select != null)
				foreach (ListViewItem item in lv.Items)
					item.Selected = select.Contains(item.Text);
			Answering(() => Find<Button>(screen, button).PerformClick(), steps);
		}

		static string[] Rows(WatchlistLibraryUserControl screen) =>
			Find<ListView>(screen, "lvWatchlists").Items.Cast<ListViewItem>().Select(i => string.Join("/", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text)) + (i.Selected ? "*" : "")).ToArray();

		static Watchlist Combined(string name) => new Watchlist(Wl(name + ".wlc"), Watchlist.WLLoadType.Fast);

		static string Members(Watchlist wl) => wl.CombineMethod + ":" + string.Join(",", wl.CombinedWatchlists.Select(c => c.Name + (c.Included ? "+" : "-")));

		static void NewSet(Form f) => Press(f, "Set");

		static Action<Form> Name(string name) => f =>
		{
			Find<TextBox>(f, "tbWatchlistName").Text = name;
			Find<Button>(f, "btnOK").PerformClick();
		};

		[Fact]
		public void ScreenListsTheWatchlistsAndMakesEditsAndDeletesThem()
		{
			OnScreen(screen =>
			{
				try
				{
					Assert.Equal(new[] { "AU Stocks/Dynamic/2", "Core Picks/Combined/4", "Industry Indices/Dynamic/6", "NA Miners/Dynamic/2", "US Delisted/Dynamic/1", "US Stocks/Dynamic/5", "US Tech/Static/3" }, Rows(screen));
					Assert.False(Find<Button>(screen, "btnEdit").Enabled);

					// New, Set: the selected lists become the new combined list's members.
					Click(screen, "btnNew", new[] { "US Tech", "NA Miners" }, NewSet, Name("Test Set"));
					Assert.Contains("Test Set/Combined/5*", Rows(screen));
					Assert.Equal("Union:NA Miners+,US Tech+", Members(Combined("Test Set")));

					// Edit opens the combined editor with the list's name fixed; Cancel changes nothing.
					string names = null;
					Click(screen, "btnEdit", null, f =>
					{
						names = string.Join(",", Find<DataGridView>(f, "dataGridView1").Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value + "/" + r.Cells[1].Value + "/" + r.Cells[2].Value));
						Assert.False(Find<TextBox>(f, "tbWatchlistName").Enabled);
						Assert.Equal("Test Set", Find<TextBox>(f, "tbWatchlistName").Text);
						Press(f, "Cancel");
					});
					Assert.Equal("NA Miners/Dynamic/Included,US Tech/Static/Included", names);
					Assert.Contains("Test Set/Combined/5*", Rows(screen));

					// Delete asks first: No keeps the list, Yes deletes it and its text export.
					Click(screen, "btnDelete", null, f => Press(f, "No"));
					Assert.True(File.Exists(Wl("Test Set.wlc")));
					Click(screen, "btnDelete", null, f => Press(f, "Yes"));
					Assert.False(File.Exists(Wl("Test Set.wlc")));
					Assert.False(File.Exists(Path.Combine(Api.WatchlistPath, "txt", "Test Set.txt")));
					Assert.Equal(7, Rows(screen).Length);
				}
				finally
				{
					DeleteWatchlists("Test Set.wlc");
				}
			});
		}

		[Fact]
		public void CombinedListIsSavedFromTheEditorsResults()
		{
			OnScreen(screen =>
			{
				try
				{
					// Core Picks (ARVX CPRZ DWLT TNDR.ca) and US Tech (ARVX DWLT $USXSOFT): 5 in the union, 2 in the intersection.
					string counts = "";
					Click(screen, "btnNew", new[] { "Core Picks", "US Tech" }, NewSet, f =>
					{
						counts = Find<Label>(f, "lblNumConstituents").Text;
						Find<RadioButton>(f, "rdoIntersection").Checked = true;
						counts += "," + Find<Label>(f, "lblNumConstituents").Text;
						Name("Test Both")(f);
					});
					Assert.Equal("5,2", counts);
					Assert.Equal("Intersection:Core Picks+,US Tech+", Members(Combined("Test Both")));
					Assert.Equal(new[] { "ARVX", "DWLT" }, Symbols(Get("Test Both")));

					// Edit: excluding US Tech leaves Core Picks minus US Tech.
					Click(screen, "btnEdit", null, f =>
					{
						Find<DataGridView>(f, "dataGridView1").Rows[1].Cells[2].Value = "Excluded";
						Assert.False(Find<RadioButton>(f, "rdoIntersection").Enabled);
						Find<Button>(f, "btnOK").PerformClick();
					});
					Assert.Equal("Intersection:Core Picks+,US Tech-", Members(Combined("Test Both")));
					Assert.Equal(new[] { "CPRZ", "TNDR.ca" }, Symbols(Get("Test Both")));
					Assert.Contains("Test Both/Combined/2*", Rows(screen));
				}
				finally
				{
					DeleteWatchlists("Test Both.wlc");
				}
			});
		}

		[Fact]
		public void DefaultsDeleteUntickedListsAndRememberTheChoice()
		{
			string au = Wl("AU Stocks.wld"), set = Wl("useralvolixwatchlist.set");
			byte[] original = File.ReadAllBytes(au);
			var key = Registry.CurrentUser.CreateSubKey(@"Software\NDU\alvolix");
			object install = key.GetValue("InstallPath");
			OnScreen(screen =>
			{
				try
				{
					string shown = null;
					Action<Form> defaults = f => Press(f, "Defaults");
					Action<Form> toggleAu = f =>
					{
						var clb = Find<CheckedListBox>(f, "clbAlvolixWLs");
						shown = string.Join(",", Enumerable.Range(0, clb.Items.Count).Select(i => clb.Items[i] + (clb.GetItemChecked(i) ? "+" : "-")));
						clb.SetItemChecked(clb.Items.IndexOf("AU Stocks"), !clb.GetItemChecked(clb.Items.IndexOf("AU Stocks")));
						Find<Button>(f, "btnOK").PerformClick();
					};
					// The bundles 4 (US) and 1 (AU) both fit the sample's product bits; a corrupt saved choice counts as none.
					File.WriteAllText(set, "not a list");
					Click(screen, "btnNew", null, defaults, toggleAu);
					Assert.Equal("AU Stocks+,Industry Indices+,US Stocks+,US Tech+", shown);
					Assert.False(File.Exists(au));
					Assert.DoesNotContain(Rows(screen), r => r.StartsWith("AU Stocks"));

					// The choice is remembered; ticking the list again records it, for the next data update to return it.
					Click(screen, "btnNew", null, defaults, toggleAu);
					Assert.Equal("AU Stocks-,Industry Indices+,US Stocks+,US Tech+", shown);
					using (var stream = File.OpenRead(set))
						Assert.True(((List<EnabledAlvolixWatchlists>)new BinaryFormatter().Deserialize(stream)).Single(w => w.WLName == "AU Stocks").Enabled);

					// Without the bundles' folder the dialog still opens, with no lists.
					key.SetValue("InstallPath", Api.WatchlistPath);
					Click(screen, "btnNew", null, defaults, f => { shown = Find<CheckedListBox>(f, "clbAlvolixWLs").Items.Count.ToString(); Press(f, "Cancel"); });
					Assert.Equal("0", shown);
				}
				finally
				{
					key.SetValue("InstallPath", install);
					if (!File.Exists(au))
						File.WriteAllBytes(au, original);
					File.Delete(set);
				}
			});
		}

		[Fact]
		public void ListsThatACombinedListIncludesAreNotDeleted()
		{
			OnScreen(screen =>
			{
				string caption = null;
				Click(screen, "btnDelete", new[] { "US Tech" }, f => { caption = f.Text; Press(f, "OK"); });
				Assert.Equal("Unable to delete watchlist", caption);
				Assert.True(File.Exists(Wl("US Tech.wls")));

				// Nor through the defaults: nothing is deleted and the choice is not saved.
				Click(screen, "btnNew", null, f => Press(f, "Defaults"), f =>
				{
					var clb = Find<CheckedListBox>(f, "clbAlvolixWLs");
					clb.SetItemChecked(clb.Items.IndexOf("US Tech"), false);
					clb.SetItemChecked(clb.Items.IndexOf("AU Stocks"), false);
					Find<Button>(f, "btnOK").PerformClick();
				}, f => { caption = f.Text; Press(f, "OK"); });
				Assert.Equal("Unable to delete watchlist", caption);
				Assert.True(File.Exists(Wl("US Tech.wls")) && File.Exists(Wl("AU Stocks.wld")));
				Assert.False(File.Exists(Wl("useralvolixwatchlist.set")));
			});
		}

		[Fact]
		public void CombinedListEditedToLeaveNoConstituentsIsSavedOnlyAfterTheWarning()
		{
			var wl = new Watchlist("Test Empty", WatchListType.Set, Watchlist.WLLoadType.Fast);
			wl.CombinedWatchlists = new List<WatchListCombineItem> { new WatchListCombineItem("NA Miners", true), new WatchListCombineItem("US Delisted", true) };
			wl.BuildAssetListFromCombined();
			Assert.True(wl.Save());
			OnScreen(screen =>
			{
				try
				{
					var warnings = new List<string>();
					Action<Form> excludeAllAndOk = f =>
					{
						foreach (DataGridViewRow row in Find<DataGridView>(f, "dataGridView1").Rows)
							row.Cells[2].Value = "Excluded";
						Assert.Equal("0", Find<Label>(f, "lblNumConstituents").Text);
						Find<Button>(f, "btnOK").PerformClick();
					};
					// Cancel in the warning returns to the editor, and the list is unchanged; OK saves it.
					Click(screen, "btnEdit", new[] { "Test Empty" }, excludeAllAndOk, f => { warnings.Add(f.Text); Press(f, "Cancel"); },
						f =>
						{
							Assert.Equal("Union:NA Miners+,US Delisted+", Members(Combined("Test Empty")));
							Find<Button>(f, "btnOK").PerformClick();
						}, f => { warnings.Add(f.Text); Press(f, "OK"); });
					Assert.Equal(2, warnings.Count(w => w == "Warning! Watchlist has no constituents."));
					Assert.Equal("Union:NA Miners-,US Delisted-", Members(Combined("Test Empty")));
					Assert.Contains("Test Empty/Combined/0*", Rows(screen));
				}
				finally
				{
					DeleteWatchlists("Test Empty.wlc");
				}
			});
		}
	}
}
