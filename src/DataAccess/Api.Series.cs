/*
 * Exposes static queries over the per-market databases for security details, daily indicator
 * series and watchlists. A detail call resolves an asset id or symbol to its database with
 * GetSymbolAndDatabase or GetAssetIdAndDatabase, maps that database to a DBBase with GetDBBaseFor,
 * then calls the matching DBBase method with the asset id. A failure at either lookup returns
 * AccessDenied with a placeholder value. A series call runs InitAPI on demand, turns a symbol into
 * an asset id through symbolToassetIdDatabase, gets a date list from GetValidDates and passes that
 * list to a DBBase series method. Watchlist calls load *.wl? and *.wlh files from WatchlistPath
 * and log each file that fails.
 */
using ICSharpCode.SharpZipLib.Zip;
using EllaRel.DataAccess.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;

namespace EllaRel.DataAccess
{
    /// <summary>
    /// Container class for API.
    /// </summary>
    public static partial class Api
	{
		#region Public API

		/// <summary>
		/// Returns the date when the security was first quoted/listed
		/// </summary>
		public static (OperationResult _result, DateTime data) GetFirstQuotedDate(int assetId)
		{
			// DateTime.MaxValue is the placeholder returned with AccessDenied, so callers must
			// check _result before using the date.
			DateTime dt = DateTime.MaxValue;
			// Resolution runs from asset id to symbol and database, then to DBBase. A null at
			// either step means the asset is not mapped or its database has no handler, and both
			// cases report AccessDenied.
			SymbolDatabase symDb = GetSymbolAndDatabase(assetId);
			if (symDb == null)
				return (OperationResult.AccessDenied, dt);

			DBBase d = GetDBBaseFor(symDb.Db);
			if (d == null)
				return (OperationResult.AccessDenied, dt);

			// The DBBase tuple, status included, is returned as is, so this layer adds no status
			// of its own on success.
			return d.GetFirstQuotedDate(assetId);
		}

		/// <summary>
		/// Returns the date when the security was first quoted/listed
		/// </summary>
		public static (OperationResult _result, DateTime data) GetFirstQuotedDate(string symbol)
		{
			DateTime dt = DateTime.MaxValue;
			// The symbol overload also needs the asset id from the lookup, because every DBBase
			// call here is keyed by asset id and never by symbol.
			assetIdDatabase symAndDb = GetAssetIdAndDatabase(symbol);
			if (symAndDb == null)
				return (OperationResult.AccessDenied, dt);

			DBBase d = GetDBBaseFor(symAndDb.Db);
			if (d == null)
				return (OperationResult.AccessDenied, dt);

			return d.GetFirstQuotedDate(symAndDb.assetId);
		}

		/// <summary>
		/// Returns the notice date when the security was first listed or null if none available
		/// </summary>
		public static (OperationResult _result, DateTime? data) GetFirstNoticeDate(int assetId)
		{
			// A failed lookup returns a null date, the same value the summary gives for an asset
			// with no notice date, so only _result tells the two cases apart.
			SymbolDatabase symDb = GetSymbolAndDatabase(assetId);
			if (symDb == null)
				return (OperationResult.AccessDenied, null);

			DBBase d = GetDBBaseFor(symDb.Db);
			if (d == null)
				return (OperationResult.AccessDenied, null);

			return d.GetFirstNoticeDate(assetId);
		}

		/// <summary>
		/// Returns the notice date when the Prior Day FND if > than FND, otherwise null
		/// </summary>
		public static (OperationResult _result, DateTime? data) GetPriorDayFND(int assetId)
		{
			// Same two-step resolution as above; a null date with AccessDenied means the asset or
			// its database could not be resolved.
			SymbolDatabase symDb = GetSymbolAndDatabase(assetId);
			if (symDb == null)
				return (OperationResult.AccessDenied, null);

			DBBase d = GetDBBaseFor(symDb.Db);
			if (d == null)
				return (OperationResult.AccessDenied, null);

			return d.GetPriorDayFND(assetId);
		}


