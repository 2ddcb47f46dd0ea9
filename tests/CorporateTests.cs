/*
 * Checks what Api returns for a security's dividends and capital events, its industry codes and
 * matching industry index, its fundamentals, and its index and status series, against the sample.
 * Series are compared as one string built by Series, so each expected text follows RecIndicator's
 * string form: one date and value per day, joined by "; ". The tests only read data. The exception
 * is one test that swaps the static product bits APIHelper.LastUpdate and puts them back in a
 * finally block, because the collection's other tests depend on them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EllaRel.DataAccess;
using Xunit;

namespace EllaRel.Tests
{
	/// <summary>Dividends and capital events, classification, fundamentals, index membership and the status series, on the updater's sample.</summary>
	[Collection("data")]
	public class CorporateTests
	{
		/// <summary>
		/// A start date before all of the sample's data, so the date filter never cuts off early
		/// dividends.
		/// </summary>
		static readonly DateTime Always = new DateTime(1900, 1, 1);
		const ClassificationScheme ICB = ClassificationScheme.INDUSTRY_q1icb19_01Jan10, GICS = ClassificationScheme.SECTOR_m1gics18_11Sep18;

		/// <summary>
		/// Turns a series into text so a whole range can be compared in one Assert; the entry
		/// format comes from RecIndicator.ToString.
		/// </summary>
		static string Series(List<RecIndicator> s) => string.Join("; ", s);

		[Fact]
		public void DividendsCapitalEventsAndYield()
		{
			// The unadjusted list holds ARVX's five dividends but not the 2-for-1 split of
			// 2024-06-03. GetDilutionInfo below does include the split, as type 10 among all six
			// events in ex-date order.
			var (result, divs) = Api.GetUnadjustedDividendList("ARVX", Always, DateTime.Today, false);
			Assert.Equal(OperationResult.Success, result);
			Assert.Equal(new[] { "2023-03-15 0.4 type 1 pay 2023-04-05", "2023-09-15 0.4 type 1 pay 2023-10-05", "2024-03-15 0.42 type 1 pay 2024-04-05",
				"2024-09-16 0.22 type 1 pay 2024-10-07", "2024-12-16 1 type 2 pay 2025-01-10" }, divs.Select(d => d.ToString()));
			// From 2024-01-01 to 2024-11-30 only the March and September dividends fall in range.
			// The split is left out, and December's special dividend lies past the end.
			Assert.Equal("2024-03-15 0.42; 2024-09-16 0.22", Series(Api.GetDividendTimeSeries(1001, new DateTime(2024, 1, 1), new DateTime(2024, 11, 30)).series));
			// BLQN's ordinary and special dividends of 2024-12-13 add up to one entry.
			var aggregated = Api.GetAggregatedUnadjustedDividendList("BLQN").dividends.Single(d => d.ExDate == new DateTime(2024, 12, 13));
			// The sum is rounded to six places because adding two doubles need not give 0.77
			// exactly.
			Assert.Equal((0.77, new DateTime(2025, 1, 3)), (Math.Round(aggregated.Amount, 6), aggregated.PayDate.Value));
			// Trailing year's dividends over the close, per share of the day: 0.82 / 31.90 before the 2-for-1 split, 0.41 / 16.04 on its day.
			var yield = Api.GetDividendYieldTimeSeries("ARVX", new DateTime(2024, 5, 31), new DateTime(2024, 6, 3), PaddingType.None).series;
			// The trailing year to 2024-05-31 holds 0.40 of 2023-09-15 and 0.42 of 2024-03-15,
			// which makes 0.82; the 0.40 of 2023-03-15 is more than a year back. 0.82 / 31.90
			// gives 2.5705 %. On the split day the same sum counts as 0.41 per new share, and 0.41
			// / 16.04 gives 2.5561 %.
			Assert.Equal(new[] { 2.5705, 2.5561 }, yield.Select(y => Math.Round(y.Value, 4)));
			// The event series has an entry for each bar day in range: 0 on days without an event,
			// and the split factor 2 on 2024-06-03.
			Assert.Equal("2024-05-31 0; 2024-06-03 2; 2024-06-04 0", Series(Api.GetCapitalEventTimeSeries("ARVX", new DateTime(2024, 5, 31), new DateTime(2024, 6, 4)).data));
			Assert.Equal(new[] { 1, 1, 1, 10, 1, 2 }, Api.GetDilutionInfo(1001).dilutions.Select(d => d.DilutionType));
		}

		[Fact]
		public void ACapitalEventCountsOnTheFirstBarOnOrAfterItsExDateWhateverTheRangeOrLimit()
		{
			// WTLM.au's consolidation of Saturday 2024-08-17 takes effect on Monday 2024-08-19.
			DateTime from = new DateTime(2024, 8, 1), exDate = new DateTime(2024, 8, 17), monday = new DateTime(2024, 8, 19), to = new DateTime(2024, 8, 30);
			// There are three ways in: from the start of the month with limit -1, from the
			// Saturday ex-date itself, which has no bar, and from the start of the month with
			// limit 10. Each must put the 0.5 of the consolidation on Monday and nowhere else.
			foreach (var (start, limit) in new[] { (from, -1), (exDate, -1), (from, 10) })
			{
				var events = Api.GetCapitalEventTimeSeries("WTLM.AU", start, to, PaddingType.None, limit).data;
				Assert.Equal(new[] { (monday, 0.5) }, events.Where(e => e.Value != 0).Select(e => (e.Date, e.Value)));
			}
			// An event on or before the bar that precedes the range does not count.
			Assert.All(Api.GetCapitalEventTimeSeries("WTLM.AU", monday.AddDays(1), to).data, e => Assert.Equal(0, e.Value));
			// The same rule for ARVX: from 2024-06-04, the split's bar 2024-06-03 is the one
			// before the range.
			Assert.All(Api.GetCapitalEventTimeSeries("ARVX", new DateTime(2024, 6, 4), new DateTime(2024, 6, 7)).data, e => Assert.Equal(0, e.Value));
		}

		[Fact]
		public void UpcomingDividendsComeOnlyWhenAsked()
		{
			// The end lies a year ahead, so only the flag decides whether the upcoming dividend
			// comes: five entries without it, six with it, the last with an ex-date 30 days from
			// today.
			var end = DateTime.Today.AddYears(1);
			Assert.Equal(5, Api.GetUnadjustedDividendList("BLQN", Always, end, false).dividends.Count);
			var all = Api.GetUnadjustedDividendList(1002, Always, end, true).dividends;
			Assert.Equal((6, DateTime.Today.AddDays(30)), (all.Count, all.Last().ExDate));
		}

		[Fact]
		public void ClassificationAndCorrespondingIndustryIndex()
		{
			Assert.Equal((OperationResult.Success, "10101015"), Api.GetClassification("DWLT", ICB, ClassificationResult.Default));
			Assert.Equal((OperationResult.Success, "$USXTECH"), Api.GetCorrespondingIndustryIndex("DWLT", "$SPX", 2, "Price"));
			Assert.Equal((OperationResult.Success, "$USXSOFTTR"), Api.GetCorrespondingIndustryIndex("DWLT", "$SPX", 3, "TR"));
		}

		[Fact]
		public void CodesAreCutAtEachLevelAndGicsLevelsAreCoreGicsCodes()
		{
			// Level 0 and levels 4 and 5 give the whole code. Levels 1 to 3 keep the first 2, 4
			// and 6 digits and fill the rest with zeros; for example, level 2 of 10101015 is
			// 10100000.
			Assert.Equal(new[] { "10101015", "10000000", "10100000", "10101000", "10101015", "10101015" },
				Enumerable.Range(0, 6).Select(l => Api.GetClassificationAtLevel("DWLT", ICB, ClassificationResult.Default, l).classificationvalue));
			// The 10-digit GICS code is cut the same way. Level 4 keeps 8 digits, 45203010, and
			// the code's last two digits are already 00, so levels 4 and 5 equal the whole code.
			Assert.Equal(new[] { "4520301000", "4500000000", "4520000000", "4520300000", "4520301000", "4520301000" },
				Enumerable.Range(0, 6).Select(l => Api.GetClassificationAtLevel(1001, GICS, ClassificationResult.Default, l).classificationvalue));
			// The first 2, 4, 6 and 8 digits of a GICS code are core.ngdb's gics codes of levels 1 to 4.
			string gics = Api.GetClassification(1001, GICS, ClassificationResult.Default).classificationvalue;
			// For this code, the prefixes 45, 4520, 452030 and 45203010 are each looked up in the
			// GICS list of their level.
			Assert.Equal(new[] { "Information Technology", "Technology Hardware & Equipment", "Electronic Equipment, Instruments & Components", "Electronic Equipment & Instruments" },
				Enumerable.Range(1, 4).Select(l => Api.GetGICSList(l).Single(g => g.Code == int.Parse(gics.Substring(0, 2 * l))).Description));
		}

		[Fact]
		public void NoClassificationUnsupportedFamilyOrMissingIndexGiveNoIndex()
		{
			// CPRZ having no ICB code is a success with an empty string, but asking for its index
			// is a Warning that carries a message. An unknown family such as $DAX gives
			// ErrorAccessingItem.
			Assert.Equal((OperationResult.Success, ""), Api.GetClassification("CPRZ", ICB, ClassificationResult.Default));
			var none = Api.GetCorrespondingIndustryIndex("CPRZ", "$SPX", 2, "Price");
			Assert.Equal((OperationResult.Warning, null), none);
			Assert.Equal("CPRZ has no classification - cannot determine corresponding", none.result.ErrorMessage);
			Assert.Equal((OperationResult.ErrorAccessingItem, null), Api.GetCorrespondingIndustryIndex("DWLT", "$DAX", 2, "Price"));
			// A supported family without an industry index at that level, and one whose family index is not in the data.
			Assert.Equal((OperationResult.Warning, null), Api.GetCorrespondingIndustryIndex("DWLT", "$SPX", 1, "Price"));
			Assert.Equal((OperationResult.AccessDenied, null), Api.GetCorrespondingIndustryIndex("DWLT", "$XJO", 2, "Price"));
		}

		[Fact]
		public void FundamentalsGiveTheLatestValueAndItsDate()
		{
			// Both lookups, by symbol and by id, return the value together with the date it
			// belongs to.
			Assert.Equal((OperationResult.Success, 1.52, new DateTime(2024, 9, 30)), Api.GetFundamentals("ARVX", "EPS"));
			Assert.Equal((OperationResult.Success, 4.82e9, new DateTime(2024, 12, 31)), Api.GetFundamentals(1001, "marketcap"));
		}

		[Fact]
		public void AMissingFundamentalsFieldIsAnError()
		{
			// A field the fundamentals lack gives ErrorAccessingItem with both value and date
			// null, not a zero.
			Assert.Equal((OperationResult.ErrorAccessingItem, null, null), Api.GetFundamentals("ARVX", "Dividend Cover"));
		}

		[Fact]
		public void IndexNamesByProductBitsAndStatusSeries()
		{
			Assert.Contains("SP500", Api.GetAvailableIndexConstituentNames().Item2);
			// With only PS_TR_CA_DATABASE set, the list shrinks to the two TSX names. The saved
			// bits are written back because the field is static and shared by every test.
			ulong bits = APIHelper.LastUpdate;
			try
			{
				APIHelper.LastUpdate = (ulong)LastUpdates.PS_TR_CA_DATABASE;
				Assert.Equal(new[] { "TSX60", "TSXComposite" }, Api.GetAvailableIndexConstituentNames().Item2);
			}
			finally
			{
				APIHelper.LastUpdate = bits;
			}
			// CPRZ, a blank-check company until 2023-05-31, is listed on a major exchange from 2023-06-01.
			var (from, to) = (new DateTime(2023, 5, 31), new DateTime(2023, 6, 1));
			// The listing and blank-check series flip on the same day, while the padding series
			// stays 0 on both days.
			Assert.Equal("2023-05-31 0; 2023-06-01 1", Series(Api.GetMajorExchangeListedTimeSeries("CPRZ", from, to).data));
			Assert.Equal("2023-05-31 1; 2023-06-01 0", Series(Api.GetBlankCheckCompanyTimeSeries(1003, from, to).data));
			Assert.Equal("2023-05-31 0; 2023-06-01 0", Series(Api.GetPaddingStatusTimeSeries("CPRZ", from, to).data));
		}

		[Fact]
		public void IndexMembershipRunsFromItsFirstToItsLastDay()
		{
			// ARVX joined SP500 on 2024-03-18; EMBQ left it after 2024-06-21.
			Assert.Equal("2024-03-15 0; 2024-03-18 1", Series(Api.GetIndexConstituentTimeSeries("ARVX", "SP500", new DateTime(2024, 3, 15), new DateTime(2024, 3, 18)).data));
			Assert.Equal("2024-06-21 1; 2024-06-24 0", Series(Api.GetIndexConstituentTimeSeries(1005, "SP500", new DateTime(2024, 6, 21), new DateTime(2024, 6, 24)).data));
		}
	}
}
