// Stand-in for the updater's data: classification, fundamentals, index membership and the industry
// indices (with BLQN's dividends). Symbols, names and values are invented.
using System;
using System.Collections.Generic;
using EllaRel.DataAccess;
using Database = EllaRel.Storage.Base.Enumerations.Database;

namespace Updater
{
	public partial class Sample
	{
		const string ICB = nameof(ClassificationScheme.INDUSTRY_q1icb19_01Jan10), GICS = nameof(ClassificationScheme.SECTOR_m1gics18_11Sep18);

		/// <summary>
		/// StocksUSA:        ICB       GICS (10 digits: the gics code + 00)
		///   ARVX 1001       10102015  4520301000
		///   BLQN 1002       45102020  3020203000
		///   CPRZ 1003       (none: a former blank-check company)
		///   DWLT 1004       10101015  4510301000
		///   EMBQ 1005       60101000  1010201000
		/// Industry indices (IndicesUS, family 1 = $SPX, ICB), price / total return:
		///   level 1 60000000 $USXENGY 9001 / $USXENGYTR 9011; level 2 10100000 $USXTECH 9003 / $USXTECHTR 9013;
		///   level 3 10101000 $USXSOFT 9002 / $USXSOFTTR 9012.
		/// Index membership (first to last day, 0 still a member): ARVX SP500 2024-03-18..0, SP1500
		///   2015-06-01..0; BLQN SP500 2015-06-01..0; DWLT NASDAQ100 2023-06-19..0; EMBQ SP500
		///   2012-01-03..2024-06-21; MajorExchange ARVX, BLQN, DWLT, EMBQ 1995-01-03..0, CPRZ 2023-06-01..0;
		///   BlankCheckCompany CPRZ 2021-03-15..2023-05-31.
		/// Fundamentals: ARVX EPS 1.38 (2023-12-31), 1.52 (2024-09-30), PE 21.4 (2024-12-31), MarketCap
		///   4.82e9 (2024-12-31), SharesOutstanding 3e8 (2024-11-01); DWLT EPS 0.85 (2024-09-30).
		/// BLQN dividends: 0.25 2023-06-15, 0.25 2023-12-15, 0.27 2024-06-14, 0.27 + special 0.50
		///   2024-12-13 (pay 2025-01-03), and one announced: 0.27 ex 30 days after the updater runs.
		/// </summary>
		partial void Corporate()
		{
			var us = Con(Database.StocksUSA);
			foreach (var c in new object[][] { new object[] { 1001, "10102015", "4520301000" }, new object[] { 1002, "45102020", "3020203000" },
				new object[] { 1004, "10101015", "4510301000" }, new object[] { 1005, "60101000", "1010201000" } })
			{
				Exec(us, "INSERT INTO classification (assetid,scheme,code) VALUES (?,?,?)", c[0], ICB, c[1]);
				Exec(us, "INSERT INTO classification (assetid,scheme,code) VALUES (?,?,?)", c[0], GICS, c[2]);
			}
			foreach (var g in new object[][] { new object[] { 4520, 45, 2, "Technology Hardware & Equipment" }, new object[] { 452030, 4520, 3, "Electronic Equipment, Instruments & Components" },
				new object[] { 45203010, 452030, 4, "Electronic Equipment & Instruments" }, new object[] { 30, 0, 1, "Consumer Staples" }, new object[] { 3020, 30, 2, "Food, Beverage & Tobacco" },
				new object[] { 302020, 3020, 3, "Food Products" }, new object[] { 30202030, 302020, 4, "Packaged Foods & Meats" } })
				Exec(Core, "INSERT OR IGNORE INTO gics (gicscode,prefix,level,description) VALUES (?,?,?,?)", g);

			var indices = Con(Database.IndicesUS);
			Add(Database.IndicesUS, 9003, "$USXTECH", "US Composite Technology Index", "US Comp Tech", US, Index, IndustryIndex);
			Add(Database.IndicesUS, 9011, "$USXENGYTR", "US Composite Energy Total Return Index", "US Comp Energy TR", US, Index, IndustryIndex);
			Add(Database.IndicesUS, 9012, "$USXSOFTTR", "US Composite Software Total Return Index", "US Comp Software TR", US, Index, IndustryIndex);
			Add(Database.IndicesUS, 9013, "$USXTECHTR", "US Composite Technology Total Return Index", "US Comp Tech TR", US, Index, IndustryIndex);
			foreach (var i in new object[][] { new object[] { 1, "60000000", 9001, 9011 }, new object[] { 2, "10100000", 9003, 9013 }, new object[] { 3, "10101000", 9002, 9012 } })
			{
				Exec(indices, "INSERT INTO industryindex (family,ttntrsuffix,scheme,level,code,ttntr,assetid) VALUES (1,0,?,?,?,1,?)", ICB, i[0], i[1], i[2]);
				Exec(indices, "INSERT INTO industryindex (family,ttntrsuffix,scheme,level,code,ttntr,assetid) VALUES (1,0,?,?,?,2,?)", ICB, i[0], i[1], i[3]);
			}
			foreach (int id in new[] { 9003, 9011, 9012, 9013 })
				Bars[id] = Walk(First, Last, 4000 + id % 7 * 100, (uint)id, 0.01, 0);

			foreach (var m in new object[][] { new object[] { 1001, "SP500", 20240318, 0 }, new object[] { 1001, "SP1500", 20150601, 0 }, new object[] { 1002, "SP500", 20150601, 0 },
				new object[] { 1004, "NASDAQ100", 20230619, 0 }, new object[] { 1005, "SP500", 20120103, 20240621 }, new object[] { 1001, "MajorExchange", 19950103, 0 },
				new object[] { 1002, "MajorExchange", 19950103, 0 }, new object[] { 1004, "MajorExchange", 19950103, 0 }, new object[] { 1005, "MajorExchange", 19950103, 0 },
				new object[] { 1003, "MajorExchange", 20230601, 0 }, new object[] { 1003, "BlankCheckCompany", 20210315, 20230531 } })
				Exec(us, "INSERT INTO indexmember (assetid,indexname,fromdate,todate) VALUES (?,?,?,?)", m);

			foreach (var f in new object[][] { new object[] { 1001, "EPS", 1.38, 20231231 }, new object[] { 1001, "EPS", 1.52, 20240930 }, new object[] { 1001, "PE", 21.4, 20241231 },
				new object[] { 1001, "MarketCap", 4.82e9, 20241231 }, new object[] { 1001, "SharesOutstanding", 3e8, 20241101 }, new object[] { 1004, "EPS", 0.85, 20240930 } })
				Exec(us, "INSERT INTO fundamentals (assetid,field,value,date) VALUES (?,?,?,?)", f);

			Func<int, int, int, double, int, DateTime, Dilution> div = (y, m, d, value, type, pay) => new Dilution { ExDate = new DateTime(y, m, d), Type = type, Value = value, PayDate = pay };
			Dilutions[1002] = new List<Dilution> { div(2023, 6, 15, 0.25, 1, new DateTime(2023, 7, 6)), div(2023, 12, 15, 0.25, 1, new DateTime(2024, 1, 5)), div(2024, 6, 14, 0.27, 1, new DateTime(2024, 7, 5)),
				div(2024, 12, 13, 0.27, 1, new DateTime(2025, 1, 3)), div(2024, 12, 13, 0.50, 2, new DateTime(2025, 1, 3)),
				new Dilution { ExDate = DateTime.Today.AddDays(30), Type = 1, Value = 0.27, PayDate = DateTime.Today.AddDays(51) } };
		}
	}
}
