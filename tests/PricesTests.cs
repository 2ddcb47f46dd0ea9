/*
 * Checks the price-history API against the sample data: daily bars by symbol or by id, their
 * rolling into weekly, monthly, quarterly and yearly bars, capital adjustment around the 2-for-1
 * split, incomplete last periods and limits, quoted dates, field descriptions and futures price
 * formatting, and the series built on the bars. Most tests fetch through Bars, which calls the
 * matching Api.GetData overload and asserts success before returning the records. Tests that
 * expect AccessDenied call Api directly instead. The data collection keeps these tests from
 * running in parallel with the other tests that use the same files.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EllaRel.DataAccess;
using Xunit;
using Database = EllaRel.Storage.Base.Enumerations.Database;

namespace EllaRel.Tests
{
	/// <summary>Price history (GetData and the series from its bars) on the updater's sample (ARVX 1001: 522 bars 2023-01-02 .. 2024-12-31, 2-for-1 split on 2024-06-03).</summary>
	[Collection("data")]
	public class PricesTests
	{
		/// <summary>
		/// Split is the day the halved prices start. Last is the final bar of the sample and ends
		/// every interval's series.
		/// </summary>
		static readonly DateTime Split = new DateTime(2024, 6, 3), Last = new DateTime(2024, 12, 31);

		/// <summary>
		/// The defaults are the common case: the whole history, daily, unadjusted, no limit (-1),
		/// the incomplete last period shown and suspended volume kept. A string asset goes to the
		/// symbol overload. Any other asset is unboxed as int and goes to the id overload.
		/// </summary>
		static List<RecOHLC> Bars(object asset, DateTime from = default(DateTime), DateTime to = default(DateTime), string interval = "D", AdjustmentType adj = AdjustmentType.UnadjustedPriceAndVolume, int limit = -1, bool incomplete = true, bool zeroSuspended = false)
		{
			var (result, bars) = asset is string s ? Api.GetData(s, from, to, PaddingType.None, adj, limit, interval, incomplete, zeroSuspended) : Api.GetData((int)asset, from, to, PaddingType.None, adj, limit, interval, incomplete, zeroSuspended);
			Assert.Equal(OperationResult.Success, result);
			return bars;
		}

		[Fact]
		public void GetDataBySymbolAndIdAndForEachInterval()
		{
			// The symbol and id lookups must give the same bars. The test compares their text,
			// which covers every field at once.
			Assert.Equal(Bars("ARVX").Select(b => b.ToString()), Bars(1001).Select(b => b.ToString()));
			// Each period bar is dated by the last trading day in its period. For example, the
			// first weekly bar is Friday 2023-01-06, for the week holding 2023-01-02, and the
			// first yearly bar is 2023-12-29. Every series still ends at Last because the cut-off
			// last period is included by default.
			foreach (var (interval, count, first) in new[] { ("D", 522, "2023-01-02"), ("W", 105, "2023-01-06"), ("M", 24, "2023-01-31"), ("Q", 8, "2023-03-31"), ("Y", 2, "2023-12-29") })
			{
				var bySymbol = Bars("ARVX", interval: interval);
				Assert.Equal((count, first, Last), (bySymbol.Count, bySymbol[0].Date.ToString("yyyy-MM-dd"), bySymbol.Last().Date));
			}
			// Api.GetData's defaults: daily, unadjusted, from the start.
			Assert.Equal(522, Api.GetData(1001).records.Count);
		}

		[Fact]
		public void RecordCountAndExtentAgreeWithTheBars()
		{
			// A ranged count must equal the number of bars GetData returns for the same range, so
			// both use the same date bounds.
			Assert.Equal((OperationResult.Success, 522), Api.GetRecordCount(1001));
			Assert.Equal(Bars(1001, Split, Last).Count, Api.GetRecordCount(1001, Split, Last).recordCount);
			// This call reads an extent from a named database through out parameters rather than a
			// result tuple.
			Api.GetFirstdateLastdateReccount(2002, Database.ushistorix, out var first, out var last, out var count);
			Assert.Equal((new DateTime(2023, 1, 2), new DateTime(2023, 9, 29), 195), (first, last, count));
		}

		[Fact]
		public void SeriesFromTheBars()
		{
			// This range covers the week before the split plus the split day. The unadjusted close
			// drops from 31.90 to 16.04 on Split itself.
			var from = new DateTime(2024, 5, 27);
			var close = Api.GetUnadjustedCloseTimeSeries("ARVX", from, Split);
			Assert.Equal(new[] { 31.90, 31.66, 32.04, 31.88, 31.90, 16.04 }, close.data.Select(r => r.Value));
			// The series dates are exactly the bar dates, because no padding is asked for.
			Assert.Equal(Bars(1001, from, Split).Select(b => b.Date), close.data.Select(r => r.Date));
			// The limit counts from the end, so limit 2 gives the last two bars, both with Aux1
			// 202503.
			var aux1 = Api.GetAux1TimeSeries("KTNH25", limit: 2);
			Assert.Equal(new[] { (new DateTime(2024, 12, 30), 202503.0), (Last, 202503.0) }, aux1.data.Select(r => (r.Date, r.Value)));
			Assert.Equal(new DateTime(2024, 4, 1), Api.GetAux1TimeSeries(5002).data[0].Date);
			// Full weeks end on their Friday. The week cut off by the range end is dated
			// 2024-06-12, because the incomplete bar is shown unless showIncompleteBar is false.
			var weeks = Api.GetValidDates(1001, from, new DateTime(2024, 6, 12), interval: "W");
			Assert.Equal(new[] { new DateTime(2024, 5, 31), new DateTime(2024, 6, 7), new DateTime(2024, 6, 12) }, weeks._data.Select(r => r.Date));
		}

		[Fact]
		public void QuotedDates()
		{
			// The id and symbol overloads are mixed here so that both are covered.
			Assert.Equal((OperationResult.Success, new DateTime(2023, 1, 2)), Api.GetFirstQuotedDate(1001));
			Assert.Equal((OperationResult.Success, Last), Api.GetLastQuotedDate("ARVX"));
			Assert.Equal((OperationResult.Success, new DateTime(2024, 12, 30)), Api.GetSecondLastQuotedDate(1001));
			// Reading .data takes the date alone where the result code is not under test.
			Assert.Equal(new DateTime(2023, 9, 28), Api.GetSecondLastQuotedDate("GLVD").data);
			Assert.Equal(new DateTime(2023, 9, 29), Api.GetLastQuotedDate(2002).data);
			Assert.Equal(new DateTime(2024, 1, 2), Api.GetFirstQuotedDate("KTNH25").data);
			// An unknown symbol gives AccessDenied with DateTime.MaxValue rather than an
			// exception.
			Assert.Equal((OperationResult.AccessDenied, DateTime.MaxValue), Api.GetLastQuotedDate("NOPE"));
		}

		[Fact]
		public void FieldDescriptionsAndFuturesPriceFormatting()
		{
			// Item2 holds the aux field descriptions. Delivery Month's format turns 202503 into
			// 2025-03.
			var fields = Api.FieldnameDescriptions("KTNH25").Item2;
			Assert.Equal(new[] { "Volume", "Delivery Month", "Open Interest", "Unused" }, fields.Select(f => f.DisplayName));
			Assert.Equal("####-#0", fields[1].DisplayFormat);
			Assert.Equal("2025-03", Bars(5001, limit: 1)[0].Aux1.ToString(fields[1].DisplayFormat));
			Assert.Equal(OperationResult.AccessDenied, Api.FieldnameDescriptions(1).Item1);
			// Market 1 quotes in 32nds (tick 0.03125): 113 12/32 shows as 113^12, a price between ticks snaps to the nearer one.
			var fractional = Api.GetPriceController(5001, true);
			// Trace: 113.4 is 12.8 thirty-seconds above 113, nearer 13 than 12, so it shows
			// 113^13. 110.03125 is exactly one tick and shows as 110^01, with two digits.
			Assert.Equal(("113^12", "113^13", "110^01"), (fractional.FormattedPrice(113.375f), fractional.FormattedPrice(113.4f), fractional.FormattedPrice(110.03125f)));
			// Without the second argument the controller shows plain decimals. A stock's
			// controller shows plain decimals even when fractions are asked for.
			Assert.Equal("113.375", Api.GetPriceController(5001).FormattedPrice(113.375f));
			Assert.Equal("31.9", Api.GetPriceController(1001, true).FormattedPrice(31.9f));
		}

		[Fact]
		public void SplitAdjustsPricesBeforeItAndNotAfter()
		{
			// Monday 2024-05-27 to Friday 2024-06-07 gives five bars before the split and five
			// from it. raw[4] is 2024-05-31.
			DateTime from = new DateTime(2024, 5, 27), to = new DateTime(2024, 6, 7);
			var raw = Bars("ARVX", from, to);
			var adjusted = Bars("ARVX", from, to, adj: AdjustmentType.Capital);
			Assert.Equal((31.90, 15.95), (raw[4].Close, adjusted[4].Close));
			for (int i = 0; i < raw.Count; i++)
			{
				// Before the split, prices are divided by the ratio 2 and volume is multiplied by
				// it. From Split on, a factor of 1 leaves the bar unchanged.
				double f = raw[i].Date < Split ? 2 : 1;
				Assert.Equal((raw[i].Open / f, raw[i].High / f, raw[i].Low / f, raw[i].Close / f, raw[i].Volume * f), (adjusted[i].Open, adjusted[i].High, adjusted[i].Low, adjusted[i].Close, adjusted[i].Volume));
			}
			var rawWeeks = Bars("ARVX", from, to, "W");
			var weeks = Bars("ARVX", from, to, "W", AdjustmentType.Capital);
			// The adjusted week ending 2024-05-31 closes at 15.95 and holds twice the five raw
			// volumes. The week from the split day is the same with or without adjustment.
			Assert.Equal((15.95, raw.Take(5).Sum(b => b.Volume) * 2), (weeks[0].Close, weeks[0].Volume));
			Assert.Equal(rawWeeks[1].ToString(), weeks[1].ToString());
			// Dividends do not adjust: ARVX has two after its split.
			Assert.Equal(Bars(1001, Split).Select(b => b.ToString()), Bars(1001, Split, adj: AdjustmentType.Capital).Select(b => b.ToString()));
		}

		[Fact]
		public void PeriodBarsTakeFirstOpenHighestHighLowestLowLastCloseAndSummedVolume()
		{
			// The test uses one full week and one full month, leap February 2024. Each period bar
			// is picked out by its date, the period's last trading day.
			foreach (var (interval, from, to) in new[] { ("W", new DateTime(2024, 3, 11), new DateTime(2024, 3, 15)), ("M", new DateTime(2024, 2, 1), new DateTime(2024, 2, 29)) })
			{
				var days = Bars(1001, from, to);
				// The seven-day margin on each side keeps the whole target period inside the
				// range.
				var bar = Bars(1001, from.AddDays(-7), to.AddDays(7), interval).Single(b => b.Date == to);
				// The aggregation rule is: first open, highest high, lowest low, last close,
				// summed volume.
				Assert.Equal((days[0].Open, days.Max(b => b.High), days.Min(b => b.Low), days.Last().Close, days.Sum(b => b.Volume)), (bar.Open, bar.High, bar.Low, bar.Close, bar.Volume));
			}
		}

		[Fact]
		public void IncompleteLastPeriodAndLimit()
		{
			// The data ends on Tuesday 2024-12-31: that week has not ended, December has.
			Assert.Equal(new[] { new DateTime(2024, 12, 27), Last }, Bars(1001, interval: "W", limit: 2).Select(b => b.Date));
			// With incomplete false, the cut-off week ending 2024-12-31 is dropped, so limit 2
			// reaches back one more week.
			Assert.Equal(new[] { new DateTime(2024, 12, 20), new DateTime(2024, 12, 27) }, Bars(1001, interval: "W", limit: 2, incomplete: false).Select(b => b.Date));
			// December keeps its bar because the data runs to its last day.
			Assert.Equal(Last, Bars(1001, interval: "M", incomplete: false).Last().Date);
			// A range ending mid-month leaves that month incomplete.
			Assert.Equal(new DateTime(2024, 5, 31), Bars(1001, to: new DateTime(2024, 6, 12), interval: "M", incomplete: false).Last().Date);
			// GetValidDates follows the same rule: with showIncompleteBar false, the week cut at
			// 2024-06-12 is dropped.
			Assert.Equal(new DateTime(2024, 6, 7), Api.GetValidDates(1001, Split, new DateTime(2024, 6, 12), interval: "W", showIncompleteBar: false)._data.Last().Date);
			// The limit keeps the newest bars: the last 10 of 522 equal the daily series after
			// skipping 512.
			Assert.Equal(Bars(1001).Skip(512).Select(b => b.ToString()), Bars(1001, limit: 10).Select(b => b.ToString()));
		}

		[Fact]
		public void EmptyRangeUnknownSymbolFirstDateAndSuspendedBar()
		{
			// A range before the data gives Success with an empty list, not a failure.
			Assert.Empty(Bars(1001, new DateTime(2022, 1, 1), new DateTime(2022, 12, 31)));
			// The range 2024-06-01 to 2024-06-02 covers only a weekend, so no weekly bar is built.
			Assert.Empty(Bars(1001, new DateTime(2024, 6, 1), new DateTime(2024, 6, 2), "W"));
			Assert.Equal(0, Api.GetRecordCount(1001, new DateTime(2022, 1, 1), new DateTime(2022, 12, 31)).recordCount);
			// An unknown symbol gives AccessDenied and null records. The close series for asset 1
			// is also AccessDenied, but with an empty, non-null list.
			var unknown = Api.GetData("NOPE");
			Assert.Equal(OperationResult.AccessDenied, unknown.Item1);
			Assert.Null(unknown.records);
			Assert.Equal((OperationResult.AccessDenied, 0), (Api.GetUnadjustedCloseTimeSeries(1).result, Api.GetUnadjustedCloseTimeSeries(1).data.Count));
			// WTLM.au has two bars from before StocksAustralia's first date (dbfd 2023-01-01): quoted, but not returned.
			Assert.Equal(new DateTime(2022, 12, 29), Api.GetFirstQuotedDate("WTLM.AU").data);
			// A request starting in 2022 still begins at 2023-01-02. The record count and the
			// GetAssetInfoEx extent also leave out the two earlier bars.
			Assert.Equal(new DateTime(2023, 1, 2), Bars("WTLM.AU", new DateTime(2022, 1, 1))[0].Date);
			Assert.Equal(522, Api.GetRecordCount(3002).recordCount);
			var end = new DateTime(2023, 1, 6);
			// The dividend-yield series has the same dates as the valid dates up to 2023-01-06, so
			// it too starts at the database's first date.
			Assert.Equal(Api.GetValidDates(3002, toDate: end)._data.Select(v => v.Date), Api.GetDividendYieldTimeSeries("WTLM.AU", new DateTime(2022, 1, 1), end, PaddingType.None).series.Select(y => y.Date));
			var ex = Api.GetAssetInfoEx(3002);
			Assert.Equal((new DateTime(2023, 1, 2), Last, 522), (ex.FirstDate, ex.LastDate, ex.RecordCount));
			// KRBX.au was suspended on 2024-08-14: the previous close carried forward, with an off-market volume.
			var day = new DateTime(2024, 8, 14);
			// The suspended day keeps a volume of 1200 by default. zeroSuspended sets it to 0.
			Assert.Equal((1200.0, 0.0), (Bars("KRBX.AU", day, day)[0].Volume, Bars("KRBX.AU", day, day, zeroSuspended: true)[0].Volume));
			// The weekly bar holding that day loses exactly those 1200, so zeroSuspended applies
			// before the daily volumes are summed.
			Assert.Equal(Bars(3001, day.AddDays(-2), day, "W")[0].Volume - 1200, Bars(3001, day.AddDays(-2), day, "W", zeroSuspended: true)[0].Volume);
		}
	}
}