		/// <summary>
		/// Returns the notice date when the Prior Day FND if > than FND, otherwise null
		/// </summary>
		public static (OperationResult _result, DateTime? data) GetPriorDayFND(string symbol)
		{
			// The symbol overload resolves through GetAssetIdAndDatabase and then forwards the
			// resolved asset id, not the symbol.
			assetIdDatabase symAndDb = GetAssetIdAndDatabase(symbol);
			if (symAndDb == null)
				return (OperationResult.AccessDenied, null);

			DBBase d = GetDBBaseFor(symAndDb.Db);
			if (d == null)
				return (OperationResult.AccessDenied, null);

			return d.GetPriorDayFND(symAndDb.assetId);
		}


		/// <summary>
		/// Gets the company website if any
		/// </summary>
		public static (OperationResult _result, string data) GetWebSite(string symbol)
		{
			// An empty string, not null, is the placeholder for a failed lookup.
			assetIdDatabase symAndDb = GetAssetIdAndDatabase(symbol);
			if (symAndDb == null)
				return (OperationResult.AccessDenied, "");

			DBBase d = GetDBBaseFor(symAndDb.Db);
			if (d == null)
				return (OperationResult.AccessDenied, "");

			return d.GetWebSite(symAndDb.assetId);
		}

		/// <summary>
		///  Gets the company Domicile country if any. Will return NULL if not defined
		///  eg USA
		/// eg AUS
		/// </summary>
		public static (OperationResult _result, string data) GetDomicile(int assetId)
		{
			// On a failed lookup this returns an empty string, not the NULL the summary mentions.
			// A null can only come back from DBBase.GetDomicile together with that call's own
			// status.
			SymbolDatabase symDb = GetSymbolAndDatabase(assetId);
			if (symDb == null)
				return (OperationResult.AccessDenied, "");

			DBBase d = GetDBBaseFor(symDb.Db);
			if (d == null)
				return (OperationResult.AccessDenied, "");

			return d.GetDomicile(assetId);
		}

		/// <summary>
		/// Gets the company Domicile country if any. Will return NULL if not defined
		/// eg USA
		/// eg AUS
		/// </summary>
		public static (OperationResult _result, string data) GetDomicile(string symbol)
		{
			assetIdDatabase symAndDb = GetAssetIdAndDatabase(symbol);
			if (symAndDb == null)
				return (OperationResult.AccessDenied, "");

			DBBase d = GetDBBaseFor(symAndDb.Db);
			if (d == null)
				return (OperationResult.AccessDenied, "");

			return d.GetDomicile(symAndDb.assetId);
		}

		/// <summary>
		/// Gets the company business summary or returns "N/A"
		/// </summary>
		public static (OperationResult _result, string data) GetBusinessSummary(int assetId)
		{
			// This method never produces "N/A" itself; a failed lookup gives an empty string with
			// AccessDenied.
			SymbolDatabase symDb = GetSymbolAndDatabase(assetId);
			if (symDb == null)
				return (OperationResult.AccessDenied, "");

			DBBase d = GetDBBaseFor(symDb.Db);
			if (d == null)
				return (OperationResult.AccessDenied, "");

			return d.GetBusinessSummary(assetId);

		}

		/// <summary>
		/// Gets the company business summary or returns "N/A"
		/// </summary>
		public static (OperationResult _result, string data) GetBusinessSummary(string symbol)
		{
			assetIdDatabase symAndDb = GetAssetIdAndDatabase(symbol);
			if (symAndDb == null)
				return (OperationResult.AccessDenied, "");

			DBBase d = GetDBBaseFor(symAndDb.Db);
			if (d == null)
				return (OperationResult.AccessDenied, "");

			return d.GetBusinessSummary(symAndDb.assetId);
		}

		/// <summary>
		/// Gets the financial summary or returns ""
		/// </summary>
		public static (OperationResult _result, string data) GetFinancialSummary(int assetId)
		{
			// Same resolution pattern; failure returns an empty string, which is also what the
			// summary gives for a missing summary, so check _result.
			SymbolDatabase symDb = GetSymbolAndDatabase(assetId);
			if (symDb == null)
				return (OperationResult.AccessDenied, "");

			DBBase d = GetDBBaseFor(symDb.Db);
			if (d == null)
				return (OperationResult.AccessDenied, "");

			return d.GetFinancialSummary(assetId);

		}

