using System;
using System.Collections.Generic;
using System.Linq;

namespace EllaRel.DataAccess
{
	/// <summary>
	/// Corporate actions (the dilutions cobra files), classification, fundamentals and index
	/// membership (tables of core_&lt;db&gt;.ngdb, Schema/core_db.corporate.sql).
	/// </summary>
	internal partial class DBBase
	{
		private readonly Dictionary<ClassificationScheme, Dictionary<int, string>> preloadedClassifications = new Dictionary<ClassificationScheme, Dictionary<int, string>>();

		private static int DateKey(DateTime d) => d.Year * 10000 + d.Month * 100 + d.Day;

		/// <summary>The asset's records of the dilutions cobra file, in ex date order.</summary>
		private List<DilutionInfo> ReadDilutionRecords(int assetId)
		{
			var dilutions = new List<DilutionInfo>();
			using (var r = ReadCobra("dilutions", assetId, DilutionRecordSize, out int count))
			{
				for (int i = 0; i < count; i++)
				{
					var d = new DilutionInfo { ExDate = CobraDate(r.ReadInt32()), DilutionType = r.ReadInt32(), Value = r.ReadDouble() };
					int pay = r.ReadInt32();
					d.PayDate = pay == 0 ? (DateTime?)null : CobraDate(pay);
					dilutions.Add(d);
				}
			}
			return dilutions;
		}

		private static bool IsDividendRecord(DilutionInfo d) => d.DilutionType == 1 || d.DilutionType == 2;

		private static bool IsCapitalRecord(DilutionInfo d) => d.DilutionType == 10 || d.DilutionType == 11;

		private List<DividendInfo> ReadDividends(int assetId) => ReadDilutionRecords(assetId).Where(IsDividendRecord)
			.Select(d => new DividendInfo { ExDate = d.ExDate, PayDate = d.PayDate, Amount = d.Value, DividendType = d.DilutionType }).ToList();

		/// <summary>An unset end date (default DateTime) means no end.</summary>
		private static DateTime EndOrMax(DateTime d) => d == default(DateTime) ? DateTime.MaxValue : d;

		/// <summary>The asset's classification code (ICB 8 digits, GICS 10); "" when it has none.</summary>
		internal (OperationResult, string) GetClassification(int assetId, ClassificationScheme cs, ClassificationResult res)
		{
			var rows = Rows("SELECT code FROM classification WHERE assetid=? AND scheme=?", assetId, cs.ToString());
			return (OperationResult.Success, rows.Count == 0 ? "" : Convert.ToString(rows[0][0]));
		}

		/// <summary>As GetClassification, from all of the scheme's codes read once (again when doRefresh).</summary>
		internal string GetClassificationPRELOAD(int assetId, ClassificationScheme cs, ClassificationResult res, bool doRefresh)
		{
			lock (preloadedClassifications)
			{
				if (doRefresh || !preloadedClassifications.TryGetValue(cs, out var codes))
				{
					codes = Rows("SELECT assetid,code FROM classification WHERE scheme=?", cs.ToString())
						.ToDictionary(r => Convert.ToInt32(r[0]), r => Convert.ToString(r[1]));
					preloadedClassifications[cs] = codes;
				}
				return codes.TryGetValue(assetId, out var code) ? code : "";
			}
		}

		/// <summary>
		/// The code cut at a level as Api.GetCorrespondingIndustryIndex cuts it: two digits per level
		/// kept, the rest zeroed ("10101015" at level 2 is "10100000"); other levels keep the code.
		/// </summary>
		internal (OperationResult, string) GetClassificationAtLevel(int assetId, ClassificationScheme cs, ClassificationResult res, int level)
		{
			var (result, code) = GetClassification(assetId, cs, res);
			if (level >= 1 && 2 * level < code.Length)
				code = code.Substring(0, 2 * level).PadRight(code.Length, '0');
			return (result, code);
		}

		/// <summary>
		/// The symbol of the industry index of family (Api's numbers: 1 $SPX, 2 $SP1500, 3 $XJO,
		/// 4 $XKO, 9 $SPTSX; ttntrsuffix 1 the select/capped variant) for the cut code classval at the
		/// level, in the flavour ttntr (1 price, 2 total return); a Warning without one.
		/// </summary>
		internal (OperationResult, string) CorrespondingIndustryIndex(int family, int ttntrsuffix, int level, ClassificationScheme scheme, string classval, int ttntr)
		{
			var rows = Rows("SELECT a.symbol FROM industryindex i JOIN asset a ON a.assetid=i.assetid WHERE i.family=? AND i.ttntrsuffix=? AND i.level=? AND i.scheme=? AND i.code=? AND i.ttntr=?",
				family, ttntrsuffix, level, scheme.ToString(), classval, ttntr);
			if (rows.Count > 0)
				return (OperationResult.Success, Convert.ToString(rows[0][0]));
			var result = OperationResult.Warning;
			result.ErrorMessage = $"no industry index of family {family} for {classval} at level {level}";
			return (result, null);
		}

		/// <summary>The dividends of each ex date added up.</summary>
		internal (OperationResult, List<AggregatedDividendInfo>) GetAggregatedDividendInfo(int assetId)
		{
			var dividends = ReadDividends(assetId).GroupBy(d => d.ExDate)
				.Select(g => new AggregatedDividendInfo { ExDate = g.Key, PayDate = g.Max(d => d.PayDate), Amount = g.Sum(d => d.Amount) }).ToList();
			return (OperationResult.Success, dividends);
		}

