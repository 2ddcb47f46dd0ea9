/*
 * Serves classification, dividend, dilution, dividend-yield and fundamentals queries through one
 * static facade. Most public query methods first pass the availability guard and then hand off to
 * a private worker. The worker resolves a symbol or asset id to its database through lookup maps,
 * gets the opened database object from GetDBBaseFor and forwards the request to it. Database
 * objects are opened lazily under a lock, and each one's earliest start date is taken from updater
 * data read from the registry. A symbol that cannot be resolved, or a database that cannot be
 * opened, comes back as AccessDenied instead of an exception, and diagnostics go to a daily log
 * file under logpath.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using Microsoft.Win32;
using Alvolix.Utils;

namespace EllaRel.DataAccess
{
	public static partial class Api
	{
		/// <summary>
		/// Set by InitAPI and tested first in every guard, so once it is true the guards never call
		/// InitAPI again.
		/// </summary>
		private static bool _ellaRelAPIavailable;

		/// <summary>
		/// Serializes first-time opening in GetDBBaseFor, so two threads that ask for the same
		/// unopened database do not both load it. Databases that are already open are returned
		/// without taking this lock.
		/// </summary>
		private static readonly object _dbbaseopener = new object();


		/// <summary>
		/// Win32 call that turns a string into a message number. Every process that registers the
		/// same string gets the same number, and it returns zero if registration fails.
		/// </summary>
		[System.Runtime.InteropServices.DllImportAttribute("user32.dll", EntryPoint = "RegisterWindowMessage", CallingConvention = System.Runtime.InteropServices.CallingConvention.Winapi, CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
		private static extern uint RegisterWindowMessage([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.LPTStr)] string lpString);

		private static DateTime start1990;
		private static DateTime start1992;
		private static DateTime start20yearago;
		private static DateTime start10yearago;
		private static DateTime start5yearago;
		private static DateTime endmax;
		private static DateTime minstartdate;

		private static bool logAppUsage = false;
		private static string _usageApp = "";

		private static readonly object _apiUsageLock = new object();

		private static Dictionary<int, ApiUsage> _apiAssetIdUsage = new Dictionary<int, ApiUsage>();

		private static Dictionary<string, ApiUsage> _apiAppUsage = new Dictionary<string, ApiUsage>();

		private static string[] au_hicindexnames = { "ASX20", "ASX50", "ASX100", "ASX200", "ASX300", "AllOrds" };

		private static string[] ca_hicindexnames = { "TSX60", "TSXComposite" };

		private static string[] us_hicindexnames = { "SP500", "SP400", "SP600", "SP1500", "NASDAQ100", "DJIA", "Russell1000", "Russell2000", "Russell3000" };

		private static int intflavour;
		private static int codemaploadedEditionID;
		private static DateTime codemaplastmodified;
		private static DateTime codemaplastcheck;
		private static bool codemapIsDirty;

		private static bool codemapalreadyHasALock;

		private static string logpath;

		private static ConcurrentDictionary<string, long> statsCalls = new ConcurrentDictionary<string, long>();

		private static ConcurrentDictionary<string, double> statsTimes = new ConcurrentDictionary<string, double>();

		static object codeMapLock = new object();


		/// <summary>
		/// As written this always sets the flag and returns true, so the `_ellaRelAPIavailable ||
		/// InitAPI()` guards in the public methods fall through to their workers.
		/// </summary>
		private static bool InitAPI()
		{
			_ellaRelAPIavailable = true;
			return true;
		}
		
		public static uint UpdaterMessageID;

		private static string NDUMessagename = "NDU_UPDATER_MESSAGE";

		/// <summary>
		/// Only databases present as keys here can be served by GetDBBaseFor. A null value means
		/// the key is known but not yet open, or its last open attempt failed. The value is
		/// replaced by the opened object only on success.
		/// </summary>
		private static Dictionary<Database, DBBase> dbList = new Dictionary<Database, DBBase>();

		internal static EditionCollection Editions;

		private static Dictionary<string, assetIdDatabase> underlyingSymbolToassetIdDatabase;

		private static Dictionary<int, SymbolDatabase> underlyingAssetIdToSymbolDatabase;

		private static Dictionary<int, string> underlyingAssetIdToSecurityName;

		private static Dictionary<int, string> underlyingAssetIdToSecurityNameShort;

		private static Dictionary<int, string> underlyingAssetIdSymbol;

		private static Dictionary<string, int> underlyingSymbolassetId;

		private static List<string> underlyingVdb;

		private static SQLiteConnection dbCoreCon;

		private static WeeklyChartType weeklyChartData;

		private static MonthlyChartType monthlyChartData;

		//We need the ngdb path only in cases where the registry can't be accessed
		//or in cases where we need the watchlist folder since it might be in a different path that is not normally in the ngdb
		static string globalNgdbPath;
		public static string WatchlistPath;

		private static DateTime NextCheckOfPaddingAndAdjustmentSettings;

		[System.Obsolete("LastChangeOfPaddingAndAdjustmentSettings isn't used by new plugins... it will be deprecated.  Avoid using this")]
		public static DateTime LastChangeOfPaddingAndAdjustmentSettings;

		internal static WriteErrorHandler WriteError;

		
		/// <summary>
		/// Returns the opened database object for a database, opening it on first use
		/// </summary>
		/// <param name="db">database</param>
		/// <returns>The database object, or null if it could not be opened</returns>
		internal static DBBase GetDBBaseFor(Database db)
		{
			// An absent key is logged and returns null, which the workers below turn into
			// AccessDenied.
			if (!dbList.ContainsKey(db))
			{
				AppendToAPILog($"Requested DB that does not exist {db.ToString()}");
				return null;
			}

			// Fast path outside the lock for a database that is already open. The check is
			// repeated inside the lock because another thread may have opened it in between.
			if (dbList[db] != null)
				return dbList[db];

			//its null 
			lock (_dbbaseopener)
			{
				//really yes its null
				if (dbList[db] != null)
					return dbList[db];

				//refresh cache
				APIHelper.RefreshPlastupdate();

				// LoadDB fills dbBase through ref. A null or invalid result returns null without
				// caching anything, so a later request retries the open from scratch.
				DBBase dbBase = null;
				LoadDB(globalNgdbPath,db, ref dbBase);
				if (dbBase == null || !dbBase.databaseIsValid)
					return null;

				// The updater's per-database dates are keyed by db.ToString(). When an entry
				// exists it overrides minStartDate, and a failure while converting it leaves the
				// loaded value in place.
				Dictionary<string, CobraDateTimeRecordstatus> dbfd = new Dictionary<string, CobraDateTimeRecordstatus>();
				DetermineDBFD(ref dbfd);
				if ((dbfd != null) && dbfd.ContainsKey(db.ToString()))
				{
					try
					{
						dbBase.minStartDate = dbfd[db.ToString()].DateTime;
					}
					catch
					{
					}
				}

				// Only a database that loaded some price data is cached. Otherwise the slot stays
				// null, this call returns that null, and the next request goes through the lock
				// and LoadDB again.
				if (dbBase.DBLoaded != TypeOfPriceDatabase.NothingLoaded)
				{
					AppendToAPILog($"Opened {db.ToString()}");
					dbList[db] = dbBase;
				}
				else
				{
					AppendToAPILog($"Could not open {db.ToString()}");
				}
			}

			return dbList[db];            
		}
		/// <summary>
		/// Fills dbfd from the updater's registry value, which holds comma-separated name=date
		/// items. An item is kept only when splitting it on '=' gives exactly two parts. From the
		/// sample below, '1971CL=20180329' is stored under '1971CL', while the first item splits
		/// into three parts and is dropped. When the registry value is empty, dbfd is returned
		/// untouched.
		/// </summary>
		private static void DetermineDBFD(ref Dictionary<string, CobraDateTimeRecordstatus> dbfd)
		{
			if (!(_ellaRelAPIavailable || InitAPI()))
				return;

			//see what the updater has to say about the databases we've loaded
			string val = (string)Alvolix.Utils.NgRegUtils.readRegValue(Registry.CurrentUser, NduApiGlobals.NduRegistryHive, "dbfd", "");

			if (val == "")
				return; //we are here if no data

			//decode the random xor we did
			val = val.EnDeCode();

			//add the databases the updater knows about
			//Engine=281|US Equities=20140114,1971CL=20180329
			var items = val.Split(',');
			// Clearing happens only after a non-empty value was read, so the caller's entries are
			// discarded only when new data replaces them.
			dbfd.Clear();
			foreach (var item in items)
			{
				var keyAndDate = item.Split('=');
				if (keyAndDate.Length == 2)
				{
					var ds = keyAndDate[1];
					// An eight-character date is parsed and any other length becomes
					// DateTime.MinValue. A repeated name keeps the later item's date, because the
					// indexer assignment overwrites.
					if (ds.Length == 8)
						dbfd[keyAndDate[0]] = new CobraDateTimeRecordstatus(ds);
					else
						dbfd[keyAndDate[0]] = new CobraDateTimeRecordstatus(DateTime.MinValue);
				}
			}
		}
		/// <summary>
		/// Reports the SQLite engine version of the core connection. It returns a text message
		/// instead when the guard fails or no core connection is open.
		/// </summary>
		public static string DllVersion
		{
			get
			{
				if (!(_ellaRelAPIavailable || InitAPI()))
				{
					return "EllaRel API not available - perhaps NDU is not installed";
				}

				if (dbCoreCon == null)
				{
					return "No Database Loaded";
				}
				else
				{
					return dbCoreCon.ServerVersion;
				}
			}
		}
		/// <summary>
		/// Appends one line to a file named with the UTC day in yyyyMMdd form. Each line is
		/// prefixed with both the UTC and the local timestamp. logpath must already be set, because
		/// Path.Combine rejects null. When dothreadinfo is true, the thread, process and AppDomain
		/// ids are appended so that lines from concurrent writers can be told apart.
		/// </summary>
		internal static void AppendToAPILog(string line, bool dothreadinfo = true)
		{
			string logfile = System.IO.Path.Combine(logpath, "NduAPI.dotnet." + DateTime.UtcNow.ToString("yyyyMMdd") + ".txt");
			string datePrefix = DateTime.UtcNow.ToString("yyyyMMdd HH:mm:ss") + " (" + DateTime.Now.ToString("yyyyMMdd HH:mm:ss") + ") ";

			string threadInfo = "";
			if (dothreadinfo)
				threadInfo = $" ThreadID: {Thread.CurrentThread.ManagedThreadId} Processid: {Process.GetCurrentProcess().Id} Process: { Process.GetCurrentProcess().ProcessName} AppDomain: { AppDomain.CurrentDomain.Id}";

			NgUtils.LogToFileWithLocking(logfile, datePrefix + line + threadInfo);
		}


		/// <summary>
		/// Returns the API and SITableControl Version - Note that the Database
		/// version which is different, is accessible via GetInfo("Version")
		/// </summary>
		public static string Version
		{
			get
			{
				// Reads the file version resource of this assembly's file on disk, not anything
				// from the databases.
				return FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;
			}
		}

		/// <summary>
		/// The assembly identity version, which can differ from the file version that Version
		/// returns.
		/// </summary>
		public static string AssemblyVersion
		{
			get
			{
				return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
			}
		}

		/// <summary>
		/// Returns exactly what Version returns.
		/// </summary>
		[System.Obsolete("Use Version instead")]
		public static string ReleaseVersion
		{
			get
			{
				return FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;
			}
		}

		/// <summary>
		/// Public entry points share one pattern: the availability guard, then a worker. Callers
		/// should test the result before using the value, because the value may be null or empty on
		/// any failure.
		/// </summary>
		public static (OperationResult result, string classificationvalue) GetClassification(string symbol, ClassificationScheme cs,
			ClassificationResult res)
		{
			if (!(_ellaRelAPIavailable || InitAPI()))
			{
				return (OperationResult.EllaRelInitFailed, null);
			}

			return GetClassificationWorker(symbol, cs, res);
		}

		/// <summary>
		/// Resolves the symbol to its asset id and database, then asks that database. An unknown
		/// symbol and an unopenable database both give AccessDenied with a null value.
		/// </summary>
		private static (OperationResult result, string classificationvalue) GetClassificationWorker(string symbol, ClassificationScheme cs,
			ClassificationResult res)
		{
			var asset = GetAssetIdAndDatabase(symbol);
			if (asset == null)
				return (OperationResult.AccessDenied, null);

			var dbBase = GetDBBaseFor(asset.Db);
			if (dbBase == null)
				return (OperationResult.AccessDenied, null);

			return dbBase.GetClassification(asset.assetId, cs, res);
		}

		public static (OperationResult result, string classificationvalue) GetClassification(int assetId, ClassificationScheme cs,
			ClassificationResult res)
		{
			if (!(_ellaRelAPIavailable || InitAPI()))
			{
				return (OperationResult.EllaRelInitFailed, "");
			}

			return GetClassificationWorker(assetId, cs, res);
		}

		/// <summary>
		/// Same path as the symbol worker, but it starts from the asset id and looks up which
		/// database holds it.
		/// </summary>
		private static (OperationResult result, string classificationvalue) GetClassificationWorker(int assetId, ClassificationScheme cs,
			ClassificationResult res)
		{
			var symbolDatabase = GetSymbolAndDatabase(assetId);
			if (symbolDatabase == null)
				return (OperationResult.AccessDenied, null);

			var dbBase = GetDBBaseFor(symbolDatabase.Db);
			if (dbBase == null)
				return (OperationResult.AccessDenied, null);

			return dbBase.GetClassification(assetId, cs, res);
		}

		/// <summary>
		/// Internal variant without the availability guard. It returns only the string, which is
		/// empty on any lookup failure, and passes doRefresh to the database's preload lookup.
		/// </summary>
		internal static string GetClassificationAdv(int assetId, ClassificationScheme cs,
			ClassificationResult res, bool doRefresh = false)
		{
			var symbolDatabase = GetSymbolAndDatabase(assetId);
			if (symbolDatabase == null)
				return "";

			var dbBase = GetDBBaseFor(symbolDatabase.Db);
			if (dbBase == null)
				return "";

			return dbBase.GetClassificationPRELOAD(assetId, cs, res, doRefresh);
		}

		public static (OperationResult result, string classificationvalue) GetClassificationAtLevel(string symbol, ClassificationScheme cs,
			ClassificationResult res, int level)
		{
			if (!(_ellaRelAPIavailable || InitAPI()))
			{
				return (OperationResult.EllaRelInitFailed, "");
			}

			return GetClassificationAtLevelWorker(symbol, cs, res, level);
		}

		/// <summary>
		/// Level lookup follows the same resolve, open and delegate path, passing level through
		/// unchanged.
		/// </summary>
		private static (OperationResult result, string classificationvalue) GetClassificationAtLevelWorker(string symbol, ClassificationScheme cs,
			ClassificationResult res, int level)
		{
			var asset = GetAssetIdAndDatabase(symbol);
			if (asset == null)
				return (OperationResult.AccessDenied, null);

			var dbBase = GetDBBaseFor(asset.Db);
			if (dbBase == null)
				return (OperationResult.AccessDenied, null);

			return dbBase.GetClassificationAtLevel(asset.assetId, cs, res, level);
		}

		public static (OperationResult result, string classificationvalue) GetClassificationAtLevel(int assetId, ClassificationScheme cs,
			ClassificationResult res, int level)
		{
			if (!(_ellaRelAPIavailable || InitAPI()))
			{
				return (OperationResult.EllaRelInitFailed, "");
			}
			return GetClassificationAtLevelWorker(assetId, cs, res, level);
		}

		private static (OperationResult result, string classificationvalue) GetClassificationAtLevelWorker(int assetId, ClassificationScheme cs,
			ClassificationResult res, int level)
		{
			var symbolDatabase = GetSymbolAndDatabase(assetId);
			if (symbolDatabase == null)
				return (OperationResult.AccessDenied, null);

			var dbBase = GetDBBaseFor(symbolDatabase.Db);
			if (dbBase == null)
				return (OperationResult.AccessDenied, null);

			return dbBase.GetClassificationAtLevel(assetId, cs, res, level);
		}

		//btw we will allow .ca and .au index combinations as some (api reference) sample code uses this - but we will remove in the future
		// so we won't document this
		public static (OperationResult result, string idxval) GetCorrespondingIndustryIndex(string symbol, string indexfamilycode, int level,
			string indexpricetypestring)
		{
			if (!(_ellaRelAPIavailable || InitAPI()))
			{
				return (OperationResult.EllaRelInitFailed, "");
			}

			return GetCorrespondingIndustryIndexWorker(symbol, indexfamilycode, level, indexpricetypestring);
		}

		/// <summary>
		/// Finds the index in a family that matches the symbol's industry at a given level. The
		/// symbol's ICB code is read first. The family code then picks an index number, a suffix
		/// flag and an asset id that serves only to locate the database holding the index data. The
		/// price type picks price or total return, and the code is cut to the requested level
		/// before the database resolves the index.
		/// </summary>
		private static (OperationResult result, string idxval) GetCorrespondingIndustryIndexWorker(string symbol, string indexfamilycode, int level,
			string indexpricetypestring)
		{
			OperationResult result;

			var sd = GetAssetIdAndDatabase(symbol);
			if (sd == null) // just to be able to detect symbol errors
			{
				result = OperationResult.AccessDenied;
				return (result, null);
			}

			//determine calssification - assume icb for now
			ClassificationScheme scheme = ClassificationScheme.INDUSTRY_q1icb19_01Jan10;
			int requestedIndex = 0;
			string classval = "";
			(result, classval) = GetClassification(symbol, scheme, ClassificationResult.Default);

			// This goes through the public GetClassification, so the guard runs again, and any
			// failure result is passed straight back with a null value.
			if (!result.IsSuccess())
				return (result, null);
			// Empty, 'n/a' and null all mean there is no classification. Comparing a null string
			// with == simply yields false, so the order of these tests does not matter.
			if ((classval == "") || (classval == "n/a") || (classval == null))
			{
				result = OperationResult.Warning;
				result.ErrorMessage = $"{symbol} has no classification - cannot determine corresponding";
				return (result, null);
			}

			//best effort...
			int index = 0;
			int ttntrsuffix = 0;
			// The .au and .ca suffixed forms map to the same values as the bare codes. Any family
			// code not listed ends with ErrorAccessingItem and its message.
			if (indexfamilycode == "$SPX")
			{
				index = 1;      // $SPX
				requestedIndex = 392;   // SPX Vanilla
			}
			else if (indexfamilycode == "$SPXSELECT")
			{
				index = 1;      // $SPX
				ttntrsuffix = 1; //satisfy us equites
				requestedIndex = 392;   // SPX Vanilla  (the differentiation of vanilla vs select is implemented in the class )
			}
			else if (indexfamilycode == "$SP1500")
			{
				index = 2;      // $SP1500
				requestedIndex = 202563;   // SP1500 Vanilla
			}
			else if ((indexfamilycode == "$XJO") || (indexfamilycode == "$XJO.au"))
			{
				index = 3;
				requestedIndex = 14702; // AS200 Vanilla
			}
			else if ((indexfamilycode == "$XKO") || (indexfamilycode == "$XKO.au"))
			{
				index = 4;
				requestedIndex = 14706; // KS200 KS200
			}
			else if ((indexfamilycode == "$SPTSX") || (indexfamilycode == "$SPTSX.ca") || (indexfamilycode == "$ST"))
			{
				index = 9;
				requestedIndex = 540631;    // SPTSX  SPTSX
			}
			else if ((indexfamilycode == "$SPTSXCAPPED") || (indexfamilycode == "$SPTSXCAPPED.ca"))
			{
				index = 9;
				ttntrsuffix = 1; //satisfy ca equites
				requestedIndex = 540631;    // SPTSX Vanilla (the differentiation of caapped vs not is implemented in the class )
			}
			else
			{
				result = OperationResult.ErrorAccessingItem;
				result.ErrorMessage = $"{indexfamilycode} is not unknown/not supported";
				return (result, null);
			}

			//($Total Return); //default ttn type (ttntr type = $SP500TR); ttntr=2
			//workout the type of equities
			int ttntr = 1; //aka price - $SP500
			// Only these four exact spellings select total return (2). Anything else, including
			// null or other casing, stays price (1).
			if (indexpricetypestring == "TR" || indexpricetypestring == "Total Return" || indexpricetypestring == "total return" ||
				indexpricetypestring == "Total return")
			{
				ttntr = 2;
			}

			//  figure out which level we want
			if (scheme == ClassificationScheme.INDUSTRY_q1icb19_01Jan10)
			{
				//levels are 1 based
				if (level == 3)
				{
					// ICB codes are treated as eight characters in two-digit levels, and every
					// digit below the requested level is zeroed. For example, '10203040' becomes
					// '10203000' at level 3, '10200000' at level 2 and '10000000' at level 1. Any
					// other level leaves the code whole. Remove needs at least eight characters
					// here.
					classval = classval.Remove(6, 2).Insert(6, "00");
				}
				else if (level == 2)
				{
					classval = classval.Remove(4, 4).Insert(4, "0000");
				}
				else if (level == 1)
				{
					classval = classval.Remove(2, 6).Insert(2, "000000");
				}
				//gics...
			}
			else if (scheme == ClassificationScheme.SECTOR_m1gics18_11Sep18)
			{
				// GICS codes follow the same rule with ten characters and four levels. For
				// example, level 2 keeps the first four digits and zeroes the last six.
				if (level == 4)
				{
					classval = classval.Remove(8, 2).Insert(8, "00");
				}
				else if (level == 3)
				{
					classval = classval.Remove(6, 4).Insert(6, "0000");
				}
				else if (level == 2)
				{
					classval = classval.Remove(4, 6).Insert(4, "000000");
				}
				else if (level == 1)
				{
					classval = classval.Remove(2, 8).Insert(2, "00000000");
				}
			}
			//now take the corresponding index asset id and make a modified class value based on which flavour we want (price index of TR index)

			var symbolDatabase = GetSymbolAndDatabase(requestedIndex);
			// requestedIndex only chooses which database answers. The choice of index itself
			// travels in index and ttntrsuffix.
			if (symbolDatabase == null)
			{
				result = OperationResult.AccessDenied;
				return (result, null);
			}

			var dbBase = GetDBBaseFor(symbolDatabase.Db);
			if (dbBase == null)
			{
				result = OperationResult.AccessDenied;
				return (result, null);
			}

			// The database receives the cut code together with the family number, suffix flag,
			// level, scheme and price-or-total-return choice.
			return dbBase.CorrespondingIndustryIndex(index, ttntrsuffix, level, scheme, classval, ttntr);
		}
		//internal use only, not advertised in api specification
		public static (OperationResult result, List<AggregatedDividendInfo> dividends) GetAggregatedUnadjustedDividendList(string symbol)
		{
			if (!(_ellaRelAPIavailable || InitAPI()))
			{
				return (OperationResult.EllaRelInitFailed, null);
			}
			return GetAggregatedUnadjustedDividendListWorker(symbol);
		}

		public static (OperationResult result, List<AggregatedDividendInfo> dividends) GetAggregatedUnadjustedDividendList(int assetId)
		{
			if (!(_ellaRelAPIavailable || InitAPI()))
			{
				return (OperationResult.EllaRelInitFailed, null);
			}
			return GetAggregatedUnadjustedDividendListWorker(assetId);
		}

		//internal use only, not advertised in api specification
		private static (OperationResult result, List<AggregatedDividendInfo> dividends) GetAggregatedUnadjustedDividendListWorker(string symbol)
		{
			var asset = GetAssetIdAndDatabase(symbol);
			if (asset == null)
				return (OperationResult.AccessDenied, null);

			// The symbol overload only resolves the id and then reuses the asset-id worker, which
			// does its own database lookup.
			return GetAggregatedUnadjustedDividendListWorker(asset.assetId);
		}
		//internal use only, not advertised in api specification
		private static (OperationResult result, List<AggregatedDividendInfo> dividends) GetAggregatedUnadjustedDividendListWorker(int assetId)
		{
			var symbolDatabase = GetSymbolAndDatabase(assetId);
			if (symbolDatabase == null)
				return (OperationResult.AccessDenied, null);

			var dbBase = GetDBBaseFor(symbolDatabase.Db);
			if (dbBase == null)
				return (OperationResult.AccessDenied, null);

			return dbBase.GetAggregatedDividendInfo(assetId);
		}
		public static (OperationResult result, List<RecIndicator> series) GetDividendTimeSeries(string symbol, DateTime startDate, DateTime endDate)
		{
			if (!(_ellaRelAPIavailable || InitAPI()))
			{
				return (OperationResult.EllaRelInitFailed, null);
			}
			return GetDividendTimeSeriesWorker(symbol, startDate, endDate);
		}

		public static (OperationResult result, List<RecIndicator> series) GetDividendTimeSeries(int assetId, DateTime startDate, DateTime endDate)
		{
			if (!(_ellaRelAPIavailable || InitAPI()))
			{
				return (OperationResult.EllaRelInitFailed, null);
			}
			return GetDividendTimeSeriesWorker(assetId, startDate, endDate);
		}

		private static (OperationResult result, List<RecIndicator> series) GetDividendTimeSeriesWorker(string symbol, DateTime startDate, DateTime endDate)
		{
			// Membership is checked first, so asset below is not null. The database is opened
			// here, and the asset-id worker resolves it again before querying.
			if (!symbolToassetIdDatabase.ContainsKey(symbol))
			{
				return (OperationResult.AccessDenied, null);
			}

			var asset = GetAssetIdAndDatabase(symbol);
			var dbBase = GetDBBaseFor(asset.Db);
			if (dbBase == null)
				return (OperationResult.AccessDenied, null);

			return GetDividendTimeSeriesWorker(asset.assetId, startDate, endDate);
		}

		private static (OperationResult result, List<RecIndicator> series) GetDividendTimeSeriesWorker(int assetId, DateTime startDate, DateTime endDate)
		{
			var symbolDatabase = GetSymbolAndDatabase(assetId);
			if (symbolDatabase == null)
				return (OperationResult.AccessDenied, null);

			var dbBase = GetDBBaseFor(symbolDatabase.Db);
			if (dbBase == null)
				return (OperationResult.AccessDenied, null);

			return dbBase.GetDividendTimeSeries(assetId, startDate, endDate);
		}

		public static (OperationResult result, List<DividendInfo> dividends) GetUnadjustedDividendList(string symbol, DateTime startDate = new DateTime(),
			DateTime endDate = new DateTime(), bool showUpcomingDividends = false)
		{
			if (!(_ellaRelAPIavailable || InitAPI()))
			{
				return (OperationResult.EllaRelInitFailed, new List<DividendInfo>());
			}
			return GetUnadjustedDividendListWorker(symbol, startDate, endDate, showUpcomingDividends);
		}

		/// <summary>
		/// With exactly three arguments, C# prefers this overload over the four-parameter one
		/// because it needs no default values, so such calls raise the obsolete warning. Calls with
		/// one, two or four arguments bind to the non-obsolete overload.
		/// </summary>
		[System.Obsolete("GetUnadjustedDividendList without specifying showUpcomingDividends is obsolete - please add the showUpcomingDividends to your call")]
		public static (OperationResult result, List<DividendInfo> dividends) GetUnadjustedDividendList(string symbol, DateTime startDate,
			DateTime endDate)
		{
			return GetUnadjustedDividendList(symbol, startDate, endDate, false);
		}

		[System.Obsolete("GetUnadjustedDividendList without specifying showUpcomingDividends is obsolete - please add the showUpcomingDividends to your call")]
		public static (OperationResult result, List<DividendInfo> dividends) GetUnadjustedDividendList(int assetId, DateTime startDate,
			DateTime endDate)
		{
			return GetUnadjustedDividendList(assetId, startDate, endDate, false);
		}

		public static (OperationResult result, List<DividendInfo> dividends) GetUnadjustedDividendList(int assetId, DateTime startDate = new DateTime(),
			DateTime endDate = new DateTime(), bool showUpcomingDividends = false)
		{
			if (!(_ellaRelAPIavailable || InitAPI()))
			{
				return (OperationResult.EllaRelInitFailed, null);
			}
			return GetUnadjustedDividendListWorker(assetId, startDate, endDate, showUpcomingDividends);
		}

		private static (OperationResult result, List<DividendInfo> dividends) GetUnadjustedDividendListWorker(string symbol, DateTime startDate = new DateTime(),
			DateTime endDate = new DateTime(), bool showUpcomingDividends = false)
		{
			if (!symbolToassetIdDatabase.ContainsKey(symbol))
			{
				return (OperationResult.AccessDenied, null);
			}

			var asset = GetAssetIdAndDatabase(symbol);
			return GetUnadjustedDividendListWorker(asset.assetId, startDate, endDate, showUpcomingDividends);
		}

		private static (OperationResult result, List<DividendInfo> dividends) GetUnadjustedDividendListWorker(int assetId, DateTime startDate = new DateTime(),
			DateTime endDate = new DateTime(), bool showUpcomingDividends = false)
		{
			// A default DateTime means the date was not given. The start widens to the fixed early
			// date and the end to the current local time, so a call with no dates covers
			// everything from that start up to now.
			if (startDate == new DateTime())
				startDate = new DateTime(1900, 1, 1);
			if (endDate == new DateTime())
				endDate = DateTime.Now;

			// Unknown ids are rejected before GetSymbolAndDatabase, whose result is then used
			// without a null check.
			if (!assetIdToSymbolDatabase.ContainsKey(assetId))
			{
				return (OperationResult.AccessDenied, null);
			}
			var symbolDatabase = GetSymbolAndDatabase(assetId);

			var dbBase = GetDBBaseFor(symbolDatabase.Db);
			if (dbBase == null)
				return (OperationResult.AccessDenied, null);

			return dbBase.GetUnadjustedDividendList(assetId, startDate, endDate, showUpcomingDividends);
		}
		/// <summary>
		/// Internal lookups skip the availability guard and otherwise follow the same resolve, open
		/// and delegate path.
		/// </summary>
		internal static (OperationResult result, List<DilutionInfo> dilutions) GetDilutionInfo(int assetId)
		{
			var symbolDatabase = GetSymbolAndDatabase(assetId);
			if (symbolDatabase == null)
				return (OperationResult.AccessDenied, null);

			var dbBase = GetDBBaseFor(symbolDatabase.Db);
			if (dbBase == null)
				return (OperationResult.AccessDenied, null);

			return dbBase.GetDilutionInfo(assetId);
		}
		internal static (OperationResult result, List<DilutionInfo> dilutions) GetDilutionInfo(string symbol)
		{
			// The ContainsKey check lets the asset below be used directly. Both failures map to
			// AccessDenied with a null list.
			if (!symbolToassetIdDatabase.ContainsKey(symbol))
			{
				return (OperationResult.AccessDenied, null);
			}

			var asset = GetAssetIdAndDatabase(symbol);
			return GetDilutionInfo(asset.assetId);
		}

		internal static (OperationResult result, List<DividendInfo> dividends) GetRealTestD2(int assetId)
		{
			var symbolDatabase = GetSymbolAndDatabase(assetId);
			if (symbolDatabase == null)
				return (OperationResult.AccessDenied, null);

			var dbBase = GetDBBaseFor(symbolDatabase.Db);
			if (dbBase == null)
				return (OperationResult.AccessDenied, null);

			return dbBase.GetRealTestD2(assetId);
		}
		/// <summary>
		/// paddingSetting and limit are forwarded unchanged to the database, with -1 as limit's
		/// default.
		/// </summary>
		public static (OperationResult result, List<RecIndicator> series) GetDividendYieldTimeSeries(string symbol, DateTime startdate, 
			DateTime enddate, PaddingType paddingSetting, int limit = -1)
		{
			if (!(_ellaRelAPIavailable || InitAPI()))
			{
				return (OperationResult.EllaRelInitFailed, null);
			}
			return GetDividendYieldTimeSeriesWorker(symbol, startdate, enddate, paddingSetting, limit);
		}

		private static (OperationResult result, List<RecIndicator> series) GetDividendYieldTimeSeriesWorker(string symbol, DateTime startdate, 
			DateTime enddate, PaddingType paddingSetting, int limit = -1)
		{
			if (!symbolToassetIdDatabase.ContainsKey(symbol))
			{
				return (OperationResult.AccessDenied, null);
			}
			// The ContainsKey check above makes it possible to index the map directly, without
			// going through GetAssetIdAndDatabase.
			return GetDividendYieldTimeSeriesWorker(symbolToassetIdDatabase[symbol].assetId, startdate, enddate, paddingSetting, limit);
		}

		public static (OperationResult result, List<RecIndicator> series) GetDividendYieldTimeSeries(int assetId, DateTime startdate,
			DateTime enddate, PaddingType paddingSetting, int limit = -1)
		{
			if (!(_ellaRelAPIavailable || InitAPI()))
			{
				return (OperationResult.EllaRelInitFailed, null);
			}
			return GetDividendYieldTimeSeriesWorker(assetId, startdate, enddate, paddingSetting, limit);
		}

		private static (OperationResult result, List<RecIndicator> series) GetDividendYieldTimeSeriesWorker(int assetId, DateTime startdate,
			DateTime enddate, PaddingType paddingSetting, int limit = -1)

		{
			if (!assetIdToSymbolDatabase.ContainsKey(assetId))
			{
				return (OperationResult.AccessDenied, null);
			}

			// Here too the map is indexed directly after the ContainsKey check, instead of going
			// through GetSymbolAndDatabase.
			var dbBase = GetDBBaseFor(assetIdToSymbolDatabase[assetId].Db);
			if (dbBase == null)
				return (OperationResult.AccessDenied, null);

			return dbBase.GetDividendYieldTimeSeries(assetId, startdate, enddate, paddingSetting, limit);
		}

		/// <summary>
		/// Returns the field's value and its date as nullables. Both are null whenever this layer
		/// reports a failure.
		/// </summary>
		public static (OperationResult result, double? value, DateTime? ddate) GetFundamentals(string symbol, string field)
		{
			if (!(_ellaRelAPIavailable || InitAPI()))
			{
				return (OperationResult.EllaRelInitFailed, null, null);
			}
			return GetFundamentalsWorker(symbol, field);
		}

		private static (OperationResult result, double? value, DateTime? ddate) GetFundamentalsWorker(string symbol, string field)
		{
			var asset = GetAssetIdAndDatabase(symbol);
			if (asset == null)
				return (OperationResult.AccessDenied, null, null);

			var dbBase = GetDBBaseFor(asset.Db);
			if (dbBase == null)
				return (OperationResult.AccessDenied, null, null);

			return dbBase.GetFundamentalsData(asset.assetId, field);
		}

		/// <summary>
		/// Mirrors the symbol overload but starts from the asset id.
		/// </summary>
		public static (OperationResult result, double? value, DateTime? ddate) GetFundamentals(int assetId, string field)
		{
			if (!(_ellaRelAPIavailable || InitAPI()))
			{
				return (OperationResult.EllaRelInitFailed, null, null);
			}
			return GetFundamentalsWorker(assetId, field);
		}
	}
}
