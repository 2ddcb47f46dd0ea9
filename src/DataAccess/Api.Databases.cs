/*
 * Starts the static API, finds which databases exist on disk, and serves watchlists, database
 * names, symbols and asset lists. The static constructor reads the data path from the registry and
 * passes it to init. init opens the core SQLite file and calls RefreshDatabaseList, which fills
 * dbList with one entry per database whose files are present. DatabasesOpenedOK, DBAvailable and
 * the public listing methods all read dbList, so they report nothing until init has succeeded.
 * Other processes share a small codemap.lock file in the data folder, which holds a reader count,
 * two exclusive-lock bytes and an edition byte.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;


using System.Data.SQLite;
using System.Data.Common;
using Microsoft.Win32;
using System.Security.Cryptography;
using System.Drawing.Design;
using System.Collections.Concurrent;
using ICSharpCode.SharpZipLib.Zip;
using System.Diagnostics;
using Alvolix.Utils;
using EllaRel.DataAccess;

namespace EllaRel.DataAccess {
	public static partial class Api
	{
		/// <summary>
		/// Created on first read. Keys compare ignoring case, so a symbol finds its entry whatever
		/// case the caller uses.
		/// </summary>
		private static Dictionary<String, assetIdDatabase> symbolToassetIdDatabase
		{
			get
			{
				if (underlyingSymbolToassetIdDatabase == null) {
					underlyingSymbolToassetIdDatabase = new Dictionary<String, assetIdDatabase>(StringComparer.InvariantCultureIgnoreCase);
				}
				return underlyingSymbolToassetIdDatabase;
			}
			set
			{
				underlyingSymbolToassetIdDatabase = value;
			}
		}
		/// <summary>
		/// Created on first read. Assigning null through the setter makes the next read hand back a
		/// fresh empty dictionary rather than null.
		/// </summary>
		private static Dictionary<Int32, SymbolDatabase> assetIdToSymbolDatabase
		{
			get
			{
				if (underlyingAssetIdToSymbolDatabase == null) {
					underlyingAssetIdToSymbolDatabase = new Dictionary<Int32, SymbolDatabase>();
				}
				return underlyingAssetIdToSymbolDatabase;
			}
			set
			{
				underlyingAssetIdToSymbolDatabase = value;
			}
		}
		private static Dictionary<int, String> assetIdToSecurityName
		{
			get
			{
				if (underlyingAssetIdToSecurityName == null) {
					underlyingAssetIdToSecurityName = new Dictionary<int, String>();
				}
				return underlyingAssetIdToSecurityName;
			}
			set
			{
				underlyingAssetIdToSecurityName = value;
			}
		}

		private static Dictionary<int, String> assetIdToSecurityNameShort
		{
			get
			{
				if (underlyingAssetIdToSecurityNameShort == null) {
					underlyingAssetIdToSecurityNameShort = new Dictionary<int, String>();
				}
				return underlyingAssetIdToSecurityNameShort;
			}
			set
			{
				underlyingAssetIdToSecurityNameShort = value;
			}
		}
		private static Dictionary<int, String> assetIdSymbol
		{
			get
			{
				if (underlyingAssetIdSymbol == null) {
					underlyingAssetIdSymbol = new Dictionary<int, String>();
				}
				return underlyingAssetIdSymbol;
			}
			set
			{
				underlyingAssetIdSymbol = value;
			}
		}
		/// <summary>
		/// Symbol-keyed like symbolToassetIdDatabase, so lookups ignore case; the asset-id-keyed
		/// maps use plain integer keys.
		/// </summary>
		private static Dictionary<String, int> symbolassetId
		{
			get
			{
				if (underlyingSymbolassetId == null) {
					underlyingSymbolassetId = new Dictionary<String, int>(StringComparer.InvariantCultureIgnoreCase);
				}
				return underlyingSymbolassetId;
			}
			set
			{
				underlyingSymbolassetId = value;
			}
		}

		private static List<String> vdb
		{
			get
			{
				if (underlyingVdb == null) {
					underlyingVdb = new List<string>();
				}
				return underlyingVdb;
			}
			set
			{
				underlyingVdb = value;
			}
		}

		public static WeeklyChartType WeeklyChartData
		{
			get { return Api.weeklyChartData; }
			set { Api.weeklyChartData = value; }
		}
		public static MonthlyChartType MonthlyChartData
		{
			get { return Api.monthlyChartData; }
			set { Api.monthlyChartData = value; }
		}

		/// <summary>
		/// True once RefreshDatabaseList has added at least one database, even though each entry
		/// may still hold a null placeholder.
		/// </summary>
		public static bool DatabasesOpenedOK
		{
			get { return dbList.Count > 0; }
		}

		/// <summary>
		/// The registry hive must be set before DatabasePath is read, because DatabasePath builds
		/// its registry lookup from NduRegistryHive.
		/// </summary>
		static Api()
		{
			APIHelper.RefreshPlastupdate();
			weeklyChartData = WeeklyChartType.NA;
			monthlyChartData = MonthlyChartType.NA;
			NduApiGlobals.NduRegistryHive = @"Software\Ndu\alvolix\";
			// The assignment stores the registry path in globalNgdbPath before init runs; init may
			// then replace it with the bin subfolder.
			init(globalNgdbPath = DatabasePath);
			LU();
			// Stats are written to the API log when the process exits, through ApiFinalizer.
			AppDomain.CurrentDomain.ProcessExit += new EventHandler(ApiFinalizer);
		}

		private static void ApiFinalizer(object sender, EventArgs e)
		{
			PrintStatsToLogFiles();
		}

		/// <summary>
		/// Each key in statsCalls must also exist in statsTimes, or the indexer throws. Speed is
		/// the call count over seconds: 500 calls in 2000 ms gives 500 / 2.0 = 250 calls/second.
		/// </summary>
		internal static void PrintStatsToLogFiles()
		{
			AppendToAPILog("Alvolix API Stats: ", true);
			foreach (var key in statsCalls.Keys) {
				AppendToAPILog("  " + key + ": " + statsCalls[key].ToString() + " calls, speed: " + (statsCalls[key] / (statsTimes[key] / 1000d)).ToString() + " calls/second", true);
			}
			AppendToAPILog("-------------- API Closed ----------------", true);
		}

		/// <summary>
		/// Returns DatabaseNotAvailable before any disk access when no database is open.
		/// watchlistName must not be null, because EndsWith is called on it.
		/// </summary>
		public static (OperationResult, Watchlist) GetWatchlist(String watchlistName)
		{

			Watchlist wl = null;
			if (!DatabasesOpenedOK) {
				return (OperationResult.DatabaseNotAvailable, wl);
			}
			if (!Directory.Exists(WatchlistPath)) {
				return (OperationResult.DatabaseCorruption, wl);
			}
			string strippedname;
			// A known extension is matched case-sensitively and cut off, so "Tech.wld" becomes
			// "Tech" and the search pattern below becomes "Tech.wl?", which finds every extension
			// variant of that name.
			if(watchlistName.EndsWith(".wls") || watchlistName.EndsWith(".wld") || watchlistName.EndsWith(".wlc") || watchlistName.EndsWith(".wlh")) {
				StringBuilder sb = new StringBuilder(watchlistName);
				sb.Length -= 4;
				strippedname = sb.ToString();
			} else {
				strippedname = watchlistName;
			}
			var di = new DirectoryInfo(WatchlistPath);
			if (!di.Exists) {
				di.Create();
			}

			var files = di.GetFiles(strippedname+".wl?");

			bool errorloading = false;
			// Files ending in "wlh" are skipped. The last file that loads as Found wins. One file
			// that loads without being found returns WatchlistDoesNotExist at once.
			foreach (var f in files) {
				try {
					if (!f.FullName.EndsWith("wlh")) {
						Watchlist newwl = new Watchlist(f.FullName);
						if(newwl.Found) {
							wl = newwl;
						}else {
							return (OperationResult.WatchlistDoesNotExist, wl);
						}
					}
				} catch (Exception ex) {
					WriteToEventLog("Exception loading watchlists");
					WriteToEventLog(ex.ToString());
					errorloading = true;
				}
			}
			if (errorloading) {
				return (OperationResult.ErrorAccessingItem, wl);
			}
			if (wl == null)
			{
				return (OperationResult.WatchlistDoesNotExist, wl);
			}
			return (OperationResult.Success, wl);
		
		}

		/// <summary>
		/// Loads every watchlist file except "wlh" files to read its name. Files that load without
		/// being found are skipped silently, and a failing file turns the result into
		/// ErrorAccessingItem with the names gathered so far.
		/// </summary>
		public static (OperationResult,List<String>) GetAllWatchlistNames()
		{

			List<String> watchlistNames = new List<String>();
			if (!DatabasesOpenedOK) {
				return (OperationResult.DatabaseNotAvailable, watchlistNames);
			}
			if (!Directory.Exists(WatchlistPath)) {
				return (OperationResult.DatabaseCorruption, watchlistNames);
			}
			var di = new DirectoryInfo(WatchlistPath);
			if (!di.Exists) {
				di.Create();
			}

			var files = di.GetFiles("*.wl?");

			bool errorloading = false;
			foreach (var f in files) {
				try {
					if (!f.FullName.EndsWith("wlh")) {
						Watchlist wl = new Watchlist(f.FullName);
						if (wl.Found) {
							watchlistNames.Add(wl.Name);
						}
					}
				} catch (Exception ex) {
					WriteToEventLog("Exception loading watchlists");
					WriteToEventLog(ex.ToString());
					errorloading = true;
				}
			}
			if (errorloading) {
				return (OperationResult.ErrorAccessingItem, watchlistNames);
			}
			return (OperationResult.Success, watchlistNames);
		}

		static void WriteToEventLog(String message, EventLogEntryType etype)
		{
		}

		/// <summary>
		/// Forwards to the two-argument overload with the Information entry type.
		/// </summary>
		static void WriteToEventLog(String message)
		{
			WriteToEventLog(message, EventLogEntryType.Information);
		}

        static void WriteToVerboseEventLog(String message)
		{
        }


        [Obsolete("This function will remain active for the forseeable future but it is recommended that Watchlists be used for retrieval of Asset information")]
		public static List<AssetInfo> GetAssetList(Database db)
		{
			List<AssetInfo> rv = new List<AssetInfo>();
			try {
				var d = GetDBBaseFor(db);
				if (d == null) {
					return rv;
				}
                var assets = d.GetAssetList();
                foreach (var asset in assets)
                {
                    var symDb =  GetSymbolAndDatabase((Int32)asset.AssetId);
                    if (symDb!=null && symDb.Db==db) {
                        rv.Add(asset);
                    }
                }
            } catch (Exception ex) {
				AppendToAPILog("GetAssetList exception: " + ex.ToString(), true);
			}
			
			return rv;
		}

		/// <summary>
		/// Unlike GetAssetList, this returns null when db has no store or an exception occurs.
		/// Callers must check for null as well as for an empty list.
		/// </summary>
		public static List <AssetInfoAdv> GetAdvancedAssetList(Database db)
		{
			List<AssetInfoAdv> rv = new List<AssetInfoAdv>();
			try {
				var d = GetDBBaseFor(db);
				if (d == null) {
					return null;
				}
                var advancedAssets = d.GetAdvancedAssetList();
                foreach (var asset in advancedAssets)
                {
                    var symDb = GetSymbolAndDatabase((Int32)asset.AssetId);
                    if (symDb != null && symDb.Db==db) {
                        rv.Add(asset);
                    }
                }
            } catch (Exception ex) {
				rv = null;
				AppendToAPILog("GetAdvancedAssetList exception: " + ex.ToString(), true);
			}

			return rv;
		}

		/// <summary>
		/// Returns defVal when the subkey is missing or the value is absent or null. The opened key
		/// is closed before returning.
		/// </summary>
		private static object readRegValue(RegistryKey root, string section, string item, object defVal)
		{
			RegistryKey regkey = root.OpenSubKey(section);
			if (regkey == null) {
				return defVal;
			} else {
				object v = regkey.GetValue(item, defVal);
				regkey.Close();
                if (v == null)
                {
                    return defVal;
                } else
                {
                    return v;
                }
			}
		}

		/// <summary>
		/// Gives the enum field's Description attribute when it has one, otherwise the enum name.
		/// Names returned to callers come from here and are matched back by GetDatabaseFromName.
		/// </summary>
		static String GetEnumDesc(Enum e)
		{
			DescriptionAttribute[] attributes = (DescriptionAttribute[])e.GetType().GetField(e.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);
			return attributes.Length > 0 ? attributes[0].Description : e.ToString();
		}

		[Obsolete("This function will remain active for the forseeable future but it is recommended you use the Tuple variant -  public static (OperationResult, List<string>) GetAllDatabaseNames()")]
		public static OperationResult GetAllDatabaseNames(out List<String> databaseNames)
		{
			var result = GetAllDatabaseNames();
			databaseNames = result.Item2;
			return result.Item1;
		}

		public static (OperationResult, List<string>) GetAllDatabaseNames()
		{
			var databaseNames = new List<string>();
			if (!DatabasesOpenedOK)
			{
				return (OperationResult.DatabaseNotAvailable, databaseNames);
			}

			bool aunonlisted = false;
			bool canonlisted = false;
			bool usnonlisted = false;

			try {
				// The registry value is a comma-separated list of key=value pairs. Only the key is
				// examined: "audelisted=0,usdelisted=1" sets both aunonlisted and usnonlisted,
				// because the value part is never read.
				String[] vals=((string)readRegValue(Registry.CurrentUser, @"Software\NDU\alvolix", "historyextentdisplay", "")).Split(new char[]{ ','});
				foreach(var j in vals){
					String[] jj = j.Split(new char[] { '=' });
					if (jj.Length==2) {
                        if (jj[0] == "audelisted")
                        {
                            aunonlisted = true;
                        }
						else if (jj[0] == "cadelisted") {
							canonlisted = true;
						} else if (jj[0] == "usdelisted") {
								usnonlisted = true;
						}

					}
				}
			}
			catch {
			}
			// A delisted pseudo-database name is added only when its parent database is available
			// and the registry flag is on. Sort then mixes these names in alphabetically with the
			// rest.
			foreach (Database i in Enum.GetValues(typeof(Database))) {
				if (DBAvailable(i)) {
					databaseNames.Add(GetEnumDesc(i));
                    if (i==Database.auhistorix && aunonlisted)
                    {
                        databaseNames.Add(GetEnumDesc(Database.audelisted));
                    }
					if (i == Database.canadahistorix && canonlisted) {
						databaseNames.Add(GetEnumDesc(Database.candelisted));
					}
					if (i == Database.ushistorix && usnonlisted) {
						databaseNames.Add(GetEnumDesc(Database.usdelisted));
					}
                }

            }
            databaseNames.Sort();
			return (OperationResult.Success, databaseNames);
		}

		/// <summary>
		/// Exact, case-sensitive match on the Description text. Unknown names give
		/// UndefinedDatabase.
		/// </summary>
		internal static Database GetDatabaseFromName(String name)
		{
            foreach (Database i in Enum.GetValues(typeof(Database)))
            {
                if (GetEnumDesc(i) == name)
                {
                    return i;
                }
            }
            return Database.UndefinedDatabase;
		}

		[Obsolete("This function will remain active for the forseeable future but it is recommended you use the Tuple variant -  public static (OperationResult, List<string>) GetDatabaseSymbols(string databaseName)")]
		public static OperationResult GetDatabaseSymbols(String databaseName, out List<String> databasesymbols)
		{
			var result = GetDatabaseSymbols(databaseName);
			databasesymbols = result.Item2;
			return result.Item1;
		}
		/// <summary>
		/// "Futures Continuous" is rewritten to the spelling "Continous Futures" used by the enum
		/// description, so both names reach the same database.
		/// </summary>
		public static (OperationResult, List<string>) GetDatabaseSymbols(String databaseName)
		{

			var theSymbols = new List<string>();


			if (databaseName == "Futures Continuous")
			{
				databaseName = "Continous Futures";
			}
			var i = GetDatabaseFromName(databaseName);
            bool onlydelistedint = false;

            if (i == Database.UndefinedDatabase)
            {
                return (OperationResult.DatabaseNotAvailable, theSymbols);
            }
            // Delisted pseudo-databases have no store of their own. They are redirected to the
            // parent database, and onlydelistedint switches the status filter below.
            if(i==Database.audelisted)
            {
                onlydelistedint = true;
                i = Database.auhistorix;
            }
            else if (i == Database.candelisted)
            {
                onlydelistedint = true;
                i = Database.canadahistorix;
            }
            else if (i == Database.usdelisted)
            {
                onlydelistedint = true;
                i = Database.ushistorix;
            }

            var assets = GetAssetList(i);

            foreach(var asset in assets){
                // The aggregate databases keep every asset. For the rest, StatusCode 100 or more
                // counts as delisted. An asset with code 120 in ushistorix is listed under
                // "usdelisted" but left out of the plain US list, and a code of 5 does the
                // reverse.
                if ((i == Database.ca_all || i == Database.auall || i == Database.continousfutures || i == Database.uall) || (onlydelistedint==true && asset.StatusCode>=100) || (onlydelistedint==false && asset.StatusCode<100)) {
                    // Assets whose symbol lookup fails are dropped from the result without
                    // changing the overall Success.
                    var symbolResult = GetSymbol((int)asset.AssetId);
                    if (symbolResult.Item1.IsSuccess()) {
                        theSymbols.Add(symbolResult.Item2);
                    }
                }
            }
            theSymbols.Sort();
			return (OperationResult.Success, theSymbols);
		}


		/// <summary>
		/// Same name aliasing, delisted redirection and status filter as GetDatabaseSymbols, but it
		/// returns raw asset ids, so no symbol lookup can drop an entry. It also checks
		/// DatabasesOpenedOK first.
		/// </summary>
		public static (OperationResult, List<int>) GetDatabaseAssetIds(String databaseName)
		{
			var assetIds= new List<int>();

			if (!DatabasesOpenedOK) {
				return (OperationResult.DatabaseNotAvailable, assetIds);
			}

            if (databaseName == "Futures Continuous")
            {
                databaseName = "Continous Futures";
            }
            var i = GetDatabaseFromName(databaseName);
            bool onlydelistedint = false;

            if (i == Database.UndefinedDatabase)
            {
                return (OperationResult.DatabaseNotAvailable, assetIds);
            }
            if (i == Database.audelisted)
            {
                onlydelistedint = true;
                i = Database.auhistorix;
            }
            else if (i == Database.candelisted)
            {
                onlydelistedint = true;
                i = Database.canadahistorix;
            }
            else if (i == Database.usdelisted)
            {
                onlydelistedint = true;
                i = Database.ushistorix;
            }

            var assets = GetAssetList(i);

            foreach (var asset in assets)
            {
                if ((i == Database.ca_all || i == Database.auall || i == Database.continousfutures || i == Database.uall) || (onlydelistedint == true && asset.StatusCode >= 100) || (onlydelistedint == false && asset.StatusCode < 100))
                {
                        assetIds.Add((int)asset.AssetId);
                    }
                }
            assetIds.Sort();
			return (OperationResult.Success, assetIds);
		}

        public static event ApiConnected OnConnected;
        static public event ApiError OnError;


		private static void init(String ngdbPath)
		{   
            // The log folder is fixed under the user's local application data, independent of the
            // data path.
            logpath = System.IO.Path.Combine(
					   Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "NDU", "alvolix");
			AppendToAPILog("-----------------------------------------------------------", false);
			AppendToAPILog("Alvolix API Init.  Version: " + Version + " Assembly version: " + AssemblyVersion, true);
			AppendToAPILog("Assembly location: " + System.Reflection.Assembly.GetExecutingAssembly().Location, false);
			AppendToAPILog("App exe: " + System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName, false);
			AppendToAPILog("NGDB Path: " + ngdbPath, false);
			globalNgdbPath = ngdbPath;
			WatchlistPath = Path.Combine(ngdbPath, "Configuration", "Watchlists");

			//Check for legacy Watchlist directory containing the watchlists instead
			String olderpath = Path.Combine(ngdbPath, "Watchlists");
			// The legacy folder directly under the data path is used only when the newer
			// Configuration\Watchlists folder is missing.
			if (!Directory.Exists(WatchlistPath) && Directory.Exists(olderpath)) {
				WatchlistPath = olderpath;
			}
			APIHelper.RefreshPlastupdate();


			//Now register a new message for the updater to listen for
			UpdaterMessageID = RegisterWindowMessage(NDUMessagename);
			Editions = new EditionCollection();

			String core = Path.Combine(ngdbPath, "core.ngdb");
			// The root core file is skipped when it is absent or when a "core.ngdb.bad" or
			// "core.corrupt" marker sits beside it. The copy in bin is tried instead.
			if (!File.Exists(core) || File.Exists(Path.Combine(ngdbPath, "core.ngdb.bad")) || File.Exists(Path.Combine(ngdbPath, "core.corrupt"))) {
				core = Path.Combine(ngdbPath, "bin", "core.ngdb");
				if (!File.Exists(core)) {
					if (OnError != null){
						OnError("Core Database could not be found!");
					}
					// Leaving here skips opening the connection and RefreshDatabaseList, so dbList
					// stays empty and DatabasesOpenedOK reports false.
					return;
				}
				// A trailing separator is appended because other code builds paths by plain string
				// concatenation, such as globalNgdbPath + "codemap.lock".
				globalNgdbPath = Path.Combine(ngdbPath,"bin") + Path.DirectorySeparatorChar;
            }
            dbCoreCon = new SQLiteConnection("Data Source=" + core + ";version=3");


            dbCoreCon.Open();


            // Database discovery needs globalNgdbPath in its final form, so it runs only after the
            // bin fallback has been decided.
            RefreshDatabaseList();
            if (OnConnected != null)
            {
                OnConnected(true, "successfully Connected");
            }
		}

		/// <summary>
		/// Closes the open databases and rebuilds dbList from scratch. Each database named in vdb
		/// gets a null placeholder when its core file exists and either its full cobra file set or
		/// its price file exists.
		/// </summary>
		public static void RefreshDatabaseList()
		{
			APIHelper.RefreshPlastupdate();
			LoadAssetMapping(globalNgdbPath);
			CloseDatabases();
			dbList.Clear();
			foreach (Database i in Enum.GetValues(typeof(Database))) {
				DBBase dbb = null;
				if (vdb.Contains(i.ToString())) {

					bool cobraExists = cobraDatabaseExists(globalNgdbPath, i);
					string path_to_check = Path.Combine(globalNgdbPath, "core_" + i.ToString() + ".ngdb");
					if(!cobraExists) {
						cobraExists = System.IO.File.Exists(Path.Combine(globalNgdbPath, "price_" + i.ToString() + ".ngdb"));
						path_to_check = Path.Combine(globalNgdbPath, "core_" + i.ToString() + ".ngdb");
					}
					if (File.Exists(path_to_check) && cobraExists) {
						dbList.Add(i, dbb); //null for placeholder
					}
				}
			}
		} 

        /// <summary>
        /// The latest update time among the database's editions; MinValue when it has none.
        /// </summary>
        private static DateTime GetLastEdition(String db)
        {
            var latest = DateTime.MinValue;
            foreach(var item in Editions)
            {
                if(item.DB.ToString()==db && latest < item.ExchangeUpdateTime)
                {
                    latest = item.ExchangeUpdateTime;
                }
            }
            return latest;
        }

		/// <summary>
		/// A database must first be in dbList. It then counts as available when its files exist in
		/// the data folder, or, without the cobra set, when the bin price and core files exist.
		/// Failing both, it counts only if its dbList entry already holds an opened store.
		/// </summary>
		public static Boolean DBAvailable(Database db)
		{
			APIHelper.RefreshPlastupdate();
            if (!dbList.ContainsKey(db))
            {
                return false;
            }
            var cobraExists = cobraDatabaseExists(globalNgdbPath, db);
			var path_to_check = Path.Combine(globalNgdbPath, "core_" + db.ToString() + ".ngdb");
			if(!cobraExists) {
				cobraExists = System.IO.File.Exists(Path.Combine(globalNgdbPath, @"bin\price_" + db.ToString() + ".ngdb"));
				path_to_check = Path.Combine(globalNgdbPath, @"bin\core_" + db.ToString() + ".ngdb");
			}
			if (File.Exists(path_to_check) && cobraExists) {
				return true;
			}
			return dbList[db] != null;
		}


        /// <summary>
        /// Read from the registry on every access. It is an empty string when the value is absent.
        /// </summary>
        public static string DatabasePath
        {
            get { return NgRegUtils.readRegValue(Registry.CurrentUser, NduApiGlobals.NduRegistryHive, "datapath", "").ToString(); }
        }

        [Obsolete("Use DatabasePath instead")]
        public static string NduSqlPath
        {
            get { return NgRegUtils.readRegValue(Registry.CurrentUser, NduApiGlobals.NduRegistryHive, "datapath", "").ToString(); }
        }

        /// <summary>
        /// All seven cobra files, covering price, dilutions and database info, must exist; the
        /// first missing one returns false.
        /// </summary>
        static bool cobraDatabaseExists(String ngdbPath, Database db)
        {
            String dbs = db.ToString();
            if(!File.Exists(Path.Combine(ngdbPath,dbs+".price.index.cobra"))){ return false; }
            if(!File.Exists(Path.Combine(ngdbPath,dbs+".price.data.cobra"))){ return false; }
            if(!File.Exists(Path.Combine(ngdbPath,dbs+".price.bloxindex.cobra"))){ return false; }

            if(!File.Exists(Path.Combine(ngdbPath,dbs+".dilutions.index.cobra"))){ return false; }
            if(!File.Exists(Path.Combine(ngdbPath,dbs+".dilutions.data.cobra"))){ return false; }
            if(!File.Exists(Path.Combine(ngdbPath,dbs+".dilutions.bloxindex.cobra"))){ return false; }

            if(!File.Exists(Path.Combine(ngdbPath,dbs+".databaseinfo.cobra"))){ return false; }
            return true;
        }

		/// <summary>
		/// Stops at the first zero byte. The bytes 'A','B',0,'C' give "AB", and a buffer with no
		/// zero byte is decoded whole.
		/// </summary>
		static string DecodeAscii(byte[] buffer)
		{
			int index = Array.IndexOf<byte>(buffer, 0, 0);
			if (index < 0) {
				index = buffer.Length;
			}
			return Encoding.ASCII.GetString(buffer, 0, index);
		}

		/// <summary>
		/// Clears the in-process flag before touching the file, so it is cleared even when the file
		/// update fails and is only logged.
		/// </summary>
		private static void releaseCodemapSharedLock()
		{
			codemapalreadyHasALock = false;
			FileStream stream = null;
			try {
				string path = "codemap";
				stream = System.IO.File.Open(globalNgdbPath + path + ".lock", System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite, System.IO.FileShare.ReadWrite);
				// ReadByte returns -1 on an empty file, which counts as 0; only positive counts are
				// decremented.
				int val = Math.Max(stream.ReadByte(), 0);
				// A count already at 0 stays at 0, so an extra release cannot wrap the byte to
				// 255.
				if (val > 0) {
					val -= 1;
				}
				stream.Position = 0;
				stream.WriteByte((byte)val);
				stream.Flush();
			} catch (Exception ex) {
				AppendToAPILog(ex.ToString(), true);
				AppendToAPILog("Could not RELEASE lock on codemap", true);
			} finally {
				if (stream != null) {
					stream.Close();
				}
			}
		}
		/// <summary>
		/// Takes a shared lock on codemap.lock in the NGDB folder.
		/// The first byte is the number of processes locking the file.
		/// A non-zero second or third byte means another process holds an exclusive lock.
		/// The fourth byte identifies the codemap edition; a change marks the loaded codemap as dirty.
		/// </summary>
		/// <returns></returns>
		private static bool getASharedLockOnCodemap()
		{
			int cnt = 0;
			String path = "codemap";
			FileStream stream = null;
			bool lockObtained = false;
			try {
				stream = System.IO.File.Open(globalNgdbPath + path + ".lock", System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite, System.IO.FileShare.ReadWrite);
				if (stream.Length < 3) {
					stream.WriteByte((byte)0);
					stream.WriteByte((byte)0);
					stream.WriteByte((byte)0);
					stream.WriteByte((byte)0);
					stream.Flush();
					codemaploadedEditionID = 0;
					codemapIsDirty = false;
				} else {
					if (stream.Length < 4) {
						stream.Position = 3;
						stream.WriteByte((byte)0);
						stream.Flush();
						codemaploadedEditionID = 0;
						codemapIsDirty = false;
					}
				}
				// Retries up to 3000 times with 5 ms waits, about 15 seconds in all, before giving
				// up with lockObtained false.
				while (cnt < 3000) {
					stream.Position = 1;
					// Short-circuit evaluation reads byte 2 only when byte 1 is zero or past the
					// end. A -1 end-of-file result counts as unlocked.
					if (stream.ReadByte() <= 0 && stream.ReadByte() <= 0) {
						stream.Position = 0;
						int val = stream.ReadByte();
						val++;
						stream.Position = 3;
						int editionId = stream.ReadByte();
						// A different edition byte means the codemap was rewritten since it was
						// last loaded, so the dirty flag asks callers to reload it.
						if (editionId != codemaploadedEditionID) {
							codemapIsDirty = true; //yep we are dirty
						}
						codemaploadedEditionID = editionId;
						stream.Position = 0;
						// The count is stored as a single byte, so it can represent at most 255
						// holders.
						stream.WriteByte((byte)val);
						stream.Flush();
						lockObtained = true;
						break;
					} else {
						cnt++;
						waitMilliseconds(5);
					}
				}
			} catch {
				AppendToAPILog("Could not obtain lock on codemap", true);
				lockObtained = false;
			} finally {
				if (stream != null) {
					stream.Close();
				}
			}
			codemapalreadyHasALock = true;
			return lockObtained;
		}

		/// <summary>
		/// Checks the file at most once every 10 seconds. The mapping is reloaded only when
		/// codemap.cobra's write time is newer than the recorded codemaplastmodified.
		/// </summary>
		private static void CheckAndRefreshAssetMapping(String ngdbPath)
		{
			if (codemaplastcheck < DateTime.Now.AddSeconds(-10)) {
				string pathcheck = ngdbPath + "codemap.cobra";
				if (System.IO.File.Exists(pathcheck)) {
					if (System.IO.File.GetLastWriteTime(pathcheck) > codemaplastmodified) {
						AppendToAPILog("AssetMapping changes detected.  Reloading AssetMapping", true);
						LoadAssetMapping(globalNgdbPath);
						APIHelper.RefreshPlastupdate();
					}
				}
				// The check time is updated even when the file is missing, so a missing file is
				// also retried only after another 10 seconds.
				codemaplastcheck = DateTime.Now;
			}
		}
	}

}
