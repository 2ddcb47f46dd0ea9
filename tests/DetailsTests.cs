/*
 * Checks Api's per-asset detail lookups and the result code and empty value it gives for each kind
 * of miss. The details covered are exchange, currency, types, summaries, and futures contract and
 * market values. A symbol that is an asset is answered from that asset's own store. A market or
 * session symbol that is no asset goes to the futures provider databases, and the tests pin which
 * store answers each case. Two tests change shared files, rows of core_*.ngdb and
 * ETF.databaseinfo.cobra, and undo the change in finally blocks so the collection's other tests
 * see the sample again.
 */
using System;
using System.Data.SQLite;
using System.IO;
using EllaRel.DataAccess;
using Xunit;

namespace EllaRel.Tests
{
	/// <summary>Security details and futures details, on the updater's sample.</summary>
	[Collection("data")]
	public class DetailsTests
	{
		/// <summary>
		/// The shared fixture, used for the path of the sample folder.
		/// </summary>
		private readonly DataFolderFixture data;

		public DetailsTests(DataFolderFixture data)
		{
			this.data = data;
		}

		/// <summary>
		/// Pairs a value with Success so expected tuples compare with Api's (OperationResult,
		/// value) results. The type argument is written out where the value is null, since null
		/// alone carries no type.
		/// </summary>
		private static (OperationResult, T) Ok<T>(T value) => (OperationResult.Success, value);

		[Fact]
		public void SecurityDetails()
		{
			Assert.Equal(Ok("NYSE"), Api.GetExchangeName("ARVX"));
			Assert.Equal(Ok("New York Stock Exchange"), Api.GetExchangeNameFull(1001));
			Assert.Equal(Ok("Australian Securities Exchange"), Api.GetExchangeNameFullAdv(3001));
			Assert.Equal(Ok("AUD"), Api.GetCurrency("KRBX.AU"));
			// CPRZ trades in USD but reports in CAD, so the two currency lookups are expected to
			// differ.
			Assert.Equal((Ok("USD"), Ok("CAD")), (Api.GetCurrency(1003), Api.GetReportingCurrency("CPRZ")));
			Assert.Equal((Ok("Secondary"), Ok("ETF")), (Api.GetListingType("CPRZ"), Api.GetEquityType(8001)));
			Assert.Equal((Ok("Fund"), Ok("Exchange Traded Fund"), Ok("Index Fund"), Ok("Total Market")), (Api.GetBaseType("QVTM"), Api.GetSubType1(8001), Api.GetSubType2("QVTM"), Api.GetSubType3(8001)));
			Assert.Equal((Ok("www.arvex.example"), Ok("GBR")), (Api.GetWebSite("ARVX"), Api.GetDomicile("EMBQ")));
			Assert.StartsWith("Arvex Instruments Inc designs", Api.GetBusinessSummary("ARVX").Item2);
			Assert.StartsWith("Revenue grew 8%", Api.GetFinancialSummary(1001).Item2);
			Assert.Equal(Ok("2024-11-15"), Api.GetBusinessSummaryLastUpdate("ARVX"));
			// What an asset lacks: null, the summary "N/A" (which the screens' tooltips test for), "" for the financial summary and its date.
			Assert.Equal((Ok<string>(null), Ok<string>(null), Ok<string>(null)), (Api.GetExchangeName(392), Api.GetWebSite("EMBQ"), Api.GetSubType2(1001)));
			Assert.Equal((Ok("N/A"), Ok(""), Ok("")), (Api.GetBusinessSummary(2002), Api.GetFinancialSummary("BLQN"), Api.GetBusinessSummaryLastUpdate(2002)));
		}

