using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Nis.Tools;
using Alvolix.Utils;
using System.Windows.Forms;
using System.Threading;

namespace EllaRel.DataAccess
{
    public static partial class Api
    {
        /// <summary>
        /// mpa all assetIds to their corresponding assetSymbol and name mappings
        /// </summary>
        /// <param name="ngdbPath"></param>
        private static void LoadAssetMapping(string ngdbPath)
        {
            // Every map below is cleared and refilled under codeMapLock. Readers that take the
            // same lock never see a half-built mapping.
            lock (codeMapLock)
            {
                bool error = false;

                try
                {
                    var dbfilename = ngdbPath + @"codemap.cobra";
                    //read all into lists as codemap is relatively small to hold in memory
                    DateTime codeMapTime = DateTime.MinValue;

                    // get a lock on the codemap
                    if (!getASharedLockOnCodemap())
                    {
                        // This returns while codeMapLock is still held, before the maps are
                        // cleared, so they keep what they hold. The shared codemap lock was never
                        // taken, so it is not released here either.
                        string lockMessage = "Could not obtain a read lock on codemap during database init";
                        AppendToAPILog(lockMessage, true);
                        OnError?.Invoke(lockMessage);
                        return;
                    }

                    //clear the structure
                    symbolToassetIdDatabase.Clear();
                    // All six maps and vdb are cleared before the file is read. If the file is
                    // missing, the maps stay empty rather than keeping the old contents, and every
                    // lookup then fails with AccessDenied.
                    assetIdToSymbolDatabase.Clear();
                    symbolassetId.Clear();
                    assetIdSymbol.Clear();
                    assetIdToSecurityName.Clear();
                    assetIdToSecurityNameShort.Clear();
                    vdb.Clear();

                    // check the fle exists, just in case
                    if (File.Exists(dbfilename))
                    {
                        //get the cmp time
                        codeMapTime = File.GetLastWriteTime(dbfilename);

                        //load it all in
                        byte[] buff;
                        using (FileStream fs = new FileStream(dbfilename, FileMode.Open, FileAccess.Read, FileShare.Read, 65536, FileOptions.SequentialScan))
                        {
                            // The length is cast to int, so this single read assumes the file fits
                            // in one array. The bytes are then parsed from memory, so the file
                            // handle is held only for this copy.
                            int len = (int)fs.Length;
                            buff = new byte[len];
                            fs.Read(buff, 0, len);
                        }

                        using (MemoryStream ms = new MemoryStream(buff))
                        {
                            using (BinaryReader br = new BinaryReader(ms, Encoding.ASCII))
                            {
                                // The loop runs until the stream position reaches this length. A
                                // truncated last record makes ReadUInt16, ReadChars or ReadInt32
                                // throw, which the outer catch turns into a delete of the file.
                                long fileLen = br.BaseStream.Length;

                                // skip hash
                                br.ReadUInt32();

                                //read in the records in codemap
                                while (br.BaseStream.Position < fileLen)
                                {
                                    // Each codemap record is: UInt16 length and ASCII symbol,
                                    // Int32 assetId, Int64 last-updated, then three UInt16-length
                                    // ASCII strings (client db, full name, short name). The read
                                    // order must match this layout exactly, or every later record
                                    // is misread.
                                    ushort len = br.ReadUInt16();
                                    string symbol = new string(br.ReadChars(len));
                                    int assetId = br.ReadInt32();
                                    long lastUpdated = br.ReadInt64();
                                    len = br.ReadUInt16();
                                    string clientdb = new string(br.ReadChars(len));

                                    len = br.ReadUInt16();
                                    string securityname = new string(br.ReadChars(len));
                                    len = br.ReadUInt16();
                                    string securitynameshort = new string(br.ReadChars(len));

                                    // The stage counter records how far the inserts for this
                                    // record got, so the log line says which map insert threw.
                                    int stage = 1;
                                    // reverse lookup
                                    Database db = (Database)ushort.MaxValue;
                                    try
                                    {
                                        // If the client db name does not parse, the record keeps
                                        // the ushort.MaxValue sentinel. The check below then skips
                                        // it, so assets with an unknown database never enter any
                                        // map.
                                        db = DamienG.System.Enum<Database>.Parse(clientdb);
                                    }
                                    catch
                                    {
                                        string message = "Weird - clientdb " + clientdb + " not found in enum";
                                        AppendToAPILog(message, true);
                                        Console.WriteLine(message);
                                        db = (Database)ushort.MaxValue; // taken care of below by Database considered list
                                    }

                                    if (db != (Database)ushort.MaxValue)
                                    {
                                        try
                                        {
                                            assetIdDatabase iddb = new assetIdDatabase();
                                            iddb.assetId = assetId;
                                            iddb.Db = db;
                                            // The indexer assignments overwrite silently, so for a
                                            // duplicate symbol or assetId the last record in the
                                            // file wins. For a repeated symbol, the assetId-keyed
                                            // maps can still hold the earlier entry as well.
                                            symbolToassetIdDatabase[symbol] = iddb;

                                            stage = 2;
                                            var sdb = new SymbolDatabase();
                                            sdb.Symbol = symbol;
                                            sdb.Db = db;
                                            assetIdToSymbolDatabase[assetId] = sdb;

                                            stage = 3;
                                            assetIdSymbol[assetId] = symbol;

                                            stage = 4;
                                            symbolassetId[symbol] = assetId;

                                            stage = 5;
                                            assetIdToSecurityName[assetId] = securityname;

                                            stage = 6;
                                            assetIdToSecurityNameShort[assetId] = securitynameshort;

                                            // add DB to list if not already there
                                            if (!vdb.Contains(db.ToString()))
                                                vdb.Add(db.ToString());
                                        }
                                        catch
                                        {
                                            // A failure on one record is logged and the loop goes
                                            // on with the next record. Only exceptions outside
                                            // this block mark the whole file as corrupt.
                                            string message = "Exception on: " +
                                                " symbol:" + symbol + " clientdb:" + clientdb + " securityname:" + securityname +
                                                " securitynameshort:" + securitynameshort + " lastupdated: " + lastUpdated.ToString() +
                                                " stage:" + stage.ToString();
                                            AppendToAPILog(message, true);
                                            OnError?.Invoke(message);
                                        }
                                    }
                                }// while
                            } //br
                        } //ms
                        // The file's write time is kept only after a full parse. If the file is
                        // missing, codemaplastmodified keeps its previous value.
                        codemaplastmodified = codeMapTime;
                    } // if file exists
                    codemaplastcheck = System.DateTime.Now;
                }
                catch (Exception)
                {
                    // Any exception outside the per-record catch, such as a read past the end of
                    // the stream, flags the file as corrupt. This includes a failure in the enum
                    // parse block.
                    error = true;
                }

                try
                {
                    //release the lck
                    releaseCodemapSharedLock();
                }
                catch
                {
                    string message = "Could not release a read lock on codemap during database init";
                    AppendToAPILog(message, true);
                    OnError?.Invoke(message);
                }

                if (error)
                {
                    // delete the corrupt file so its rebuilt next time
                    try
                    {
                        string dbfilename = ngdbPath + @"codemap.cobra";
                        if (File.Exists(dbfilename))
                        {
                            // Deleting the file leaves the maps empty or partly filled until a
                            // rebuilt codemap is loaded.
                            File.Delete(dbfilename);
                        }
                    }
                    catch
                    {
                        string message = "Unable to delete a corrupt codemap.cobra";
                        AppendToAPILog(message, true);
                        OnError?.Invoke(message);
                    }
                }

            } // lock
        }  // LoadAssetMapping

