// Stand-in for the updater's data: the base sample (databases, assets, bars, one split and some
// dividends, core.ngdb's type tables, registry values). Symbols and names are invented.
using System;
using System.Collections.Generic;
using System.IO;
using Alvolix.Utils;
using EllaRel.DataAccess;
using Database = EllaRel.Storage.Base.Enumerations.Database;

namespace Updater
{
	public partial class Sample
	{
		/// <summary>Bars run on weekdays from First to Last; the databases' edition time is UpdateTime.</summary>
		public static readonly DateTime First = new DateTime(2023, 1, 2), Last = new DateTime(2024, 12, 31);
		public static readonly DateTime UpdateTime = new DateTime(2024, 12, 31, 18, 30, 0);

		const long US = (long)LastUpdates.PS_US_DATABASE, USDelisted = (long)LastUpdates.PS_TR_US_DATABASE,
			AU = (long)LastUpdates.PS_AU_DATABASE, CA = (long)LastUpdates.PS_CA_DATABASE, Futures = 1 << 6;

		/// <summary>Asset types (core.ngdb assettype): base types 1-4, subtypes 10-17.</summary>
		public const int Equity = 1, Fund = 2, Index = 3, Future = 4, OrdinaryShare = 10, EtfWithVolume = 14, PriceIndex = 15, IndustryIndex = 16, FuturesContract = 17;

		void Add(Database db, int id, string symbol, string name, string shortName, long pcode, int baseType, int subtype1, int status = 0, int issuer = 0)
		{
			Assets.Add(new Asset { Db = db, Id = id, Symbol = symbol, Name = name, ShortName = shortName, PCode = pcode, BaseType = baseType, Subtype1 = subtype1, StatusCode = status, IssuerId = issuer == 0 ? id : issuer });
		}

