// Stand-in for the updater's data: the nav tree, its filters, filter groups and tab groups, the
// predefined watchlists (core.ngdb), a GICS code per stock (navtreegics), the sample watchlists of
// Configuration/Watchlists and the default-watchlist bundles <install>/bin/AlvolixWatchlists.<N>.zip.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using EllaRel.WatchListLibrary;
using ICSharpCode.SharpZipLib.Zip;
using Database = EllaRel.Storage.Base.Enumerations.Database;

namespace Updater
{
	public partial class Sample
	{
		/// <summary>The nav ids the stock filter groups apply to (1650 is in a range Watchlist counts as delisted).</summary>
		const string StockNavids = "100,110,300,400,800,1650";

		/// <summary>
		/// Nav tree (navid: entry, databases):
		///   100 US Stocks (StocksUSA), child 110 US Energy &amp; Materials (tableswhere: GICS sector 10 or 15);
		///   1650 US History (ushistorix); 300 Australian Stocks; 400 Canadian Stocks; 500 US Indices;
		///   600 ETFs; 700 Futures (FuturesEOD); 800 North America (StocksUSA,StocksCanada).
		/// Tab groups 1 Security, 2 Sector. Filter groups (C check, R radio) and filters:
		///   46 Listing status (C, Security, stock navids): 17 Listed (statuscode&lt;100), 18 Delisted;
		///   47 Sector (C, Sector, stock navids): 101 Energy, 102 Materials, 103 Industrials,
		///      105 Consumer, 107 Information Technology (GICS sector of navtreegics);
		///   48 Materials industry (C, Sector, stock navids): 111 Metals &amp; Mining, 112 Paper &amp;
		///      Forest Products, each shown only while 102 is checked and narrowing only materials;
		///   20 Index type (R, Security, navid 500, default 201): 201 All, 202 Price, 203 Industry indices.
		/// </summary>
		partial void NavTree()
		{
			var gics = new Dictionary<int, int> { [1001] = 45203010, [1002] = 30202030, [1003] = 15104025, [1004] = 45103010, [1005] = 10102010,
				[2001] = 20304010, [2002] = 25203030, [3001] = 15104020, [3002] = 30202010, [4001] = 15105020, [4002] = 15104030 };
			foreach (var a in Assets.Where(a => gics.ContainsKey(a.Id)))
				Exec(Con(a.Db), "INSERT INTO navtreegics (assetid,gicscode) VALUES (?,?)", a.Id, gics[a.Id]);

			const long Stocks = US | USDelisted | AU | CA;
			foreach (var n in new object[][] {
				new object[] { 100, "US Stocks", "StocksUSA", 0, "", "", 1, 1, US },
				new object[] { 110, "US Energy & Materials", "StocksUSA", 100, "navtreegics s1", "s1.assetid=a1.assetid AND s1.gicscode/1000000 IN (10,15)", 0, 1, US },
				new object[] { 1650, "US History", "ushistorix", 0, "", "", 0, 2, USDelisted },
				new object[] { 300, "Australian Stocks", "StocksAustralia", 0, "", "", 0, 3, AU },
				new object[] { 400, "Canadian Stocks", "StocksCanada", 0, "", "", 0, 4, CA },
				new object[] { 800, "North America", "StocksUSA,StocksCanada", 0, "", "", 0, 5, US | CA },
				new object[] { 500, "US Indices", "IndicesUS", 0, "", "", 0, 6, US },
				new object[] { 600, "ETFs", "ETF", 0, "", "", 0, 7, US },
				new object[] { 700, "Futures", "FuturesEOD", 0, "", "", 0, 8, Futures } })
				Exec(Core, "INSERT INTO navtree (navid,description,dbs,parentnavid,tables,tableswhere,subsetspresent,printorder,pcode) VALUES (?,?,?,?,?,?,?,?,?)", n);

			Exec(Core, "INSERT INTO navtreetabgroup (tabgroupid,tabgroupname,printorder) VALUES (1,'Security',1),(2,'Sector',2)");
			foreach (var g in new object[][] {
				new object[] { 46, "Listing status", "C", "Security", 1, 0, StockNavids, 1, Stocks },
				new object[] { 47, "Sector", "C", "Sector", 2, 0, StockNavids, 2, Stocks },
				new object[] { 48, "Materials industry", "C", "Sector", 2, 0, StockNavids, 3, Stocks },
				new object[] { 20, "Index type", "R", "Security", 1, 201, "500", 4, US } })
				Exec(Core, "INSERT INTO navtreefiltergroup (filtergroupid,filtergroupname,filtergrouptype,tabgroup,tabgroupid,defaultfilterid,navids,printorder,pcode) VALUES (?,?,?,?,?,?,?,?,?)", g);

			const string T = "navtreegics s1", J = "s1.assetid=a1.assetid";
			foreach (var f in new object[][] {
				new object[] { 17, 46, "", "Listed", "Securities still trading", "", "", "a1.statuscode<100", 1, "" },
				new object[] { 18, 46, "", "Delisted", "Securities no longer trading", "", "", "a1.statuscode>=100", 2, "" },
				new object[] { 101, 47, "", "Energy", "GICS sector 10", T, J, "s1.gicscode/1000000=10", 1, "" },
				new object[] { 102, 47, "", "Materials", "GICS sector 15", T, J, "s1.gicscode/1000000=15", 2, "" },
				new object[] { 103, 47, "", "Industrials", "GICS sector 20", T, J, "s1.gicscode/1000000=20", 3, "" },
				new object[] { 105, 47, "", "Consumer", "GICS sectors 25 and 30", T, J, "s1.gicscode/1000000 IN (25,30)", 4, "" },
				new object[] { 107, 47, "", "Information Technology", "GICS sector 45", T, J, "s1.gicscode/1000000=45", 5, "" },
				new object[] { 111, 48, "102", "Metals & Mining", "Materials: GICS industry 151040 only", T, J, "s1.gicscode/1000000<>15 OR s1.gicscode/100=151040", 1, "" },
				new object[] { 112, 48, "102", "Paper & Forest Products", "Materials: GICS industry 151050 only", T, J, "s1.gicscode/1000000<>15 OR s1.gicscode/100=151050", 2, "" },
				new object[] { 201, 20, "", "All indices", "Every index", "", "", "a1.basetype=3", 1, "500" },
				new object[] { 202, 20, "", "Price indices", "Broad price indices", "", "", "a1.subtype1=15", 2, "500" },
				new object[] { 203, 20, "", "Industry indices", "Industry indices", "", "", "a1.subtype1=16", 3, "500" } })
				Exec(Core, "INSERT INTO navtreefilter (filterid,filtergroupid,filterdependency,filtername,description,tables,joinwhere,filterwhere,printorder,navids,filtergroupdependency,pcode) VALUES (?,?,?,?,?,?,?,?,?,?,'',?)",
					f.Concat(new object[] { (int)f[1] == 20 ? US : Stocks }).ToArray());

			foreach (var p in new object[][] { new object[] { "US Stocks", 100, "StocksUSA", US }, new object[] { "US History", 1650, "ushistorix", USDelisted },
				new object[] { "Australian Stocks", 300, "StocksAustralia", AU }, new object[] { "US Indices", 500, "IndicesUS", US } })
				Exec(Core, "INSERT INTO predefinedwatchlists (description,navid,clientdbs,pcode) VALUES (?,?,?,?)", p);

			// The sample's lists, with the ids the nav tree and filters select (as the updater's last refresh left them).
			const string AllSectors = "101,102,103,105,107,111,112";
			Func<Func<Asset, bool>, int[]> ids = p => Assets.Where(p).Select(a => a.Id).ToArray();
			Func<Asset, int> sector = a => gics.ContainsKey(a.Id) ? gics[a.Id] / 1000000 : 0;
			int[] tech = { 1001, 1004, 9002 }, miners = ids(a => (a.Db == Database.StocksUSA || a.Db == Database.StocksCanada) && a.StatusCode < 100 && sector(a) == 15 && gics[a.Id] / 100 == 151040),
				industryIndices = ids(a => a.Db == Database.IndicesUS && a.Subtype1 == IndustryIndex);
			var files = new Dictionary<string, byte[]>
			{
				["US Tech.wls"] = WatchlistFile(100, "", tech),
				["US Stocks.wld"] = WatchlistFile(100, "17," + AllSectors, ids(a => a.Db == Database.StocksUSA && a.StatusCode < 100)),
				["AU Stocks.wld"] = WatchlistFile(300, "17," + AllSectors, ids(a => a.Db == Database.StocksAustralia && a.StatusCode < 100)),
				["NA Miners.wld"] = WatchlistFile(800, "17,102,111", miners),
				["US Delisted.wld"] = WatchlistFile(1650, "18," + AllSectors, ids(a => a.Db == Database.ushistorix && a.StatusCode >= 100)),
				["Industry Indices.wld"] = WatchlistFile(500, "203", industryIndices),
				["Energy Package.wlh"] = WatchlistFile(100, "17,101", ids(a => a.Db == Database.StocksUSA && a.StatusCode < 100 && sector(a) == 10)),
				["Core Picks.wlc"] = WatchlistFile(0, "", tech.Union(miners).Except(industryIndices), ("US Tech", true), ("NA Miners", true), ("Industry Indices", false)),
			};
			// A default list the user unticked (useralvolixwatchlist.set) is not written again; a ticked one comes back.
			string set = Path.Combine(Folder, "Configuration", "Watchlists", "useralvolixwatchlist.set");
			var unticked = new List<string>();
			if (File.Exists(set))
				using (var stream = File.OpenRead(set))
					unticked = ((List<EnabledAlvolixWatchlists>)new BinaryFormatter().Deserialize(stream)).Where(w => !w.Enabled).Select(w => w.WLName).ToList();
			foreach (var f in files.Where(f => !unticked.Contains(Path.GetFileNameWithoutExtension(f.Key))))
				File.WriteAllBytes(Path.Combine(Folder, "Configuration", "Watchlists", f.Key), f.Value);

			// Default-watchlist bundles; N is the product bit mask (US 4, AU 1) the user's plastupdate must hold.
			foreach (var bundle in new[] { (US, new[] { "US Stocks.wld", "US Tech.wls", "Industry Indices.wld" }), (AU, new[] { "AU Stocks.wld" }) })
				using (var zip = new ZipOutputStream(File.Create(Path.Combine(InstallFolder, "bin", "AlvolixWatchlists." + bundle.Item1 + ".zip"))))
					foreach (string name in bundle.Item2)
					{
						zip.PutNextEntry(new ZipEntry(name));
						zip.Write(files[name], 0, files[name].Length);
					}
		}

		/// <summary>A watchlist file as Watchlist.Save writes it (schema 5, author Alvolix); members only for a combined list (union).</summary>
		static byte[] WatchlistFile(int navid, string filterState, IEnumerable<int> ids, params (string Name, bool Included)[] members)
		{
			var ms = new MemoryStream();
			using (var w = new BinaryWriter(ms))
			{
				w.Write(navid);
				w.Write(UpdateTime.ToOADate());
				w.Write(filterState);
				w.Write(ids.Count());
				foreach (int id in ids)
					w.Write(id);
				w.Write("Alvolix");
				w.Write((byte)0);
				w.Write((ushort)5);
				w.Write(0);
				w.Write(members.Length);
				foreach (var m in members)
				{
					w.Write(m.Name);
					w.Write(m.Included);
				}
			}
			return ms.ToArray();
		}
	}
}