		/// <summary>
		/// Gets the financial summary or returns ""
		/// </summary>
		public static (OperationResult _result, string data) GetFinancialSummary(string symbol)
		{
			assetIdDatabase symAndDb = GetAssetIdAndDatabase(symbol);
			if (symAndDb == null)
				return (OperationResult.AccessDenied, "");

			DBBase d = GetDBBaseFor(symAndDb.Db);
			if (d == null)
				return (OperationResult.AccessDenied, "");

			return d.GetFinancialSummary(symAndDb.assetId);
		}

		/// <summary>
		/// Gets the last business or financial summary update or returns ""
		/// </summary>
		public static (OperationResult _result, string data) GetBusinessSummaryLastUpdate(int assetId)
		{
			// The last-update value is returned as a string from DBBase, not parsed into a date
			// here.
			SymbolDatabase symDb = GetSymbolAndDatabase(assetId);
			if (symDb == null)
				return (OperationResult.AccessDenied, "");

			DBBase d = GetDBBaseFor(symDb.Db);
			if (d == null)
				return (OperationResult.AccessDenied, "");

			return d.GetBusinessSummaryLastUpdate(assetId);

		}

		/// <summary>
		/// Gets the last business summary update or returns ""
		/// </summary>
		public static (OperationResult _result, string data) GetBusinessSummaryLastUpdate(string symbol)
		{
			// The symbol overload resolves to the asset id first and then calls the same DBBase
			// method as the asset-id overload.
			assetIdDatabase symAndDb = GetAssetIdAndDatabase(symbol);
			if (symAndDb == null)
				return (OperationResult.AccessDenied, "");

			DBBase d = GetDBBaseFor(symAndDb.Db);
			if (d == null)
				return (OperationResult.AccessDenied, "");

			return d.GetBusinessSummaryLastUpdate(symAndDb.assetId);
		}

        internal static List<string> GetRightEdgeSymbolInfo(string symbol)
        {
			// An unknown symbol, or one whose database is not open, gives an empty list rather
			// than null, and no OperationResult is reported.
			assetIdDatabase symAndDb = GetAssetIdAndDatabase(symbol);
			if (symAndDb == null)
				return new List<string>();

			DBBase d = GetDBBaseFor(symAndDb.Db);
			if (d == null)
				return new List<string>();

			// Both the resolved asset id and the caller's symbol text are passed to DBBase, so the
			// symbol reaches the database layer exactly as given.
			return d.GetRightEdgeSymbolInfo(symAndDb.assetId, symbol);

		}

		/// <summary>
		/// Gets the constituent data of the symbol for the ref index
		/// </summary>
		public static (OperationResult _result, List<RecIndicator> data) GetMajorExchangeListedTimeSeries(string symbol,
									DateTime fromDate = new DateTime(), DateTime toDate = new DateTime(),
									PaddingType paddingSetting = PaddingType.None, int limit = -1)
		{
			// Initialisation happens lazily on first use. If InitAPI fails, the caller gets
			// EllaRelInitFailed with a null list, and the next call tries again.
			if (!_ellaRelAPIavailable)
				if (!InitAPI())
					return (OperationResult.EllaRelInitFailed, null);
			// Once _ellaRelAPIavailable is true this check is skipped; all lookups and date checks
			// happen in the worker.
			return GetMajorExchangeListedTimeSeriesWorker(symbol, fromDate, toDate, paddingSetting, limit);
		}

		/// <summary>
		/// Gets the constituent data of the symbol for the ref index
		/// </summary>
		public static (OperationResult _result, List<RecIndicator> data) GetMajorExchangeListedTimeSeries(int assetId,
									DateTime fromDate = new DateTime(), DateTime toDate = new DateTime(),
									PaddingType paddingSetting = PaddingType.None, int limit = -1)
		{
			if (!_ellaRelAPIavailable)
				if (!InitAPI())
					return (OperationResult.EllaRelInitFailed, null);
			return GetMajorExchangeListedTimeSeriesWorker(assetId, fromDate, toDate, paddingSetting, limit);
		}
		/// <summary>
		/// A symbol missing from symbolToassetIdDatabase gives AccessDenied with a null list. The
		/// lookup uses the map's own key comparison, with no trimming or case change here.
		/// </summary>
		private static (OperationResult _result, List<RecIndicator> data) GetMajorExchangeListedTimeSeriesWorker(string symbol,
									DateTime fromDate = new DateTime(), DateTime toDate = new DateTime(),
									PaddingType paddingSetting = PaddingType.None, int limit = -1)
			{
			if (!symbolToassetIdDatabase.ContainsKey(symbol))
				return (OperationResult.AccessDenied, null);

			// This goes back through the public int overload, so the InitAPI check runs again
			// before the int worker is reached.
			return GetMajorExchangeListedTimeSeries(symbolToassetIdDatabase[symbol].assetId,
													fromDate, toDate, paddingSetting, limit);
		}