		/// <summary>
		/// ARVX (1001) has the capital events: exDate, type, value, pay date
		///   2023-03-15  1 ordinary dividend  0.40  2023-04-05
		///   2023-09-15  1 ordinary dividend  0.40  2023-10-05
		///   2024-03-15  1 ordinary dividend  0.42  2024-04-05
		///   2024-06-03 10 split 2-for-1      2     (none): its unadjusted bars before this day are
		///                                          twice the price (volume half) of the walk
		///   2024-09-16  1 ordinary dividend  0.22  2024-10-07
		///   2024-12-16  2 special dividend   1.00  2025-01-10
		/// GLVD (2002, ushistorix) is delisted (statuscode 100): its bars end 2023-09-29.
		/// </summary>
		void Base()
		{
			Add(Database.StocksUSA, 1001, "ARVX", "Arvex Instruments Inc", "Arvex Instr", US, Equity, OrdinaryShare);
			Add(Database.StocksUSA, 1002, "BLQN", "Bellquin Foods Corp", "Bellquin Foods", US, Equity, OrdinaryShare);
			Add(Database.StocksUSA, 1003, "CPRZ", "Copperzine Mining Co", "Copperzine", US, Equity, OrdinaryShare);
			Add(Database.StocksUSA, 1004, "DWLT", "Dewlett Software Inc", "Dewlett Soft", US, Equity, OrdinaryShare);
			Add(Database.StocksUSA, 1005, "EMBQ", "Emberquay Energy Ltd", "Emberquay", US, Equity, OrdinaryShare);
			Add(Database.ushistorix, 2001, "FNWK", "Fenwick Rail Holdings", "Fenwick Rail", USDelisted, Equity, OrdinaryShare);
			Add(Database.ushistorix, 2002, "GLVD", "Glenvard Textiles Inc", "Glenvard Tex", USDelisted, Equity, OrdinaryShare, status: 100);
			Add(Database.StocksAustralia, 3001, "KRBX.au", "Korrabex Resources Ltd", "Korrabex Res", AU, Equity, OrdinaryShare);
			Add(Database.StocksAustralia, 3002, "WTLM.au", "Wattlemoor Pastoral Ltd", "Wattlemoor", AU, Equity, OrdinaryShare);
			Add(Database.StocksCanada, 4001, "MPLQ.ca", "Mapleque Timber Corp", "Mapleque Timber", CA, Equity, OrdinaryShare);
			Add(Database.StocksCanada, 4002, "TNDR.ca", "Tundrell Gold Inc", "Tundrell Gold", CA, Equity, OrdinaryShare);
			Add(Database.IndicesUS, 392, "$USX500", "US Composite 500 Price Index", "US Comp 500", US, Index, PriceIndex);
			Add(Database.IndicesUS, 9001, "$USXENGY", "US Composite Energy Index", "US Comp Energy", US, Index, IndustryIndex);
			Add(Database.IndicesUS, 9002, "$USXSOFT", "US Composite Software Index", "US Comp Software", US, Index, IndustryIndex);
			Add(Database.ETF, 8001, "QVTM", "Quantvale Total Market ETF", "Quantvale TM", US, Fund, EtfWithVolume);
			// Two contracts of one futures market (issuer 5100 -> market 1: quoted in 32nds).
			Add(Database.FuturesEOD, 5001, "KTNH25", "Kestrel 10Y Note Mar 2025", "Kestrel 10Y H25", Futures, Future, FuturesContract, issuer: 5100);
			Add(Database.FuturesEOD, 5002, "KTNM25", "Kestrel 10Y Note Jun 2025", "Kestrel 10Y M25", Futures, Future, FuturesContract, issuer: 5100);
			Exec(Con(Database.FuturesEOD), "INSERT INTO futuresmarket (futuresmarketid,fractiondisplayid,ticksize) VALUES (1,32,0.03125)");
			Exec(Con(Database.FuturesEOD), "INSERT INTO issuerfuturesdetail (issuerid,futuresmarketid) VALUES (5100,1)");

			uint seed = 1;
			foreach (var a in Assets)
			{
				DateTime from = a.Id == 5002 ? new DateTime(2024, 4, 1) : a.Id == 5001 ? new DateTime(2024, 1, 2) : First;
				DateTime to = a.Id == 2002 ? new DateTime(2023, 9, 29) : Last;
				double start = a.Db == Database.IndicesUS ? 4000 + a.Id % 7 * 100 : a.Db == Database.FuturesEOD ? 110 : 10 + seed * 7;
				Bars[a.Id] = Walk(from, to, start, seed++, a.Db == Database.FuturesEOD ? 0.03125 : 0.01, a.Db == Database.IndicesUS ? 0 : 500000);
			}
			var split = new DateTime(2024, 6, 3);
			foreach (var b in Bars[1001].FindAll(b => b.Date < split))
			{
				b.Open *= 2; b.High *= 2; b.Low *= 2; b.Close *= 2;
				b.Volume = Math.Round(b.Volume / 2);
			}
			Dilutions[1001] = new List<Dilution>
			{
				new Dilution { ExDate = new DateTime(2023, 3, 15), Type = 1, Value = 0.40, PayDate = new DateTime(2023, 4, 5) },
				new Dilution { ExDate = new DateTime(2023, 9, 15), Type = 1, Value = 0.40, PayDate = new DateTime(2023, 10, 5) },
				new Dilution { ExDate = new DateTime(2024, 3, 15), Type = 1, Value = 0.42, PayDate = new DateTime(2024, 4, 5) },
				new Dilution { ExDate = split, Type = 10, Value = 2 },
				new Dilution { ExDate = new DateTime(2024, 9, 16), Type = 1, Value = 0.22, PayDate = new DateTime(2024, 10, 7) },
				new Dilution { ExDate = new DateTime(2024, 12, 16), Type = 2, Value = 1.00, PayDate = new DateTime(2025, 1, 10) },
			};

			foreach (var t in new object[][] { new object[] { 1, "Equity", "Equity" }, new object[] { 2, "Fund", "Fund" }, new object[] { 3, "Index", "Index" },
				new object[] { 4, "Future", "Derivative" }, new object[] { 10, "Ordinary Share", "Equity" }, new object[] { 14, "Exchange Traded Fund", "Fund" },
				new object[] { 15, "Price Index", "Index" }, new object[] { 16, "Industry Index", "Index" }, new object[] { 17, "Futures Contract", "Derivative" } })
				Exec(Core, "INSERT INTO assettype (assettypeid,assettypename,assetgroup) VALUES (?,?,?)", t);
			foreach (var t in new object[][] { new object[] { 1, "Ordinary dividend" }, new object[] { 2, "Special dividend" }, new object[] { 10, "Split" }, new object[] { 11, "Consolidation" } })
				Exec(Core, "INSERT INTO dilutiontype (diltypeid,diltypedesc) VALUES (?,?)", t);
			foreach (var t in new object[][] { new object[] { 10, 0, 1, "Energy" }, new object[] { 1010, 10, 2, "Energy" }, new object[] { 101020, 1010, 3, "Oil, Gas & Consumable Fuels" },
				new object[] { 10102010, 101020, 4, "Integrated Oil & Gas" }, new object[] { 45, 0, 1, "Information Technology" }, new object[] { 4510, 45, 2, "Software & Services" },
				new object[] { 451030, 4510, 3, "Software" }, new object[] { 45103010, 451030, 4, "Application Software" } })
				Exec(Core, "INSERT INTO gics (gicscode,prefix,level,description) VALUES (?,?,?,?)", t);

			RegistryValues["datapath"] = Folder + Path.DirectorySeparatorChar;
			RegistryValues["plastupdate"] = 1048575;
			// IndicesUS has no first date: it keeps DBBase's default.
			RegistryValues["dbfd"] = "StocksUSA=20230101,ushistorix=19900101,StocksAustralia=20230101,StocksCanada=20230101,ETF=20230101,FuturesEOD=20240101".EnDeCode();
			RegistryValues["InstallPath"] = InstallFolder;
			RegistryValues["historyextentdisplay"] = "audelisted=1,cadelisted=1,usdelisted=1";
		}
	}
}
