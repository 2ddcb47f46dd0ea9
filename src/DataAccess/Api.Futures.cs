/*
 * Exposes futures contract metadata as static calls that each return an OperationResult paired
 * with a value: tick size, lowest-ever tick size, point value, margin, market and session symbols,
 * names, session types, and symbol lists. The entry points run the init guard and then hand off to
 * a worker. A worker resolves an asset id or symbol to its owning database with
 * GetSymbolAndDatabase or GetAssetIdAndDatabase, gets that database's DBBase from GetDBBaseFor,
 * and delegates the query to it. When a string is not a known asset, several workers fall back to
 * the futures-market providers registered in dbList, trying CSIFuturesData before
 * ReutersContinuousFutures.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using EllaRel.Storage.Base;
using ICSharpCode.SharpZipLib.Zip;
using System.Data.SqlClient;

namespace EllaRel.DataAccess
{
    public static partial class Api
    {
        #region Fundamentals

        /// <summary>
        /// Finds the asset's database from its id and asks that database for the named fundamentals
        /// field, returning the value and a DateTime as nullables. An unknown id and a database
        /// with no DBBase both give AccessDenied with both nullables empty, so callers must check
        /// the result code before reading either value.
        /// </summary>
        private static (OperationResult, double?, DateTime?) GetFundamentalsWorker(int assetId, string field)
        {
            SymbolDatabase sdb = GetSymbolAndDatabase(assetId);
            if (sdb == null) return (OperationResult.AccessDenied, default(double?), default(DateTime?));

            DBBase db = GetDBBaseFor(sdb.Db);
            if (db == null) return (OperationResult.AccessDenied, default(double?), default(DateTime?));

            // The field string is passed through unchanged, so which field names are valid depends
            // on the DBBase that owns the asset.
            return db.GetFundamentalsData(assetId, field);
        }
        #endregion

        /// <summary>
        /// Every public entry point starts with this guard. The short-circuit means InitAPI runs
        /// only while the API is not yet available, and a failed init is reported as
        /// EllaRelInitFailed with a zero or null value.
        /// </summary>
        public static (OperationResult, double) GetTickSize(string symbol)
        {
            if (!_ellaRelAPIavailable && !InitAPI()) return (OperationResult.EllaRelInitFailed, 0.0);
            return GetTickSizeWorker(symbol);
        }

        /// <summary>
        /// Resolves the string in two stages: first as an asset, and only if that fails, as a
        /// futures market symbol. For example, a symbol that GetAssetIdAndDatabase maps to an asset
        /// in any database gets that database's per-asset tick size. A string it cannot map goes to
        /// the CSIFuturesData provider if that provider is registered, and to
        /// ReutersContinuousFutures otherwise.
        /// </summary>
        private static (OperationResult, double) GetTickSizeWorker(string symbol)
        {
            var asset = GetAssetIdAndDatabase(symbol);

            if (asset != null)
            {
                // Once the string resolves to an asset, the provider fallback is never tried. If
                // that asset's database has no DBBase, the result is AccessDenied rather than a
                // provider lookup.
                return GetDBBaseFor(asset.Db)?.GetTickSize(asset.assetId) ?? (OperationResult.AccessDenied, 0.0);
            }

            // Try for a Futures Market provider instead -- symbol is not an asset
            if (dbList.ContainsKey(Enumerations.Database.CSIFuturesData))
            {
                // Only the first provider found in dbList is asked. When CSIFuturesData is
                // registered, its answer is returned as it is, even a failure, and
                // ReutersContinuousFutures is not consulted.
                return GetDBBaseFor(Enumerations.Database.CSIFuturesData).GetFuturesMarketTickSize(symbol);
            }

            if (dbList.ContainsKey(Enumerations.Database.ReutersContinuousFutures))
            {
                return GetDBBaseFor(Enumerations.Database.ReutersContinuousFutures).GetFuturesMarketTickSize(symbol);
            }

            // Reached when the string is not an asset and neither futures provider is registered.
            return (OperationResult.AccessDenied, 0.0);
        }

        public static (OperationResult, double) GetFuturesMarketTickSize(string futuresmarketsymbol)
        {
            if (!_ellaRelAPIavailable && !InitAPI()) return (OperationResult.EllaRelInitFailed, 0.0);
            return GetFuturesMarketTickSizeWorker(futuresmarketsymbol);
        }

        /// <summary>
        /// Unlike GetTickSizeWorker(string), this skips asset resolution. Even a string that names
        /// an asset is passed straight to the provider's market-level lookup.
        /// </summary>
        private static (OperationResult, double) GetFuturesMarketTickSizeWorker(string futuresmarketsymbol)
        {
            if (dbList.ContainsKey(Enumerations.Database.CSIFuturesData))
            {
                return GetDBBaseFor(Enumerations.Database.CSIFuturesData).GetFuturesMarketTickSize(futuresmarketsymbol);
            }

            if (dbList.ContainsKey(Enumerations.Database.ReutersContinuousFutures))
            {
                return GetDBBaseFor(Enumerations.Database.ReutersContinuousFutures).GetFuturesMarketTickSize(futuresmarketsymbol);
            }

            // With neither futures database in dbList there is nothing to ask, so the value is 0.0
            // alongside AccessDenied.
            return (OperationResult.AccessDenied, 0.0);
        }


        public static (OperationResult, double) GetTickSize(int assetId)
        {
            if (!_ellaRelAPIavailable && !InitAPI()) return (OperationResult.EllaRelInitFailed, 0.0);
            return GetTickSizeWorker(assetId);
        }

        /// <summary>
        /// Id-based path: the id is mapped to its owning database and the per-asset query runs
        /// there. There is no provider fallback, so an id that GetSymbolAndDatabase cannot map
        /// always gives AccessDenied.
        /// </summary>
        private static (OperationResult, double) GetTickSizeWorker(int assetId)
        {
            SymbolDatabase sdb = GetSymbolAndDatabase(assetId);
            if (sdb == null) return (OperationResult.AccessDenied, 0.0);

            DBBase db = GetDBBaseFor(sdb.Db);
            if (db == null) return (OperationResult.AccessDenied, 0.0);

            // Both guard steps above must pass before this call. A null SymbolDatabase or a null
            // DBBase each stops the lookup with AccessDenied and 0.0.
            return db.GetTickSize(assetId);
        }

        public static (OperationResult, double) GetLowestEverTickSize(string symbol)
        {
            if (!_ellaRelAPIavailable && !InitAPI()) return (OperationResult.EllaRelInitFailed, 0.0);
            return GetLowestEverTickSizeWorker(symbol);
        }

        /// <summary>
        /// Uses the same two-stage resolution as GetTickSizeWorker(string), but queries the
        /// lowest-ever tick size at both the asset level and the market level.
        /// </summary>
        private static (OperationResult, double) GetLowestEverTickSizeWorker(string symbol)
        {
            var asset = GetAssetIdAndDatabase(symbol);

            if (asset != null)
            {
                // A resolved asset whose database lacks a DBBase ends here with AccessDenied; it
                // does not fall through to the providers.
                return GetDBBaseFor(asset.Db)?.GetLowestEverTickSize(asset.assetId) ?? (OperationResult.AccessDenied, 0.0);
            }

            // Try for a Futures Market provider instead -- symbol is not an asset
            if (dbList.ContainsKey(Enumerations.Database.CSIFuturesData))
            {
                // CSIFuturesData takes precedence; ReutersContinuousFutures below is consulted
                // only when CSIFuturesData is absent from dbList.
                return GetDBBaseFor(Enumerations.Database.CSIFuturesData).GetFuturesMarketLowestEverTickSize(symbol);
            }

            if (dbList.ContainsKey(Enumerations.Database.ReutersContinuousFutures))
            {
                return GetDBBaseFor(Enumerations.Database.ReutersContinuousFutures).GetFuturesMarketLowestEverTickSize(symbol);
            }

            return (OperationResult.AccessDenied, 0.0);
        }

        public static (OperationResult, double) GetFuturesMarketLowestEverTickSize(string futuresmarketsymbol)
        {
            if (!_ellaRelAPIavailable && !InitAPI()) return (OperationResult.EllaRelInitFailed, 0.0);
            return GetFuturesMarketLowestEverTickSizeWorker(futuresmarketsymbol);
        }

        /// <summary>
        /// Market-only counterpart of GetLowestEverTickSizeWorker(string). It uses the same
        /// provider order as the other market-level workers.
        /// </summary>
        private static (OperationResult, double) GetFuturesMarketLowestEverTickSizeWorker(string futuresmarketsymbol)
        {
            if (dbList.ContainsKey(Enumerations.Database.CSIFuturesData))
            {
                return GetDBBaseFor(Enumerations.Database.CSIFuturesData).GetFuturesMarketLowestEverTickSize(futuresmarketsymbol);
            }

            if (dbList.ContainsKey(Enumerations.Database.ReutersContinuousFutures))
            {
                return GetDBBaseFor(Enumerations.Database.ReutersContinuousFutures).GetFuturesMarketLowestEverTickSize(futuresmarketsymbol);
            }

            return (OperationResult.AccessDenied, 0.0);
        }

        public static (OperationResult, double) GetLowestEverTickSize(int assetId)
        {
            if (!_ellaRelAPIavailable && !InitAPI()) return (OperationResult.EllaRelInitFailed, 0.0);
            return GetLowestEverTickSizeWorker(assetId);
        }

        /// <summary>
        /// The id path has no futures-provider fallback. Its result comes only from the asset's own
        /// database.
        /// </summary>
        private static (OperationResult, double) GetLowestEverTickSizeWorker(int assetId)
        {
            SymbolDatabase sdb = GetSymbolAndDatabase(assetId);
            if (sdb == null) return (OperationResult.AccessDenied, 0.0);

            DBBase db = GetDBBaseFor(sdb.Db);
            if (db == null) return (OperationResult.AccessDenied, 0.0);

            return db.GetLowestEverTickSize(assetId);
        }

        public static (OperationResult, double) GetPointValue(string symbol)
        {
            if (!_ellaRelAPIavailable && !InitAPI()) return (OperationResult.EllaRelInitFailed, 0.0);
            return GetPointValueWorker(symbol);
        }

        /// <summary>
        /// Uses the same two-stage resolution as GetTickSizeWorker(string). The asset branch asks
        /// for the per-asset point value, and the fallback asks for the market-level point value of
        /// the same string.
        /// </summary>
        private static (OperationResult, double) GetPointValueWorker(string symbol)
        {
            var asset = GetAssetIdAndDatabase(symbol);

            if (asset != null)
            {
                // The asset branch is taken whichever database holds the asset, not only the
                // futures databases.
                return GetDBBaseFor(asset.Db)?.GetPointValue(asset.assetId) ?? (OperationResult.AccessDenied, 0.0);
            }

            // Try for a Futures Market provider instead -- symbol is not an asset
            if (dbList.ContainsKey(Enumerations.Database.CSIFuturesData))
            {
                // Reached only when GetAssetIdAndDatabase returned null, so the raw string is
                // treated as a market symbol.
                return GetDBBaseFor(Enumerations.Database.CSIFuturesData).GetFuturesMarketPointValue(symbol);
            }

            if (dbList.ContainsKey(Enumerations.Database.ReutersContinuousFutures))
            {
                return GetDBBaseFor(Enumerations.Database.ReutersContinuousFutures).GetFuturesMarketPointValue(symbol);
            }

            return (OperationResult.AccessDenied, 0.0);
        }

        public static (OperationResult, double) GetFuturesMarketPointValue(string futuresmarketsymbol)
        {
            if (!_ellaRelAPIavailable && !InitAPI()) return (OperationResult.EllaRelInitFailed, 0.0);
            return GetFuturesMarketPointValueWorker(futuresmarketsymbol);
        }

        /// <summary>
        /// Declared public, so a direct call does not run the init guard that
        /// GetFuturesMarketPointValue applies. It should only be called once the API has been
        /// initialised.
        /// </summary>
        public static (OperationResult, double) GetFuturesMarketPointValueWorker(
            string futuresMarketSymbol)
        {
            if (dbList.ContainsKey(Enumerations.Database.CSIFuturesData))
            {
                return GetDBBaseFor(Enumerations.Database.CSIFuturesData).GetFuturesMarketPointValue(futuresMarketSymbol);
            }

            if (dbList.ContainsKey(Enumerations.Database.ReutersContinuousFutures))
            {
                return GetDBBaseFor(Enumerations.Database.ReutersContinuousFutures).GetFuturesMarketPointValue(futuresMarketSymbol);
            }

            return (OperationResult.AccessDenied, 0.0);
        }

        public static (OperationResult, double) GetPointValue(int assetId)
        {
            if (!_ellaRelAPIavailable && !InitAPI()) return (OperationResult.EllaRelInitFailed, 0.0);
            return GetPointValueWorker(assetId);
        }

        /// <summary>
        /// Mirrors GetTickSizeWorker(int). The two guards return AccessDenied with 0.0 before any
        /// database query runs.
        /// </summary>
        private static (OperationResult, double) GetPointValueWorker(int assetId)
        {
            SymbolDatabase sdb = GetSymbolAndDatabase(assetId);
            if (sdb == null) return (OperationResult.AccessDenied, 0.0);

            DBBase db = GetDBBaseFor(sdb.Db);
            if (db == null) return (OperationResult.AccessDenied, 0.0);

            return db.GetPointValue(assetId);
        }

        public static (OperationResult, double) GetMargin(string symbol)
        {
            if (!_ellaRelAPIavailable && !InitAPI()) return (OperationResult.EllaRelInitFailed, 0.0);
            return GetMarginWorker(symbol);
        }

        /// <summary>
        /// For a known asset, margin comes from the owning database's GetFuturesMargin, whatever
        /// that database is. Only a string that is not an asset reaches the market-margin
        /// providers.
        /// </summary>
        private static (OperationResult, double) GetMarginWorker(string symbol)
        {
            var asset = GetAssetIdAndDatabase(symbol);

            if (asset != null)
            {
                return GetDBBaseFor(asset.Db)?.GetFuturesMargin(asset.assetId) ?? (OperationResult.AccessDenied, 0.0);
            }

            // Try for a Futures Market provider instead -- symbol is not an asset
            if (dbList.ContainsKey(Enumerations.Database.CSIFuturesData))
            {
                // The fallback asks for market-level margin keyed by the raw string, not by an
                // asset id.
                return GetDBBaseFor(Enumerations.Database.CSIFuturesData).GetFuturesMarketMargin(symbol);
            }

            if (dbList.ContainsKey(Enumerations.Database.ReutersContinuousFutures))
            {
                return GetDBBaseFor(Enumerations.Database.ReutersContinuousFutures).GetFuturesMarketMargin(symbol);
            }

            return (OperationResult.AccessDenied, 0.0);
        }

        public static (OperationResult, double) GetFuturesMarketMargin(string symbol)
        {
            if (!_ellaRelAPIavailable && !InitAPI()) return (OperationResult.EllaRelInitFailed, 0.0);
            return GetFuturesMarketMarginWorker(symbol);
        }

        /// <summary>
        /// Market-only margin lookup. Because it is public, a direct call skips the init guard.
        /// </summary>
        public static (OperationResult, double) GetFuturesMarketMarginWorker(string symbol)
        {
            if (dbList.ContainsKey(Enumerations.Database.CSIFuturesData))
            {
                return GetDBBaseFor(Enumerations.Database.CSIFuturesData).GetFuturesMarketMargin(symbol);
            }

            if (dbList.ContainsKey(Enumerations.Database.ReutersContinuousFutures))
            {
                return GetDBBaseFor(Enumerations.Database.ReutersContinuousFutures).GetFuturesMarketMargin(symbol);
            }

            return (OperationResult.AccessDenied, 0.0);
        }

        public static (OperationResult, double) GetFuturesMargin(string symbol)
        {
            if (!_ellaRelAPIavailable && !InitAPI()) return (OperationResult.EllaRelInitFailed, 0.0);
            return GetFuturesMarginWorker(symbol);
        }

        /// <summary>
        /// Follows the same steps as GetMarginWorker(string) and calls the same DBBase methods. As
        /// a result, GetMargin(string) and GetFuturesMargin(string) return the same result for the
        /// same input.
        /// </summary>
        public static (OperationResult, double) GetFuturesMarginWorker(string symbol)
        {
            var asset = GetAssetIdAndDatabase(symbol);

            if (asset != null)
            {
                // As in the other asset branches, a missing DBBase gives AccessDenied here instead
                // of a provider lookup.
                return GetDBBaseFor(asset.Db)?.GetFuturesMargin(asset.assetId) ?? (OperationResult.AccessDenied, 0.0);
            }

            // Try for a Futures Market provider instead -- symbol is not an asset
            if (dbList.ContainsKey(Enumerations.Database.CSIFuturesData))
            {
                return GetDBBaseFor(Enumerations.Database.CSIFuturesData).GetFuturesMarketMargin(symbol);
            }

            if (dbList.ContainsKey(Enumerations.Database.ReutersContinuousFutures))
            {
                return GetDBBaseFor(Enumerations.Database.ReutersContinuousFutures).GetFuturesMarketMargin(symbol);
            }

            return (OperationResult.AccessDenied, 0.0);
        }

        public static (OperationResult, double) GetMargin(int assetId)
        {
            if (!_ellaRelAPIavailable && !InitAPI()) return (OperationResult.EllaRelInitFailed, 0.0);
            return GetMarginWorker(assetId);
        }

        /// <summary>
        /// Public like its string sibling, so a direct call bypasses InitAPI. It takes the same
        /// path as GetFuturesMarginWorker(int), ending in the database's GetFuturesMargin.
        /// </summary>
        public static (OperationResult, double) GetMarginWorker(int assetId)
        {
            SymbolDatabase sdb = GetSymbolAndDatabase(assetId);
            if (sdb == null) return (OperationResult.AccessDenied, 0.0);

            DBBase db = GetDBBaseFor(sdb.Db);
            if (db == null) return (OperationResult.AccessDenied, 0.0);

            return db.GetFuturesMargin(assetId);
        }

        public static  (OperationResult, double) GetFuturesMargin(int assetId)
        {
            if (!_ellaRelAPIavailable && !InitAPI()) return (OperationResult.EllaRelInitFailed, 0.0);
            return GetFuturesMarginWorker(assetId);
        }

        /// <summary>
        /// Id-based margin: with no provider fallback, only the owning database can answer.
        /// </summary>
        public static (OperationResult, double) GetFuturesMarginWorker(int assetId)
        {
            SymbolDatabase sdb = GetSymbolAndDatabase(assetId);
            if (sdb == null) return (OperationResult.AccessDenied, 0.0);

            DBBase db = GetDBBaseFor(sdb.Db);
            if (db == null) return (OperationResult.AccessDenied, 0.0);

            return db.GetFuturesMargin(assetId);
        }

        public static (OperationResult, string) GetFuturesMarketSymbol(int assetId)
        {
            if (!_ellaRelAPIavailable && !InitAPI()) return (OperationResult.EllaRelInitFailed, null);
            return GetFuturesMarketSymbolWorker(assetId);
        }

        /// <summary>
        /// Returns the market symbol that the owning database links to the asset. The string is
        /// null whenever either lookup step yields AccessDenied.
        /// </summary>
        private static (OperationResult, string) GetFuturesMarketSymbolWorker(int assetId)
        {
            SymbolDatabase sdb = GetSymbolAndDatabase(assetId);
            if (sdb == null) return (OperationResult.AccessDenied, null);

            DBBase db = GetDBBaseFor(sdb.Db);
            if (db == null) return (OperationResult.AccessDenied, null);

            return db.GetFuturesMarketSymbol(assetId);
        }
        public static (OperationResult, string) GetFuturesMarketSymbol(string symbol)
        {
            if (!_ellaRelAPIavailable && !InitAPI()) return (OperationResult.EllaRelInitFailed, null);
            return GetFuturesMarketSymbolWorker(symbol);
        }

        /// <summary>
        /// No provider fallback here. A string that does not resolve to an asset gives
        /// AccessDenied, because the database query needs an asset id.
        /// </summary>
        private static (OperationResult, string) GetFuturesMarketSymbolWorker(string symbol)
        {
            var asset = GetAssetIdAndDatabase(symbol);
            if (asset == null)
            {
                return (OperationResult.AccessDenied, null);
            }
            
            DBBase db = GetDBBaseFor(asset.Db);
            if (db == null)
            {
                return (OperationResult.AccessDenied, null);
            }
            // The resolved asset id, not the caller's string, is what the database receives.
            return db.GetFuturesMarketSymbol(asset.assetId);
        }

        public static (OperationResult, string) GetFuturesMarketSessionSymbol(int assetId)
        {
            if (!_ellaRelAPIavailable && !InitAPI()) return (OperationResult.EllaRelInitFailed, null);
            return GetFuturesMarketSessionSymbolWorker(assetId);
        }

        /// <summary>
        /// Public worker, so calling it directly skips the init guard. Otherwise it follows the
        /// usual id-to-database lookup.
        /// </summary>
        public static (OperationResult, string) GetFuturesMarketSessionSymbolWorker(int assetId)
        {
            SymbolDatabase sdb = GetSymbolAndDatabase(assetId);
            if (sdb == null) return (OperationResult.AccessDenied, null);

            DBBase db = GetDBBaseFor(sdb.Db);
            if (db == null) return (OperationResult.AccessDenied, null);

            return db.GetFuturesMarketSessionSymbol(assetId);
        }
        public static (OperationResult, string) GetFuturesMarketSessionSymbol(string symbol)
        {
            if (!_ellaRelAPIavailable && !InitAPI()) return (OperationResult.EllaRelInitFailed, null);
            return GetFuturesMarketSessionSymbolWorker(symbol);
        }

        /// <summary>
        /// Like GetFuturesMarketSymbolWorker(string), this requires the string to resolve to an
        /// asset; there is no market-level fallback for session symbols.
        /// </summary>
        private static (OperationResult, string) GetFuturesMarketSessionSymbolWorker(string symbol)
        {
            var asset = GetAssetIdAndDatabase(symbol);

            if (asset == null)
            {
                return (OperationResult.AccessDenied, null);
            }

            DBBase db = GetDBBaseFor(asset.Db);
            if (db == null)
            {
                return (OperationResult.AccessDenied, null);
            }

            return db.GetFuturesMarketSessionSymbol(asset.assetId);
        }

        public static (OperationResult, string) GetFuturesMarketSessionType(int assetId)
        {
            if (!_ellaRelAPIavailable && !InitAPI()) return (OperationResult.EllaRelInitFailed, null);
            return GetFuturesMarketSessionTypeWorker(assetId);
        }

        /// <summary>
        /// Compact form of the id-based pattern. An unknown id gives AccessDenied directly, and a
        /// null DBBase gives it through the null-conditional and the coalesce.
        /// </summary>
        private static (OperationResult, string) GetFuturesMarketSessionTypeWorker(int assetId)
        {
            SymbolDatabase sdb = GetSymbolAndDatabase(assetId);
            if (sdb != null) return GetDBBaseFor(sdb.Db)?.GetSessionType(assetId) ?? (OperationResult.AccessDenied, null);

            return (OperationResult.AccessDenied, null);
        }

        public static (OperationResult, string) GetFuturesMarketSessionType(string symbol)
        {
            if (!_ellaRelAPIavailable && !InitAPI()) return (OperationResult.EllaRelInitFailed, null);
            return GetFuturesMarketSessionTypeWorker(symbol);
        }

        private static (OperationResult, string) GetFuturesMarketSessionTypeWorker(string symbol)
        {
            // Try for an actual asset first
            var asset = GetAssetIdAndDatabase(symbol);
            if (asset != null)
            {
                // The asset-level session type is used only for assets held by one of the two
                // futures databases. For example, a symbol that resolves to an asset in any other
                // database skips this branch, and the raw string is then looked up as a market
                // symbol in CSIFuturesData or ReutersContinuousFutures.
                if (asset.Db == Enumerations.Database.CSIFuturesData ||
                    asset.Db == Enumerations.Database.ReutersContinuousFutures)
                {
                    // A futures-database asset whose DBBase is missing ends here with
                    // AccessDenied; it does not fall through to the providers.
                    return GetDBBaseFor(asset.Db)?.GetSessionType(asset.assetId) ?? (OperationResult.AccessDenied, null);
                }
            }

            // Symbol is not an asset... see if providers are available for it..
            if (dbList.ContainsKey(Enumerations.Database.CSIFuturesData))
            {
                // Also reached for assets from non-futures databases, as described above. As
                // elsewhere, only the first registered provider answers.
                return GetDBBaseFor(Enumerations.Database.CSIFuturesData).GetFuturesMarketSessionType(symbol);
            }

            if (dbList.ContainsKey(Enumerations.Database.ReutersContinuousFutures))
            {
                return GetDBBaseFor(Enumerations.Database.ReutersContinuousFutures).GetFuturesMarketSessionType(symbol);
            }

            return (OperationResult.AccessDenied, null);
        }

        public static (OperationResult, string) GetFuturesMarketName(int assetId)
        {
            if (!_ellaRelAPIavailable && !InitAPI()) return (OperationResult.EllaRelInitFailed, null);
            return GetFuturesMarketNameWorker(assetId);
        }

        /// <summary>
        /// Id-based path: the asset's own database answers whatever kind of database it is. The
        /// futures-database filter applies only to the string overload.
        /// </summary>
        private static (OperationResult, string) GetFuturesMarketNameWorker(int assetId)
        {
            SymbolDatabase sdb = GetSymbolAndDatabase(assetId);
            if (sdb == null) return (OperationResult.AccessDenied, null);

            DBBase db = GetDBBaseFor(sdb.Db);
            if (db == null) return (OperationResult.AccessDenied, null);

            return db.GetFuturesMarketName(assetId);
        }

        public static (OperationResult, string) GetFuturesMarketName(string symbol)
        {
            if (!_ellaRelAPIavailable && !InitAPI()) return (OperationResult.EllaRelInitFailed, null);
            return GetFuturesMarketNameWorker(symbol);
        }

        /// <summary>
        /// Applies the same futures-database filter as GetFuturesMarketSessionTypeWorker(string).
        /// An asset from another database is not asked for a market name; its string is tried again
        /// as a market symbol.
        /// </summary>
        private static (OperationResult, string) GetFuturesMarketNameWorker(string symbol)
        {
            // Try for an actaul asset first
            var asset = GetAssetIdAndDatabase(symbol);
            if (asset != null)
            {
                if (asset.Db == Enumerations.Database.CSIFuturesData ||
                    asset.Db == Enumerations.Database.ReutersContinuousFutures)
                {
                    // The asset id is used only when the asset belongs to CSIFuturesData or
                    // ReutersContinuousFutures.
                    return GetDBBaseFor(asset.Db)?.GetFuturesMarketName(asset.assetId) ?? (OperationResult.AccessDenied, null);
                }
            }

            // Symbol is not an asset... see if providers are available for it..
            if (dbList.ContainsKey(Enumerations.Database.CSIFuturesData))
            {
                // The provider receives the caller's original string, so a futures market symbol
                // that is not itself an asset can still be named.
                return GetDBBaseFor(Enumerations.Database.CSIFuturesData).GetFuturesMarketName(symbol);
            }

            if (dbList.ContainsKey(Enumerations.Database.ReutersContinuousFutures))
            {
                return GetDBBaseFor(Enumerations.Database.ReutersContinuousFutures).GetFuturesMarketName(symbol);
            }

            return (OperationResult.AccessDenied, null);
        }

        public static (OperationResult, string) GetFuturesMarketSessionName(int assetId)
        {
            if (!_ellaRelAPIavailable && !InitAPI()) return (OperationResult.EllaRelInitFailed, null);
            return GetFuturesMarketSessionNameWorker(assetId);
        }

        /// <summary>
        /// Plain id-based session name lookup with the usual two AccessDenied guards.
        /// </summary>
        private static (OperationResult, string) GetFuturesMarketSessionNameWorker(int assetId)
        {
            SymbolDatabase sdb = GetSymbolAndDatabase(assetId);
            if (sdb == null) return (OperationResult.AccessDenied, null);

            DBBase db = GetDBBaseFor(sdb.Db);
            if (db == null) return (OperationResult.AccessDenied, null);

            return db.GetFuturesMarketSessionName(assetId);
        }

        public static (OperationResult, string) GetFuturesMarketSessionNameAdv(int assetId, bool doRefresh = false)
        {
            if (!_ellaRelAPIavailable && !InitAPI()) return (OperationResult.EllaRelInitFailed, null);
            return GetFuturesMarketSessionNameAdvWorker(assetId, doRefresh);
        }

        /// <summary>
        /// Variant of the id-based session name lookup that calls the database's preloaded
        /// session-name query. It forwards doRefresh unchanged, so the DBBase decides what a
        /// refresh does.
        /// </summary>
        private static (OperationResult, string) GetFuturesMarketSessionNameAdvWorker(int assetId, bool doRefresh = false)
        {
            SymbolDatabase sdb = GetSymbolAndDatabase(assetId);
            if (sdb == null) return (OperationResult.AccessDenied, null);

            DBBase db = GetDBBaseFor(sdb.Db);
            if (db == null) return (OperationResult.AccessDenied, null);

            return db.GetFuturesMarketSessionNamePRELOADED(assetId, doRefresh);
        }

        public static (OperationResult, string) GetFuturesMarketSessionName(string symbol)
        {
            if (!_ellaRelAPIavailable && !InitAPI()) return (OperationResult.EllaRelInitFailed, null);
            return GetFuturesMarketSessionNameWorker(symbol);
        }

        /// <summary>
        /// Applies the same futures-database filter and provider fallback as the session type and
        /// market name string lookups.
        /// </summary>
        private static (OperationResult, string) GetFuturesMarketSessionNameWorker(string symbol)
        {
            // Try for an actaul asset first
            var asset = GetAssetIdAndDatabase(symbol);
            if (asset != null)
            {
                if (asset.Db == Enumerations.Database.CSIFuturesData ||
                    asset.Db == Enumerations.Database.ReutersContinuousFutures)
                {
                    // Both the asset branch and the provider branch return the result of
                    // GetFuturesMarketSessionName, keyed by asset id in this branch and by string
                    // below.
                    return GetDBBaseFor(asset.Db)?.GetFuturesMarketSessionName(asset.assetId) ?? (OperationResult.AccessDenied, null);
                }
            }

            // Symbol is not an asset... see if providers are available for it..
            if (dbList.ContainsKey(Enumerations.Database.CSIFuturesData))
            {
                return GetDBBaseFor(Enumerations.Database.CSIFuturesData).GetFuturesMarketSessionName(symbol);
            }

            if (dbList.ContainsKey(Enumerations.Database.ReutersContinuousFutures))
            {
                return GetDBBaseFor(Enumerations.Database.ReutersContinuousFutures).GetFuturesMarketSessionName(symbol);
            }

            return (OperationResult.AccessDenied, null);
        }

        public static (OperationResult, List<string>) GetFuturesMarketSessionSymbols()
        {
            if (!_ellaRelAPIavailable && !InitAPI()) return (OperationResult.EllaRelInitFailed, null);
            return GetFuturesMarketSessionSymbolsWorker();
        }

        /// <summary>
        /// The list queries first check DatabasesOpenedOK and report DatabaseNotAvailable. That
        /// code differs from the AccessDenied returned when no futures provider is registered, so
        /// callers can tell the two cases apart.
        /// </summary>
        private static (OperationResult, List<string>) GetFuturesMarketSessionSymbolsWorker()
        {
            if (!DatabasesOpenedOK) return (OperationResult.DatabaseNotAvailable, null);

            if (dbList.ContainsKey(Enumerations.Database.CSIFuturesData))
            {
                // The list comes from CSIFuturesData alone when it is registered. Lists from the
                // two providers are not merged.
                return GetDBBaseFor(Enumerations.Database.CSIFuturesData).GetFuturesMarketSessionSymbols();
            }

            if (dbList.ContainsKey(Enumerations.Database.ReutersContinuousFutures))
            {
                return GetDBBaseFor(Enumerations.Database.ReutersContinuousFutures).GetFuturesMarketSessionSymbols();
            }

            return (OperationResult.AccessDenied, null);
        }

        public static (OperationResult, List<string>) GetFuturesMarketSymbols()
        {
            if (!_ellaRelAPIavailable && !InitAPI()) return (OperationResult.EllaRelInitFailed, null);
            return GetFuturesMarketSymbolsWorker();
        }

        /// <summary>
        /// Same guard and provider order as the session-symbol list. A null list comes with any
        /// non-success code from this worker.
        /// </summary>
        private static (OperationResult, List<string>) GetFuturesMarketSymbolsWorker()
        {
            if (!DatabasesOpenedOK) return (OperationResult.DatabaseNotAvailable, null);

            if (dbList.ContainsKey(Enumerations.Database.CSIFuturesData))
            {
                return GetDBBaseFor(Enumerations.Database.CSIFuturesData).GetFuturesMarketSymbols();
            }

            if (dbList.ContainsKey(Enumerations.Database.ReutersContinuousFutures))
            {
                return GetDBBaseFor(Enumerations.Database.ReutersContinuousFutures).GetFuturesMarketSymbols();
            }

            return (OperationResult.AccessDenied, null);
        }

        public static (OperationResult, List<string>) GetFuturesMarketSessionContracts(string session_symbol)
        {
            if (!_ellaRelAPIavailable && !InitAPI()) return (OperationResult.EllaRelInitFailed, null);
            return GetFuturesMarketSessionContractsWorker(session_symbol);
        }

        /// <summary>
        /// Only CSIFuturesData can list a session's contracts. With only ReutersContinuousFutures
        /// registered, this returns AccessDenied even though the databases opened.
        /// </summary>
        private static (OperationResult, List<string>) GetFuturesMarketSessionContractsWorker(string session_symbol)
        {
            if (!DatabasesOpenedOK) return (OperationResult.DatabaseNotAvailable, null);

            if (dbList.ContainsKey(Enumerations.Database.CSIFuturesData))
            {
                // The session symbol goes to the provider unchanged; no asset resolution is
                // attempted for it.
                return GetDBBaseFor(Enumerations.Database.CSIFuturesData).GetFuturesMarketSessionContracts(session_symbol);
            }

            return (OperationResult.AccessDenied, null);
        }
    }
}