		/// <summary>
		/// Shared path for both overloads: check the asset, get the date list, then resolve the
		/// DBBase and query the fixed index name.
		/// </summary>
		private static (OperationResult _result, List<RecIndicator> data) GetMajorExchangeListedTimeSeriesWorker(int assetId,
									DateTime fromDate = new DateTime(), DateTime toDate = new DateTime(),
									PaddingType paddingSetting = PaddingType.None, int limit = -1)
		{
			// This empty list is only an initial value; it is replaced by the GetValidDates output
			// below.
			List<RecIndicator> recIndicatorsWithValidDataRange = new List<RecIndicator>();

			// The asset must be in assetIdToSymbolDatabase; if not, AccessDenied with a null list
			// is returned before any date work.
			if (!assetIdToSymbolDatabase.ContainsKey(assetId))
				return (OperationResult.AccessDenied, null);

			Database db = assetIdToSymbolDatabase[assetId].Db;

			// GetValidDates gets the caller's range, padding and limit along with "D" and true.
			// The final true fills the position where the padding-status worker passes
			// showIncompleteBar. Defaults such as an unset DateTime and a limit of -1 are passed
			// on unchanged.
			var validDates = GetValidDates(assetId, fromDate, toDate, paddingSetting, limit, "D", true);
			OperationResult result = validDates._result; recIndicatorsWithValidDataRange = validDates._data;
			// A failing status from GetValidDates is returned with a null list, so no database
			// query runs for a bad range.
			if (!result.IsSuccess())
				return (result, null);

			DBBase d = GetDBBaseFor(db);
			if (d == null)
				return (OperationResult.AccessDenied, null);

			// The index name is fixed to "MajorExchange", so this is the general index-constituent
			// query with a preset index. The BlankCheckCompany worker differs only in that string.
			return d.GetIndexConstituentTimeSeries(assetId, "MajorExchange", recIndicatorsWithValidDataRange);

		}

		/// <summary>
		/// Gets the constituent data of the symbol for the ref index
		/// </summary>
		public static (OperationResult _result, List<RecIndicator> data) GetBlankCheckCompanyTimeSeries(string symbol,
									DateTime fromDate = new DateTime(), DateTime toDate = new DateTime(),
									PaddingType paddingSetting = PaddingType.None, int limit = -1)
		{
			if (!_ellaRelAPIavailable)
				if (!InitAPI())
					return (OperationResult.EllaRelInitFailed, null);
			return GetBlankCheckCompanyTimeSeriesWorker(symbol, fromDate, toDate, paddingSetting, limit);
		}

		/// <summary>
		/// Gets the constituent data of the symbol for the ref index
		/// </summary>
		public static (OperationResult _result, List<RecIndicator> data) GetBlankCheckCompanyTimeSeries(int assetId,
									DateTime fromDate = new DateTime(), DateTime toDate = new DateTime(),
									PaddingType paddingSetting = PaddingType.None, int limit = -1)
		{
			if (!_ellaRelAPIavailable)
				if (!InitAPI())
					return (OperationResult.EllaRelInitFailed, null);
			return GetBlankCheckCompanyTimeSeriesWorker(assetId, fromDate, toDate, paddingSetting, limit);
		}
		private static (OperationResult _result, List<RecIndicator> data) GetBlankCheckCompanyTimeSeriesWorker(string symbol,
									DateTime fromDate = new DateTime(), DateTime toDate = new DateTime(),
									PaddingType paddingSetting = PaddingType.None, int limit = -1)
		{
			if (!symbolToassetIdDatabase.ContainsKey(symbol))
				return (OperationResult.AccessDenied, null);

			// Unlike the MajorExchange symbol worker, this one calls the int worker directly, so
			// the InitAPI check runs only once.
			return GetBlankCheckCompanyTimeSeriesWorker(symbolToassetIdDatabase[symbol].assetId,
													fromDate, toDate, paddingSetting, limit);
		}

