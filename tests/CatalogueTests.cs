/*
 * Checks symbol and id lookups, the database catalogue, asset info and program registration
 * against the sample that the shared fixture writes. Some tests need another state. They change a
 * file, the registry or the folder Api starts on, make Api read it again where needed, assert, and
 * then put the original back in a finally block. Every test in the "data" collection shares the
 * one folder and the one Api of the process. Without the closing restore and refresh, whichever
 * test runs next would see the altered mapping or catalogue.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Alvolix.Utils;
using EllaRel.DataAccess;
using Microsoft.Win32;
using Xunit;
using Database = EllaRel.Storage.Base.Enumerations.Database;

namespace EllaRel.Tests
{
	/// <summary>Symbol and asset mapping (codemap.cobra), the database catalogue and StoreAppFolder's registration, on the updater's sample.</summary>
	[Collection("data")]
	public class CatalogueTests
	{
		/// <summary>
		/// The shared fixture, used here only for the path of the sample folder.
		/// </summary>
		private readonly DataFolderFixture data;

		public CatalogueTests(DataFolderFixture data)
		{
			this.data = data;
		}

		[Fact]
		public void SymbolsNamesAndAssetIdsMapBothWays()
		{
			// GetAssetId is given the exact codemap symbol, while GetAssetIdFromSymbol is given it
			// in lower case and still finds 1001. The name and short-name lookups return the
			// strings the sample's Add call stores for ARVX.
			Assert.Equal((OperationResult.Success, 1001), Api.GetAssetId("ARVX"));
			Assert.Equal((OperationResult.Success, 1001), Api.GetAssetIdFromSymbol("arvx"));
			Assert.Equal("ARVX", Api.GetSymbol(1001).Item2);
			Assert.Equal("Arvex Instruments Inc", Api.GetSecurityName("ARVX").Item2);
			Assert.Equal("Arvex Instr", Api.GetSecurityNameShort(1001).Item2);
			Assert.Equal((OperationResult.Success, "Glenvard Textiles Inc", "GLVD"), Api.GetSymbolAndName(2002));
			Assert.Equal((OperationResult.Success, "$USX500", "US Comp 500"), Api.GetAbbrSymbolAndName(392));
			Assert.True(Api.IsValidTicker(5002));
			Assert.Equal("KTNH25", Api.GetAssetIdSymbolDictionary().Item2[5001]);
			Assert.Equal(8001, Api.GetCodeAssetIdDictionary()["QVTM"]);
			// Misses come back as results rather than exceptions: an unknown symbol and id 1,
			// which the sample never adds, give AccessDenied with 0, and IsValidTicker turns
			// false.
			Assert.Equal((OperationResult.AccessDenied, 0), Api.GetAssetId("NOPE"));
			Assert.Equal(OperationResult.AccessDenied, Api.GetSymbol(1).Item1);
			Assert.Equal(OperationResult.AccessDenied, Api.GetSymbolAndName(1).Item1);
			Assert.False(Api.IsValidTicker(1));

			// A reload while the updater holds the codemap's lock (its second byte) keeps the mapping it had.
			string codemapLock = Path.Combine(data.Folder, "codemap.lock");
			// The lock's current bytes are kept so the finally block can write them back exactly.
			// The held state writes 0, 1, 0 over the first three bytes and keeps the fourth, so
			// the file must hold at least four bytes.
			byte[] free = File.ReadAllBytes(codemapLock);
			File.WriteAllBytes(codemapLock, new byte[] { 0, 1, 0, free[3] });
			try
			{
				Api.RefreshDatabaseList();
				Assert.Equal((OperationResult.Success, 1001), Api.GetAssetId("ARVX"));
			}
			finally
			{
				// Restoring first and then refreshing lets later tests reload the codemap with the
				// lock free.
				File.WriteAllBytes(codemapLock, free);
				Api.RefreshDatabaseList();
			}
		}

		[Fact]
		public void AuAndCaSuffixesFindTheLowerCaseCodemapSymbols()
		{
			// The upper-case .AU and .CA suffixes reach the lower-case symbols the sample stores
			// (KRBX.au, TNDR.ca). The last two asserts show that the suffix is required and must
			// name the right country.
			Assert.Equal((OperationResult.Success, 3001), Api.GetAssetIdFromSymbol("KRBX.AU"));
			Assert.Equal((OperationResult.Success, 4002), Api.GetAssetIdFromSymbol("TNDR.CA"));
			Assert.Equal("Wattlemoor Pastoral Ltd", Api.GetSecurityName("WTLM.AU").Item2);
			Assert.Equal(3001, Api.GetAssetInfo("KRBX.AU").AssetId);
			Assert.Equal((OperationResult.AccessDenied, 0), Api.GetAssetIdFromSymbol("KRBX"));
			Assert.Equal((OperationResult.AccessDenied, 0), Api.GetAssetIdFromSymbol("KRBX.CA"));
		}

		[Fact]
		public void DatabaseCatalogueAndAssetInfo()
		{
			// Both lists are checked for sorted order and, through Assert.Subset, only for holding
			// the sample's entries, so other databases in the folder do not break the test.
			Assert.True(Api.DatabasesOpenedOK);
			var names = Api.GetAllDatabaseNames().Item2;
			Assert.Equal(names.OrderBy(n => n), names);
			Assert.Subset(new HashSet<string>(names), new HashSet<string> { "Australian Stocks", "Canadian Stocks", "ETFs", "Futures", "US Delisted", "US History", "US Indices", "US Stocks" });
			var symbols = Api.GetDatabaseSymbols("US Stocks").Item2;
			Assert.Equal(symbols.OrderBy(n => n), symbols);
			Assert.Subset(new HashSet<string>(symbols), new HashSet<string> { "ARVX", "BLQN", "CPRZ", "DWLT", "EMBQ" });
			Assert.Subset(new HashSet<int>(Api.GetDatabaseAssetIds("Futures").Item2), new HashSet<int> { 5001, 5002 });
			Assert.Equal(OperationResult.DatabaseNotAvailable, Api.GetDatabaseSymbols("Nowhere").Item1);
			Assert.True(Api.DBAvailable(Database.IndicesUS));
			Assert.False(Api.DBAvailable(Database.StocksUK));
			// The first three US Indices ids come in ascending order, 392, 9001, 9002, which is
			// also the order the sample adds them.
			Assert.Equal(new long[] { 392, 9001, 9002 }, Api.GetAssetList(Database.IndicesUS).Select(a => a.AssetId).Take(3));
			Assert.Equal(5100, Api.GetAdvancedAssetList(Database.FuturesEOD).Single(a => a.AssetId == 5002).IssuerId);
			Assert.Equal(100, Api.GetAssetInfo("GLVD").StatusCode);
			var ex = Api.GetAssetInfoEx(1001);
			// The expected PCode 4, base type 1 and subtype 10 are the values the sample passes
			// for ARVX as US, Equity and OrdinaryShare.
			Assert.Equal(("ARVX", "Arvex Instruments Inc", "Arvex Instr", 4L, 1, 10), (ex.Basic.Symbol, ex.Basic.Name, ex.ShortName, ex.PCode, ex.AssetTypes.BaseType, ex.AssetTypes.Subtype1));
			// 522 is the weekday count from 2023-01-02 to 2024-12-31. 2023 runs exactly 52 weeks
			// from that Monday, giving 260. 2024 has 366 days, which leaves Monday 30 and Tuesday
			// 31 December over, giving 262.
			Assert.Equal((new DateTime(2023, 1, 2), new DateTime(2024, 12, 31), 522), (ex.FirstDate, ex.LastDate, ex.RecordCount));
			Assert.Null(Api.GetAssetInfoEx(1));
			Assert.Equal(14, Api.GetAssetTypeCollection("QVTM").Subtype1);
			Assert.Equal("Exchange Traded Fund", Api.GetAssetTypeList().Single(t => t.AssetTypeId == 14).AssetTypeName);
			// The sample's dilutiontype table has four rows (1, 2, 10, 11), two of them dividends
			// by name, which matches the counts 2 here and 4 below.
			Assert.Equal(2, Api.GetDividendTypeList().Count);
			// Reading the dilution types leaves another reader's count in the core lock file alone.
			string coreLock = Path.Combine(data.Folder, "core.lock");
			File.WriteAllBytes(coreLock, new byte[] { 1 });
			Assert.Equal(4, Api.GetDilutionTypeListRestricted().Count);
			Assert.Equal(new byte[] { 1 }, File.ReadAllBytes(coreLock));
			// The update times are compared with the write time of the US price file the fixture
			// wrote, so they must be equal or later. An unknown database name gives
			// DateTime.MinValue instead of failing.
			var newest = File.GetLastWriteTime(Path.Combine(data.Folder, "StocksUSA.price.data.cobra"));
			Assert.True(Api.GetLastDatabaseUpdateTime("US Stocks") >= newest);
			Assert.True(Api.LastDatabaseUpdateTime >= newest);
			Assert.Equal(DateTime.MinValue, Api.GetLastDatabaseUpdateTime("Nowhere"));
			Assert.Matches(@"^\d+\.\d+", Api.DllVersion);
		}

		[Fact]
		public void DelistedPseudoDatabasesSplitTheHistoryByStatusAndShowPerHistoryExtentDisplay()
		{
			// US History and US Delisted split the ushistorix assets by status. FNWK, added with
			// status 0, is listed. GLVD, added with status 100, is only in the delisted database.
			var listed = Api.GetDatabaseSymbols("US History").Item2;
			var delisted = Api.GetDatabaseAssetIds("US Delisted").Item2;
			Assert.Contains("FNWK", listed);
			Assert.DoesNotContain("GLVD", listed);
			Assert.Contains(2002, delisted);
			Assert.DoesNotContain(2001, delisted);
			// The delisted database's symbols are exactly the symbols of its ids, in sorted order.
			Assert.Equal(delisted.Select(id => Api.GetSymbol(id).Item2).OrderBy(n => n), Api.GetDatabaseSymbols("US Delisted").Item2);
			// The value is changed under the current user's key with no refresh, and the names are
			// asked for at once. The finally block writes back the sample's exact value so US
			// Delisted is shown again to other tests.
			using (var key = Registry.CurrentUser.CreateSubKey(@"Software\Ndu\alvolix"))
			{
				key.SetValue("historyextentdisplay", "audelisted=1,cadelisted=1");
				try
				{
					var names = Api.GetAllDatabaseNames().Item2;
					Assert.Contains("US History", names);
					Assert.DoesNotContain("US Delisted", names);
				}
				finally
				{
					key.SetValue("historyextentdisplay", "audelisted=1,cadelisted=1,usdelisted=1");
				}
			}
		}

		[Fact]
		public void CorruptCodemapIsDeletedAndLeavesNoMapping()
		{
			string map = Path.Combine(data.Folder, "codemap.cobra");
			byte[] good = File.ReadAllBytes(map);
			try
			{
				// The first record cut short after one character of its symbol.
				File.WriteAllBytes(map, good.Take(7).ToArray());
				// The seven bytes leave the first record short. The refresh must delete the file,
				// drop every mapping and report the databases as not opened.
				Api.RefreshDatabaseList();
				Assert.False(File.Exists(map));
				Assert.Equal(OperationResult.AccessDenied, Api.GetAssetId("ARVX").Item1);
				Assert.False(Api.DatabasesOpenedOK);
			}
			finally
			{
				File.WriteAllBytes(map, good);
				Api.RefreshDatabaseList();
			}
			// Checked after the finally block: writing the good bytes back and refreshing brings
			// the mapping back.
			Assert.Equal(1001, Api.GetAssetId("ARVX").Item2);
		}

		[Fact]
		public void CoreDatabaseOnlyInTheBinFolderIsOpenedFromThere()
		{
			// Every sample file is copied into <folder>-bin/bin, so the root holds nothing but
			// that subfolder and the core database can only be found in bin.
			string root = data.Folder + "-bin", bin = Path.Combine(root, "bin");
			Directory.CreateDirectory(bin);
			foreach (string file in Directory.GetFiles(data.Folder))
				File.Copy(file, Path.Combine(bin, Path.GetFileName(file)));
			// Api starts once per process: its start is run again on the other folder, then on the sample's.
			var init = typeof(Api).GetMethod("init", BindingFlags.NonPublic | BindingFlags.Static);
			try
			{
				// init is found by name through reflection. If it were renamed, GetMethod would
				// return null and Invoke would throw a NullReferenceException. The path passed
				// ends in a separator, like the sample's datapath registry value.
				init.Invoke(null, new object[] { root + Path.DirectorySeparatorChar });
				Assert.Equal((OperationResult.Success, 1001), Api.GetAssetId("ARVX"));
				Assert.Equal(522, Api.GetRecordCount(1001).recordCount);
			}
			finally
			{
				init.Invoke(null, new object[] { Api.DatabasePath });
				Directory.Delete(root, true);
			}
		}

		[Fact]
		public void StoreAppFolderRegistersTheProgramAndStartsAreCounted()
		{
			// StoreAppFolder is called twice to show that a repeat adds no row for the same name.
			Api.StoreAppFolder("EllaRel.Tests");
			Api.StoreAppFolder("EllaRel.Tests");
			string exe = Process.GetCurrentProcess().MainModule.FileName;
			using (var con = new SQLiteConnection("Data Source=" + Path.Combine(data.Folder, "ndu_integrations.ngdb") + ";version=3"))
			{
				con.Open();
				// An aggregate query without GROUP BY returns exactly one row even when nothing
				// matches. So r.Read() alone proves nothing; the expected count of 1 does.
				var cmd = new SQLiteCommand("SELECT applicationpath,installed,pluginversion,count(*) FROM applicationpaths WHERE applicationname='EllaRel.Tests'", con);
				using (var r = cmd.ExecuteReader())
				{
					Assert.True(r.Read());
					Assert.Equal((Path.GetDirectoryName(exe), 1L, Assembly.GetEntryAssembly().GetName().Version.ToString(), 1L), (r.GetString(0), r.GetInt64(1), r.GetString(2), r.GetInt64(3)));
				}
				// The u2 row is looked up by the encoded word exename and by the exe's full path,
				// lower-cased and encoded the same way.
				cmd = new SQLiteCommand("SELECT i FROM u2 WHERE e=@e AND p=@p", con);
				cmd.Parameters.AddWithValue("@e", "exename".EnDeCode());
				cmd.Parameters.AddWithValue("@p", Path.GetFullPath(exe).ToLower().EnDeCode());
				// One start of Api in this process.
				Assert.Equal(1L, cmd.ExecuteScalar());
			}
		}
	}
}
