using System;
using System.Collections.Generic;
using System.Linq;

namespace EllaRel.DataAccess
{
	/// <summary>
	/// Price history from &lt;db&gt;.price.*.cobra, capital events from &lt;db&gt;.dilutions.*.cobra.
	/// Bars before minStartDate (the registry's first date for the database) are never returned;
	/// a default fromDate means from there, a default toDate no end. Only PaddingType.None exists,
	/// so no bar is padded.
	/// </summary>
	internal partial class DBBase
	{
		/// <summary>
		/// The asset's daily bars from fromDate to toDate. Capital divides the prices before a split
		/// or consolidation (diltypeid 10, 11) by its factor and multiplies the volume by it.
		/// zeroSuspended zeroes the volume of a suspended bar: one with no trade, whose open, high,
		/// low and close are all the previous close carried forward.
		/// </summary>
		private List<RecOHLC> ReadBars(int assetId, DateTime fromDate, DateTime toDate, AdjustmentType adjustment, bool zeroSuspended)
		{
			if (fromDate < minStartDate)
				fromDate = minStartDate;
			if (toDate == default(DateTime))
				toDate = DateTime.MaxValue;
			var bars = StoredBars(assetId, zeroSuspended).FindAll(b => b.Date >= fromDate && b.Date <= toDate);
			if (adjustment != AdjustmentType.Capital || bars.Count == 0)
				return bars;
			foreach (var c in ReadDilutionRecords(assetId).Where(IsCapitalRecord))
			{
				if (c.Value <= 0)
					continue;
				foreach (var b in bars)
				{
					if (b.Date >= c.ExDate)
						break;
					b.Open /= c.Value;
					b.High /= c.Value;
					b.Low /= c.Value;
					b.Close /= c.Value;
					b.Volume *= c.Value;
				}
			}
			return bars;
		}

		/// <summary>All the asset's bars as stored, those before minStartDate included.</summary>
		private List<RecOHLC> StoredBars(int assetId, bool zeroSuspended)
		{
			var bars = new List<RecOHLC>();
			double previousClose = double.NaN;
			using (var r = ReadCobra("price", assetId, PriceRecordSize, out int count))
			{
				for (int i = 0; i < count; i++)
				{
					var b = new RecOHLC { Date = CobraDate(r.ReadInt32()), Open = r.ReadDouble(), High = r.ReadDouble(), Low = r.ReadDouble(), Close = r.ReadDouble(), Volume = r.ReadDouble(), Aux1 = r.ReadDouble(), Aux2 = r.ReadDouble(), Aux3 = r.ReadDouble() };
					if (zeroSuspended && b.Open == previousClose && b.High == previousClose && b.Low == previousClose && b.Close == previousClose)
						b.Volume = 0;
					previousClose = b.Close;
					bars.Add(b);
				}
			}
			return bars;
		}

		private static List<T> Last<T>(List<T> list, int limit)
		{
			if (limit >= 0 && list.Count > limit)
				list.RemoveRange(0, list.Count - limit);
			return list;
		}

		/// <summary>
		/// Period bars from the daily bars: the first open, highest high, lowest low, last close,
		/// summed volume and the last aux values, dated by the period's last daily bar. The last
		/// period has not ended when toDate (Api's GetDataWorker has cut it to the last stored bar)
		/// is before the period's last weekday; showIncompleteBar false drops it. limit keeps the
		/// last bars (-1: all).
		/// </summary>
		private (OperationResult, List<RecOHLC>) GetPeriodData(Func<DateTime, DateTime> periodStart, Func<DateTime, DateTime> nextPeriod, int assetId, DateTime fromDate, DateTime toDate, AdjustmentType adjustment, int limit, bool showIncompleteBar, bool forceZeroVolumeOnSuspendedBars)
		{
			var periods = new List<RecOHLC>();
			DateTime start = DateTime.MinValue;
			var bars = ReadBars(assetId, fromDate, toDate, adjustment, forceZeroVolumeOnSuspendedBars);
			foreach (var b in bars)
			{
				RecOHLC p = periods.Count == 0 ? null : periods[periods.Count - 1];
				if (p == null || periodStart(b.Date) != start)
				{
					start = periodStart(b.Date);
					periods.Add(new RecOHLC { Date = b.Date, Open = b.Open, High = b.High, Low = b.Low, Close = b.Close, Volume = b.Volume, Aux1 = b.Aux1, Aux2 = b.Aux2, Aux3 = b.Aux3 });
					continue;
				}
				p.Date = b.Date;
				p.High = Math.Max(p.High, b.High);
				p.Low = Math.Min(p.Low, b.Low);
				p.Close = b.Close;
				p.Volume += b.Volume;
				p.Aux1 = b.Aux1;
				p.Aux2 = b.Aux2;
				p.Aux3 = b.Aux3;
			}
			if (!showIncompleteBar && periods.Count > 0)
			{
				DateTime lastDay = nextPeriod(start).AddDays(-1);
				while (lastDay.DayOfWeek == DayOfWeek.Saturday || lastDay.DayOfWeek == DayOfWeek.Sunday)
					lastDay = lastDay.AddDays(-1);
				if (toDate < lastDay)
					periods.RemoveAt(periods.Count - 1);
			}
			return (OperationResult.Success, Last(periods, limit));
		}