		private static (OperationResult _result, List<RecIndicator> data) GetBlankCheckCompanyTimeSeriesWorker(int assetId,
									DateTime fromDate = new DateTime(), DateTime toDate = new DateTime(),
									PaddingType paddingSetting = PaddingType.None, int limit = -1)
		{
			List<RecIndicator> recIndicatorsWithValidDataRange = new List<RecIndicator>();

			if (!assetIdToSymbolDatabase.ContainsKey(assetId))
				return (OperationResult.AccessDenied, null);

			Database db = assetIdToSymbolDatabase[assetId].Db;

			// Same date request as the MajorExchange worker, including the fixed "D" and true
			// arguments.
			var validDates = GetValidDates(assetId, fromDate, toDate, paddingSetting, limit, "D", true);
			OperationResult result = validDates._result; recIndicatorsWithValidDataRange = validDates._data;
			if (!result.IsSuccess())
				return (result, null);

			DBBase d = GetDBBaseFor(db);
			if (d == null)
				return (OperationResult.AccessDenied, null);

			// "BlankCheckCompany" is the preset index name passed to the shared DBBase constituent
			// query.
			return d.GetIndexConstituentTimeSeries(assetId, "BlankCheckCompany", recIndicatorsWithValidDataRange);

		}

		/// <summary>
		/// Gets the padding status of the symbol
		/// </summary>
		public static (OperationResult _result, List<RecIndicator> data) GetPaddingStatusTimeSeries(string symbol,
									DateTime fromDate = new DateTime(), DateTime toDate = new DateTime(),
									PaddingType paddingSetting = PaddingType.None, int limit = -1, bool showIncompleteBar = true)
		{
			if (!_ellaRelAPIavailable)
				if (!InitAPI())
					return (OperationResult.EllaRelInitFailed, null);

			// showIncompleteBar is the only extra option, and it is forwarded all the way to
			// GetValidDates.
			return GetPaddingStatusTimeSeriesWorker(symbol, fromDate, toDate, paddingSetting, limit, showIncompleteBar);

		}

		/// <summary>
		/// Gets the padding status of the symbol
		/// </summary>
		public static (OperationResult _result, List<RecIndicator> data) GetPaddingStatusTimeSeries(int assetId,
									DateTime fromDate = new DateTime(), DateTime toDate = new DateTime(),
									PaddingType paddingSetting = PaddingType.None, int limit = -1, bool showIncompleteBar = true)
		{
			if (!_ellaRelAPIavailable)
				if (!InitAPI())
					return (OperationResult.EllaRelInitFailed, null);

			return GetPaddingStatusTimeSeriesWorker(assetId, fromDate, toDate, paddingSetting, limit, showIncompleteBar);

		}
		private static (OperationResult _result, List<RecIndicator> data) GetPaddingStatusTimeSeriesWorker(string symbol,
									DateTime fromDate = new DateTime(), DateTime toDate = new DateTime(),
									PaddingType paddingSetting = PaddingType.None, int limit = -1, bool showIncompleteBar = true)
		{
			if (!symbolToassetIdDatabase.ContainsKey(symbol))
				return (OperationResult.AccessDenied, null);

			return GetPaddingStatusTimeSeriesWorker(symbolToassetIdDatabase[symbol].assetId,
													fromDate, toDate, paddingSetting, limit, showIncompleteBar);
		}

		private static (OperationResult _result, List<RecIndicator> data) GetPaddingStatusTimeSeriesWorker(int assetId,
									DateTime fromDate = new DateTime(), DateTime toDate = new DateTime(),
									PaddingType paddingSetting = PaddingType.None, int limit = -1, bool showIncompleteBar = true)
		{
			List<RecIndicator> recIndicatorsWithValidDataRange = new List<RecIndicator>();

			if (!assetIdToSymbolDatabase.ContainsKey(assetId))
				return (OperationResult.AccessDenied, null);

			Database db = assetIdToSymbolDatabase[assetId].Db;

			// Here showIncompleteBar takes the place of the fixed true that the other series
			// workers pass.
			var validDates = GetValidDates(assetId, fromDate, toDate, paddingSetting, limit, "D", showIncompleteBar);
			OperationResult result = validDates._result; recIndicatorsWithValidDataRange = validDates._data;
			if (!result.IsSuccess())
				return (result, null);

			// An empty list returns Success before GetDBBaseFor is called. So an asset with no
			// dates in range succeeds even if its database has no DBBase.
			if (recIndicatorsWithValidDataRange.Count == 0) // could be no priceBars with required data range
				return (OperationResult.Success, recIndicatorsWithValidDataRange);

			DBBase d = GetDBBaseFor(db);
			if (d == null)
				return (OperationResult.AccessDenied, null);

			// paddingSetting goes to DBBase as well as to GetValidDates, and the DBBase call gets
			// only the filtered date list, not fromDate or toDate.
			return d.GetPaddingStatusTimeSeries(assetId, recIndicatorsWithValidDataRange, paddingSetting);

		}

