using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EllaRel.DataAccess;
using Xunit;
using static EllaRel.Tests.Helpers;
using Database = EllaRel.Storage.Base.Enumerations.Database;

namespace EllaRel.Tests
{
	/// <summary>Reading watchlists and UpdateWatchlistConstituents, on the updater's sample lists and nav tree.</summary>
	[Collection("data")]
	public class WatchlistTests
	{
		/// <summary>Rebuilds a dynamic list from its nav tree entry and checked filters, as ProcessWatchlist does.</summary>
		static string[] Rebuilt(Watchlist wl)
		{
			wl.RefreshFilterGroupsAndLists(false);
			wl.RefreshassetDyamicAssetIdList();
			wl.ConstituentCount = wl.AssetIdList.Count;
			return Symbols(wl);
		}

		/// <summary>Writes a watchlist file in the layout of the given schema (0: none, the file ends after the author).</summary>
		static void WriteOld(string file, int navid, string filterState, int[] ids, ushort schema)
		{
			using (var w = new BinaryWriter(File.Create(Path.Combine(Api.WatchlistPath, file))))
			{
				w.Write(navid);
				w.Write(new DateTime(2020, 1, 1).ToOADate());
				w.Write(filterState);
				w.Write(ids.Length);
				foreach (int id in ids)
					w.Write(id);
				w.Write("Me");
				if (schema > 0)
				{
					w.Write((byte)0);
					w.Write(schema);
				}
			}
		}

		[Fact]
		public void ListsOfEachKindGiveTheirSecurities()
		{
			var tech = Get("US Tech");
			Assert.Equal(WatchListType.Static, tech.WatchListType);
			Assert.Equal(new[] { "$USXSOFT", "ARVX", "DWLT" }, Symbols(tech));

			// Dynamic lists: the stored ids, and the same ids rebuilt through BuildQuery on each database of the entry.
			var miners = Get("NA Miners");
			Assert.Equal(WatchListType.Dynamic, miners.WatchListType);
			Assert.Equal(new[] { "CPRZ", "TNDR.ca" }, Symbols(miners));
			Assert.Equal(new[] { "CPRZ", "TNDR.ca" }, Rebuilt(miners));
			Assert.Contains("s1.gicscode/100=151040", miners.SqlText);
			Assert.Equal(new[] { "$USXENGY", "$USXENGYTR", "$USXSOFT", "$USXSOFTTR", "$USXTECH", "$USXTECHTR" }, Rebuilt(Get("Industry Indices")));
			Assert.Equal(new[] { "GLVD" }, Rebuilt(Get("US Delisted")));
			Assert.Equal(new[] { "ARVX", "BLQN", "CPRZ", "DWLT", "EMBQ" }, Rebuilt(Get("US Stocks")));
			// A database whose query fails (here one not installed) is passed over, and the next one still answers.
			var dbs = new List<Database> { Database.StocksUK, Database.IndicesUS };
			Api.GetSecurityList(dbs, "SELECT a1.assetid FROM asset a1", null, out var found);
			Assert.Contains(found, s => s.Symbol == "$USX500");
			Api.GetSecurityList(dbs, "SELECT a1.assetid FROM asset a1", out found);
			Assert.Contains(found, s => s.Symbol == "$USX500");

			var picks = Get("Core Picks");
			Assert.Equal(WatchListType.Set, picks.WatchListType);
			Assert.Equal(new[] { "ARVX", "CPRZ", "DWLT", "TNDR.ca" }, Symbols(picks));

			var (rc, names) = Api.GetAllWatchlistNames();
			Assert.Equal(OperationResult.Success, rc);
			Assert.Subset(new HashSet<string>(names), new HashSet<string> { "AU Stocks", "Core Picks", "Industry Indices", "NA Miners", "US Delisted", "US Stocks", "US Tech" });
			Assert.DoesNotContain("Energy Package", names);
			var full = Api.GetAllWatchlists();
			Assert.Equal(OperationResult.Success, full._result);
			Assert.Equal(3, full.data.Single(w => w.Name == "US Tech").AssetIdList.Count);
			var fast = Api.GetAllWatchlists(Watchlist.WLLoadType.Fast).data.Single(w => w.Name == "US Stocks");
			Assert.Equal((5, 0, WatchListType.Dynamic), (fast.ConstituentCount, fast.AssetIdList.Count, fast.WatchListType));
			Assert.Equal(OperationResult.Success, Api.GetPackageWatchlists(out var packages));
			Assert.Equal(new[] { "EMBQ" }, Symbols(packages.Single(w => w.Name == "Energy Package")));
			Assert.Equal("Australian Stocks/300/StocksAustralia,US History/1650/ushistorix,US Indices/500/IndicesUS,US Stocks/100/StocksUSA",
				string.Join(",", Api.GetPreDefinedWatchlists().Select(p => p.Name + "/" + p.Navid + "/" + p.Db)));
		}