		[Fact]
		public void FuturesDetails()
		{
			// 0.03125 is 1/32, the tick size the sample stores for futures market 1, which has
			// fraction display 32. The lowest-ever tick of 0.015625 is half of it, 1/64. GetMargin
			// and GetFuturesMargin agree at 2100.
			Assert.Equal((Ok(0.03125), Ok(0.015625), Ok(1000.0), Ok(2100.0), Ok(2100.0)), (Api.GetTickSize("KTNH25"), Api.GetLowestEverTickSize(5001), Api.GetPointValue("KTNM25"), Api.GetMargin(5001), Api.GetFuturesMargin("KTNH25")));
			Assert.Equal((Ok("KTN"), Ok("Kestrel 10Y Note"), Ok("KTN")), (Api.GetFuturesMarketSymbol("KTNH25"), Api.GetFuturesMarketName(5001), Api.GetFuturesMarketSessionSymbol(5002)));
			Assert.Equal((Ok("Kestrel 10Y Note Combined"), Ok("Combined"), Ok("Kestrel 10Y Note Combined")), (Api.GetFuturesMarketSessionName(5001), Api.GetFuturesMarketSessionType(5001), Api.GetFuturesMarketSessionNameAdv(5002)));
			// The contract's own store answers by symbol only in the two futures provider databases.
			Assert.Equal((Ok("Brindle Crude Oil"), Ok("Brindle Crude Oil Electronic"), Ok("Electronic")), (Api.GetFuturesMarketName("BRQG25"), Api.GetFuturesMarketSessionName("BRQEG25"), Api.GetFuturesMarketSessionType("GLZc1")));
			Assert.Equal((Ok<DateTime?>(new DateTime(2024, 12, 19)), Ok<DateTime?>(new DateTime(2025, 2, 28))), (Api.GetFirstNoticeDate(6001), Api.GetFirstNoticeDate(5001)));
			// The prior update's first notice date only when it was later than the present one.
			Assert.Equal((Ok<DateTime?>(new DateTime(2024, 12, 20)), Ok<DateTime?>(null), Ok<DateTime?>(null)), (Api.GetPriorDayFND("BRQF25"), Api.GetPriorDayFND(5001), Api.GetPriorDayFND(6002)));
			Assert.Equal(Ok<DateTime?>(null), Api.GetFirstNoticeDate(7001));
			// The lists come from CSIFuturesData alone, which is asked first.
			Assert.Equal(new[] { "BRQ", "WHX" }, Api.GetFuturesMarketSymbols().Item2);
			Assert.Equal(new[] { "BRQ", "BRQE", "WHX" }, Api.GetFuturesMarketSessionSymbols().Item2);
			Assert.Equal(new[] { "BRQF25", "BRQG25" }, Api.GetFuturesMarketSessionContracts("BRQ").Item2);
			// The RightEdge info is a list of Key=value strings in a fixed order, with the first
			// notice date written as yyyy-MM-dd.
			Assert.Equal(new[] { "Symbol=WHXH25", "Name=Wexhall Wheat Mar 2025", "Exchange=CBOT", "Currency=USD", "TickSize=0.25", "PointValue=50", "Margin=1800", "FirstNoticeDate=2025-02-28" }, Api.GetRightEdgeSymbolInfo("WHXH25"));
		}

		[Fact]
		public void PreloadedNamesStayUntilRefreshed()
		{
			// These first calls fill the preloaded names before the rows are changed.
			Assert.Equal(Ok("Nasdaq Stock Market"), Api.GetExchangeNameFullAdv(1002));
			Assert.Equal(Ok("Brindle Crude Oil Day"), Api.GetFuturesMarketSessionNameAdv(6001));
			// Each statement gets its own connection, opened and disposed at once, so the test
			// never holds a database file open while Api reads it.
			Action<string, string> exec = (db, sql) =>
			{
				using (var con = new SQLiteConnection("Data Source=" + Path.Combine(data.Folder, "core_" + db + ".ngdb") + ";version=3"))
				{
					con.Open();
					new SQLiteCommand(sql, con).ExecuteNonQuery();
				}
			};
			exec("StocksUSA", "UPDATE exchange SET exchangenamefull='Nasdaq' WHERE exchangeid=2");
			exec("CSIFuturesData", "UPDATE futuressession SET sessionname='Brindle Day' WHERE sessionsymbol='BRQ'");
			try
			{
				// Without a refresh, the Adv lookup still gives the preloaded name, while
				// GetExchangeNameFull returns the changed row. Passing true reloads. 6002 shares
				// the BRQ session with 6001, as the updated row shows.
				Assert.Equal((Ok("Nasdaq Stock Market"), Ok("Nasdaq")), (Api.GetExchangeNameFullAdv(1002), Api.GetExchangeNameFull(1002)));
				Assert.Equal(Ok("Brindle Crude Oil Day"), Api.GetFuturesMarketSessionNameAdv(6001));
				Assert.Equal((Ok("Nasdaq"), Ok("Brindle Day")), (Api.GetExchangeNameFullAdv(1002, true), Api.GetFuturesMarketSessionNameAdv(6002, true)));
			}
			finally
			{
				// The rows are put back and both preloaded names reloaded with true; otherwise
				// later tests would see Nasdaq and Brindle Day.
				exec("StocksUSA", "UPDATE exchange SET exchangenamefull='Nasdaq Stock Market' WHERE exchangeid=2");
				exec("CSIFuturesData", "UPDATE futuressession SET sessionname='Brindle Crude Oil Day' WHERE sessionsymbol='BRQ'");
				Api.GetExchangeNameFullAdv(1002, true);
				Api.GetFuturesMarketSessionNameAdv(6001, true);
			}
		}