        /// <returns>the list of whole numbered assetIds and SecurityList</returns>
        [Obsolete("Use GetassetIdSymbolDictionary instead")]
        public static Dictionary<int, string> GetAssetIdSymbolList()        
        {
            CheckAndRefreshAssetMapping(globalNgdbPath);
            lock (codeMapLock)
            {
                // This returns the live dictionary, not a copy. The lock covers only the return
                // itself, so callers that enumerate it can race with a reload that clears and
                // refills it.
                return assetIdSymbol;
            }
        }

        /// <returns>the list of whole numbered assetIds and SecurityList wrapped in a OperationResult code</returns>
        public static (OperationResult, Dictionary<int, string>) GetAssetIdSymbolDictionary()
        {
            CheckAndRefreshAssetMapping(globalNgdbPath);
            lock (codeMapLock)
            {
                // The result is always Success, even when the map is empty because the codemap was
                // missing or failed to load.
                return (OperationResult.Success, assetIdSymbol);
            }
        }


        /// <summary>
        /// DEPRECIATED - to be removed 2020-03-31
        /// </summary>
        /// <returns>the list of whole numbered assetIds and SecurityList</returns>
        [Obsolete("Use GetassetIdSymbolList instead")]
        public static Dictionary<int, string> GetassetIdCodeList()
        {
            return GetAssetIdSymbolList();
        }

        /// <summary> 
        /// Deprecated - use GetSymbol
        /// </summary>
        /// <param name="assetId"></param>
        /// <returns>the symbol of the asset</returns>
        [Obsolete("Use GetSymbol instead")]
        public static string GetSecurityTicker(int assetId)
        {
            CheckAndRefreshAssetMapping(globalNgdbPath);
            lock (codeMapLock)
            {
                return GetSymbol(assetId).Item2;
            }
        }

        /// <summary>
        /// Returns both the symbol and the Full securityName for an assetId 
        /// </summary>
        /// <param name="assetId"></param>
        /// <param name="symbol"></param>
        /// <param name="name"></param>
        /// <returns>true or false if retreived</returns>
        [Obsolete("Use OperationFesult variant instead")]
        public static bool GetSymbolAndName(int assetId, out string symbol, out string name)
        {
            CheckAndRefreshAssetMapping(globalNgdbPath);
            lock (codeMapLock)
            {
                // Both out values must be assigned on every path. The name is looked up
                // independently of the symbol, and only the symbol lookup decides the return
                // value.
                symbol = null;
                name = null;

                name = GetSecurityName(assetId).Item2;
                OperationResult result;
                (result, symbol) = GetSymbol(assetId);
                if (result.IsSuccess())
                {
                    return true;
                }
                else
                {
                    return false;
                }

            }
        }
        /// <summary>
        /// Returns both the symbol and the Full securityName for an assetId 
        /// </summary>
        /// <param name="assetId"></param>
        /// <returns>OperationResult, name and symbol</returns>
        public static (OperationResult, string name, string symbol) GetSymbolAndName(int assetId)
        {
            string symbol = null;
            string name = null;

            CheckAndRefreshAssetMapping(globalNgdbPath);
            lock (codeMapLock)
            {

                name = GetSecurityName(assetId).Item2;
                symbol = GetSymbol(assetId).Item2;
                // Success needs both the full name and the symbol. A missing entry in either map
                // reports AccessDenied while still returning whichever value was found.
                if (name != null && symbol != null)
                {
                    return (OperationResult.Success, name, symbol);
                }
                else
                {
                    return (OperationResult.AccessDenied, name, symbol);
                }
            }
        }

        /// <summary>
        /// Returns both the symbol and the Full securityName for an assetId 
        /// </summary>
        /// <param name="assetId"></param>
        /// <param name="symbol"></param>
        /// <param name="name"></param>
        /// <returns>true or false if retreived</returns>
        [Obsolete("Use OperationResult variant instead")]
        public static bool GetAbbrSymbolAndName(int assetId, out string symbol, out string name)
        {
            CheckAndRefreshAssetMapping(globalNgdbPath);
            lock (codeMapLock)
            {
                symbol = null;
                name = null;

                name = GetSecurityNameShort(assetId).Item2;
                OperationResult result;
                (result, symbol) = GetSymbol(assetId);
                return result.IsSuccess();
            }
        }