		[Fact]
		public void RefreshRebuildsDynamicAndCombinedListsAndWritesTheTextFiles()
		{
			string txt = Path.Combine(Api.WatchlistPath, "txt");
			try
			{
				// A dynamic list whose stored ids are stale, and a combined list of it.
				WriteOld("Test Price.wld", 500, "202", new[] { 9001 }, 5);
				var set = new Watchlist("Test Price Set", WatchListType.Set, Watchlist.WLLoadType.Full);
				set.CombinedWatchlists = new List<WatchListCombineItem> { new WatchListCombineItem("Test Price", true), new WatchListCombineItem("US Tech", true) };
				Assert.True(set.Save());
				UpdateWatchlistConstituents.RefreshAllWatchlists();
				Assert.Equal(new[] { "$USX500" }, Symbols(Get("Test Price")));
				Assert.Equal(new[] { 392, 1001, 1004, 9002 }, Get("Test Price Set").AssetIdList.OrderBy(id => id));
				Assert.Equal(new[] { "CPRZ", "TNDR.ca" }, Symbols(Get("NA Miners")));

				File.Delete(Path.Combine(txt, "lastupdated.flg"));
				UpdateWatchlistConstituents.RefreshTextfiles();
				Assert.Equal(new[] { "$USX500", "$USXSOFT", "ARVX", "DWLT" }, File.ReadAllLines(Path.Combine(txt, "Test Price Set.txt")).OrderBy(s => s, StringComparer.Ordinal));
				Assert.Equal(new[] { "CPRZ", "TNDR.ca" }, File.ReadAllLines(Path.Combine(txt, "NA Miners.txt")));
				Assert.False(File.Exists(Path.Combine(txt, "Energy Package.txt")));
				// Unchanged text files leave the flag file alone.
				Assert.False(File.Exists(Path.Combine(txt, "lastupdated.flg")));
				WriteOld("Test Price.wld", 500, "202", new[] { 9001 }, 5);
				UpdateWatchlistConstituents.RefreshTextfiles("Test Price");
				Assert.Equal(new[] { "$USXENGY" }, File.ReadAllLines(Path.Combine(txt, "Test Price.txt")));
				Assert.True(DateTime.Now - DateTime.Parse(File.ReadAllText(Path.Combine(txt, "lastupdated.flg"))) < TimeSpan.FromMinutes(1));
			}
			finally
			{
				DeleteWatchlists("Test Price.wld", "Test Price Set.wlc");
			}
		}

		[Fact]
		public void CombinedListsExcludeMembersAndIntersectTwoOrMore()
		{
			SecurityList Combine(WatchListCombineType method, params (string, bool)[] members)
			{
				var wl = new Watchlist("", WatchListType.Set, Watchlist.WLLoadType.Full) { CombineMethod = method };
				wl.CombinedWatchlists = members.Select(m => new WatchListCombineItem(m.Item1, m.Item2)).ToList();
				Assert.Equal(OperationResult.Success, wl.GetSecurityList(out var items));
				return items;
			}
			string Join(SecurityList items) => string.Join(",", items.Select(s => s.Symbol));
			// Results come in asset id order.
			Assert.Equal("BLQN,CPRZ,EMBQ", Join(Combine(WatchListCombineType.Union, ("US Stocks", true), ("US Tech", false))));
			Assert.Equal("ARVX,DWLT", Join(Combine(WatchListCombineType.Intersection, ("US Stocks", true), ("US Tech", true))));
			Assert.Equal("CPRZ", Join(Combine(WatchListCombineType.Intersection, ("US Stocks", true), ("Core Picks", true), ("US Tech", false))));
			// CPRZ is in two of the three lists only.
			Assert.Equal("ARVX,DWLT", Join(Combine(WatchListCombineType.Intersection, ("US Stocks", true), ("Core Picks", true), ("US Tech", true))));
			// One included member: the intersection is that member's list.
			Assert.Equal("ARVX,DWLT,$USXSOFT", Join(Combine(WatchListCombineType.Intersection, ("US Tech", true), ("NA Miners", false))));
			// A missing member adds nothing.
			Assert.Equal("ARVX,DWLT,$USXSOFT", Join(Combine(WatchListCombineType.Union, ("US Tech", true), ("Nowhere", true))));
			var empty = new Watchlist("", WatchListType.Set, Watchlist.WLLoadType.Full);
			Assert.Equal(OperationResult.Warning, empty.GetSecurityList(out var none));
			Assert.Empty(none);
		}