		[Fact]
		public void StockAskedForFuturesValuesIsAnErrorOfItsOwnStore()
		{
			// The stock's store answers alone: no fallback to the market symbols.
			Assert.Equal((OperationResult.ErrorAccessingItem, 0.0), Api.GetTickSize("ARVX"));
			Assert.Equal((OperationResult.ErrorAccessingItem, (string)null), Api.GetFuturesMarketSymbol("ARVX"));
			Assert.Equal((OperationResult.ErrorAccessingItem, (string)null), Api.GetFuturesMarketSessionNameAdv(1001));
			// For a stock, the first notice date is a success with null, unlike the other futures
			// values, which are errors.
			Assert.Equal(Ok<DateTime?>(null), Api.GetFirstNoticeDate(1001));
			// By symbol, the session type and market name of an asset outside the provider databases are looked up as market symbols.
			Assert.Equal((OperationResult.AccessDenied, (string)null), Api.GetFuturesMarketSessionType("ARVX"));
			Assert.Equal((OperationResult.AccessDenied, (string)null), Api.GetFuturesMarketName("KTNH25"));
		}

		[Fact]
		public void MarketSymbolThatIsNoAssetGoesToTheFuturesProvider()
		{
			// BRQ and WHX are market symbols, not assets, so every value here comes from the
			// provider's market record.
			Assert.Equal((Ok(0.01), Ok(0.125), Ok(50.0), Ok(6500.0), Ok(1800.0)), (Api.GetTickSize("BRQ"), Api.GetLowestEverTickSize("WHX"), Api.GetPointValue("WHX"), Api.GetMargin("BRQ"), Api.GetFuturesMarketMargin("WHX")));
			Assert.Equal((Ok(0.25), Ok(0.01), Ok(1000.0)), (Api.GetFuturesMarketTickSize("WHX"), Api.GetFuturesMarketLowestEverTickSize("BRQ"), Api.GetFuturesMarketPointValue("BRQ")));
			Assert.Equal((Ok("Wexhall Wheat"), Ok("Brindle Crude Oil Day"), Ok("Combined")), (Api.GetFuturesMarketName("WHX"), Api.GetFuturesMarketSessionName("BRQ"), Api.GetFuturesMarketSessionType("WHX")));
			// The market and session symbols of a contract come from the asset only.
			Assert.Equal((OperationResult.AccessDenied, (string)null), Api.GetFuturesMarketSymbol("BRQ"));
			Assert.Equal((OperationResult.AccessDenied, (string)null), Api.GetFuturesMarketSessionSymbol("BRQ"));
			// CSIFuturesData is asked first, so a market only ReutersContinuousFutures holds is not found.
			Assert.Equal((OperationResult.AccessDenied, 0.0), Api.GetTickSize("GLZ"));
		}

		[Fact]
		public void UnknownSymbolIsDenied()
		{
			// Each miss is AccessDenied with the empty value of its type: null for most strings,
			// "" for the summary and domicile, 0.0 for numbers, and an empty list for the
			// RightEdge info.
			Assert.Equal((OperationResult.AccessDenied, (string)null), Api.GetExchangeName("NOPE"));
			Assert.Equal((OperationResult.AccessDenied, ""), Api.GetBusinessSummary("NOPE"));
			Assert.Equal((OperationResult.AccessDenied, ""), Api.GetDomicile(1));
			Assert.Equal((OperationResult.AccessDenied, (DateTime?)null), Api.GetFirstNoticeDate(1));
			Assert.Equal((OperationResult.AccessDenied, 0.0), Api.GetTickSize("NOPE"));
			Assert.Equal((OperationResult.AccessDenied, 0.0), Api.GetFuturesMarketPointValue("NOPE"));
			Assert.Equal((OperationResult.AccessDenied, (string)null), Api.GetFuturesMarketSessionName("NOPE"));
			Assert.Equal(OperationResult.AccessDenied, Api.GetFuturesMarketSessionContracts("NOPE").Item1);
			Assert.Empty(Api.GetRightEdgeSymbolInfo("NOPE"));
		}

		[Fact]
		public void KnownSymbolOfADatabaseMissingAFileIsDenied()
		{
			string info = Path.Combine(data.Folder, "ETF.databaseinfo.cobra");
			// With the ETF info file moved aside and the list refreshed, QVTM is denied although
			// it is a known symbol. The file is moved back and the list refreshed again in
			// finally.
			File.Move(info, info + ".off");
			try
			{
				Api.RefreshDatabaseList();
				Assert.Empty(Api.GetRightEdgeSymbolInfo("QVTM"));
				Assert.Equal(OperationResult.AccessDenied, Api.GetTickSize("QVTM").Item1);
			}
			finally
			{
				File.Move(info + ".off", info);
				Api.RefreshDatabaseList();
			}
		}
	}
}
