using System;
using System.Collections.Generic;
using System.Globalization;

namespace EllaRel.DataAccess
{
	/// <summary>
	/// The outcome of an Api call. Each static gives a fresh value, so setting ErrorMessage on one
	/// never changes the shared ones; == and IsSuccess compare the status only.
	/// </summary>
	public struct OperationResult
	{
		public enum ResultStatus { Success, Warning, AccessDenied, EllaRelInitFailed, DatabaseNotAvailable, ErrorAccessingItem, DatabaseCorruption, WatchlistDoesNotExist }

		private OperationResult(ResultStatus status)
		{
			Status = status;
			ErrorMessage = null;
		}

		public ResultStatus Status { get; }
		public string ErrorMessage { get; set; }

		public static OperationResult Success => new OperationResult(ResultStatus.Success);
		public static OperationResult Warning => new OperationResult(ResultStatus.Warning);
		public static OperationResult AccessDenied => new OperationResult(ResultStatus.AccessDenied);
		public static OperationResult EllaRelInitFailed => new OperationResult(ResultStatus.EllaRelInitFailed);
		public static OperationResult DatabaseNotAvailable => new OperationResult(ResultStatus.DatabaseNotAvailable);
		public static OperationResult ErrorAccessingItem => new OperationResult(ResultStatus.ErrorAccessingItem);
		public static OperationResult DatabaseCorruption => new OperationResult(ResultStatus.DatabaseCorruption);
		public static OperationResult WatchlistDoesNotExist => new OperationResult(ResultStatus.WatchlistDoesNotExist);

		public bool IsSuccess() => Status == ResultStatus.Success;
		public static bool operator ==(OperationResult a, OperationResult b) => a.Status == b.Status;
		public static bool operator !=(OperationResult a, OperationResult b) => a.Status != b.Status;
		public override bool Equals(object obj) => obj is OperationResult o && o.Status == Status;
		public override int GetHashCode() => (int)Status;
		public override string ToString() => ErrorMessage == null ? Status.ToString() : Status + ": " + ErrorMessage;
	}

	public enum PaddingType { None, PaddingNone = None, none = None }

	public enum AdjustmentType { UnadjustedPriceAndVolume, NoAdjustment = UnadjustedPriceAndVolume, Capital }

	public enum TypeOfPriceDatabase { NothingLoaded, Cobra }

	public enum WeeklyChartType { NA }

	public enum MonthlyChartType { NA }

	public enum ClassificationScheme { INDUSTRY_q1icb19_01Jan10, SECTOR_m1gics18_11Sep18 }

	public enum ClassificationResult { Default }

	/// <summary>
	/// The product bits of the registry value plastupdate, as FormPlastUpdate lists them: ASX 0,
	/// CA 1, US 2, and the delisted (TR) editions ASX 3, US 4, CA 9.
	/// </summary>
	[Flags]
	public enum LastUpdates : ulong
	{
		PS_AU_DATABASE = 1UL << 0,
		PS_CA_DATABASE = 1UL << 1,
		PS_US_DATABASE = 1UL << 2,
		PS_TR_AU_DATABASE = 1UL << 3,
		PS_TR_US_DATABASE = 1UL << 4,
		PS_TR_CA_DATABASE = 1UL << 9,
	}

	public class RecIndicator
	{
		public RecIndicator() { }
		public RecIndicator(DateTime date, double value)
		{
			Date = date;
			Value = value;
		}
		public DateTime Date { get; set; }
		public double Value { get; set; }
		public override string ToString() => Date.ToString("yyyy-MM-dd") + " " + Value.ToString(CultureInfo.InvariantCulture);
	}