        /// <summary>
        /// Returns both the symbol and the abbreviated securityName for an assetId 
        /// </summary>
        /// <param name="assetId"></param>
        /// <returns>OperationResult, symbol and name</returns>
        public static (OperationResult, string symbol, string name) GetAbbrSymbolAndName(int assetId)
        {
            string symbol = null;
            string name = null;

            CheckAndRefreshAssetMapping(globalNgdbPath);
            lock (codeMapLock)
            {
                OperationResult nameResult;
                OperationResult symbolResult;
                (nameResult, name) = GetSecurityNameShort(assetId);
                (symbolResult, symbol) = GetSymbol(assetId);
                // Only the symbol lookup decides the result. A missing short name comes back as
                // null under a Success result.
                return (symbolResult, symbol, name);                
            }
        }


        /// <summary>
        /// Deprecated!!  and to be removed 2020-03-31
        /// </summary>
        /// <param name="assetId"></param>
        /// <param name="code"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        [Obsolete("Use GetSymbolAndName instead - this method will be removed 2020-03-31")]
        public static bool GetCodeAndName(int assetId, out string code, out string name)
        {
            return GetSymbolAndName(assetId, out code, out name);
        }

        /// <summary>
        /// Returns the assetID for given symbol
        /// </summary>
        /// <param name="symbol"></param>
        /// <returns></returns>
        public static (OperationResult, int) GetAssetId(string symbol)
        {
            int assetId = 0;
            CheckAndRefreshAssetMapping(globalNgdbPath);
            lock (codeMapLock)
            {
                if (symbolassetId.ContainsKey(symbol))
                {
                    assetId = symbolassetId[symbol];
                }
            }
            // An assetId of 0 or below is treated as not found, so a symbol mapped to 0 reports
            // AccessDenied.
            if (assetId > 0)
            {
                return (OperationResult.Success, assetId);
            }
            else
            {
                return (OperationResult.AccessDenied, 0);
            }

        }

        /// <summary>
        /// Returns the assetID for given symbol
        /// </summary>
        /// <param name="symbol"></param>
        /// <returns></returns>
        public static (OperationResult, int) GetAssetIdFromSymbol(string symbol)
        {
            int assetId = 0;
            CheckAndRefreshAssetMapping(globalNgdbPath);
            lock (codeMapLock)
            {
                if (symbolassetId.ContainsKey(symbol))
                {
                    return (OperationResult.Success, symbolassetId[symbol]);
                }
                else
                {
                    // If the exact match fails, a trailing ".AU" or ".CA" is retried in lowercase.
                    // Replace changes every occurrence in the symbol, not just the suffix. For
                    // example, "BHP.AU" becomes "BHP.au".
                    if (symbol.EndsWith(".AU"))
                    {
                        symbol = symbol.Replace(".AU", ".au");
                    }
                    else if (symbol.EndsWith(".CA"))
                    {
                        symbol = symbol.Replace(".CA", ".ca");
                    }
                }
                if (symbolassetId.ContainsKey(symbol))
                {
                    return (OperationResult.Success, symbolassetId[symbol]);
                }
            }
            // assetId is still 0 here, so a failed lookup always returns 0.
            return (OperationResult.AccessDenied, assetId);
        }

        /// <summary>
        /// Caller must lock first
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, int> GetCodeAssetIdDictionary()
        {
            CheckAndRefreshAssetMapping(globalNgdbPath);
            lock (codeMapLock)
            {
                // This returns the live dictionary. The lock covers only the return, so callers
                // that enumerate it must take codeMapLock themselves.
                return symbolassetId;
            }
        }

        /// <summary>
        /// Gets the assetIdToSymbolDatabase mapping dictionary
        /// </summary>
        private static Dictionary<int, SymbolDatabase> AssetIdToSymbolDatabase
        {
            get
            {
                CheckAndRefreshAssetMapping(globalNgdbPath);
                lock (codeMapLock)
                {
                    return assetIdToSymbolDatabase;
                }
            }
        }
        /// <summary>
        /// Gets the assetIdToCodeDatabase mapping dictionary
        /// </summary>
        [Obsolete("Please use assetIdToSymbolDatabase instead")]
        private static Dictionary<int, SymbolDatabase> AssetIdToCodeDatabase
        {
            get
            {
                // Unlike AssetIdToSymbolDatabase, this getter neither refreshes the mapping nor
                // takes the lock.
                return assetIdToSymbolDatabase;
            }
        }

        /// <summary>
        /// New symbol/database lookup
        /// </summary>
        /// <param name="symbol"></param>
        /// <returns></returns>
        internal static assetIdDatabase GetAssetIdAndDatabase(string symbol)
        {
            CheckAndRefreshAssetMapping(globalNgdbPath);
            lock (codeMapLock)
            {
                if (symbolToassetIdDatabase.ContainsKey(symbol))
                {
                    return symbolToassetIdDatabase[symbol];
                }
                else
                {
                    // This uses the same uppercase-to-lowercase ".AU" and ".CA" retry as
                    // GetAssetIdFromSymbol.
                    if (symbol.EndsWith(".AU"))
                    {
                        symbol = symbol.Replace(".AU", ".au");
                    }
                    else if (symbol.EndsWith(".CA"))
                    {
                        symbol = symbol.Replace(".CA", ".ca");
                    }
                }
                if (symbolToassetIdDatabase.ContainsKey(symbol))
                {
                    return symbolToassetIdDatabase[symbol];
                }
                // Null means the symbol is unknown under both the given and the lowercased suffix.
                // Callers in this file treat null as "no asset".
                return null;
            }

        }

