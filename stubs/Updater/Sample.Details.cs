// Stand-in for the updater's data: security details (exchange, currencies, types, web site,
// domicile, summaries) and futures details (markets, sessions, contracts and their notice dates),
// with the two futures provider databases CSIFuturesData and ReutersContinuousFutures.
using System;
using System.Linq;
using Alvolix.Utils;
using Database = EllaRel.Storage.Base.Enumerations.Database;

namespace Updater
{
	public partial class Sample
	{
		/// <summary>Asset types of the details: subtype2 and subtype3 of the ETF.</summary>
		public const int IndexFund = 31, TotalMarket = 32;

		/// <summary>
		/// Futures markets (symbol, name, tick size, lowest ever tick size, point value, margin) and
		/// their contracts (session, first notice date; the prior update's date where it was later):
		///   FuturesEOD 1 KTN Kestrel 10Y Note 0.03125 0.015625 1000 2100: KTNH25 (5001) session KTN 2025-02-28 (prior the same),
		///     KTNM25 (5002) KTN 2025-05-30
		///   CSIFuturesData 1 BRQ Brindle Crude Oil 0.01 0.01 1000 6500: BRQF25 (6001) BRQ 2024-12-19 (prior 2024-12-20),
		///     BRQG25 (6002) BRQ 2025-01-21, BRQEG25 (6003) BRQE 2025-01-21
		///   CSIFuturesData 2 WHX Wexhall Wheat 0.25 0.125 50 1800: WHXH25 (6011) WHX 2025-02-28
		///   ReutersContinuousFutures 1 GLZ Galzburg Gold 0.1 0.1 100 9000: GLZc1 (7001), GLZc2 (7002) GLZ, no notice date
		/// Sessions: KTN Kestrel 10Y Note Combined (Combined), BRQ Brindle Crude Oil Day (Day), BRQE Brindle Crude Oil
		/// Electronic (Electronic), WHX Wexhall Wheat Combined (Combined), GLZ Galzburg Gold Electronic (Electronic).
		/// </summary>
		partial void Details()
		{
			Add(Database.CSIFuturesData, 6001, "BRQF25", "Brindle Crude Oil Jan 2025", "Brindle Crude F25", Futures, Future, FuturesContract, issuer: 6100);
			Add(Database.CSIFuturesData, 6002, "BRQG25", "Brindle Crude Oil Feb 2025", "Brindle Crude G25", Futures, Future, FuturesContract, issuer: 6100);
			Add(Database.CSIFuturesData, 6003, "BRQEG25", "Brindle Crude Oil Electronic Feb 2025", "Brindle Crude E G25", Futures, Future, FuturesContract, issuer: 6100);
			Add(Database.CSIFuturesData, 6011, "WHXH25", "Wexhall Wheat Mar 2025", "Wexhall Wheat H25", Futures, Future, FuturesContract, issuer: 6200);
			Add(Database.ReutersContinuousFutures, 7001, "GLZc1", "Galzburg Gold Continuous 1", "Galzburg Gold c1", Futures, Future, FuturesContract, issuer: 7100);
			Add(Database.ReutersContinuousFutures, 7002, "GLZc2", "Galzburg Gold Continuous 2", "Galzburg Gold c2", Futures, Future, FuturesContract, issuer: 7100);
			uint seed = 100;
			foreach (var a in Assets.Where(a => a.Id > 6000 && a.Id < 8000))
				Bars[a.Id] = Walk(new DateTime(2024, 10, 1), Last, a.Id > 7000 ? 2400 : a.Id > 6010 ? 580 : 72, seed++, a.Id > 7000 ? 0.1 : a.Id > 6010 ? 0.25 : 0.01, 20000);
			RegistryValues["dbfd"] = (((string)RegistryValues["dbfd"]).EnDeCode() + ",CSIFuturesData=20240101,ReutersContinuousFutures=20240101").EnDeCode();
			var etf = Assets.Single(a => a.Id == 8001);
			etf.Subtype2 = IndexFund;
			etf.Subtype3 = TotalMarket;
			Exec(Core, "INSERT INTO assettype (assettypeid,assettypename,assetgroup) VALUES (?,?,?),(?,?,?)", IndexFund, "Index Fund", "Fund", TotalMarket, "Total Market", "Fund");

			var exchanges = new[] { "NYSE", "New York Stock Exchange", "NASDAQ", "Nasdaq Stock Market", "ASX", "Australian Securities Exchange", "TSX", "Toronto Stock Exchange",
				"NYSE Arca", "NYSE Arca", "CBOT", "Chicago Board of Trade", "NYMEX", "New York Mercantile Exchange", "COMEX", "Commodity Exchange" };
			foreach (var db in Assets.Select(a => a.Db).Distinct())
			{
				for (int i = 0; i < exchanges.Length; i += 2)
					Exec(Con(db), "INSERT INTO exchange (exchangeid,exchangename,exchangenamefull) VALUES (?,?,?)", i / 2 + 1, exchanges[i], exchanges[i + 1]);
			}
			const int NYSE = 1, NASDAQ = 2, ASX = 3, TSX = 4, Arca = 5, CBOT = 6, NYMEX = 7, COMEX = 8;
			// assetid, exchange, currency, reporting currency, listing type, equity type, web site, domicile, business summary, financial summary, its date
			foreach (var d in new object[][]
			{
				new object[] { 1001, NYSE, "USD", "USD", "Primary", "Common Stock", "www.arvex.example", "USA", "Arvex Instruments Inc designs and makes laboratory measurement instruments. It sells to universities, hospitals and industrial laboratories.", "Revenue grew 8% in 2024 on higher instrument sales; the company pays a half-yearly dividend.", "2024-11-15" },
				new object[] { 1002, NASDAQ, "USD", "USD", "Primary", "Common Stock", "www.bellquin.example", "USA", "Bellquin Foods Corp makes packaged snacks and frozen meals.", null, "2024-10-01" },
				new object[] { 1003, NYSE, "USD", "CAD", "Secondary", "Common Stock", "www.copperzine.example", "CAN", "Copperzine Mining Co mines copper and zinc in northern Canada.", null, "2024-09-20" },
				new object[] { 1004, NASDAQ, "USD", "USD", "Primary", "Common Stock", "www.dewlett.example", "USA", "Dewlett Software Inc sells accounting software to small businesses.", null, "2024-08-30" },
				new object[] { 1005, NYSE, "USD", "USD", "Primary", "Common Stock", null, "GBR", "Emberquay Energy Ltd explores for and produces oil and gas in the North Sea.", null, "2024-07-12" },
				new object[] { 2001, NYSE, "USD", "USD", "Primary", "Common Stock", "www.fenwickrail.example", "USA", "Fenwick Rail Holdings runs freight railways in the Midwest.", null, "2024-06-28" },
				new object[] { 2002, NYSE, "USD", "USD", "Primary", "Common Stock", null, "USA", null, null, null },
				new object[] { 3001, ASX, "AUD", "AUD", "Primary", "Common Stock", "www.korrabex.example", "AUS", "Korrabex Resources Ltd mines iron ore in Western Australia.", null, "2024-10-18" },
				new object[] { 3002, ASX, "AUD", "AUD", "Primary", "Common Stock", "www.wattlemoor.example", "AUS", "Wattlemoor Pastoral Ltd runs cattle and sheep stations.", null, "2024-10-18" },
				new object[] { 4001, TSX, "CAD", "CAD", "Primary", "Common Stock", "www.mapleque.example", "CAN", "Mapleque Timber Corp harvests and mills softwood lumber.", null, "2024-09-06" },
				new object[] { 4002, TSX, "CAD", "USD", "Primary", "Common Stock", "www.tundrell.example", "CAN", "Tundrell Gold Inc mines gold in the Yukon.", null, "2024-09-06" },
				new object[] { 392, null, "USD", null, null, null, null, "USA", null, null, null },
				new object[] { 8001, Arca, "USD", "USD", "Primary", "ETF", "www.quantvale.example", "USA", "Quantvale Total Market ETF tracks the whole US stock market.", null, "2024-12-02" },
				new object[] { 5001, CBOT, "USD", null, null, null, null, null, null, null, null },
				new object[] { 5002, CBOT, "USD", null, null, null, null, null, null, null, null },
				new object[] { 6001, NYMEX, "USD", null, null, null, null, null, null, null, null },
				new object[] { 6002, NYMEX, "USD", null, null, null, null, null, null, null, null },
				new object[] { 6003, NYMEX, "USD", null, null, null, null, null, null, null, null },
				new object[] { 6011, CBOT, "USD", null, null, null, null, null, null, null, null },
				new object[] { 7001, COMEX, "USD", null, null, null, null, null, null, null, null },
				new object[] { 7002, COMEX, "USD", null, null, null, null, null, null, null, null },
			})
				Exec(Con(Assets.Single(a => a.Id == (int)d[0]).Db), "INSERT INTO assetdetail (assetid,exchangeid,currency,reportingcurrency,listingtype,equitytype,website,domicile,businesssummary,financialsummary,summarylastupdate) VALUES (?,?,?,?,?,?,?,?,?,?,?)", d);

			Exec(Con(Database.FuturesEOD), "UPDATE futuresmarket SET symbol='KTN',name='Kestrel 10Y Note',lowestticksize=0.015625,pointvalue=1000,margin=2100 WHERE futuresmarketid=1");
			var csi = Con(Database.CSIFuturesData);
			var reuters = Con(Database.ReutersContinuousFutures);
			Exec(csi, "INSERT INTO futuresmarket (futuresmarketid,fractiondisplayid,ticksize,symbol,name,lowestticksize,pointvalue,margin) VALUES (1,0,0.01,'BRQ','Brindle Crude Oil',0.01,1000,6500),(2,4,0.25,'WHX','Wexhall Wheat',0.125,50,1800)");
			Exec(csi, "INSERT INTO issuerfuturesdetail (issuerid,futuresmarketid) VALUES (6100,1),(6200,2)");
			Exec(reuters, "INSERT INTO futuresmarket (futuresmarketid,fractiondisplayid,ticksize,symbol,name,lowestticksize,pointvalue,margin) VALUES (1,0,0.1,'GLZ','Galzburg Gold',0.1,100,9000)");
			Exec(reuters, "INSERT INTO issuerfuturesdetail (issuerid,futuresmarketid) VALUES (7100,1)");
			Exec(Con(Database.FuturesEOD), "INSERT INTO futuressession VALUES ('KTN','Kestrel 10Y Note Combined','Combined')");
			Exec(csi, "INSERT INTO futuressession VALUES ('BRQ','Brindle Crude Oil Day','Day'),('BRQE','Brindle Crude Oil Electronic','Electronic'),('WHX','Wexhall Wheat Combined','Combined')");
			Exec(reuters, "INSERT INTO futuressession VALUES ('GLZ','Galzburg Gold Electronic','Electronic')");
			Exec(Con(Database.FuturesEOD), "INSERT INTO futurescontract VALUES (5001,'KTN',20250228,20250228),(5002,'KTN',20250530,NULL)");
			Exec(csi, "INSERT INTO futurescontract VALUES (6001,'BRQ',20241219,20241220),(6002,'BRQ',20250121,NULL),(6003,'BRQE',20250121,NULL),(6011,'WHX',20250228,NULL)");
			Exec(reuters, "INSERT INTO futurescontract VALUES (7001,'GLZ',NULL,NULL),(7002,'GLZ',NULL,NULL)");
		}
	}
}