	/// <summary>One price bar.</summary>
	public class RecOHLC
	{
		public DateTime Date { get; set; }
		public double Open { get; set; }
		public double High { get; set; }
		public double Low { get; set; }
		public double Close { get; set; }
		public double Volume { get; set; }
		public double Aux1 { get; set; }
		public double Aux2 { get; set; }
		public double Aux3 { get; set; }
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd} O {1} H {2} L {3} C {4} V {5}", Date, Open, High, Low, Close, Volume);
	}

	/// <summary>One dividend: ex date, pay date (null when not known), cash per share (unadjusted), DividendType id (1 ordinary, 2 special).</summary>
	public class DividendInfo
	{
		public DateTime ExDate { get; set; }
		public DateTime? PayDate { get; set; }
		public double Amount { get; set; }
		public int DividendType { get; set; }
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd} {1} type {2} pay {3:yyyy-MM-dd}", ExDate, Amount, DividendType, PayDate);
	}

	/// <summary>The dividends of one ex date added up (ordinary and special); PayDate the latest of theirs.</summary>
	public class AggregatedDividendInfo
	{
		public DateTime ExDate { get; set; }
		public DateTime? PayDate { get; set; }
		public double Amount { get; set; }
	}

	/// <summary>One capital event as stored: dilutiontype id (1, 2 dividends: Value cash per share; 10, 11 split, consolidation: Value new shares per old).</summary>
	public class DilutionInfo
	{
		public DateTime ExDate { get; set; }
		public DateTime? PayDate { get; set; }
		public int DilutionType { get; set; }
		public double Value { get; set; }
	}

	/// <summary>A date as the updater writes it (yyyyMMdd).</summary>
	public class CobraDateTimeRecordstatus
	{
		private readonly string yyyymmdd;

		public CobraDateTimeRecordstatus(string yyyymmdd)
		{
			this.yyyymmdd = yyyymmdd;
		}

		public CobraDateTimeRecordstatus(DateTime dateTime)
		{
			yyyymmdd = dateTime.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
		}

		/// <summary>Throws FormatException when the stored text is not a yyyyMMdd date.</summary>
		public DateTime DateTime => DateTime.ParseExact(yyyymmdd, "yyyyMMdd", CultureInfo.InvariantCulture);
	}

	public class FieldnameControlClass
	{
		public FieldnameControlClass(bool hasData, string fieldName, string displayName, string displayFormat)
		{
			HasData = hasData;
			FieldName = fieldName;
			DisplayName = displayName;
			DisplayFormat = displayFormat;
		}
		public bool HasData { get; }
		public string FieldName { get; }
		public string DisplayName { get; }
		public string DisplayFormat { get; }
	}

	public class FieldnameDescriptionList : List<FieldnameControlClass>
	{
	}

	public class AssetInfo
	{
		public long AssetId { get; set; }
		public string Symbol { get; set; }
		public string Name { get; set; }
		public int StatusCode { get; set; }
	}

	public class AssetInfoAdv : AssetInfo
	{
		public string ShortName { get; set; }
		public int IssuerId { get; set; }
		/// <summary>The product bits (LastUpdates) the asset belongs to.</summary>
		public long PCode { get; set; }
	}

	public class AssetInfoEx
	{
		public AssetInfoEx(AssetInfo basic)
		{
			Basic = basic;
		}
		public AssetInfo Basic { get; }
		public string ShortName { get; set; }
		public int IssuerId { get; set; }
		public long PCode { get; set; }
		public AssetTypeCollection AssetTypes { get; set; }
		/// <summary>The extent of the price history: first and last bar, number of bars.</summary>
		public DateTime FirstDate { get; set; }
		public DateTime LastDate { get; set; }
		public int RecordCount { get; set; }
	}

	public class AssetType
	{
		public AssetType(int assetTypeId, string assetTypeName, string assetGroup)
		{
			AssetTypeId = assetTypeId;
			AssetTypeName = assetTypeName;
			AssetGroup = assetGroup;
		}
		public int AssetTypeId { get; }
		public string AssetTypeName { get; }
		public string AssetGroup { get; }
	}

	/// <summary>An asset's base type and subtypes (assettype ids of core.ngdb).</summary>
	public class AssetTypeCollection
	{
		public int BaseType { get; set; }
		public int Subtype1 { get; set; }
		public int Subtype2 { get; set; }
		public int Subtype3 { get; set; }
	}

	public class DividendType
	{
		public DividendType(int id, string description)
		{
			Id = id;
			Description = description;
		}
		public int Id { get; }
		public string Description { get; }
	}

	public class DilutionTypeRestrictedUsage
	{
		public DilutionTypeRestrictedUsage(int dilTypeId, string dilTypeDesc)
		{
			DilTypeId = dilTypeId;
			DilTypeDesc = dilTypeDesc;
		}
		public int DilTypeId { get; }
		public string DilTypeDesc { get; }
	}
}