        /// <summary>
        /// Helper function to get the symbol and database for given assetId
        /// </summary>
        /// <param name="assetId"></param>
        /// <returns></returns>
        private static SymbolDatabase GetSymbolAndDatabase(int assetId)
        {
            CheckAndRefreshAssetMapping(globalNgdbPath);
            lock (codeMapLock)
            {
                // first check to see if we have the pair from our temporary collection of symbol/assetId/db
                if (assetIdToSymbolDatabase.ContainsKey(assetId))
                {
                    return assetIdToSymbolDatabase[assetId];
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Deprecated!! (removal planned for 2020-03-31)
        /// </summary>
        /// <param name="assetId"></param>
        /// <returns></returns>
        [Obsolete("Please use GetSymbolAndDatabase instead")]
        internal static SymbolDatabase GetCodeAndDatabase(int assetId)
        {
            return GetSymbolAndDatabase(assetId);
        }

        /// <summary>
        /// Gets the code symbol of the asset referenced by an asset id, wrapped in a OperationResult enum
        /// </summary>
        /// <param name="assetId">Alvolix Asset Identifier</param>
        /// <returns>The tiker of the assets, or null if Alvolix doesn't have that asset ID in its codemap</returns>
        public static (OperationResult, string) GetSymbol(int assetId)
        {
            CheckAndRefreshAssetMapping(globalNgdbPath);
            lock (codeMapLock)
            {
                if (assetIdSymbol.ContainsKey(assetId))
                {
                    return (OperationResult.Success, assetIdSymbol[assetId]);
                }
                return (OperationResult.AccessDenied, null);
            }
        }

        /// <summary>
        /// DEPRECATED - to be removed on the 31/03/2020 
        /// </summary>
        /// <param name="assetId">Alvolix Asset Identifier</param>
        /// <returns>The code symbol of the assets, or null if Alvolix doesn't have that asset ID in its codemap</returns>
        [Obsolete("Please use GetSymbol instead")]
        public static string GetCode(int assetId)
        {
            return GetSymbol(assetId).Item2;
        }

        /// <summary>
        /// Checks to see if the assetId is valid 
        /// </summary>
        /// <param name="assetId">Alvolix Asset Identifier</param>
        /// <returns>true if valid</returns>
        public static bool IsValidTicker(int assetId)
        {
            CheckAndRefreshAssetMapping(globalNgdbPath);
            lock (codeMapLock)
            {
                return assetIdSymbol.ContainsKey(assetId);
            }
        }

        /// <summary>
        /// Gets the securityname of the asset referenced by an asset id, wrapped in a OperationResult enum
        /// </summary>
        /// <param name="assetId">Alvolix Asset Identifier</param>
        /// <returns>The securityname of the assets, or null if Alvolix doesn't have that asset ID in its codemap</returns>
        public static (OperationResult, string) GetSecurityName(int assetId)
        {
            CheckAndRefreshAssetMapping(globalNgdbPath);
            lock (codeMapLock)
            {
                if (assetIdToSecurityName.ContainsKey(assetId))
                {
                    return (OperationResult.Success, assetIdToSecurityName[assetId]);
                }
                return (OperationResult.AccessDenied, null);
            }
        }

        /// <summary>
        /// Gets the securityname of the asset referenced by his symbol, 
        /// wrapped in a OperationResult enum
        /// </summary>
        /// <param name="symbol">the symbol</param>
        /// <returns>the securityname, or null if not found...
        /// </returns>
        public static (OperationResult, string) GetSecurityName(string symbol)
        {
            CheckAndRefreshAssetMapping(globalNgdbPath);

            int assetId = 0;
            lock (codeMapLock)
            {
                if (symbolToassetIdDatabase.ContainsKey(symbol))
                {
                    assetId = symbolToassetIdDatabase[symbol].assetId;
                }
                else
                {
                    // The fallback lookup runs only after the exact symbol missed. The name itself
                    // is then fetched by assetId outside the lock, so it reflects the mapping at
                    // the time of that second call.
                    if (symbol.EndsWith(".AU"))
                    {
                        symbol = symbol.Replace(".AU", ".au");
                    }
                    else if (symbol.EndsWith(".CA"))
                    {
                        symbol = symbol.Replace(".CA", ".ca");
                    }
                    if (symbolToassetIdDatabase.ContainsKey(symbol))
                    {
                        assetId = symbolToassetIdDatabase[symbol].assetId;
                    }
                }
            }
            if (assetId > 0)
            {
                return GetSecurityName(assetId);
            }
            return (OperationResult.AccessDenied, null);
        }

        /// <summary>
        /// Gets the abbreviated securityname of the asset referenced by his symbol, 
        /// wrapped in a OperationResult enum
        /// </summary>
        /// <param name="symbol">the symbol</param>
        /// <returns>the securityname, or null if not found...
        /// </returns>
        public static (OperationResult, string) GetSecurityNameShort(string symbol)
        {
            CheckAndRefreshAssetMapping(globalNgdbPath);

            int assetId = 0;
            lock (codeMapLock)
            {
                if (symbolToassetIdDatabase.ContainsKey(symbol))
                {
                    assetId = symbolToassetIdDatabase[symbol].assetId;
                }
                else
                {
                    if (symbol.EndsWith(".AU"))
                    {
                        symbol = symbol.Replace(".AU", ".au");
                    }
                    else if (symbol.EndsWith(".CA"))
                    {
                        symbol = symbol.Replace(".CA", ".ca");
                    }
                    if (symbolToassetIdDatabase.ContainsKey(symbol))
                    {
                        assetId = symbolToassetIdDatabase[symbol].assetId;
                    }
                }
            }
            if (assetId > 0)
            {
                return GetSecurityNameShort(assetId);
            }
            return (OperationResult.AccessDenied, null);
        }

        /// <summary>
        /// Gets the securitynameShort of the asset referenced by an asset id, wrapped in a OperationResult enum
        /// </summary>
        /// <param name="assetId">Alvolix Asset Identifier</param>
        /// <returns>The securitynameshort of the assets, or null if Alvolix doesn't have that asset ID in its codemap</returns>
        public static (OperationResult, string) GetSecurityNameShort(int assetId)
        {
            CheckAndRefreshAssetMapping(globalNgdbPath);
            lock (codeMapLock)
            {
                if (assetIdToSecurityNameShort.ContainsKey(assetId))
                {
                    return (OperationResult.Success, assetIdToSecurityNameShort[assetId]);
                }
                return (OperationResult.AccessDenied, null);
            }
        }

        private static void LoadDB(string ngdbPath, Database dbname, ref DBBase db)
        {
            string coreDB = System.IO.Path.Combine(ngdbPath, "core_" + dbname.ToString() + ".ngdb");
            string dbpath = "";
            try
            {
                bool priceFileExists = cobraDatabaseExists(ngdbPath, dbname);

                // Adjust for special installation in the bin folder
                if (!priceFileExists)
                {
                    // If no price database sits directly under ngdbPath, the bin subfolder is
                    // tried. coreDB and dbpath are switched to bin as well, so all three checks
                    // refer to the same folder.
                    priceFileExists = File.Exists(Path.Combine(ngdbPath, @"bin\price_" + dbname.ToString() + ".ngdb"));
                    coreDB = System.IO.Path.Combine(ngdbPath, @"bin\core_" + dbname.ToString() + ".ngdb");
                    dbpath = @"bin\";
                }

                // Both the core and price files must exist. A missing optional database is
                // reported only when an OnError handler is attached, and db is then left
                // unchanged.
                if (System.IO.File.Exists(coreDB) & priceFileExists)
                {
                    // ngdbPath is joined by plain concatenation, so it must end in a separator for
                    // the bin prefix to form a valid path.
                    db = new DBBase(ngdbPath + dbpath, dbname);
                    db.NextEdition = GetLastEdition(dbname.ToString());
                }
                else
                {
                    if (OnError != null)
                    {
                        string message = "Optional " + dbname.ToString().ToUpper() + " Database could not be found! (Continuing)";
                        AppendToAPILog(message, true);
                        OnError(message);
                    }
                }
            }
            catch (Exception e)
            {
                // An exception is logged only. It does not reach OnError, and db keeps whatever
                // value it had on entry.
                AppendToAPILog(string.Format("Exception processing {0} path ='{1}' \r\n {2}", dbname, ngdbPath, e.Message), true);
            }
        }

        private static void CloseDatabases()
        {
            foreach (Database d in Enum.GetValues(typeof(Database)))
            {
                if (dbList.ContainsKey(d))
                {
                    if (dbList[d] != null)
                    {
                        dbList[d].Close();
                        dbList[d] = null;
                    }
                }
            }
            // GC.Collect runs after every database is closed and nulled.
            GC.Collect();
        }

        internal static bool CloseDatabase(Database closeDB)
        {
            bool success = false;
            if (dbList.ContainsKey(closeDB))
            {
                if (dbList[closeDB] != null)
                {
                    try
                    {
                        dbList[closeDB].Close();
                        // The entry is set to null only after Close returns. If Close throws, the
                        // entry stays in place and false is returned.
                        dbList[closeDB] = null;
                        success = true;
                    }
                    catch (Exception error)
                    {

                        Console.WriteLine(error.Message);
                    }
                    GC.Collect();
                }
            }
            return success;
        }



        /// <summary> Gets a list of the predefined filters stored in the core.db</summary>
        /// <returns>A list of all predefined filters</returns>
        internal static List<RecWatchlist> GetPreDefinedWatchlists()
        {
            CheckAndRefreshAssetMapping(globalNgdbPath);

            int pcode = 0;
            try
            {
                // The registry value is used as a bit mask. A watchlist is listed only if its
                // pcode shares at least one bit with it. If the value is missing or unreadable,
                // pcode is 0 and no rows match.
                pcode = (int)NgRegUtils.readRegValue(Microsoft.Win32.Registry.CurrentUser, NduApiGlobals.NduRegistryHive, "plastupdate", 0);
            }
            catch
            {
                pcode = 0;
            }
            string qs = string.Format("SELECT description,navid,clientdbs FROM predefinedwatchlists WHERE recordstatus=1 AND pcode & {0} > 0 ORDER BY description;", pcode);
            List<RecWatchlist> filters = new List<RecWatchlist>();
            NGTable t = new NGTable(dbCoreCon, qs);
            try
            {
                while (!t.EOF)
                {
                    // The clientdbs text is parsed case-insensitively into Database. A value that does
                    // not parse throws out of this method, after the table is closed.
                    filters.Add(new RecWatchlist(t.FieldAsString(0), t.FieldAsInteger(1), (Database)Enum.Parse(typeof(Database), t.FieldAsString(2), true)));
                    t.Next();
                }
            }
            finally
            {
                t.Close();
            }
            return filters;
        }

        /// <summary>
        /// Gets the additional Asset Informationg for an symbol
        /// </summary>
        /// <param name="symbol">the symbol of the asset</param>
        /// <returns>the asset info</returns>
        public static AssetInfo GetAssetInfo(string symbol)
        {
            assetIdDatabase iddb = GetAssetIdAndDatabase(symbol);
            if (iddb == null)
            {
                // cant find anything in our database for this asset id
                return null;
            }
            else
            {
                return GetDBBaseFor(iddb.Db).GetAssetInfo(iddb.assetId);
            }
        }

        /// <summary>
        /// Gets the additional Asset Informationg for an assetId
        /// </summary>
        /// <param name="assetId">the assetId</param>
        /// <returns>the asset info</returns>
        public static AssetInfo GetAssetInfo(int assetId)
        {
            SymbolDatabase sdb = GetSymbolAndDatabase(assetId);
            if (sdb == null)
            {
                // cant find anything in our database for this asset id
                return null;
            }
            else
            {
                return GetDBBaseFor(sdb.Db).GetAssetInfo(assetId);
            }
        }

        /// <summary>
        /// Gets the additional Asset Informationg for an symbol
        /// </summary>
        /// <param name="symbol">the symbol of the asset</param>
        /// <returns>the asset info</returns>
        public static AssetInfoEx GetAssetInfoEx(string symbol)
        {
            assetIdDatabase iddb = GetAssetIdAndDatabase(symbol);
            if (iddb == null)
            {
                // cant find anything in our database for this asset id
                return null;
            }
            else
            {
                return GetAssetInfoEx(iddb.assetId, iddb.Db);
            }
        }

        /// <summary>
        /// Gets the additional Asset Informationg for an assetId
        /// </summary>
        /// <param name="assetId">the assetId</param>
        /// <returns>the asset info</returns>
        public static AssetInfoEx GetAssetInfoEx(int assetId)
        {
            SymbolDatabase sdb = GetSymbolAndDatabase(assetId);
            if (sdb == null)
            {
                // cant find anything in our database for this asset id
                return null;
            }
            else
            {
                return GetAssetInfoEx(assetId, sdb.Db);
            }
        }

        /// <summary>
        /// Get a list of asset classes for an asset
        /// </summary>
        /// <param name="assetId">the asset ID</param>
        /// <returns>the asset class list</returns>
        public static AssetTypeCollection GetAssetTypeCollection(int assetId)
        {
            SymbolDatabase sdb = GetSymbolAndDatabase(assetId);
            if (sdb == null)
            {
                // cant find anything in our database for this asset id
                return null;
            }
            else
            {
                return GetDBBaseFor(sdb.Db).GetAssetTypeCollection(assetId);
            }
        }

        /// <summary>
        /// Get a list of asset classes for an asset
        /// </summary>
        /// <param name="symbol">the symbol of the asset</param>
        /// <returns>the asset class list</returns>
        public static AssetTypeCollection GetAssetTypeCollection(string symbol)
        {
            // This reads the map under codeMapLock without refreshing it. An unknown symbol
            // falls through to assetId -1, which GetSymbolAndDatabase maps to null.
            lock (codeMapLock)
            {
                if (!symbolToassetIdDatabase.ContainsKey(symbol))
                {
                    return GetAssetTypeCollection(-1);
                }
                else
                {
                    return GetAssetTypeCollection(symbolToassetIdDatabase[symbol].assetId);
                }
            }
        }


        /// <summary>
        /// Returns the start and end dates for an asset with its default adjustment/padding
        /// </summary>
        public static void GetFirstdateLastdateReccount(int assetId, Database db, out DateTime firstDate, out DateTime lastDate, out int recordCount, PaddingType padtype = PaddingType.none)
        {
            if (GetSymbolAndDatabase(assetId) == null)
            {
                // For an unknown assetId, both dates are set to the current time and the count to
                // 0, rather than throwing.
                firstDate = DateTime.Now;
                lastDate = DateTime.Now;
                recordCount = 0;
            }
            else
            {
                AdjustmentType adjtype = AdjustmentType.Capital;
                // The db argument is used as given. The codemap is only checked for whether the
                // assetId exists, not for which database it maps to, and capital adjustment is
                // always applied.
                GetDBBaseFor(db).GetFirstdateLastdateReccount(assetId, out firstDate, out lastDate, out recordCount, padtype, adjtype);
            }
        }

        /// <summary>
        /// Gets additional asset info for requested assetId
        /// </summary>
        /// <param name="assetId"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        private static AssetInfoEx GetAssetInfoEx(int assetId, Database db)
        {
            if (GetSymbolAndDatabase(assetId) == null)
            {
                return null;
            }
            AssetInfoEx ret = null;
            try
            {
                ret = new AssetInfoEx(GetDBBaseFor(db).GetAssetInfo(assetId));
                GetDBBaseFor(db).PopulateAssetInfoEx(ref ret);

            }
            catch (Exception e)
            {
                if (OnError != null)
                {
                    OnError("Unable to GetAssetInfoEx");
                }
                string message = "GetAssetInfoEx Exception {" + e.Message + "}";
                AppendToAPILog(message, true);
                Console.WriteLine(message);
                return null;
            }

            return ret;
        }

        /// <summary>
        /// The first attempt looks the symbol up directly in db. If that fails, the symbol is
        /// resolved to an assetId through the codemap and looked up again in the same db.
        /// </summary>
        private static AssetInfoEx GetAssetInfoEx(string symbol, Database db)
        {
            AssetInfoEx ret = null;

            try
            {
                AssetInfo infoBySymbol = GetDBBaseFor(db).GetAssetInfo(symbol);
                if (infoBySymbol != null)
                {
                    ret = new AssetInfoEx(infoBySymbol);
                    if (ret != null)
                    {
                        GetDBBaseFor(db).PopulateAssetInfoEx(ref ret);
                    }
                }
                // the first time around the symbol doesn't have a specific db to look in so look it up
                // the 2nd time around the symbol we've just looked up maps to the db we need
                if (ret == null)
                {
                    // Lookup to find the assetid and database
                    var alookup = GetAssetIdAndDatabase(symbol);
                    if (alookup == null)
                    {
                        return null;
                    }
                    AssetInfo infoByAssetId = GetDBBaseFor(db).GetAssetInfo(alookup.assetId);
                    if (infoByAssetId != null)
                    {
                        ret = new AssetInfoEx(infoByAssetId);
                        GetDBBaseFor(db).PopulateAssetInfoEx(ref ret);
                    }
                }
            }
            catch (Exception e)
            {
                if (OnError != null)
                {
                    OnError("Unable to GetAssetInfoEx");
                }
                string message = "GetAssetInfoEx Exception {" + e.Message + "}";
                AppendToAPILog(message, true);
                Console.WriteLine(message);
                return null;
            }
            return ret;
        }


        /// <summary>
        /// Gets a list of all GICS Levels 1-4
        /// </summary>
        /// <returns>A list of GICS levels 1-4</returns>
        internal static List<ICode> GetGICSList()
        {
            return GetGICSList(0);
        }

        /// <summary>
        /// Gets a list of one level of GICS names and definitions
        /// </summary>
        /// <param name="limittolevel">The level to limit the search to</param>
        /// <returns>A list of gics records</returns>
        internal static List<ICode> GetGICSList(int limittolevel)
        {
            // A level of 0 means no level filter, so all GICS levels are returned.
            string qs = "SELECT gicscode,prefix,level,description,definition  FROM gics  WHERE active=1 AND recordstatus=1 ";
            if (limittolevel != 0)
            {
                // The level is an int, so concatenating it into the SQL cannot add text other than
                // digits and a sign.
                qs += " AND level=" + limittolevel.ToString();
            }
            var icodeType = ICodeType.GICS;
            List<ICode> allGics = new List<ICode>();
            NGTable t = new NGTable(dbCoreCon, qs);
            try
            {
                while (!t.EOF)
                {
                    int gicscode = t.FieldAsInteger(0);
                    int prefix = t.FieldAsInteger(1);
                    int level = t.FieldAsInteger(2);
                    string description = t.FieldNAsString(3);
                    string definition = t.FieldNAsString(4);

                    allGics.Add(new ICode(icodeType, gicscode, prefix, level, description, definition));
                    t.Next();
                }
            }
            finally
            {
                t.Close();
            }
            return allGics;
        }

        private static void releaseLock()
        {
            FileStream lockFile = null;
            try
            {
                string dbname = "core";
                lockFile = File.Open(globalNgdbPath + dbname + ".lock", FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
                // The lock file's first byte is a shared counter that is decremented here and
                // never goes below 0. On an empty file, ReadByte returns -1, which counts as 0.
                int lockCnt = Math.Max(lockFile.ReadByte(), 0);
                if (lockCnt > 0)
                    lockCnt--;
                lockFile.Position = 0;
                lockFile.WriteByte((byte)lockCnt);
                lockFile.Flush();
            }
            catch
            {
            }
            finally
            {
                if (lockFile != null)
                {
                    lockFile.Close();
                }
            }
        }


        private static void waitMilliseconds(int milliseconds)
        {
            int count = 0;
            int loopTime = 5;
            // Sleeps in 5 ms steps, so the total wait is rounded up to a multiple of 5. For
            // example, 12 gives three steps, a wait of 15 ms or more.
            while (count < milliseconds)
            {
                Thread.Sleep(loopTime);
                count += loopTime;
            }
        }

        /// <summary>
        /// Gets a list of all asset class defintions
        /// </summary>
        /// <returns>A list of asset classes</returns>
        public static List<AssetType> GetAssetTypeList()
        {
            List<AssetType> assetTypes = new List<AssetType>();
            try
            {

                string qs = "SELECT assettypeid,assettypename,assetgroup FROM assettype WHERE recordstatus=1 ORDER BY assettypeid";
                NGTable t = new NGTable(new SQLiteCommand(qs, dbCoreCon));

                while (!t.EOF)
                {
                    assetTypes.Add(new AssetType(t.FieldAsInteger(0), t.FieldNAsString(1), t.FieldNAsString(2)));
                    t.Next();
                }
                t.Close();
            }
            catch (Exception e)
            {
                if (OnError != null)
                {
                    OnError("Unable to GetAssetTypeList");
                }
                string message = "GetAssetTypes Exception {" + e.Message + "}";
                AppendToAPILog(message, true);
                Console.WriteLine(message);
                // On error, null is returned instead of a partial list, so callers must handle
                // null.
                assetTypes = null;
            }
            return assetTypes;
        }
        /// <summary>
        /// Gets a list of dividend types
        /// </summary>
        /// <returns></returns>
        public static List<DividendType> GetDividendTypeList()
        {
            return new List<DividendType>
            {
                new DividendType(1,"Ordinary distribution"),
                new DividendType(2,"Special distribution")
            };
        }

        /// <summary>
        /// Gets a list of Dilution types (except 55+ which are 3.5 only systems
        /// </summary>
        /// <returns></returns>
        internal static List<DilutionTypeRestrictedUsage> GetDilutionTypeListRestricted()
        {
            List<DilutionTypeRestrictedUsage> dilutiontypes = new List<DilutionTypeRestrictedUsage>();
            try
            {
                // Dilution type ids of 55 and above are excluded from this list.
                string qs = "SELECT diltypeid,diltypedesc FROM dilutiontype WHERE recordstatus=1 AND diltypeid < 55 ORDER BY diltypeid";

                NGTable t = new NGTable(new SQLiteCommand(qs, dbCoreCon));

                while (!t.EOF)
                {
                    dilutiontypes.Add(new DilutionTypeRestrictedUsage(t.FieldAsInteger(0), t.FieldNAsString(1)));
                    t.Next();
                }
                t.Close();
            }
            catch (Exception e)
            {
                if (OnError != null)
                {
                    OnError("Unable to GetDilutionTypeList");
                }
                string message = "GetDilutionTypeList Exception {" + e.Message + "}";
                AppendToAPILog(message, true);
                Console.WriteLine(message);
                dilutiontypes = null;
            }
            return dilutiontypes;
        }

        private static bool authenticAPI
        {
            get
            {
                return true;
            }
        }

        private static bool licenceFileValid
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Gets the full list of NavTreeLeaves
        /// </summary>
        /// <returns></returns>
        internal static NavtreeList GetNavtreeList()
        {
            return new NavtreeList(dbCoreCon, APIHelper.LastUpdate);
        }

       
        #region Caching

        /// <summary>
        /// Caches all databases into ram.  Call before connecting any symbols
        /// </summary>
        internal static void CacheDBs()
        {
            try
            {
                if (dbCoreCon != null)
                {
                    // Each table is read in full and then closed only to pull it into memory. The
                    // rows are discarded.
                    string qs = "SELECT * FROM {0};";
                    new NGTable(dbCoreCon, string.Format(qs, "navtree")).Close();
                    new NGTable(dbCoreCon, string.Format(qs, "navtreefilter")).Close();
                    new NGTable(dbCoreCon, string.Format(qs, "navtreefiltergroup")).Close();
                }
                foreach (Database d in Enum.GetValues(typeof(Database)))
                {
                    DBBase db = GetDBBaseFor(d);
                    if (db != null)
                    {
                        // Reading GetCoreCon is done for its side effect of opening or caching the
                        // connection. The value itself is unused.
                        var con = db.GetCoreCon;
                    }
                }
            }
            catch (Exception e)
            {
                System.Console.WriteLine("CacheDBs Exception {" + e.Message + "}");
                if (WriteError != null)
                {
                    WriteError(1, "CacheDBs Exception {" + e.Message + "}");
                }
            }
        }

        /// <summary>
        /// Clears all db cachable
        /// </summary>
        internal static void ClearDBCache()
        {
            try
            {
                foreach (Database d in Enum.GetValues(typeof(Database)))
                {
                    if (dbList.ContainsKey(d))
                    {
                        if (dbList[d] != null)
                        {
                            try
                            {
                                dbList[d].Close();
                                dbList[d] = null;
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            GC.Collect();
        }
        #endregion Caching

        /// <summary>
        /// A list of predefined filters that Alvolix wants to display
        /// </summary>
        /// <returns></returns>
        internal static NavTreeFilterList GetFilterList()
        {
            return new NavTreeFilterList(dbCoreCon, APIHelper.LastUpdate);
        }

        internal static NavTreeFilterGroupList GetFilterGroupList()
        {
            return new NavTreeFilterGroupList(dbCoreCon, APIHelper.LastUpdate);
        }

        /// <summary>
        /// Gets a list of stocks associates with a given assetId collection
        /// </summary>
        /// <param name="aids">The assetIds to look for stocks for</param>
        /// <param name="items">returns a list of stocks as recstockcodename</param>
        internal static void GetSecurityList(HashSet<int> aids, out SecurityList items)
        {
            items = new SecurityList();
            lock (codeMapLock)
            {
                foreach (Int32 aid in aids)
                {
                    // Each id is looked up in both assetIdToSymbolDatabase and assetIdToSecurityName.
                    // The loader fills the two maps together, so a hit in the first implies an entry
                    // in the second. No refresh is taken here.
                    if (assetIdToSymbolDatabase.ContainsKey(aid))
                    {
                        items.Add(new Security(aid, assetIdToSymbolDatabase[aid].Symbol, assetIdToSecurityName[aid]));
                    }
                }
            }
 
        }


        /// <summary>
        /// Gets a list of stocks associates with a filters sql and mask
        /// </summary>
        /// <param name="dbList">databases to look in</param>
        /// <param name="qs">the sql to search the filter with</param>
        /// <param name="searchState">the mask to use in the search</param>
        /// <param name="items">returns a list of stocks as recstockcodename</param>
        internal static void GetSecurityList(List<Database> dbList, string qs, SearchState searchState, out SecurityList items)
        {

            items = new SecurityList();
            long connectionTime = 0;
            long reccount = 0;
            Stopwatch connectionTimer = new Stopwatch();
            Stopwatch allTimer = Stopwatch.StartNew();

            HashSet<Security> data = new HashSet<Security>();

            int assetId = -1;
            string symbol = "";
            string securityName = "";

            // format the mask
            string symbolMask = "";
            string securityNameMask = "";
            if (searchState != null)
            {
                // this used to be do not search Col = 1 (ticker) or 2 (name), so these must be the ones left
                switch (searchState.ColNr)
                {
                    // Column 0 filters by symbol and column 1 by security name. Other column
                    // numbers apply no mask. The match is a case-insensitive substring test.
                    case 0:
                        symbolMask = searchState.Mask.ToLower();
                        break;
                    case 1:
                        securityNameMask = searchState.Mask.ToLower();
                        break;

                }
            }

            // A null database list returns an empty SecurityList, but the mask has already been
            // computed at that point.
            if (dbList == null)
            {
                return;
            }

            foreach (Database db in dbList)
            {
                try
                {
                    connectionTimer.Restart();
                    SQLiteConnection thiscon = GetDBBaseFor(db).GetCoreCon;
                    connectionTime += connectionTimer.ElapsedMilliseconds;

                    string thisqs = qs;
                    // The sql can include the substitute: alvolixdbfd
                    if (thisqs.Contains("alvolixdbfd"))
                    {
                        thisqs = thisqs.Replace("alvolixdbfd", GetDBBaseFor(db).minStartDate.ToOADate().ToString(System.Globalization.CultureInfo.InvariantCulture));
                    }
                    NGTable t = new NGTable(new SQLiteCommand(thisqs, thiscon));
                    while (!t.EOF)
                    {
                        assetId = t.FieldAsInteger(0);
                        // GetSymbolAndName refreshes the mapping and takes codeMapLock once per
                        // row. Rows whose assetId is not in the codemap are counted in reccount
                        // but skipped.
                        bool found = GetSymbolAndName(assetId, out symbol, out securityName);
                        reccount++;
                        if (found)
                        {
                            bool skip = false;

                            if (symbolMask != "")
                            {
                                if (!symbol.ToLower().Contains(symbolMask))
                                {
                                    skip = true;
                                }
                            }
                            if (securityNameMask != "")
                            {
                                if (!securityName.ToLower().Contains(securityNameMask))
                                {
                                    skip = true;
                                }
                            }

                            if (!skip)
                            {
                                // Adding to a HashSet drops duplicates across databases, but only
                                // as far as Security defines equality.
                                data.Add(new Security(assetId, symbol, securityName));
                            }
                        }
                        t.Next();
                    }
                    t.Close();
                    // items is rebuilt after each database from every result gathered so far. If a
                    // later database throws, the results from earlier databases are kept.
                    items = new SecurityList(data);
                }
                catch (Exception e)
                {
                    System.Console.WriteLine("GetFilterCandidateList Exception {{{0}}}  {1}  {2}", e.Message, assetId, symbol);
                    if (WriteError != null)
                    {
                        WriteError(1, "GetFilterCandidateList Exception {" + e.Message + "}");
                    }
                }
            }
            if (WriteError != null)
            {
                // The timing line reports the total connection-fetch time, the rows read and the
                // overall elapsed time in milliseconds.
                WriteError(1, string.Format("getcodeandname = {0}  count = {1}  totime= {2}\r\n", connectionTime,reccount,allTimer.ElapsedMilliseconds));
            }
        }

    }
}