		[Fact]
		public void FilterGroupsWithNothingCheckedSelectNothingAndDependentFiltersFollowTheirFilter()
		{
			var wl = new Watchlist("", false) { FilterState = "17" };
			wl.NavidSelected = 100;
			wl.FilterCheckedStateLoad(true);
			Assert.Empty(Rebuilt(wl));
			Assert.Contains("1=0", wl.SqlText);

			// 111 depends on Materials (102): with Energy only, its group is off.
			wl.FilterState = "17,101,111";
			wl.FilterCheckedStateLoad(true);
			Assert.Equal(new[] { "EMBQ" }, Rebuilt(wl));
			Assert.DoesNotContain("151040", wl.SqlText);
			Assert.False(wl.FilterList[111].IsActiveFilter);

			// A radio group adds its checked filter; the nav tree entry's own tables and where clause apply.
			wl.NavidSelected = 110;
			wl.FilterState = "17,101,102,103,105,107,111,112";
			wl.FilterCheckedStateLoad(true);
			Assert.Equal(new[] { "CPRZ", "EMBQ" }, Rebuilt(wl));
			wl.NavidSelected = 500;
			wl.FilterState = "202";
			wl.FilterCheckedStateLoad(true);
			Assert.Equal(new[] { "$USX500" }, Rebuilt(wl));

			// On a delisted entry the delisted filter 18 defaults to checked.
			wl.NavidSelected = 1650;
			wl.FilterState = "17,101,102,103,105,107,111,112";
			wl.FilterCheckedStateLoad(true);
			wl.RefreshFilterGroupsAndLists(true);
			Assert.True(wl.FilterList[18].Checked);
			Assert.Equal(new[] { "FNWK", "GLVD" }, Rebuilt(wl));
		}

		[Fact]
		public void NamesWithAnyExtensionFindTheListAndMissingListsAreReported()
		{
			Assert.Equal("US Tech", Get("US Tech.wls").Name);
			Assert.Equal(WatchListType.Dynamic, Get("NA Miners.wld").WatchListType);
			Assert.Equal(WatchListType.Set, Get("Core Picks.wlc").WatchListType);
			// Package lists are not watchlists of their own.
			Assert.Equal((OperationResult.WatchlistDoesNotExist, (Watchlist)null), Api.GetWatchlist("Energy Package.wlh"));
			Assert.Equal((OperationResult.WatchlistDoesNotExist, (Watchlist)null), Api.GetWatchlist("Nowhere"));
			Assert.False(new Watchlist(Path.Combine(Api.WatchlistPath, "Nowhere.wls")).Found);
		}

		[Fact]
		public void OlderFilesAreUpgradedToSchema5OnLoad()
		{
			try
			{
				// Schema 1 stores the filters that differ from their default: 18 (default off) is on.
				WriteOld("Test Old.wld", 100, "18", new[] { 1001 }, 1);
				var wl = Get("Test Old");
				var all = new[] { 17L, 18, 101, 102, 103, 105, 107, 111, 112, 201 };
				Assert.Equal(all, wl.FilterList.Values.Where(f => f.Checked).Select(f => f.FilterID).OrderBy(id => id));
				using (var r = new BinaryReader(File.OpenRead(wl.FullPathName)))
				{
					Assert.Equal(100, r.ReadInt32());
					r.ReadDouble();
					Assert.Equal(all, r.ReadString().Split(',').Select(long.Parse).OrderBy(id => id));
					Assert.Equal(1, r.ReadInt32());
					Assert.Equal(1001, r.ReadInt32());
					Assert.Equal(("Me", 0, 5), (r.ReadString(), r.ReadByte(), r.ReadUInt16()));
				}

				// Schema 4: only the sector group (47), new in schema 5, is checked in full.
				WriteOld("Test Old.wld", 100, "17,111", new[] { 1001 }, 4);
				Assert.Equal(new[] { 17L, 101, 102, 103, 105, 107, 111 }, Get("Test Old").FilterState.Split(',').Select(long.Parse).OrderBy(id => id));
				// Without a schema id the file counts as current.
				WriteOld("Test Old.wld", 100, "17", new[] { 1001 }, 0);
				Assert.Equal("17", Get("Test Old").FilterState);
			}
			finally
			{
				DeleteWatchlists("Test Old.wld");
			}
		}
	}
}