		/// <summary>
		/// Returns a list of the index constituent names for IndexConstituentTimeSeries method
		/// </summary>
		public static (OperationResult _result, List<string> data) GetAvailableIndexConstituentNames()
		{

			List<string> names = new List<string>();

			// LastUpdate is tested as a bit set. A region counts as present when either its PS_ or
			// its PS_TR_ flag is set.
			ulong dbs = APIHelper.LastUpdate;

			// Example: with only PS_TR_CA_DATABASE set, only ca_hicindexnames is added. With the
			// AU and US flags set, both the au and us lists are added.
			if ((dbs & (ulong)LastUpdates.PS_AU_DATABASE) > 0 || (dbs & (ulong)LastUpdates.PS_TR_AU_DATABASE) > 0)
				names.AddRange(au_hicindexnames);

			if ((dbs & (ulong)LastUpdates.PS_CA_DATABASE) > 0 || (dbs & (ulong)LastUpdates.PS_TR_CA_DATABASE) > 0)
				names.AddRange(ca_hicindexnames);

			if ((dbs & (ulong)LastUpdates.PS_US_DATABASE) > 0 || (dbs & (ulong)LastUpdates.PS_TR_US_DATABASE) > 0)
				names.AddRange(us_hicindexnames);
			
			// Sort uses the default string comparer. AddRange does not merge, so a name that
			// appears in two region lists will appear twice.
			names.Sort();

			// Always Success, even when no flag is set and the list is empty.
			return (OperationResult.Success, names);
		}

		/// <summary>
		/// Gets the constituent data of the symbol for the index name and exchange
		/// </summary>
		public static (OperationResult _result, List<RecIndicator> data) GetIndexConstituentTimeSeries(string symbol, string indexname,
									DateTime fromDate = new DateTime(), DateTime toDate = new DateTime(),
									PaddingType paddingSetting = PaddingType.None, int limit = -1)
		{
			// These overloads do not call InitAPI. A symbol or id missing from the maps yields
			// AccessDenied with a null list.
			if (!symbolToassetIdDatabase.ContainsKey(symbol))
				return (OperationResult.AccessDenied, null);

			return GetIndexConstituentTimeSeries(symbolToassetIdDatabase[symbol].assetId, indexname,
													fromDate, toDate, paddingSetting, limit);
		}
		/// <summary>
		/// Gets the constituent data of the symbol for the index name and exchange
		/// </summary>
		public static (OperationResult _result, List<RecIndicator> data) GetIndexConstituentTimeSeries(int assetId, string indexname,
									DateTime fromDate = new DateTime(), DateTime toDate = new DateTime(),
									PaddingType paddingSetting = PaddingType.None, int limit = -1)
        {
			List<RecIndicator> recIndicatorsWithValidDataRange = new List<RecIndicator>();

			if (!assetIdToSymbolDatabase.ContainsKey(assetId))
				return (OperationResult.AccessDenied, null);

			Database db = assetIdToSymbolDatabase[assetId].Db;

			var validDates = GetValidDates(assetId, fromDate, toDate, paddingSetting, limit, "D", true);
			OperationResult result = validDates._result; recIndicatorsWithValidDataRange = validDates._data;
			if (!result.IsSuccess())
				return (result, null);

			DBBase d = GetDBBaseFor(db);
			if (d == null)
				return (OperationResult.AccessDenied, null);

			// indexname is passed through unchecked. GetAvailableIndexConstituentNames lists the
			// names for the region flags currently set.
			return d.GetIndexConstituentTimeSeries(assetId, indexname, recIndicatorsWithValidDataRange);

		}