		/// <summary>The unadjusted dividends per ex date from startDate to endDate: one value per ex date, the day's dividends added up.</summary>
		internal (OperationResult, List<RecIndicator>) GetDividendTimeSeries(int assetId, DateTime startDate, DateTime endDate)
		{
			var series = GetAggregatedDividendInfo(assetId).Item2.Where(d => d.ExDate >= startDate && d.ExDate <= EndOrMax(endDate))
				.Select(d => new RecIndicator(d.ExDate, d.Amount)).ToList();
			return (OperationResult.Success, series);
		}

		/// <summary>The dividends with ex dates from startDate to endDate; those after today only when showUpcomingDividends.</summary>
		internal (OperationResult, List<DividendInfo>) GetUnadjustedDividendList(int assetId, DateTime startDate, DateTime endDate, bool showUpcomingDividends)
		{
			var dividends = ReadDividends(assetId).Where(d => d.ExDate >= startDate && d.ExDate <= EndOrMax(endDate) && (showUpcomingDividends || d.ExDate <= DateTime.Today)).ToList();
			return (OperationResult.Success, dividends);
		}

		/// <summary>All the asset's capital events and dividends, as stored.</summary>
		internal (OperationResult, List<DilutionInfo>) GetDilutionInfo(int assetId)
		{
			return (OperationResult.Success, ReadDilutionRecords(assetId));
		}

		/// <summary>All the asset's dividends, unadjusted, upcoming ones included.</summary>
		internal (OperationResult, List<DividendInfo>) GetRealTestD2(int assetId)
		{
			return (OperationResult.Success, ReadDividends(assetId));
		}

		/// <summary>
		/// Per bar from startdate to enddate (the last limit bars when limit is not -1): the dividends
		/// with ex dates in the year up to the bar, per share of the bar's day (divided by the splits
		/// in between), as a percentage of the bar's unadjusted close.
		/// </summary>
		internal (OperationResult, List<RecIndicator>) GetDividendYieldTimeSeries(int assetId, DateTime startdate, DateTime enddate, PaddingType paddingSetting, int limit)
		{
			var dilutions = ReadDilutionRecords(assetId);
			var yields = new List<RecIndicator>();
			foreach (var b in ReadBars(assetId, startdate, enddate, AdjustmentType.NoAdjustment, false))
			{
				double sum = 0;
				foreach (var d in dilutions.Where(d => IsDividendRecord(d) && d.ExDate > b.Date.AddYears(-1) && d.ExDate <= b.Date))
					sum += d.Value / dilutions.Where(c => IsCapitalRecord(c) && c.ExDate > d.ExDate && c.ExDate <= b.Date).Aggregate(1.0, (f, c) => f * c.Value);
				yields.Add(new RecIndicator(b.Date, b.Close == 0 ? 0 : 100 * sum / b.Close));
			}
			return (OperationResult.Success, Last(yields, limit));
		}

		/// <summary>The latest value of a named field (table fundamentals) and its date; ErrorAccessingItem when the asset has none.</summary>
		internal (OperationResult, double?, DateTime?) GetFundamentalsData(int assetId, string field)
		{
			var rows = Rows("SELECT value,date FROM fundamentals WHERE assetid=? AND field=? ORDER BY date DESC LIMIT 1", assetId, field);
			if (rows.Count == 0)
			{
				var result = OperationResult.ErrorAccessingItem;
				result.ErrorMessage = $"no fundamentals field {field} for {assetId}";
				return (result, null, null);
			}
			return (OperationResult.Success, Convert.ToDouble(rows[0][0]), CobraDate(Convert.ToInt32(rows[0][1])));
		}

		/// <summary>
		/// Per valid date 1 when the asset was a member of indexName that day (table indexmember; also
		/// the status series "MajorExchange" and "BlankCheckCompany"), else 0.
		/// </summary>
		internal (OperationResult, List<RecIndicator>) GetIndexConstituentTimeSeries(int assetId, string indexName, List<RecIndicator> validDates)
		{
			var periods = Rows("SELECT fromdate,todate FROM indexmember WHERE assetid=? AND indexname=?", assetId, indexName)
				.Select(r => (from: Convert.ToInt32(r[0]), to: Convert.ToInt32(r[1]))).ToList();
			var series = validDates.Select(v =>
			{
				int d = DateKey(v.Date);
				return new RecIndicator(v.Date, periods.Any(p => p.from <= d && (p.to == 0 || d <= p.to)) ? 1 : 0);
			}).ToList();
			return (OperationResult.Success, series);
		}

		/// <summary>Per valid date 1 when it is a padded day, else 0.</summary>
		internal (OperationResult, List<RecIndicator>) GetPaddingStatusTimeSeries(int assetId, List<RecIndicator> validDates, PaddingType paddingSetting)
		{
			// The valid dates are the asset's own bars (only PaddingType.None exists): none is padded.
			return (OperationResult.Success, validDates.ConvertAll(v => new RecIndicator(v.Date, 0)));
		}

		/// <summary>
		/// Per valid date the factor of the splits and consolidations (new shares per old) that take
		/// effect that day, else 0; an event on a day without a bar counts on the next bar. An event
		/// on or before the stored bar that precedes the first valid date does not count.
		/// </summary>
		internal (OperationResult, List<RecIndicator>) GetCapitalEventTimeSeries(int assetId, List<RecIndicator> validDates)
		{
			var series = validDates.Select(v => new RecIndicator(v.Date, 0)).ToList();
			DateTime? before = series.Count == 0 ? null : StoredBars(assetId, false).LastOrDefault(b => b.Date < series[0].Date)?.Date;
			foreach (var c in ReadDilutionRecords(assetId).Where(IsCapitalRecord))
			{
				int i = series.FindIndex(v => v.Date >= c.ExDate);
				if (i > 0 || i == 0 && (series[0].Date == c.ExDate || c.ExDate > before))
					series[i].Value = series[i].Value == 0 ? c.Value : series[i].Value * c.Value;
			}
			return (OperationResult.Success, series);
		}
	}
}