		/// <summary>The date of the asset's last bar.</summary>
		internal (OperationResult, DateTime) GetPriceLastUpdated(int assetId)
		{
			var (result, date) = GetLastQuotedDate(assetId);
			return (result, result.IsSuccess() ? date : DateTime.MinValue);
		}

		internal (OperationResult, List<RecOHLC>) GetData(int assetId, DateTime fromDate, DateTime toDate, PaddingType paddingSetting, AdjustmentType adjustment, int limit, bool showIncompleteBar, bool forceZeroVolumeOnSuspendedBars)
		{
			return (OperationResult.Success, Last(ReadBars(assetId, fromDate, toDate, adjustment, forceZeroVolumeOnSuspendedBars), limit));
		}

		/// <summary>Weeks run Monday to Sunday.</summary>
		internal (OperationResult, List<RecOHLC>) GetDataW(int assetId, DateTime fromDate, DateTime toDate, PaddingType paddingSetting, AdjustmentType adjustment, int limit, bool showIncompleteBar, bool forceZeroVolumeOnSuspendedBars)
		{
			return GetPeriodData(d => d.AddDays(-(((int)d.DayOfWeek + 6) % 7)), d => d.AddDays(7), assetId, fromDate, toDate, adjustment, limit, showIncompleteBar, forceZeroVolumeOnSuspendedBars);
		}

		internal (OperationResult, List<RecOHLC>) GetDataM(int assetId, DateTime fromDate, DateTime toDate, PaddingType paddingSetting, AdjustmentType adjustment, int limit, bool showIncompleteBar, bool forceZeroVolumeOnSuspendedBars)
		{
			return GetPeriodData(d => new DateTime(d.Year, d.Month, 1), d => d.AddMonths(1), assetId, fromDate, toDate, adjustment, limit, showIncompleteBar, forceZeroVolumeOnSuspendedBars);
		}

		internal (OperationResult, List<RecOHLC>) GetDataQ(int assetId, DateTime fromDate, DateTime toDate, PaddingType paddingSetting, AdjustmentType adjustment, int limit, bool showIncompleteBar, bool forceZeroVolumeOnSuspendedBars)
		{
			return GetPeriodData(d => new DateTime(d.Year, (d.Month - 1) / 3 * 3 + 1, 1), d => d.AddMonths(3), assetId, fromDate, toDate, adjustment, limit, showIncompleteBar, forceZeroVolumeOnSuspendedBars);
		}

		internal (OperationResult, List<RecOHLC>) GetDataY(int assetId, DateTime fromDate, DateTime toDate, PaddingType paddingSetting, AdjustmentType adjustment, int limit, bool showIncompleteBar, bool forceZeroVolumeOnSuspendedBars)
		{
			return GetPeriodData(d => new DateTime(d.Year, 1, 1), d => d.AddYears(1), assetId, fromDate, toDate, adjustment, limit, showIncompleteBar, forceZeroVolumeOnSuspendedBars);
		}

		/// <summary>The number of daily bars GetData returns for the range.</summary>
		internal (OperationResult, int) GetRecordCount(int assetId, DateTime fromDate, DateTime toDate, PaddingType paddingSetting)
		{
			return (OperationResult.Success, ReadBars(assetId, fromDate, toDate, AdjustmentType.NoAdjustment, false).Count);
		}

		internal (OperationResult, List<RecIndicator>) GetAux1TimeSeries(int assetId, CobraDateTimeRecordstatus fromDate, CobraDateTimeRecordstatus toDate, PaddingType paddingSetting, int limit)
		{
			var series = ReadBars(assetId, fromDate.DateTime, toDate.DateTime, AdjustmentType.NoAdjustment, false).ConvertAll(b => new RecIndicator(b.Date, b.Aux1));
			return (OperationResult.Success, Last(series, limit));
		}

		/// <summary>
		/// The quoted dates are those of the stored bars (first: when the asset was first quoted,
		/// whatever minStartDate); ErrorAccessingItem and DateTime.MaxValue when there are too few.
		/// </summary>
		private (OperationResult, DateTime) QuotedDate(int assetId, bool first, int fromEnd)
		{
			CobraRange("price", assetId, out int start, out int count);
			if (count <= fromEnd)
				return (OperationResult.ErrorAccessingItem, DateTime.MaxValue);
			return (OperationResult.Success, PriceDates(first ? start : (long)start + count - 1 - fromEnd)[0]);
		}

		internal (OperationResult, DateTime) GetSecondLastQuotedDate(int assetId) => QuotedDate(assetId, false, 1);

		internal (OperationResult, DateTime) GetLastQuotedDate(int assetId) => QuotedDate(assetId, false, 0);

		internal (OperationResult, DateTime) GetFirstQuotedDate(int assetId) => QuotedDate(assetId, true, 0);

		/// <summary>The first and last date and the number of the daily bars GetData returns from the start; MinValue dates without bars.</summary>
		internal void GetFirstdateLastdateReccount(int assetId, out DateTime firstDate, out DateTime lastDate, out int recordCount, PaddingType padtype, AdjustmentType adjtype)
		{
			var bars = ReadBars(assetId, default(DateTime), default(DateTime), adjtype, false);
			recordCount = bars.Count;
			firstDate = recordCount == 0 ? DateTime.MinValue : bars[0].Date;
			lastDate = recordCount == 0 ? DateTime.MinValue : bars[recordCount - 1].Date;
		}
	}
}