		/// <summary>
		/// Gets the capital event data of the symbol for the appropriate exchange
		/// </summary>
		public static (OperationResult _result, List<RecIndicator> data) GetCapitalEventTimeSeries(string symbol,
									DateTime fromDate = new DateTime(), DateTime toDate = new DateTime(),
									PaddingType paddingSetting = PaddingType.None, int limit = -1)
		{
			if (!_ellaRelAPIavailable)
				if (!InitAPI())
					return (OperationResult.EllaRelInitFailed, null);
			return GetCapitalEventTimeSeriesWorker(symbol, fromDate, toDate, paddingSetting, limit);
		}

		/// <summary>
		/// Gets the capital event data of the symbol for the appropriate exchange
		/// </summary>
		public static (OperationResult _result, List<RecIndicator> data) GetCapitalEventTimeSeries(int assetId,
									DateTime fromDate = new DateTime(), DateTime toDate = new DateTime(),
									PaddingType paddingSetting = PaddingType.None, int limit = -1)
		{
			if (!_ellaRelAPIavailable)
				if (!InitAPI())
					return (OperationResult.EllaRelInitFailed, null);
			// Named arguments here map to the same positions as in the symbol overload; behaviour
			// is identical.
			return GetCapitalEventTimeSeriesWorker(assetId, fromDate: fromDate, toDate: toDate, paddingSetting: paddingSetting, limit: limit);
		}
		private static (OperationResult _result, List<RecIndicator> data) GetCapitalEventTimeSeriesWorker(string symbol,
									DateTime fromDate = new DateTime(), DateTime toDate = new DateTime(),
									PaddingType paddingSetting = PaddingType.None, int limit = -1)
		{
			if (!symbolToassetIdDatabase.ContainsKey(symbol))
				return (OperationResult.AccessDenied, null);

			// The symbol worker calls the int worker directly, so the lookup in
			// assetIdToSymbolDatabase below must also succeed.
			return GetCapitalEventTimeSeriesWorker(symbolToassetIdDatabase[symbol].assetId,
													fromDate, toDate, paddingSetting, limit);
		}

		private static (OperationResult _result, List<RecIndicator> data) GetCapitalEventTimeSeriesWorker(int assetId,
									DateTime fromDate = new DateTime(), DateTime toDate = new DateTime(),
									PaddingType paddingSetting = PaddingType.None, int limit = -1)
		{
			List<RecIndicator> recIndicatorsWithValidDataRange = new List<RecIndicator>();

			if (!assetIdToSymbolDatabase.ContainsKey(assetId))
				return (OperationResult.AccessDenied, null);

			Database db = assetIdToSymbolDatabase[assetId].Db;

			// The capital-event date list is built the same way as the index series, with "D" and
			// true.
			var validDates = GetValidDates(assetId, fromDate, toDate, paddingSetting, limit, "D", true);
			OperationResult result = validDates._result; recIndicatorsWithValidDataRange = validDates._data;
			if (!result.IsSuccess())
				return (result, null);

			DBBase d = GetDBBaseFor(db);
			if (d == null)
				return (OperationResult.AccessDenied, null);

			// Unlike the index series, no index name is passed; DBBase picks the events from the
			// asset id and the date list.
			return d.GetCapitalEventTimeSeries(assetId, recIndicatorsWithValidDataRange);

		}

		/// <summary>
		/// Returns all the watchlist names and guids
		/// </summary>
		public static (OperationResult _result, List<Watchlist> data) GetAllWatchlists() { return GetAllWatchlists(Watchlist.WLLoadType.Full); }

