/*
 * Routes descriptive and time-series lookups for a single asset, addressed by symbol or by numeric
 * asset id, to the per-database DBBase object that holds that asset. Each public method first
 * makes sure the API is initialised, lazily calling InitAPI when _ellaRelAPIavailable is false,
 * and reports EllaRelInitFailed if that fails. It then hands off to a private worker. The worker
 * resolves the asset to its database entry and then to a DBBase, returning AccessDenied when
 * either step yields null, and otherwise returns the DBBase result unchanged. The close-price and
 * valid-date series are built from GetData bars instead of a dedicated DBBase call.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.BZip2;
using ICSharpCode.SharpZipLib.Tar;
using ICSharpCode.SharpZipLib.Zip;

namespace EllaRel.DataAccess
{
    public static partial class Api
    {

        /// <summary>
        /// Resolves the asset id to its symbol and database entry, then asks that database for a
        /// row count over the date range. An unknown id or an unresolvable database gives
        /// AccessDenied with -1 as the count.
        /// </summary>
        private static (OperationResult result, int data) GetRecordCountWorker(int assetId, DateTime fromDate = default(DateTime),
            DateTime toDate = default(DateTime), PaddingType paddingSetting = PaddingType.None, bool showIncompleteBar = true)
        {
            // A null entry means the id is not in the asset map, and the method reports it as
            // AccessDenied rather than as not found.
            var sd = GetSymbolAndDatabase(assetId);
            if (sd == null)
                return (OperationResult.AccessDenied, -1);

            // The entry only names a database, and GetDBBaseFor turns that into the object that
            // runs queries; a null result is also treated as AccessDenied.
            var db = GetDBBaseFor(sd.Db);
            if (db == null)
                return (OperationResult.AccessDenied, -1);

            // The DBBase tuple is returned as-is, so any error code it produces reaches the caller
            // unchanged.
            return db.GetRecordCount(assetId, fromDate, toDate, paddingSetting);
        }

        /// <summary>
        /// Symbol overload. On initialisation failure the data is null, while lookup failures in
        /// the worker return an empty list, so callers must check the result code before using the
        /// list.
        /// </summary>
        public static (OperationResult result, List<RecIndicator> data) GetUnadjustedCloseTimeSeries(string symbol, DateTime fromDate = default(DateTime), DateTime toDate = default(DateTime), PaddingType paddingSetting = PaddingType.None, int limit = -1, string interval = "D", bool showIncompleteBar = true)
        {
            // Every public entry point repeats this lazy-initialisation guard, so the first call
            // on any of them may pay the cost of InitAPI.
            if (!_ellaRelAPIavailable)
            {
                if (!InitAPI())
                {
                    return (OperationResult.EllaRelInitFailed, null);
                }
            }
            return GetUnadjustedCloseTimeSeriesWorker(symbol, fromDate, toDate, paddingSetting, limit, interval, showIncompleteBar);
        }


        /// <summary>
        /// Converts the symbol to an asset id, then reuses the id-based worker so both overloads
        /// share one mapping from bars to closes.
        /// </summary>
        private static (OperationResult result, List<RecIndicator> data) GetUnadjustedCloseTimeSeriesWorker(string symbol, DateTime fromDate = default(DateTime), DateTime toDate = default(DateTime), PaddingType paddingSetting = PaddingType.None, int limit = -1, string interval = "D", bool showIncompleteBar = true)
        {
            var symAndDb = GetAssetIdAndDatabase(symbol);
            // Unlike the initialisation failure path, an unknown symbol yields an empty list
            // instead of null.
            if (symAndDb == null)
                return (OperationResult.AccessDenied, new List<RecIndicator>());

            return GetUnadjustedCloseTimeSeriesWorker(symAndDb.assetId, fromDate, toDate, paddingSetting, limit, interval, showIncompleteBar);
        }

        /// <summary>
        /// Asset-id overload with the same initialisation guard and defaults. A limit of -1 and the
        /// "D" interval are simply forwarded to GetData.
        /// </summary>
        public static (OperationResult result, List<RecIndicator> data) GetUnadjustedCloseTimeSeries(int assetId, DateTime fromDate = default(DateTime), DateTime toDate = default(DateTime), PaddingType paddingSetting = PaddingType.None, int limit = -1, string interval = "D", bool showIncompleteBar = true)
        {
            if (!_ellaRelAPIavailable)
            {
                if (!InitAPI())
                {
                    return (OperationResult.EllaRelInitFailed, null);
                }
            }
            return GetUnadjustedCloseTimeSeriesWorker(assetId, fromDate, toDate, paddingSetting, limit, interval, showIncompleteBar);
        }


        /// <summary>
        /// Builds a close-only series from full bars, so it inherits GetData's filtering, padding,
        /// limit and interval handling.
        /// </summary>
        private static (OperationResult result, List<RecIndicator> data) GetUnadjustedCloseTimeSeriesWorker(int assetId, DateTime fromDate = default(DateTime), DateTime toDate = default(DateTime), PaddingType paddingSetting = PaddingType.None, int limit = -1, string interval = "D", bool showIncompleteBar = true)
        {
            // NoAdjustment is forced here; that is what makes the closes unadjusted, whatever
            // adjustment GetData would otherwise use.
            var rv = GetData(assetId, fromDate: fromDate, toDate: toDate, paddingSetting: paddingSetting, stockPriceVolumeAdjustmentSetting: AdjustmentType.NoAdjustment, limit: limit, interval: interval, showIncompleteBar: showIncompleteBar);
            var res = rv.Item1;
            var bars = rv.Item2;
            // The capacity expression tolerates a null bar list, giving a capacity of 0, so the
            // list can be created before the result code is checked.
            var closes = new List<RecIndicator>(bars?.Count ?? 0);
            // On failure the empty list is returned together with GetData's code; bars is only
            // enumerated when the call succeeded.
            if (res.IsSuccess())
            {
                // The explicit RecOHLC type in the foreach casts each element of the bar list.
                foreach (RecOHLC ri in bars)
                {
                    // Each bar becomes one RecIndicator holding its date and close, keeping the
                    // bars' order. For example, three daily bars give three points.
                    closes.Add(new RecIndicator(ri.Date, ri.Close));
                }
            }
            // The GetData result code is passed through, not replaced with Success.
            return (res, closes);
        }

        /// <summary>
        /// Gets Aux 1 time series
        /// Second parameter is start date for data filtering
        /// Third parameter is end date for data filtering
        /// Fourth parameter is padding
        /// Fifth parameter limits the number of rows returned. For example, the most recent 100 rows by setting limit to 100.
        /// Returns OperationResult and List (list is an instance of RecIndicator)
        /// </summary>
        public static (OperationResult result, List<RecIndicator> data) GetAux1TimeSeries(string symbol, DateTime fromDate = default(DateTime), DateTime toDate = default(DateTime), PaddingType paddingSetting = PaddingType.None, int limit = -1, bool showIncompleteBar = true)
        {
            // The same lazy initialisation used by every public method in this class runs before
            // the lookup.
            if (!_ellaRelAPIavailable)
            {
                if (!InitAPI())
                {
                    return (OperationResult.EllaRelInitFailed, null);
                }
            }
            // Only symbol, dates, padding and limit are forwarded to the worker.
            return GetAux1TimeSeriesWorker(symbol, fromDate, toDate, paddingSetting, limit);
        }

        private static (OperationResult result, List<RecIndicator> data) GetAux1TimeSeriesWorker(string symbol, DateTime fromDate = default(DateTime), DateTime toDate = default(DateTime), PaddingType paddingSetting = PaddingType.None, int limit = -1, bool showIncompleteBar = true)
        {
            // Looks the symbol up directly in symbolassetId rather than through
            // GetAssetIdAndDatabase. An unknown symbol gives AccessDenied with null data.
            if (!symbolassetId.ContainsKey(symbol))
                return (OperationResult.AccessDenied, null);

            // The indexer reads the id just confirmed by ContainsKey, then delegates to the
            // id-based worker, which resolves the database.
            return GetAux1TimeSeriesWorker(symbolassetId[symbol], fromDate, toDate, paddingSetting, limit);
        }


        /// <summary>
        /// Gets Aux 1 time series
        /// Second parameter is start date for data filtering
        /// Third parameter is end date for data filtering
        /// Fourth parameter is padding
        /// Fifth parameter limits the number of rows returned. For example, the most recent 100 rows by setting limit to 100.
        /// Returns OperationResult and List (list is an instance of RecIndicator)
        /// </summary>
        public static (OperationResult result, List<RecIndicator> data) GetAux1TimeSeries(int assetId, DateTime fromDate = default(DateTime), DateTime toDate = default(DateTime), PaddingType paddingSetting = PaddingType.None, int limit = -1, bool showIncompleteBar = true)
        {
            // Initialises on demand before the id-based Aux 1 lookup.
            if (!_ellaRelAPIavailable)
            {
                if (!InitAPI())
                {
                    return (OperationResult.EllaRelInitFailed, null);
                }
            }
            return GetAux1TimeSeriesWorker(assetId, fromDate, toDate, paddingSetting, limit);
        }

        /// <summary>
        /// Checks that the id is known, picks its database, and asks that DBBase for the Aux 1
        /// series over the wrapped date range.
        /// </summary>
        private static (OperationResult result, List<RecIndicator> data) GetAux1TimeSeriesWorker(int assetId, DateTime fromDate = default(DateTime), DateTime toDate = default(DateTime), PaddingType paddingSetting = PaddingType.None, int limit = -1, bool showIncompleteBar = true)
        {
            // This membership test is what guards the next statement, which reads .Db from
            // GetSymbolAndDatabase's result without a null check.
            if (!AssetIdToSymbolDatabase.ContainsKey(assetId))
                return (OperationResult.AccessDenied, null);

            // Resolves the asset's database in one expression; only the DBBase lookup itself is
            // checked for null.
            DBBase db = GetDBBaseFor(GetSymbolAndDatabase(assetId).Db);
            if (db == null)
                return (OperationResult.AccessDenied, null);

            // Both dates are wrapped in CobraDateTimeRecordstatus before the query, including
            // default(DateTime) when no bound was given.
            return db.GetAux1TimeSeries(assetId, new CobraDateTimeRecordstatus(fromDate), new CobraDateTimeRecordstatus(toDate), paddingSetting, limit);
        }


        /// <summary>
        /// Returns one entry per bar date, with the value fixed at 0. The tuple element names
        /// differ from the worker's, but the positions match.
        /// </summary>
        public static (OperationResult _result, List<RecIndicator> _data) GetValidDates(int assetId, DateTime fromDate = default(DateTime), DateTime toDate = default(DateTime), PaddingType paddingSetting = PaddingType.None, int limit = -1, string interval = "D", bool showIncompleteBar = true)
        {
            // Initialises the API on first use, as the other entry points do.
            if (!_ellaRelAPIavailable)
            {
                if (!InitAPI())
                {
                    return (OperationResult.EllaRelInitFailed, null);
                }
            }
            return GetValidDatesWorker(assetId, fromDate, toDate, paddingSetting, limit, interval, showIncompleteBar);
        }

        /// <summary>
        /// Derives the list of dates that have data by fetching unadjusted bars and keeping only
        /// their dates.
        /// </summary>
        private static (OperationResult result, List<RecIndicator> data) GetValidDatesWorker(int assetId, DateTime fromDate = default(DateTime), DateTime toDate = default(DateTime), PaddingType paddingSetting = PaddingType.None, int limit = -1, string interval = "D", bool showIncompleteBar = true)
        {
            // Uses the same unadjusted GetData call as the close series, so valid dates follow the
            // same padding, interval and limit rules.
            var rv = GetData(assetId, fromDate: fromDate, toDate: toDate, paddingSetting: paddingSetting, stockPriceVolumeAdjustmentSetting: AdjustmentType.NoAdjustment, limit: limit, interval: interval, showIncompleteBar: showIncompleteBar);
            var res = rv.Item1;
            var bars = rv.Item2;
            // Any failing code from GetData is returned with an empty list, not null.
            if (!res.IsSuccess())
            {
                return (res, new List<RecIndicator>());
            }
            var dates = new List<RecIndicator>();
            // With no bars the loop and trimming are skipped, and an empty list is returned as
            // Success.
            if (bars.Count > 0)
            {
                foreach (var ri in bars)
                {
                    // Only Date carries information; Value is set to 0 for every entry.
                    dates.Add(new RecIndicator
                    {
                        Date = ri.Date,
                        Value = 0
                    });
                }
                // With a limit, the entries at the start are dropped and the last limit entries
                // are kept. For example, 250 dates with limit 100 gives RemoveRange(0, 150),
                // leaving 100. The value -1 turns trimming off.
                if ((limit != -1) && (dates.Count > limit))
                {
                    dates.RemoveRange(0, dates.Count - limit);
                }
            }
            // Success is reported explicitly here rather than forwarding GetData's own code.
            return (OperationResult.Success, dates);
        }


        /// <summary>
        ///  Gets exchange name
        /// </summary>
        public static (OperationResult result, string data) GetExchangeName(string symbol)
        {
            // Initialises on first use before the symbol-based exchange name lookup.
            if (!_ellaRelAPIavailable)
            {
                if (!InitAPI())
                {
                    return (OperationResult.EllaRelInitFailed, null);
                }
            }
            return GetExchangeNameWorker(symbol);
        }

        /// <summary>
        /// Resolves symbol to asset id and database, then asks that database for the exchange name.
        /// </summary>
        private static (OperationResult result, string data) GetExchangeNameWorker(string symbol)
        {
            var symAndDb = GetAssetIdAndDatabase(symbol);
            // An unknown symbol or an unresolved database both give AccessDenied with null instead
            // of an empty string.
            if (symAndDb == null)
                return (OperationResult.AccessDenied, null);

            DBBase db = GetDBBaseFor(symAndDb.Db);
            if (db == null)
                return (OperationResult.AccessDenied, null);

            // The asset id found for the symbol is used here, not the symbol itself.
            return db.GetExchangeName(symAndDb.assetId);
        }

        /// <summary>
        /// Symbol overload for the full exchange name; it differs from GetExchangeName only in the
        /// DBBase method it reaches.
        /// </summary>
        public static (OperationResult result, string data) GetExchangeNameFull(string symbol)
        {
            if (!_ellaRelAPIavailable)
            {
                if (!InitAPI())
                {
                    return (OperationResult.EllaRelInitFailed, null);
                }
            }
            return GetExchangeNameFullWorker(symbol);
        }

        /// <summary>
        /// Same resolution chain as the short-name worker, ending in GetExchangeNameFull.
        /// </summary>
        private static (OperationResult result, string data) GetExchangeNameFullWorker(string symbol)
        {
            var symAndDb = GetAssetIdAndDatabase(symbol);
            if (symAndDb == null)
                return (OperationResult.AccessDenied, null);

            DBBase db = GetDBBaseFor(symAndDb.Db);
            if (db == null)
                return (OperationResult.AccessDenied, null);

            return db.GetExchangeNameFull(symAndDb.assetId);
        }

        /// <summary>
        /// Gets exchange's full name
        /// </summary>
        public static (OperationResult result, string data) GetExchangeNameFull(int assetId)
        {
            // The id overload skips symbol resolution but still needs the database entry to find
            // the DBBase.
            if (!_ellaRelAPIavailable)
            {
                if (!InitAPI())
                {
                    return (OperationResult.EllaRelInitFailed, null);
                }
            }
            return GetExchangeNameFullWorker(assetId);
        }

        /// <summary>
        /// Looks up the id's database entry only to choose the DBBase; the id itself is passed on
        /// unchanged.
        /// </summary>
        private static (OperationResult result, string data) GetExchangeNameFullWorker(int assetId)
        {
            var sd = GetSymbolAndDatabase(assetId);
            if (sd == null)
                return (OperationResult.AccessDenied, null);

            DBBase db = GetDBBaseFor(sd.Db);
            if (db == null)
                return (OperationResult.AccessDenied, null);

            return db.GetExchangeNameFull(assetId);
        }

        /// <summary>
        /// Gets exchange's full name
        /// </summary>
        public static (OperationResult result, string data) GetExchangeNameFullAdv(int assetId, bool doRefresh = false)
        {
            // doRefresh defaults to false and is forwarded unchanged through the worker to the
            // database call.
            if (!_ellaRelAPIavailable)
            {
                if (!InitAPI())
                {
                    return (OperationResult.EllaRelInitFailed, null);
                }
            }
            return GetExchangeNameFullAdvWorker(assetId, doRefresh);
        }

        /// <summary>
        /// Follows the same resolution path as GetExchangeNameFullWorker, but ends in a different
        /// DBBase method.
        /// </summary>
        private static (OperationResult result, string data) GetExchangeNameFullAdvWorker(int assetId, bool doRefresh = false)
        {
            var sd = GetSymbolAndDatabase(assetId);
            if (sd == null)
                return (OperationResult.AccessDenied, null);

            DBBase db = GetDBBaseFor(sd.Db);
            if (db == null)
                return (OperationResult.AccessDenied, null);

            // Calls the PRELOAD variant with doRefresh; what that variant does with the flag is
            // left to DBBase.
            return db.GetExchangeNameFullPRELOAD(assetId, doRefresh);
        }

        /// <summary>
        ///  Gets exchange name
        /// </summary>
        public static (OperationResult result, string data) GetExchangeName(int assetId)
        {
            // Id overload of the exchange name lookup, guarded by the usual on-demand
            // initialisation.
            if (!_ellaRelAPIavailable)
            {
                if (!InitAPI())
                {
                    return (OperationResult.EllaRelInitFailed, null);
                }
            }
            return GetExchangeNameWorker(assetId);
        }

        /// <summary>
        /// A null entry for the id yields AccessDenied; otherwise the matching DBBase answers.
        /// </summary>
        private static (OperationResult result, string data) GetExchangeNameWorker(int assetId)
        {
            var sd = GetSymbolAndDatabase(assetId);
            if (sd == null)
                return (OperationResult.AccessDenied, null);

            DBBase db = GetDBBaseFor(sd.Db);
            if (db == null)
                return (OperationResult.AccessDenied, null);

            return db.GetExchangeName(assetId);
        }

        /// <summary>
        /// Gets currency
        /// </summary>
        public static (OperationResult result, string data) GetCurrency(int assetId)
        {
            // Initialises on demand, then fetches the currency by asset id.
            if (!_ellaRelAPIavailable)
            {
                if (!InitAPI())
                {
                    return (OperationResult.EllaRelInitFailed, null);
                }
            }
            return GetCurrencyWorker(assetId);
        }

        /// <summary>
        /// Resolves the id to its database and returns that database's currency result, code and
        /// value, unchanged.
        /// </summary>
        private static (OperationResult result, string data) GetCurrencyWorker(int assetId)
        {
            var sd = GetSymbolAndDatabase(assetId);
            if (sd == null)
                return (OperationResult.AccessDenied, null);

            DBBase db = GetDBBaseFor(sd.Db);
            if (db == null)
                return (OperationResult.AccessDenied, null);

            return db.GetCurrency(assetId);
        }

        /// <summary>
        /// Gets currency
        /// </summary>
        public static (OperationResult result, string data) GetCurrency(string symbol)
        {
            // Symbol overload; the string is first mapped to an asset id by the worker.
            if (!_ellaRelAPIavailable)
            {
                if (!InitAPI())
                {
                    return (OperationResult.EllaRelInitFailed, null);
                }
            }
            return GetCurrencyWorker(symbol);
        }

        /// <summary>
        /// GetAssetIdAndDatabase gives both the id and the database, so the id from that entry is
        /// what the currency query uses.
        /// </summary>
        private static (OperationResult result, string data) GetCurrencyWorker(string symbol)
        {
            var symAndDb = GetAssetIdAndDatabase(symbol);
            if (symAndDb == null)
                return (OperationResult.AccessDenied, null);

            DBBase db = GetDBBaseFor(symAndDb.Db);
            if (db == null)
                return (OperationResult.AccessDenied, null);

            return db.GetCurrency(symAndDb.assetId);
        }

        /// <summary>
        /// Gets reporting currency
        /// </summary>
        public static (OperationResult result, string data) GetReportingCurrency(int assetId)
        {
            // Reporting currency by asset id. Its only difference from GetCurrency is the DBBase
            // method called.
            if (!_ellaRelAPIavailable)
            {
                if (!InitAPI())
                {
                    return (OperationResult.EllaRelInitFailed, null);
                }
            }
            return GetReportingCurrencyWorker(assetId);
        }

        /// <summary>
        /// Same null checks as the other id-based workers, then GetReportingCurrency on the
        /// resolved database.
        /// </summary>
        private static (OperationResult result, string data) GetReportingCurrencyWorker(int assetId)
        {
            var sd = GetSymbolAndDatabase(assetId);
            if (sd == null)
                return (OperationResult.AccessDenied, null);

            DBBase db = GetDBBaseFor(sd.Db);
            if (db == null)
                return (OperationResult.AccessDenied, null);

            return db.GetReportingCurrency(assetId);
        }

        /// <summary>
        /// Gets listing type
        /// </summary>

        public static (OperationResult result, string data) GetListingType(int assetId)
        {
            // Listing type by asset id, with on-demand initialisation.
            if (!_ellaRelAPIavailable)
            {
                if (!InitAPI())
                {
                    return (OperationResult.EllaRelInitFailed, null);
                }
            }
            return GetListingTypeWorker(assetId);
        }

        /// <summary>
        /// Listing type by symbol, with on-demand initialisation.
        /// </summary>
        public static (OperationResult result, string data) GetListingType(string symbol)
        {
            if (!_ellaRelAPIavailable)
            {
                if (!InitAPI())
                {
                    return (OperationResult.EllaRelInitFailed, null);
                }
            }
            return GetListingTypeWorker(symbol);
        }

        /// <summary>
        /// The symbol is resolved to an asset id here, because the DBBase lookup is keyed by id.
        /// </summary>
        private static (OperationResult result, string data) GetListingTypeWorker(string symbol)
        {
            var symAndDb = GetAssetIdAndDatabase(symbol);
            if (symAndDb == null)
                return (OperationResult.AccessDenied, null);

            DBBase db = GetDBBaseFor(symAndDb.Db);
            if (db == null)
                return (OperationResult.AccessDenied, null);

            return db.GetListingType(symAndDb.assetId);
        }

        /// <summary>
        /// Id-based listing type lookup using the usual two null checks.
        /// </summary>
        private static (OperationResult result, string data) GetListingTypeWorker(int assetId)
        {
            var sd = GetSymbolAndDatabase(assetId);
            if (sd == null)
                return (OperationResult.AccessDenied, null);

            DBBase db = GetDBBaseFor(sd.Db);
            if (db == null)
                return (OperationResult.AccessDenied, null);

            return db.GetListingType(assetId);
        }

        /// <summary>
        /// Gets equity type
        /// </summary>

        public static (OperationResult result, string data) GetEquityType(int assetId)
        {
            // Equity type by asset id; an initialisation failure returns null data.
            if (!_ellaRelAPIavailable)
            {
                if (!InitAPI())
                {
                    return (OperationResult.EllaRelInitFailed, null);
                }
            }
            return GetEquityTypeWorker(assetId);
        }

        /// <summary>
        /// Equity type by symbol; the worker does the symbol-to-id resolution.
        /// </summary>
        public static (OperationResult result, string data) GetEquityType(string symbol)
        {
            if (!_ellaRelAPIavailable)
            {
                if (!InitAPI())
                {
                    return (OperationResult.EllaRelInitFailed, null);
                }
            }
            return GetEquityTypeWorker(symbol);
        }

        /// <summary>
        /// Resolution failures give AccessDenied, not a distinct not-found code.
        /// </summary>
        private static (OperationResult result, string data) GetEquityTypeWorker(string symbol)
        {
            var symAndDb = GetAssetIdAndDatabase(symbol);
            if (symAndDb == null)
                return (OperationResult.AccessDenied, null);

            DBBase db = GetDBBaseFor(symAndDb.Db);
            if (db == null)
                return (OperationResult.AccessDenied, null);

            return db.GetEquityType(symAndDb.assetId);
        }

        /// <summary>
        /// The database entry is needed only to pick the DBBase that answers GetEquityType.
        /// </summary>
        private static (OperationResult result, string data) GetEquityTypeWorker(int assetId)
        {
            var sd = GetSymbolAndDatabase(assetId);
            if (sd == null)
                return (OperationResult.AccessDenied, null);

            DBBase db = GetDBBaseFor(sd.Db);
            if (db == null)
                return (OperationResult.AccessDenied, null);

            return db.GetEquityType(assetId);
        }

        /// <summary>
        /// Gets reporting currency
        /// </summary>
        public static (OperationResult result, string data) GetReportingCurrency(string symbol)
        {
            // Symbol form of the reporting-currency lookup.
            if (!_ellaRelAPIavailable)
            {
                if (!InitAPI())
                {
                    return (OperationResult.EllaRelInitFailed, null);
                }
            }
            return GetReportingCurrencyWorker(symbol);
        }

        /// <summary>
        /// Maps the symbol to an id and database, then reads the reporting currency from that
        /// database.
        /// </summary>
        private static (OperationResult result, string data) GetReportingCurrencyWorker(string symbol)
        {
            var symAndDb = GetAssetIdAndDatabase(symbol);
            if (symAndDb == null)
                return (OperationResult.AccessDenied, null);

            DBBase db = GetDBBaseFor(symAndDb.Db);
            if (db == null)
                return (OperationResult.AccessDenied, null);

            return db.GetReportingCurrency(symAndDb.assetId);
        }

        /// <summary>
        /// Gets base type
        /// </summary>

        public static (OperationResult result, string data) GetBaseType(string symbol)
        {
            // Base type by symbol, initialising on demand.
            if (!_ellaRelAPIavailable)
            {
                if (!InitAPI())
                {
                    return (OperationResult.EllaRelInitFailed, null);
                }
            }
            return GetBaseTypeWorker(symbol);
        }

        /// <summary>
        /// Returns AccessDenied with null when the symbol or its database cannot be resolved.
        /// </summary>
        private static (OperationResult result, string data) GetBaseTypeWorker(string symbol)
        {
            var symAndDb = GetAssetIdAndDatabase(symbol);
            if (symAndDb == null)
                return (OperationResult.AccessDenied, null);

            DBBase db = GetDBBaseFor(symAndDb.Db);
            if (db == null)
                return (OperationResult.AccessDenied, null);

            return db.GetBaseType(symAndDb.assetId);
        }

        /// <summary>
        /// Id form of GetBaseType with the same guard.
        /// </summary>
        public static (OperationResult result, string data) GetBaseType(int assetId)
        {
            if (!_ellaRelAPIavailable)
            {
                if (!InitAPI())
                {
                    return (OperationResult.EllaRelInitFailed, null);
                }
            }
            return GetBaseTypeWorker(assetId);
        }

        /// <summary>
        /// Resolves the database for the id and forwards to GetBaseType.
        /// </summary>
        private static (OperationResult result, string data) GetBaseTypeWorker(int assetId)
        {
            var sd = GetSymbolAndDatabase(assetId);
            if (sd == null)
                return (OperationResult.AccessDenied, null);

            DBBase db = GetDBBaseFor(sd.Db);
            if (db == null)
                return (OperationResult.AccessDenied, null);

            return db.GetBaseType(assetId);
        }

        /// <summary>
        /// Gets sub_type1
        /// </summary>
        public static (OperationResult result, string data) GetSubType1(int assetId)
        {
            // Initialises if needed, then runs the id-based sub_type1 lookup.
            if (!_ellaRelAPIavailable)
            {
                if (!InitAPI())
                {
                    return (OperationResult.EllaRelInitFailed, null);
                }
            }
            return GetSubType1Worker(assetId);
        }

        /// <summary>
        /// Gets sub_type1
        /// </summary>
        public static (OperationResult result, string data) GetSubType1(string symbol)
        {
            // The symbol form goes through GetAssetIdAndDatabase in its worker.
            if (!_ellaRelAPIavailable)
            {
                if (!InitAPI())
                {
                    return (OperationResult.EllaRelInitFailed, null);
                }
            }
            return GetSubType1Worker(symbol);
        }

        /// <summary>
        /// The resolved asset id is what is passed to GetSubType1, not the symbol.
        /// </summary>
        private static (OperationResult result, string data) GetSubType1Worker(string symbol)
        {
            var symAndDb = GetAssetIdAndDatabase(symbol);
            if (symAndDb == null)
                return (OperationResult.AccessDenied, null);

            DBBase db = GetDBBaseFor(symAndDb.Db);
            if (db == null)
                return (OperationResult.AccessDenied, null);

            return db.GetSubType1(symAndDb.assetId);
        }

        /// <summary>
        /// An id missing from the asset map gives AccessDenied before any database is touched.
        /// </summary>
        private static (OperationResult result, string data) GetSubType1Worker(int assetId)
        {
            var sd = GetSymbolAndDatabase(assetId);
            if (sd == null)
                return (OperationResult.AccessDenied, null);

            DBBase db = GetDBBaseFor(sd.Db);
            if (db == null)
                return (OperationResult.AccessDenied, null);

            return db.GetSubType1(assetId);
        }

        /// <summary>
        /// Gets sub_type2
        /// </summary>
        public static (OperationResult result, string data) GetSubType2(int assetId)
        {
            // Sub_type2 by asset id, with the shared initialisation guard.
            if (!_ellaRelAPIavailable)
            {
                if (!InitAPI())
                {
                    return (OperationResult.EllaRelInitFailed, null);
                }
            }
            return GetSubType2Worker(assetId);
        }
        /// <summary>
        /// Gets sub_type2
        /// </summary>
        public static (OperationResult result, string data) GetSubType2(string symbol)
        {
            // Sub_type2 by symbol, with the shared initialisation guard.
            if (!_ellaRelAPIavailable)
            {
                if (!InitAPI())
                {
                    return (OperationResult.EllaRelInitFailed, null);
                }
            }
            return GetSubType2Worker(symbol);
        }

        /// <summary>
        /// Gets sub_type2
        /// </summary>
        private static (OperationResult result, string data) GetSubType2Worker(string symbol)
        {
            // Resolves the symbol to an id and database; failures return null data.
            var symAndDb = GetAssetIdAndDatabase(symbol);
            if (symAndDb == null)
                return (OperationResult.AccessDenied, null);

            DBBase db = GetDBBaseFor(symAndDb.Db);
            if (db == null)
                return (OperationResult.AccessDenied, null);

            return db.GetSubType2(symAndDb.assetId);
        }

        /// <summary>
        /// Gets sub_type2
        /// </summary>
        private static (OperationResult result, string data) GetSubType2Worker(int assetId)
        {

            // Only the database part of the entry is used; the caller's id is passed straight to
            // GetSubType2.
            var sd = GetSymbolAndDatabase(assetId);

            if (sd == null)
                return (OperationResult.AccessDenied, null);

            DBBase db = GetDBBaseFor(sd.Db);
            if (db == null)
                return (OperationResult.AccessDenied, null);

            return db.GetSubType2(assetId);
        }

        /// <summary>
        /// Gets sub_type3
        /// </summary> 
        public static (OperationResult result, string data) GetSubType3(int assetId)
        {
            // Sub_type3 by asset id, initialising first if needed.
            if (!_ellaRelAPIavailable)
            {
                if (!InitAPI())
                {
                    return (OperationResult.EllaRelInitFailed, null);
                }
            }
            return GetSubType3Worker(assetId);
        }
        /// <summary>
        /// Gets sub_type3
        /// </summary> 
        public static (OperationResult result, string data) GetSubType3(string symbol)
        {
            // Sub_type3 by symbol, initialising first if needed.
            if (!_ellaRelAPIavailable)
            {
                if (!InitAPI())
                {
                    return (OperationResult.EllaRelInitFailed, null);
                }
            }
            return GetSubType3Worker(symbol);
        }


        /// <summary>
        /// Same symbol resolution as the other symbol workers, ending in GetSubType3.
        /// </summary>
        private static (OperationResult result, string data) GetSubType3Worker(string symbol)
        {
            var symAndDb = GetAssetIdAndDatabase(symbol);
            if (symAndDb == null)
                return (OperationResult.AccessDenied, null);

            DBBase db = GetDBBaseFor(symAndDb.Db);
            if (db == null)
                return (OperationResult.AccessDenied, null);

            return db.GetSubType3(symAndDb.assetId);
        }

        /// <summary>
        /// Id-based sub_type3 lookup with AccessDenied for an unknown id or a missing DBBase.
        /// </summary>
        private static (OperationResult result, string data) GetSubType3Worker(int assetId)
        {
            var sd = GetSymbolAndDatabase(assetId);
            if (sd == null)
                return (OperationResult.AccessDenied, null);

            DBBase db = GetDBBaseFor(sd.Db);
            if (db == null)
                return (OperationResult.AccessDenied, null);

            return db.GetSubType3(assetId);
        }

        /// <summary>
        /// DateTime.MaxValue is the value returned with every failure code in the quoted-date
        /// methods, since DateTime cannot be null.
        /// </summary>
        public static (OperationResult result, DateTime data) GetSecondLastQuotedDate(int assetId)
        {
            if (!_ellaRelAPIavailable)
            {
                if (!InitAPI())
                {
                    return (OperationResult.EllaRelInitFailed, DateTime.MaxValue);
                }
            }
            return GetSecondLastQuotedDateWorker(assetId);
        }

        /// <summary>
        /// Symbol overload; MaxValue is also returned when initialisation fails.
        /// </summary>
        public static (OperationResult result, DateTime data) GetSecondLastQuotedDate(string symbol)
        {
            if (!_ellaRelAPIavailable)
            {
                if (!InitAPI())
                {
                    return (OperationResult.EllaRelInitFailed, DateTime.MaxValue);
                }
            }
            return GetSecondLastQuotedDateWorker(symbol);
        }

        /// <summary>
        /// Returns MaxValue with AccessDenied when the symbol or its database cannot be resolved.
        /// </summary>
        private static (OperationResult result, DateTime data) GetSecondLastQuotedDateWorker(string symbol)
        {
            var symAndDb = GetAssetIdAndDatabase(symbol);
            if (symAndDb == null)
                return (OperationResult.AccessDenied, DateTime.MaxValue);

            DBBase db = GetDBBaseFor(symAndDb.Db);
            if (db == null)
                return (OperationResult.AccessDenied, DateTime.MaxValue);

            return db.GetSecondLastQuotedDate(symAndDb.assetId);
        }

        /// <summary>
        /// The id's entry picks the database; the date comes from that DBBase, including its own
        /// failure value.
        /// </summary>
        private static (OperationResult result, DateTime data) GetSecondLastQuotedDateWorker(int assetId)
        {
            var sd = GetSymbolAndDatabase(assetId);
            if (sd == null)
                return (OperationResult.AccessDenied, DateTime.MaxValue);

            DBBase db = GetDBBaseFor(sd.Db);
            if (db == null)
                return (OperationResult.AccessDenied, DateTime.MaxValue);

            return db.GetSecondLastQuotedDate(assetId);
        }

        /// <summary>
        /// Last quoted date by asset id, returning MaxValue when initialisation fails.
        /// </summary>
        public static (OperationResult result, DateTime data) GetLastQuotedDate(int assetId)
        {
            if (!_ellaRelAPIavailable)
            {
                if (!InitAPI())
                {
                    return (OperationResult.EllaRelInitFailed, DateTime.MaxValue);
                }
            }
            return GetLastQuotedDateWorker(assetId);
        }

        /// <summary>
        /// Last quoted date by symbol, returning MaxValue when initialisation fails.
        /// </summary>
        public static (OperationResult result, DateTime data) GetLastQuotedDate(string symbol)
        {
            if (!_ellaRelAPIavailable)
            {
                if (!InitAPI())
                {
                    return (OperationResult.EllaRelInitFailed, DateTime.MaxValue);
                }
            }
            return GetLastQuotedDateWorker(symbol);
        }

        /// <summary>
        /// Resolves the symbol, then asks the asset's database for its last quoted date.
        /// </summary>
        private static (OperationResult result, DateTime data) GetLastQuotedDateWorker(string symbol)
        {
            var symAndDb = GetAssetIdAndDatabase(symbol);
            if (symAndDb == null)
                return (OperationResult.AccessDenied, DateTime.MaxValue);

            DBBase db = GetDBBaseFor(symAndDb.Db);
            if (db == null)
                return (OperationResult.AccessDenied, DateTime.MaxValue);

            return db.GetLastQuotedDate(symAndDb.assetId);
        }

        /// <summary>
        /// Same failure handling as the second-last variant; only the DBBase method differs.
        /// </summary>
        private static (OperationResult result, DateTime data) GetLastQuotedDateWorker(int assetId)
        {
            var sd = GetSymbolAndDatabase(assetId);
            if (sd == null)
                return (OperationResult.AccessDenied, DateTime.MaxValue);

            DBBase db = GetDBBaseFor(sd.Db);
            if (db == null)
                return (OperationResult.AccessDenied, DateTime.MaxValue);

            // The DBBase result code and date are returned unchanged.
            return db.GetLastQuotedDate(assetId);
        }

    }
}
