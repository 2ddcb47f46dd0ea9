/*
 * Static entry points of the data-access API for price data. Each one first resolves an asset id
 * or symbol to its database through shared lookups such as GetSymbolAndDatabase,
 * GetAssetIdAndDatabase and symbolToassetIdDatabase. From there they describe that database's
 * auxiliary fields, build price-formatting settings for futures, report last-update times from
 * file timestamps under globalNgdbPath, or fetch OHLC records. The public GetData overloads
 * initialise the API on first use and hand off to an int-based worker, which counts accesses per
 * asset and per application under _apiUsageLock, clamps the end date and picks the bar interval.
 * Two further methods write into the integrations database under globalNgdbPath, but only when
 * that file exists.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Diagnostics;
using System.Dynamic;
using System.Globalization;
using System.IO;
using System.Reflection;
using Alvolix.Utils;

namespace EllaRel.DataAccess
{
    public static partial class Api
    {
        /// <summary>
        /// Returns four field descriptors, always in the order volume, aux1, aux2, aux3, with
        /// labels and formats chosen by the asset's database. In every branch the boolean is true
        /// exactly when the label is not Unused. An asset that cannot be resolved gives
        /// AccessDenied and a null list. Every resolved asset gets Success, because the final else
        /// covers any database not named.
        /// </summary>
        public static (OperationResult, FieldnameDescriptionList) FieldnameDescriptions(int assetId)
        {
            SymbolDatabase symbolDatabase = GetSymbolAndDatabase(assetId);

            if (symbolDatabase == null) return (OperationResult.AccessDenied, null);

            var list = new FieldnameDescriptionList();
            // The long format string is a .NET custom numeric format. The comma between digit
            // placeholders turns on group separators, and the run of # after the point shows up to
            // twenty decimals without trailing zeros, so 1234567.5 renders as 1,234,567.5 under an
            // invariant culture. For CFD only volume and open interest (aux2) are labelled.
            if (symbolDatabase.Db == Database.CFD)
            {
                list.Add(new FieldnameControlClass(true,  "volume", "Volume", "###################################################################,0.####################"));
                list.Add(new FieldnameControlClass(false, "aux1", "Unused", "0"));
                list.Add(new FieldnameControlClass(true,  "aux2", "Open Interest", "###################################################################,0.####################"));
                list.Add(new FieldnameControlClass(false, "aux3", "Unused", "0"));
            }
            else if (symbolDatabase.Db == Database.FuturesEOD)
            {
                // FuturesEOD labels three fields, adding a delivery month on aux1 to volume and
                // open interest.
                list.Add(new FieldnameControlClass(true, "volume", "Volume", "###################################################################,0.####################"));
                // In "####-#0" the hyphen is a literal between digit placeholders, so a six-digit
                // value such as 123456 is shown as 1234-56.
                list.Add(new FieldnameControlClass(true, "aux1", "Delivery Month", "####-#0"));
                list.Add(new FieldnameControlClass(true, "aux2", "Open Interest", "###################################################################,0.####################"));
                list.Add(new FieldnameControlClass(false,"aux3", "Unused", "0"));
            }

            // Stocks
            else if (symbolDatabase.Db == Database.StocksUSA)
            {
                // US stocks and US indices mark all four fields Unused with a plain "0" format.
                list.Add(new FieldnameControlClass(false,"volume", "Unused", "0"));
                list.Add(new FieldnameControlClass(false,"aux1", "Unused", "0"));
                list.Add(new FieldnameControlClass(false,"aux2", "Unused", "0"));
                list.Add(new FieldnameControlClass(false,"aux3", "Unused", "0"));
            }
            else if (symbolDatabase.Db == Database.IndicesUS)
            {
                list.Add(new FieldnameControlClass(false,"volume", "Unused", "0"));
                list.Add(new FieldnameControlClass(false,"aux1", "Unused", "0"));
                list.Add(new FieldnameControlClass(false,"aux2", "Unused", "0"));
                list.Add(new FieldnameControlClass(false,"aux3", "Unused", "0"));
            }
            else if (symbolDatabase.Db == Database.StocksGlobal || symbolDatabase.Db == Database.StocksAustralia || symbolDatabase.Db == Database.StocksCanada || symbolDatabase.Db == Database.StocksEurope || symbolDatabase.Db == Database.StocksHongkong || symbolDatabase.Db == Database.StocksJapan || symbolDatabase.Db == Database.StocksUK)
            {
                // The listed non-US stock databases label volume and turnover (aux1) and leave
                // aux2 and aux3 unused.
                list.Add(new FieldnameControlClass(true, "volume", "Volume", "###################################################################,0.####################"));
                list.Add(new FieldnameControlClass(true, "aux1", "Turnover", "###################################################################,0.####################"));
                list.Add(new FieldnameControlClass(false,"aux2", "Unused", "0"));
                list.Add(new FieldnameControlClass(false,"aux3", "Unused", "0"));
            }
            else if (symbolDatabase.Db == Database.IndicesGlobal)
            {
                // Global indices label open interest on aux2 as a third field, on top of volume
                // and turnover.
                list.Add(new FieldnameControlClass(true, "volume", "Volume", "###################################################################,0.####################"));
                list.Add(new FieldnameControlClass(true, "aux1", "Turnover", "###################################################################,0.####################"));
                list.Add(new FieldnameControlClass(true, "aux2", "Open Interest", "###################################################################,0.####################"));
                list.Add(new FieldnameControlClass(false,"aux3", "Unused", "0"));
            }
            else if (symbolDatabase.Db == Database.FuturesCS)
            {
                // FuturesCS uses the same layout as the non-US stock databases.
                list.Add(new FieldnameControlClass(true, "volume", "Volume", "###################################################################,0.####################"));
                list.Add(new FieldnameControlClass(true, "aux1", "Turnover", "###################################################################,0.####################"));
                list.Add(new FieldnameControlClass(false, "aux2", "Unused", "0"));
                list.Add(new FieldnameControlClass(false, "aux3", "Unused", "0"));
            }
            else if (symbolDatabase.Db == Database.ETF)
            {
                // For ETFs the layout depends on the asset's type record, not on the database
                // alone. When that record exists and its Subtype1 is 14, only volume is labelled.
                // A missing record falls to the else branch, where all four fields are Unused.
                var assetType = GetAssetTypeCollection(assetId);
                if (assetType != null && assetType.Subtype1 == 14)
                {
                    list.Add(new FieldnameControlClass(true,  "volume", "Volume", "###################################################################,0.####################"));
                    list.Add(new FieldnameControlClass(false, "aux1", "Unused", "0"));
                    list.Add(new FieldnameControlClass(false, "aux2", "Unused", "0"));
                    list.Add(new FieldnameControlClass(false, "aux3", "Unused", "0"));
                }
                else
                {
                    // Unlike the other Unused entries, this volume slot keeps the full numeric
                    // format while still being marked false and Unused.
                    list.Add(new FieldnameControlClass(false, "volume", "Unused", "###################################################################,0.####################"));
                    list.Add(new FieldnameControlClass(false, "aux1", "Unused", "0"));
                    list.Add(new FieldnameControlClass(false, "aux2", "Unused", "0"));
                    list.Add(new FieldnameControlClass(false, "aux3", "Unused", "0"));
                }
            }
            else
            {
                // Any database not matched above gets all four fields labelled: volume, turnover,
                // unadjusted close and dividend.
                list.Add(new FieldnameControlClass(true, "volume", "Volume", "###################################################################,0.####################"));
                list.Add(new FieldnameControlClass(true,  "aux1", "Turnover", "###################################################################,0.####################"));
                list.Add(new FieldnameControlClass(true,  "aux2", "Unadjusted Close", "###################################################################,0.####################"));
                list.Add(new FieldnameControlClass(true,  "aux3", "Dividend", "###################################################################,0.####################"));
            }

            return(OperationResult.Success, list);
        }

        /// <summary>
        /// Maps the symbol to an asset id and reuses the id overload. Either the symbol lookup or
        /// the database lookup can therefore produce AccessDenied with a null list.
        /// </summary>
        public static (OperationResult, FieldnameDescriptionList) FieldnameDescriptions(string symbol)
        {
            var asset = GetAssetIdAndDatabase(symbol);
            if (asset == null) return (OperationResult.AccessDenied, null);

            return FieldnameDescriptions(asset.assetId);
        }

        // Creates a controller specific for an asset e.g. vertical price/fractional
        public static PriceDisplayController GetPriceController(int assetId, bool showAsFrac = false)
        {
            // The controller is returned with its starting values unless futures formatting info
            // is found. Non-futures assets and failed lookups therefore get an unfilled controller
            // rather than an error.
            PriceDisplayController c = new PriceDisplayController();
            if (GetFuturesPriceFormattingInfo(assetId, out c.FractionDisplayedID, out c.TickSize))
            {
                // Fractional display can only be switched on when the market's fraction display id
                // is non-zero. Otherwise ShowAsFractional keeps the new controller's value,
                // whatever showAsFrac says.
                if (c.FractionDisplayedID != 0)
                {
                    c.ShowAsFractional = showAsFrac;
                }
                // The sign of the display id is dropped to get the base. A base of 8 pairs with
                // divisor 10, and every other base with 100.
                c.FractionalBase = Math.Abs(c.FractionDisplayedID);
                c.Divisor = c.FractionalBase == 8 ? 10 : 100;
                // Reads the scale of the tick size as a decimal. Element 3 of decimal.GetBits
                // holds the flags word, and its byte 2 is the power of ten the integer part is
                // divided by. A tick of 0.25 gives 2 decimal places, and 0.03125 gives 5.
                c.DecimalPlaces = BitConverter.GetBytes(decimal.GetBits((decimal)c.TickSize)[3])[2];
                // Ticks per whole unit, rounded to the nearest integer: 0.25 gives 4, 0.03125
                // gives 32 and 0.0078125 gives 128.
                c.ConversionFactor = System.Convert.ToInt32(1.0 / c.TickSize);
                // The count of fractional digits follows the ticks per unit. Quarters need one
                // digit, 32nds two, and 64ths to 256ths three. Any other count, such as 8 or 100,
                // falls to four.
                switch (c.ConversionFactor)
                {
                    case 4: c.FractionalPlaces = 1; break;
                    case 32: c.FractionalPlaces = 2; break;
                    case 64:
                    case 128:
                    case 256: c.FractionalPlaces = 3; break;
                    default: c.FractionalPlaces = 4; break;
                }
            }
            return c;
        }

        // Futures only - entities are obvious
        private static bool GetFuturesPriceFormattingInfo(int assetId, out int fractiondisplayid, out double ticksize)
        {
            // Fetches fraction display id and tick size for CFD or FuturesEOD assets only, by
            // joining futuresmarket, issuerfuturesdetail and asset on that database's core
            // connection. The outputs start at 0 and 0.0. The method returns true only after a row
            // has been read; an unresolved asset, another database, no DBBase, no row or any
            // exception gives false. If several rows match, only the first is used.
            fractiondisplayid = 0;
            ticksize = 0.0;
            bool rc = false;
            SymbolDatabase symbolDatabase = GetSymbolAndDatabase(assetId);
            if (symbolDatabase == null)
            {
                return false;
            }
            Database dbAsset = symbolDatabase.Db;
            if ((dbAsset != Database.CFD) && (dbAsset != Database.FuturesEOD))
            {
                return false;
            }
            DBBase dbb = GetDBBaseFor(dbAsset);
            if (dbb != null)
            {
                SQLiteDataReader rdr = null;
                try
                {
                    // assetId is an int, so only digits are placed inside the quoted literal of
                    // the WHERE clause.
                    rdr = new SQLiteCommand(String.Format("SELECT fractiondisplayid,ticksize FROM futuresmarket fm " +
                                                                "JOIN issuerfuturesdetail ifd ON fm.futuresmarketid = ifd.futuresmarketid " +
                                                                "JOIN asset a ON a.issuerid = ifd.issuerid " +
                                                                "WHERE a.assetId = '{0}'", assetId), dbb.GetCoreCon).ExecuteReader();
                    if (rdr.Read())
                    {
                        fractiondisplayid = rdr.GetInt32(0);
                        ticksize = rdr.GetDouble(1);
                        rc = true;
                    }
                    rdr.Close();
                }
                catch
                {
                    rc = false;
                }
                finally
                {
                    // Closing again in finally releases the reader when Read or a getter throws
                    // before the Close inside the try.
                    rdr?.Close();
                }
                return rc;
            }
            return false;
        }

        /// <summary>
        /// Records this application's folder and version in applicationpaths of the integrations
        /// database. It returns at once when that file is absent and swallows any exception. INSERT
        /// OR IGNORE skips the insert when it would break a table constraint. The UPDATE runs in
        /// either case, so an existing row still gets lastfound, installed and pluginversion
        /// refreshed.
        /// </summary>
        public static void StoreAppFolder(string appname)
        {
            SQLiteConnection ndudb = null;
            try
            {
                Process myprocess = Process.GetCurrentProcess();
                // Directory of the running executable without a trailing platform separator.
                string appPath = System.IO.Path.GetDirectoryName(myprocess.MainModule.FileName).TrimEnd(System.IO.Path.DirectorySeparatorChar);
                string ndupath = globalNgdbPath + "ndu_integrations.ngdb";
                string ndu_cs = @"Data Source=" + ndupath + ";version=3";
                if (!File.Exists(ndupath)) // Won't exist if alvolix trial is never populated
                {
                    return;
                }
                ndudb = new SQLiteConnection(ndu_cs);
                ndudb.Open();
                if (ndudb != null)
                {
                    Assembly assem = Assembly.GetEntryAssembly();
                    // When GetEntryAssembly returns null, nothing is written, though the
                    // connection is still opened and closed.
                    if (assem != null)
                    {
                        Version myversion = assem.GetName().Version;
                        // this is a backup in case its not currently registered by startup
                        SQLiteCommand insertCmd = new SQLiteCommand("INSERT OR IGNORE INTO applicationpaths (applicationname, applicationpath, installed, pluginversion, statusmsg) " +
                            "VALUES(@appname, @apppath, 1, @version, '') ", ndudb);
                        insertCmd.Parameters.AddWithValue("@appname", appname);
                        // Both slash kinds are trimmed, and the update binds the same trimmed
                        // value, so its WHERE clause matches the row the insert would create.
                        insertCmd.Parameters.AddWithValue("@apppath", appPath.TrimEnd(new[] { '\\', '/' }));
                        insertCmd.Parameters.AddWithValue("@version", myversion.ToString());
                        insertCmd.ExecuteNonQuery();
                        // lastfound goes into the SQL text as an OLE Automation day count with the
                        // time of day as its fraction. The invariant culture keeps the decimal
                        // separator a point whatever the machine's locale.
                        SQLiteCommand updateCmd = new SQLiteCommand(" UPDATE applicationpaths SET" +
                            " lastfound=" + DateTime.Now.ToOADate().ToString(CultureInfo.InvariantCulture) +
                            ", installed=1, pluginversion=@version " +
                             " WHERE applicationname=@appname AND applicationpath = @apppath;", ndudb);
                        updateCmd.Parameters.AddWithValue("@version", myversion.ToString());
                        updateCmd.Parameters.AddWithValue("@appname", appname);
                        updateCmd.Parameters.AddWithValue("@apppath", appPath.TrimEnd(new[] { '\\', '/' }));
                        updateCmd.ExecuteNonQuery();
                    }
                    ndudb.Close();
                }
            }
            catch
            {
            }
            finally
            {
                // Ensures the connection is closed on the exception path too; the normal path has
                // already closed it.
                ndudb?.Close();
            }
        }
        /// <summary>
        /// Keeps a per-key run counter in table u2 of the integrations database. The table is
        /// created on first use, and the method does nothing if the file is absent. The insert adds
        /// a row with i = 0 only when the pair is new, then the update adds 1 and stamps d with the
        /// current OLE Automation time. The first call for a key therefore leaves i at 1, and each
        /// later call adds one. Any exception is swallowed.
        /// </summary>
        private static void LU()
        {
            SQLiteConnection ndudb = null;
            try
            {
                string exefilename = Process.GetCurrentProcess().MainModule.FileName;
                // Unlike StoreAppFolder, this keeps the full executable path including the file
                // name, lowercased, so the key differs per executable and ignores path case.
                string appPath = System.IO.Path.GetFullPath(exefilename).TrimEnd(System.IO.Path.DirectorySeparatorChar).ToLower();
                string exename = System.IO.Path.GetFileName(exefilename).ToLower();

                string ndupath = globalNgdbPath + "ndu_integrations.ngdb";
                // we can count how many times itself and plugins are run in a given session to differentiate plugin reference count
                string ndu_cs = @"Data Source=" + ndupath + ";version=3";
                if (!File.Exists(ndupath)) // Won't exist if alvolix trial is never populated
                {
                    return;
                }
                ndudb = new SQLiteConnection(ndu_cs);
                ndudb.Open();
                if (ndudb != null)
                {
                    double time = DateTime.Now.ToOADate();
                    // PRIMARY KEY (e,p) is what makes INSERT OR IGNORE skip an existing pair, so
                    // each pair keeps a single counter row.
                    new SQLiteCommand("CREATE TABLE IF NOT EXISTS u2(e TEXT, p TEXT, f TEXT,i INTEGER,d REAL,PRIMARY KEY (e,p) )", ndudb).ExecuteNonQuery();
                    SQLiteCommand insertCmd = new SQLiteCommand("INSERT OR IGNORE INTO " +
                        "u2 (e,p,i,d,f) " +
                        "VALUES(@e, @p, 0, @d,'.NET') ", ndudb);
                    insertCmd.Parameters.AddWithValue("@e", NgUtils.EnDeCode("exename"));
                    // The same encoded values are bound to the insert and to the update's WHERE,
                    // so the update always finds the row the insert created or kept.
                    insertCmd.Parameters.AddWithValue("@p", NgUtils.EnDeCode(appPath));
                    insertCmd.Parameters.AddWithValue("@d", time.ToString(CultureInfo.InvariantCulture));
                    insertCmd.ExecuteNonQuery();
                    SQLiteCommand updateCmd = new SQLiteCommand("UPDATE u2 " +
                        "SET i=i+1,d=@d,f='.NET' " +
                        "WHERE e=@e and p= @p", ndudb);
                    updateCmd.Parameters.AddWithValue("@d", time.ToString(CultureInfo.InvariantCulture));
                    updateCmd.Parameters.AddWithValue("@e", NgUtils.EnDeCode("exename"));
                    updateCmd.Parameters.AddWithValue("@p", NgUtils.EnDeCode(appPath));
                    updateCmd.ExecuteNonQuery();
                    ndudb.Close();
                }
            }
            catch
            {
            }
            finally
            {
                ndudb?.Close();
            }
        }
        /// <summary>
        /// Returns AccessDenied with DateTime.MinValue when the asset or its DBBase cannot be
        /// found; otherwise the database's own answer is passed through.
        /// </summary>
        public static (OperationResult, DateTime) GetLastPriceUpdateTime(int assetId)
        {
            SymbolDatabase symbolDatabase = GetSymbolAndDatabase(assetId);
            if (symbolDatabase == null)
            {
                return (OperationResult.AccessDenied, DateTime.MinValue);
            }
            DBBase db = GetDBBaseFor(symbolDatabase.Db);
            if (db == null)
            {
                return (OperationResult.AccessDenied, DateTime.MinValue);
            }
            return db.GetPriceLastUpdated(assetId);
        }

        /// <summary>
        /// Latest last-write time among every database in dbList. For each database it checks three
        /// files named from the enum value; Database.CFD, for example, gives CFD.price.data.cobra,
        /// CFD.dilutions.data.cobra and core_CFD.ngdb. Missing files are skipped, so the result is
        /// DateTime.MinValue when none exist. File.GetLastWriteTime reports local time.
        /// </summary>
        public static DateTime LastDatabaseUpdateTime
        {
            get
            {
                DateTime rtn = DateTime.MinValue;
                foreach (KeyValuePair<Database, DBBase> kvp in dbList)
                {
                    {
                        string fname;
                        DateTime f;
                        fname = Path.Combine(globalNgdbPath, kvp.Key.ToString() + ".price.data.cobra");
                        f = DateTime.MinValue;
                        if (File.Exists(fname))
                        {
                            f = File.GetLastWriteTime(fname);
                            if (f > rtn) rtn = f;
                        }
                        fname = Path.Combine(globalNgdbPath, kvp.Key.ToString() + ".dilutions.data.cobra");
                        if (File.Exists(fname))
                        {
                            f = File.GetLastWriteTime(fname);
                            if (f > rtn) rtn = f;
                        }
                        fname = Path.Combine(globalNgdbPath, "core_" + kvp.Key.ToString() + ".ngdb");
                        if (File.Exists(fname))
                        {
                            f = File.GetLastWriteTime(fname);
                            if (f > rtn) rtn = f;
                        }
                    }
                }
                return rtn;
            }
        }

        /// <summary>
        /// Accepts either a file-stem name or any name GetDatabaseFromName understands. If a price
        /// file exists for the name as given, that name is used directly. Otherwise it is turned
        /// into a Database, and three values are redirected to other databases' files. For example,
        /// "FuturesCFD" with no FuturesCFD.price.data.cobra reads the CFDEOD files. A name that
        /// maps to Unknown returns DateTime.MinValue.
        /// </summary>
        public static DateTime GetLastDatabaseUpdateTime(string database)
        {
            // Try direct find the database - will handle anything with .price and .dilutions
            if (!File.Exists(Path.Combine(globalNgdbPath, database + ".price.data.cobra")))
            {
                Database db = GetDatabaseFromName(database);
                if (db == Database.FuturesAgSpot)
                {
                    db = Database.SpotEOD;
                }
                if (db == Database.FuturesCFD)
                {
                    db = Database.CFDEOD;
                }
                if (db == Database.FutureIndicesEOD)
                {
                    db = Database.IndicesEOD;
                }
                if (db == Database.Unknown)
                {
                    return DateTime.MinValue;
                }
                else
                {
                    database = db.ToString();
                }
            }

            // Same three-file maximum as LastDatabaseUpdateTime, for a single database. A name
            // that resolves but whose files are all missing still gives DateTime.MinValue.
            DateTime rtn = DateTime.MinValue;
            {
                string fname;
                DateTime f;
                fname = Path.Combine(globalNgdbPath, database + ".price.data.cobra");
                f = DateTime.MinValue;
                if (File.Exists(fname))
                {
                    f = File.GetLastWriteTime(fname);
                    if (f > rtn) rtn = f;
                }
                fname = Path.Combine(globalNgdbPath, database + ".dilutions.data.cobra");
                if (File.Exists(fname))
                {
                    f = File.GetLastWriteTime(fname);
                    if (f > rtn) rtn = f;
                }
                fname = Path.Combine(globalNgdbPath, "core_" + database + ".ngdb");
                if (File.Exists(fname))
                {
                    f = File.GetLastWriteTime(fname);
                    if (f > rtn) rtn = f;
                }
            }
            return rtn;
        }

        // getting the last updated time for a specific symbol - searching across price, dilutions and core
        public static DateTime GetLastPriceUpdateTime(string symbol)
        {
            // The time comes from the whole database's files, not from data for this symbol, so
            // every symbol in one database gets the same value. An unknown symbol returns
            // DateTime.MinValue.
            DateTime rtn = DateTime.MinValue;
            if (symbolToassetIdDatabase.ContainsKey(symbol))
            {
                Database db = symbolToassetIdDatabase[symbol].Db;
                {
                    string fname;
                    DateTime f;
                    fname = Path.Combine(globalNgdbPath, db.ToString() + ".price.data.cobra");
                    f = DateTime.MinValue;
                    if (File.Exists(fname))
                    {
                        f = File.GetLastWriteTime(fname);
                        if (f > rtn) rtn = f;
                    }
                    fname = Path.Combine(globalNgdbPath, db.ToString() + ".dilutions.data.cobra");
                    if (File.Exists(fname))
                    {
                        f = File.GetLastWriteTime(fname);
                        if (f > rtn) rtn = f;
                    }
                    fname = Path.Combine(globalNgdbPath, "core_" + db.ToString() + ".ngdb");
                    if (File.Exists(fname))
                    {
                        f = File.GetLastWriteTime(fname);
                        if (f > rtn) rtn = f;
                    }
                }
            }
            return rtn;
        }

        /// <summary>
        /// Follows the same pattern as GetLastPriceUpdateTime(string), but over the dilutions and
        /// core files without the price file.
        /// </summary>
        [Obsolete("Use GetLastPriceUpdateTime instead.  This function will be removed 2020-03-31 ")]
        public static DateTime GetLastDilutionTime(string symbol)
        {
            DateTime rtn = DateTime.MinValue;
            if (symbolToassetIdDatabase.ContainsKey(symbol))
            {
                Database db = symbolToassetIdDatabase[symbol].Db;
                {
                    string fname;
                    DateTime f;
                    fname = Path.Combine(globalNgdbPath, db.ToString() + ".dilutions.data.cobra");
                    f = DateTime.MinValue;
                    if (File.Exists(fname))
                    {
                        f = File.GetLastWriteTime(fname);
                        if (f > rtn) rtn = f;
                    }
                    fname = Path.Combine(globalNgdbPath, db.ToString() + ".dilutions.data.cobra");
                    if (File.Exists(fname))
                    {
                        f = File.GetLastWriteTime(fname);
                        if (f > rtn) rtn = f;
                    }
                    fname = Path.Combine(globalNgdbPath, "core_" + db.ToString() + ".ngdb");
                    if (File.Exists(fname))
                    {
                        f = File.GetLastWriteTime(fname);
                        if (f > rtn) rtn = f;
                    }
                }
            }
            return rtn;
        }

        /// <summary>
        /// Takes the latest of the ich, price and core files of the symbol's database, with
        /// DateTime.MinValue for an unknown symbol or when no file exists.
        /// </summary>
        [Obsolete("This function will be removed 2020-03-31")]
        public static DateTime GetLastICHTime(string symbol)
        {
            DateTime rtn = DateTime.MinValue;
            if (symbolToassetIdDatabase.ContainsKey(symbol))
            {
                Database db = symbolToassetIdDatabase[symbol].Db;
                {
                    string fname;
                    DateTime f;
                    fname = Path.Combine(globalNgdbPath, db.ToString() + ".ich.data.cobra");
                    f = DateTime.MinValue;
                    if (File.Exists(fname))
                    {
                        f = File.GetLastWriteTime(fname);
                        if (f > rtn) rtn = f;
                    }
                    fname = Path.Combine(globalNgdbPath, db.ToString() + ".price.data.cobra");
                    if (File.Exists(fname))
                    {
                        f = File.GetLastWriteTime(fname);
                        if (f > rtn) rtn = f;
                    }
                    fname = Path.Combine(globalNgdbPath, "core_" + db.ToString() + ".ngdb");
                    if (File.Exists(fname))
                    {
                        f = File.GetLastWriteTime(fname);
                        if (f > rtn) rtn = f;
                    }
                }
            }
            return rtn;
        }

        //------ Returns recordset in the padding style requested
        // new version passes in Symbol
        public static (OperationResult, List<RecOHLC> records) GetData(string symbol,
            DateTime fromDate = default(DateTime), DateTime toDate = default(DateTime),
            PaddingType paddingSetting = PaddingType.PaddingNone,
            AdjustmentType stockPriceVolumeAdjustmentSetting = AdjustmentType.UnadjustedPriceAndVolume,
            int limit = -1, string interval = "D", bool showIncompleteBar = true, bool forceZeroVolumeOnSuspendedBars = false)
        {
            // Lazy start: the first call made while the API is not yet available runs InitAPI. If
            // that fails, the caller gets EllaRelInitFailed and a null list instead of data. By
            // default the range is open-ended, unpadded, unadjusted and daily.
            if (!_ellaRelAPIavailable)
            {
                if (!InitAPI()) { return (OperationResult.EllaRelInitFailed, null); }
            }
            return GetDataWorker(symbol, fromDate, toDate, paddingSetting, stockPriceVolumeAdjustmentSetting, limit, interval, showIncompleteBar, forceZeroVolumeOnSuspendedBars);
        }

        // original version passes in AssetId
        public static (OperationResult, List<RecOHLC> records) GetData(int assetId,
            DateTime fromDate = default(DateTime), DateTime toDate = default(DateTime),
            PaddingType paddingSetting = PaddingType.PaddingNone,
            AdjustmentType stockPriceVolumeAdjustmentSetting = AdjustmentType.UnadjustedPriceAndVolume,
            int limit = -1, string interval = "D", bool showIncompleteBar = true, bool forceZeroVolumeOnSuspendedBars = false)
        {
            // Same lazy initialisation as the symbol overload, then goes straight to the asset-id
            // worker, skipping symbol lookup.
            if (!_ellaRelAPIavailable)
            {
                if (!InitAPI()) { return (OperationResult.EllaRelInitFailed, null); }
            }
            return GetDataWorker(assetId, fromDate, toDate, paddingSetting, stockPriceVolumeAdjustmentSetting, limit, interval, showIncompleteBar, forceZeroVolumeOnSuspendedBars);
        }

        // symbol version without suspended bar volume option
        public static (OperationResult, List<RecOHLC> records) GetData(string symbol,
            DateTime fromDate, DateTime toDate,
            PaddingType paddingSetting,
            AdjustmentType stockPriceVolumeAdjustmentSetting,
            int limit, string interval, bool showIncompleteBar)
        {
            // Eight-argument form for callers that do not pass the suspended-bar option; it passes
            // false, matching the default of the longer overload.
            if (!_ellaRelAPIavailable)
            {
                if (!InitAPI()) { return (OperationResult.EllaRelInitFailed, null); }
            }
            return GetDataWorker(symbol, fromDate, toDate, paddingSetting, stockPriceVolumeAdjustmentSetting, limit, interval, showIncompleteBar,false);
        }

        // original version passes in AssetId
        public static (OperationResult, List<RecOHLC> records) GetData(int assetId,
            DateTime fromDate, DateTime toDate,
            PaddingType paddingSetting,
            AdjustmentType stockPriceVolumeAdjustmentSetting,
            int limit, string interval, bool showIncompleteBar)
        {
            // Eight-argument asset-id form; like the symbol variant, it always passes false for
            // forcing zero volume on suspended bars.
            if (!_ellaRelAPIavailable)
            {
                if (!InitAPI()) { return (OperationResult.EllaRelInitFailed, null); }
            }
            return GetDataWorker(assetId, fromDate, toDate, paddingSetting, stockPriceVolumeAdjustmentSetting, limit, interval, showIncompleteBar,false);
        }

        // worker symbol
        private static (OperationResult, List<RecOHLC> records) GetDataWorker(string symbol,
            DateTime fromDate = default(DateTime), DateTime toDate = default(DateTime),
            PaddingType paddingSetting = PaddingType.PaddingNone,
            AdjustmentType stockPriceVolumeAdjustmentSetting = AdjustmentType.UnadjustedPriceAndVolume,
            int limit = -1, string interval = "D", bool showIncompleteBar = true, bool forceZeroVolumeOnSuspendedBars = false)
        {
            // Resolves the symbol first so that an unknown or inaccessible symbol gets an
            // AccessDenied whose ErrorMessage names the symbol. A resolved symbol then follows the
            // same path as a direct asset-id call.
            assetIdDatabase asset = GetAssetIdAndDatabase(symbol);
            if (asset == null)
            {
                // Make the accessdenied more informative
                OperationResult rc = OperationResult.AccessDenied;
                rc.ErrorMessage = "Unable to access " + symbol + " - perhaps the security does not exist, has changed symbol, has delisted, or your current subscription does not provide access to it";
                return (rc, null);
            }
            return GetDataWorker(asset.assetId, fromDate, toDate, paddingSetting, stockPriceVolumeAdjustmentSetting, limit, interval, showIncompleteBar, forceZeroVolumeOnSuspendedBars);
        }

        /// <summary>
        /// Shared path for every GetData overload. It resolves the asset's DBBase, records usage,
        /// clamps the end date, then dispatches on interval to the matching DBBase query. The
        /// stopwatch covers only calls that get past both AccessDenied checks, so failed lookups
        /// add nothing to statsCalls or statsTimes.
        /// </summary>
        private static (OperationResult, List<RecOHLC> records) GetDataWorker(int assetId,
            DateTime fromDate = default(DateTime), DateTime toDate = default(DateTime),
            PaddingType paddingSetting = PaddingType.PaddingNone,
            AdjustmentType stockPriceVolumeAdjustmentSetting = AdjustmentType.UnadjustedPriceAndVolume,
            int limit = -1, string interval = "D", bool showIncompleteBar = true, bool forceZeroVolumeOnSuspendedBars = false)
        {

            OperationResult result;
            List<RecOHLC> recs = new List<RecOHLC>();

            Stopwatch sw = new Stopwatch();
            sw.Start();

            SymbolDatabase symbolDatabase = GetSymbolAndDatabase(assetId);
            if (symbolDatabase == null)
            {
                result = OperationResult.AccessDenied;
                return (result, null);
            }

            DBBase db = GetDBBaseFor(symbolDatabase.Db);

            if (db == null)
            {
                result = OperationResult.AccessDenied;
                return (result, null);
            }

            // stats recording
            if (!_apiAssetIdUsage.ContainsKey(assetId))
            {
                // The usage entry is created before the lock and checked again inside it. When two
                // first calls race, the second one therefore does not replace an entry the first
                // has already stored.
                ApiUsage usage = new ApiUsage();
                lock (_apiUsageLock)
                {
                    if (!_apiAssetIdUsage.ContainsKey(assetId))
                        _apiAssetIdUsage[assetId] = usage;
                }
            }
            // Per-application counts are kept only when logAppUsage is set, keyed by _usageApp.
            if (logAppUsage)
            {
                if (!_apiAppUsage.ContainsKey(_usageApp))
                {
                    ApiUsage usage = new ApiUsage();
                    lock (_apiUsageLock)
                    {
                        if (!_apiAppUsage.ContainsKey(_usageApp))
                            _apiAppUsage[_usageApp] = usage;
                    }
                }
            }

            ApiUsage thisUsage;
            lock (_apiUsageLock)
            {
                thisUsage = _apiAssetIdUsage[assetId];
            }

            if (DateTime.UtcNow > thisUsage.ThisSessionCutoff)
            {
                lock (_apiUsageLock)
                {
                }
            }
            // Both counters are incremented inside the lock, so concurrent calls are not lost. The
            // entry for assetId exists by now because of the registration step above.
            lock (_apiUsageLock)
            {
                _apiAssetIdUsage[assetId].AccessesThisSession++;
                if (logAppUsage)
                {
                    _apiAppUsage[_usageApp].AccessesThisSession++;
                }
            }

            // A default toDate means no upper bound. It is then lowered to the asset's last quoted
            // date, so asking past the end yields the same range as asking up to that date. The
            // result of that lookup is replaced by the query's result below.
            if (toDate == default(DateTime)) toDate = DateTime.MaxValue;
            (result, DateTime lastdatetime) = GetLastQuotedDate(assetId); if (lastdatetime < toDate) toDate = lastdatetime;
            // Y, Q, M and W pick yearly, quarterly, monthly and weekly queries. D and any other
            // string, including lowercase letters, fall to the daily query.
            switch (interval)
            {
                case "Y":
                    (result, recs) = db.GetDataY(assetId, fromDate, toDate, paddingSetting, stockPriceVolumeAdjustmentSetting, limit, showIncompleteBar, forceZeroVolumeOnSuspendedBars);
                    break;
                case "Q":
                    (result, recs) = db.GetDataQ(assetId, fromDate, toDate, paddingSetting, stockPriceVolumeAdjustmentSetting, limit, showIncompleteBar, forceZeroVolumeOnSuspendedBars);
                    break;
                case "M":
                    (result, recs) = db.GetDataM(assetId, fromDate, toDate, paddingSetting, stockPriceVolumeAdjustmentSetting, limit, showIncompleteBar, forceZeroVolumeOnSuspendedBars);
                    break;
                case "W":
                    (result, recs) = db.GetDataW(assetId, fromDate, toDate, paddingSetting, stockPriceVolumeAdjustmentSetting, limit, showIncompleteBar, forceZeroVolumeOnSuspendedBars);
                    break;
                case "D":
                default:
                    (result, recs) = db.GetData(assetId, fromDate, toDate, paddingSetting, stockPriceVolumeAdjustmentSetting, limit, showIncompleteBar, forceZeroVolumeOnSuspendedBars);
                    break;
            }

            sw.Stop();
            // On the first recorded call, AddOrUpdate stores 1 and the elapsed milliseconds. Later
            // calls add to both, so average time per call is statsTimes divided by statsCalls.
            statsCalls.AddOrUpdate("GetData", 1, (k, v) => v + 1);
            statsTimes.AddOrUpdate("GetData", sw.ElapsedMilliseconds, (k, v) => v + sw.ElapsedMilliseconds);

            return (result, recs);
        }



        /// <summary>
        /// Uses the same lazy initialisation as GetData, but reports failure as a count of -1 with
        /// EllaRelInitFailed. It takes no adjustment or interval, since only the number of records
        /// for the range and padding is wanted.
        /// </summary>
        public static (OperationResult, int recordCount) GetRecordCount(int assetId,
            DateTime fromDate = default(DateTime), DateTime toDate = default(DateTime),
            PaddingType paddingSetting = PaddingType.PaddingNone,
            bool showIncompleteBar = true)
        {
            if (!_ellaRelAPIavailable)
            {
                if (!InitAPI()) { return (OperationResult.EllaRelInitFailed, -1); }
            }

            return GetRecordCountWorker(assetId, fromDate, toDate, paddingSetting, showIncompleteBar);
        }
    }
}