		/// <summary>
		/// Returns all the watchlist names and guids
		/// </summary>
		public static (OperationResult _result, List<Watchlist> data) GetAllWatchlists(Watchlist.WLLoadType wlLoadType)
		{
			// This list is returned even on failure, so callers get an empty list rather than
			// null.
			List<Watchlist> watchlistsToReturn = new List<Watchlist>();

			// If the databases did not open, nothing is read from disk and DatabaseNotAvailable is
			// returned with the empty list.
			if (!DatabasesOpenedOK)
			{
				AppendToAPILog("GetAllWatchlists: Databases could not be opened for watchlist read", true);
				return (OperationResult.DatabaseNotAvailable, watchlistsToReturn);
			}

			// A missing folder is logged and reported as DatabaseCorruption, and the method
			// returns here before reaching the Create call below.
			if (!Directory.Exists(WatchlistPath))
			{
				AppendToAPILog("GetAllWatchlists: Database Corruption - No watchlist folder " + WatchlistPath, true);
				return (OperationResult.DatabaseCorruption, watchlistsToReturn);
			}
			DirectoryInfo dir = new DirectoryInfo(WatchlistPath);
			if (!dir.Exists)
				dir.Create();

			// The ? wildcard matches zero or one character, so "*.wl?" also matches .wlh package
			// files, which the loop skips.
			FileInfo[] filesList = dir.GetFiles("*.wl?");

			// An empty folder is only logged; the method goes on and returns Success with an empty
			// list.
			if (filesList.Length == 0) // no user wl found - could of failed to find anywhere
				AppendToAPILog("GetAllWatchlists: No *.wl? files found in folder!", true);

			// One bad file does not stop the loop; this flag only changes the final status.
			bool exceptions = false;
			foreach (FileInfo f in filesList)
			{
				try
				{
					// skip wlh
					if (!f.FullName.EndsWith("wlh"))
					{
						// Each file is loaded in the Watchlist constructor with wlLoadType. Found
						// false drops the file without a log entry, unlike an exception.
						Watchlist wl = new Watchlist(f.FullName, wlLoadType);
						if (wl.Found)
						{
							watchlistsToReturn.Add(wl);
						}
					}

				}
				catch (Exception es)
				{
					AppendToAPILog("GetAllWatchlists: Exception loading watchlists", true);
					AppendToAPILog(es.ToString(), true);
					exceptions = true;
				}
			}
			// This logs both an empty folder and the case where every file was skipped, failed or
			// had Found false.
			if (watchlistsToReturn.Count <= 0)
				AppendToAPILog("GetAllWatchlists: No watchlists found/added from filelist!", true);

			// Files that loaded are still returned alongside ErrorAccessingItem, so callers may
			// use a partial list.
			if (exceptions)
				return (OperationResult.ErrorAccessingItem, watchlistsToReturn);

			return (OperationResult.Success, watchlistsToReturn);
		}

		/// <summary>
		/// Loads the *.wlh package watchlists that GetAllWatchlists skips, with the same checks and
		/// per-file error handling. The list goes out through the out parameter and only the status
		/// is returned.
		/// </summary>
		public static OperationResult GetPackageWatchlists(out List<Watchlist> watchlists)
		{
			// The out list is assigned before any check, so callers get a non-null list on every
			// return path.
			watchlists = new List<Watchlist>();

			if (!DatabasesOpenedOK)
			{
				AppendToAPILog("GetPackageWatchlists: Databases could not be opened for watchlist read", true);
				return OperationResult.DatabaseNotAvailable;
			}

			if (!Directory.Exists(WatchlistPath))
			{
				AppendToAPILog("GetPackageWatchlists: Database Corruption - No watchlist folder " + WatchlistPath, true);
				return OperationResult.DatabaseCorruption;
			}
			DirectoryInfo dir = new DirectoryInfo(WatchlistPath);
			if (!dir.Exists)
				dir.Create();

			// Only the .wlh extension is searched, so no skip test is needed in the loop.
			FileInfo[] filesList = dir.GetFiles("*.wlh");

			if (filesList.Length == 0) // no user wl found - could of failed to find anywhere
				AppendToAPILog("GetPackageWatchlists: No *.wlh files found in folder!", true);

			bool exceptions = false;
			foreach (FileInfo f in filesList)
			{
				try
				{
					// The constructor is called without a load type, unlike in GetAllWatchlists.
					Watchlist wl = new Watchlist(f.FullName);
					if (wl.Found)
					{
						watchlists.Add(wl);
					}
				}
				catch (Exception es)
				{
					AppendToAPILog("GetPackageWatchlists: Exception loading watchlists", true);
					AppendToAPILog(es.ToString(), true);
					exceptions = true;
				}
			}

			if (watchlists.Count <= 0)
				AppendToAPILog("GetPackageWatchlists: No watchlists found/added from filelist!", true);

			// As in GetAllWatchlists, a file that threw turns the status into ErrorAccessingItem
			// while the loaded watchlists stay in the out list.
			if (exceptions)
				return OperationResult.ErrorAccessingItem;

			return OperationResult.Success;
		}

		#endregion
	}
}
