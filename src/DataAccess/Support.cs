using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Data.SQLite;

namespace EllaRel.DataAccess
{
    public static partial class Api
    {
        internal delegate void WriteErrorHandler(int id, string msg);
    }

    /// <summary>
    /// PriceDisplayController is used for determining the number of decimal places and style of diplay of stock prices.
    /// </summary>
    public class PriceDisplayController
    {
        internal double TickSize;
        internal int FractionDisplayedID = 0;
        internal int ConversionFactor = 0;
        internal int Divisor = 0;
        internal int DecimalPlaces = 0;
        internal int FractionalPlaces = 0;
        internal bool ShowAsFractional = false;
        internal int FractionalBase;

        /// <summary>
        /// Produces the formatted price from its numerical value
        /// </summary>
        /// <param name="price">The value of the price calculated from the floats price, high, low, open or volume field subtracting 1000.</param>
        /// <returns>string  The price displayed using the like you have in contract prices Examples: 113^1224 refers 113 and 12/64ths of a point plus 0.004 of a tick if you have selected 4th decimal place display or as a normal decimal number if ShowAsFractional = false</returns>
        public string FormattedPrice(float? price)
        {
            // A one-argument call binds to this overload rather than to the one with the optional
            // parameter. It therefore never adds thousands separators, even though that parameter
            // defaults to false.
            return FormattedPrice(price, true, System.Globalization.CultureInfo.CurrentUICulture.NumberFormat);
        }

        /// <summary>
		/// Produces the formatted price from its numerical value
        /// </summary>
        /// <param name="price">The value of the price calculated from the floats price, high, low, open or volume field subtracting 1000.</param>
        /// <param name="noThousandsSeparator">True means we don't add , numbers over 999 in value else we do</param>
        /// <returns>string  The price displayed using the like you have in contract prices Examples: 113^1224 refers 113 and 12/64ths of a point plus 0.004 of a tick if you have selected 4th decimal place display or as a normal decimal number if ShowAsFractional = false</returns>
        public string FormattedPrice(float? price, bool noThousandsSeparator = false)
        {
            return FormattedPrice(price, noThousandsSeparator, System.Globalization.CultureInfo.CurrentUICulture.NumberFormat);
        }

        /// <summary>
        /// Produces the formatted price from its numerical value
        /// </summary>
        /// <param name="price">The value of the price calculated from the floats price, high, low, open or volume field subtracting 1000.</param>
        /// <param name="noThousandsSeparator">True means we don't add , numbers over 999 in value else we do</param>
        /// <param name="nfi">Number format that contains customization information system.</param>
        /// <returns>string The price displayed using the like you have in contract prices Examples: 113^1224 refers 113 and 12/64ths of a point plus 0.004 of a tick if you have selected 4th decimal place display or as a normal decimal number if ShowAsFractional = false  </returns>
        public string FormattedPrice(float? price, bool noThousandsSeparator, System.Globalization.NumberFormatInfo nfi)
        {
            string ret = "";
            if (!price.HasValue || !price.HasValue)
            {
                ret = "NULL";
            }
            else if (ShowAsFractional == true)
            {
                double p = (double)price;
                // Snaps the price to the nearest multiple of TickSize, with an exact half tick
                // rounding up. With TickSize 0.25, 10.30 becomes 10.25 and 10.40 becomes 10.50.
                // TickSize must not be zero, because p % 0 is NaN for doubles.
                double newprice = p - p % TickSize + (p % TickSize < TickSize / 2 ? 0 : TickSize);
                double WholePart = Math.Truncate(newprice);
                string strWholePart = WholePart.ToString();
                // The fraction is counted in 1/FractionalBase steps and truncated. With
                // FractionalBase 32, 113.375 gives whole part 113 and fraction 12, shown as
                // "113^12".
                double FractionalPart = Math.Floor((newprice - WholePart) * FractionalBase);
                // Digit count of FractionalBase, so fractions are zero-padded to a fixed width.
                // Base 32 or 64 gives 2 digits ("05"), and base 256 gives 3.
                int numOfDigits = (int)(Math.Floor(Math.Log10(FractionalBase) + 1));
                string strFractionalPart = FractionalPart.ToString().PadLeft(numOfDigits, '0');
                string DecPart = "";
                // ConversionFactor decides how one extra character is taken from the remainder
                // below one fractional step. Outside 33 to 256, nothing follows the fraction.
                if (ConversionFactor > 32 && ConversionFactor < 256)
                {
                    // The remainder is scaled by FractionalBase and by 10000, and only the first
                    // character of its "F" text is kept, so at most one character is appended.
                    double DecValue = (newprice - WholePart - (FractionalPart / FractionalBase)) * FractionalBase * 10000.0;
                    DecPart = DecValue.ToString("F", nfi).Substring(0, 1);
                }
                else if (ConversionFactor == 256)
                {
                    double DecValue = (newprice - WholePart - (FractionalPart / FractionalBase)) * FractionalBase;
                    // The remainder here stays below 1, so its "F" text has the form "0.dd" when
                    // the separator is one character. Index 2 is then its first decimal digit, and
                    // a longer separator in nfi would shift it.
                    DecPart = DecValue.ToString("F", nfi).Substring(2, 1);
                }
                ret = strWholePart + "^" + strFractionalPart + DecPart;
            }
            else
            {
                if (noThousandsSeparator == true)
                {
                    // Values above 999999 are cut to six significant figures before formatting, so
                    // 1234567.8 becomes 1234570.
                    if ((float)price > 999999)
                    {
                        double roundedPrice = RoundToSignificantFigures((double)price, 6);
                        ret = roundedPrice.ToString(nfi);
                    }
                    else if (FractionDisplayedID < 0)
                    {
                        double p = (double)price;
                        double newprice = p - p % TickSize + (p % TickSize < TickSize / 2 ? 0 : TickSize);
                        // The pattern has no group separator, so no thousands separator appears.
                        // Up to 20 decimals are kept, trailing zeros are dropped, and the "0"
                        // keeps a leading zero for values below 1.
                        ret = newprice.ToString("###################################################################0.####################", nfi);
                    }
                    else
                    {
                        // Formatted from the float itself, so only the digits a float carries are
                        // shown and no tick rounding applies.
                        ret = ((float)price).ToString(nfi);
                    }
                }
                else
                {
                    if ((float)price > 999999)
                    {
                        double roundedPrice = RoundToSignificantFigures((double)price, 6);
                        // Same rounding as above, but the "," in the pattern inserts the group
                        // separator from nfi.
                        ret = roundedPrice.ToString("###################################################################,0.####################", nfi);
                    }
                    else if (FractionDisplayedID < 0)
                    {
                        double p = (double)price;
                        double newprice = p - p % TickSize + (p % TickSize < TickSize / 2 ? 0 : TickSize);
                        ret = newprice.ToString("###################################################################,0.####################", nfi);
                    }
                    else
                    {
                        ret = ((float)price).ToString("###################################################################,0.####################", nfi);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Round off extra digits
        /// </summary>
        double RoundToSignificantFigures(double value, int n)
        {
            // Log10(0) is negative infinity, so zero must return before the digit count is taken.
            if (value == 0)
            {
                return 0;
            }

            // Digits left of the decimal point, using the magnitude. For 1234567.8 this is 7,
            // which gives scale -1 and magnitude 0.1 when n is 6.
            int digitsLeft = (int)Math.Ceiling(Math.Log10(value < 0 ? -value : value));
            int scale = n - digitsLeft;
            double magnitude = Math.Pow(10, scale);

            return Math.Round(value * magnitude) / magnitude;
        }
    }

    class ApiUsage
    {
        public long AccessesThisSession;
        public DateTime ThisSessionCutoff; // UTC time


        internal ApiUsage()
        {
            // The cutoff is the next midnight in UTC.
            ThisSessionCutoff = DateTime.UtcNow.Date.AddHours(24.0);
        }
    }

    class RecIndexParticipation
    {
        public DateTime Date;
        public bool InIndex;
    }

    public static partial class Api
    {

        internal class assetIdDatabase
        {
            public int assetId;
            public Database Db;
        }

        internal class SymbolDatabase
        {
            public string Symbol;
            public Database Db;
        }

        internal class RecWatchlist
        {
            public string Name;
            public int Navid;
            public Database Db;
            public RecWatchlist(string name, int navid, Database db)
			{
				Name = name;
				Navid = navid;
				Db = db;
			}

            
            public override string ToString()
            {
                return Name;
            }
        }

        /// <summary>
        /// Builds one SELECT of asset ids from the node's tables and where clause. It runs that
        /// query on every database listed in Dbs that is both a Database name and available. A null
        /// node gives an empty list.
        /// </summary>
        internal static SecurityList ReturnCandidateList_ForNavTree(NavTreeItem targetTree)
        {
            SecurityList scl = new SecurityList();
            List<Database> navtreeDbs = new List<Database>();
            if (targetTree == null)
            {
                return scl;
            }

            // Add assets table, and Join should already be satisified from the dbs part of the navtree table.
            string qs = "";
            List<string> tableContents = new List<string> { "asset a1" };

            // Every query keeps only assets whose pcode bitmask shares a bit with
            // APIHelper.LastUpdate.
            List<string> whereContents = new List<string> { String.Format("(a1.pcode&{0}>0)", APIHelper.LastUpdate) };

            if (targetTree.Tables.Length > 0)
            {
                // Duplicates are skipped by exact text only, so the same table written with other
                // spacing is added again.
                string[] parts = targetTree.Tables.Split(',');
                foreach (string str in parts)
                {
                    if (!tableContents.Contains(str))
                    {
                        tableContents.Add(str);
                    }
                }
            }

            if (targetTree.TablesWhere.Length > 0)
            {
                whereContents.Add(String.Format("({0})", targetTree.TablesWhere));
            }

            StringBuilder tableSB = new StringBuilder();
            foreach (string str in tableContents)
            {
                tableSB.Append(str + ",");
            }
            // tableContents always starts with "asset a1", so there is always a trailing comma to
            // drop.
            tableSB.Length -= 1;

            // Each clause is followed by "\r\nAND ", six characters, which are cut after the loop.
            // The list always holds the pcode clause, so there is always one to cut.
            StringBuilder whereSB = new StringBuilder();
            foreach (string str in whereContents)
            {
                whereSB.Append(String.Format("{0}\r\nAND ", str));
            }
            // remove last AND
            whereSB.Length -= 6;

            qs = String.Format("SELECT a1.assetid \r\nFROM {0} \r\nWHERE {1};", tableSB.ToString(), whereSB.ToString());
            navtreeDbs = new List<Database>();
            // Names must match a Database member exactly, in case and with no spaces around the
            // commas. Anything else, or a database that is not available, is left out without
            // notice.
            string[] dbstrs = targetTree.Dbs.Split(',');
            foreach (string str in dbstrs)
            {
                if (Enum.IsDefined(typeof(Database), str))
                {
                    Database db = (Database)Enum.Parse(typeof(Database), str);
                    if (Api.DBAvailable(db))
                    {
                        navtreeDbs.Add(db);
                    }
                }

            }

            GetSecurityList(navtreeDbs, qs, out scl);

            return scl;
        }

        /// <summary>
        /// Runs qs against each database in turn and merges the hits into one set of securities. A
        /// failure in one database is logged, and the loop goes on with the next.
        /// </summary>
        internal static void GetSecurityList(List<Database> dbList, string qs, out SecurityList items)
        {
            items = new SecurityList();
            long connectionTime = 0; long numGotten = 0;
            Stopwatch connectionTimer = new Stopwatch();
            Stopwatch allTimer = Stopwatch.StartNew();
            HashSet<Security> items_hs = new HashSet<Security>();
            
            int assetId = -1; string symbol = ""; string name = "";
            // A null list returns an empty list without reporting timing.
            if (dbList == null) { return; }

            // Get each stock/index from all available databases
            foreach (Database db in dbList)
            {
                Nis.Tools.NGTable table = null;
                try
                {
                    connectionTimer.Restart(); 
                    SQLiteConnection con = GetDBBaseFor(db).GetCoreCon; 
                    // connectionTime sums only the time spent obtaining connections, not the query itself.
                    connectionTime = connectionTime + connectionTimer.ElapsedMilliseconds;

                    // Replace date with a query specific DB start date for those DBs with a date type primary key
                    string replacedQS = qs; if (replacedQS.Contains("alvolixdbfd")) replacedQS = replacedQS.Replace("alvolixdbfd", Api.GetDBBaseFor(db).minStartDate.ToOADate().ToString(System.Globalization.CultureInfo.InvariantCulture));

                    table = new Nis.Tools.NGTable(new SQLiteCommand(replacedQS, con));
                    while (table.EOF == false)
                    {
                        assetId = table.FieldAsInteger(0);

                        // Get symbol and Name
                        bool stillGood = Api.GetSymbolAndName(assetId, out symbol, out name); numGotten = numGotten + 1;
                        // Asset ids whose symbol and name cannot be found are dropped but still
                        // counted in numGotten.
                        if (stillGood)
                        {
                            items_hs.Add(new Security(assetId, symbol, name));
                        }
                        table.Next();
                    }
                    table.Close();
                    // The list is rebuilt from the set after every database, so results gathered
                    // before a later failure are kept.
                    items = new SecurityList(items_hs);

                }
                catch (Exception ex)
                {
                    table?.Close();
                    Console.WriteLine("GetSecList3 Exception {{{0}}}  {1}  {2}", ex.Message, assetId, symbol);
                    if (WriteError != null) { WriteError.Invoke(1, "GetSecList3 Exception {" + ex.Message + "}"); }
                }
            }

            if (WriteError != null) { WriteError.Invoke(1, string.Format("getcodeandname = {0}  count = {1}  totime= {2}\r\n", connectionTime, numGotten, allTimer.ElapsedMilliseconds)); }
        }

        internal class TabGrpInfo
        {
            public int TabGrpID;
            public string TabGrpName;
            public int PrintOrder;
        }

        internal static List<TabGrpInfo> GetFilterTabGroupList()
        {
            List<TabGrpInfo> grpInfoList = new List<TabGrpInfo>();

            // Ordered by id, not by printorder; PrintOrder is only read for the caller.
            string qs = "SELECT tabgroupid,tabgroupname,printorder FROM navtreetabgroup WHERE recordstatus=1 ORDER BY tabgroupid;";

            Nis.Tools.NGTable table = null;
            try
            {
                table = new Nis.Tools.NGTable(Api.dbCoreCon, qs);
                while (table.EOF == false)
                {

                    TabGrpInfo aTab = new TabGrpInfo();
                    aTab.TabGrpID = table.FieldAsInteger(0);
                    aTab.TabGrpName = table.FieldAsString(1);
                    aTab.PrintOrder = table.FieldAsInteger(2);
                    grpInfoList.Add(aTab);
                    table.Next();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("GetFilterTabGroupList Exception {" + ex.Message + "}");
                if (WriteError != null) { WriteError.Invoke(1, "GetFilterTabGroupList Exception {" + ex.Message + "}"); }
            }
            finally
            {
                if (table != null)
                {
                    table.Close();
                }
            }
            return grpInfoList;
        }
    }

    class Utils
    {

        /// <summary>
        /// Returns the DataPath value under the application's registry hive, or the default folder
        /// when that value is absent. CreateSubKey creates the key if it does not exist yet.
        /// </summary>
        public string NgdbBinPath()
        {

            string ngdbBinPath = "c:\\Trading Data\\bin";

            string appPath = System.Environment.CurrentDirectory;

            // Check bin location in registry
            Microsoft.Win32.RegistryKey ndu = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(NduApiGlobals.NduRegistryHive);
            if (ndu != null)
            {
                ngdbBinPath = (string)ndu.GetValue("DataPath", ngdbBinPath);
            }
            // Collapses doubled backslashes in the stored value.
            ngdbBinPath = ngdbBinPath.Replace("\\\\", "\\");
            if (ndu != null)
            {
                ndu.Close();
            }
            return ngdbBinPath;
        }
    }

    /// <summary>
    /// Represents the ICode[Type] for the given code for this type
    /// </summary>
    public class ICode
    {
        public int Code = 0;
        public int Prefix = 0;
        public int Level = 0;
        public ICodeType Type = ICodeType.Unknown;
        public string Description = "";
        public string Definition = "";


        public ICode(ICodeType type, int code, int prefix, int level, string desc, string def)
        {
            Type = type;
            Code = code;
            Prefix = prefix;
            Level = level;
            Description = desc;
            Definition = def;
        }
    }

    class Navtree
    {
        [Serializable]
        internal class assetIdLvItem 
        {
            public int assetId;
            System.Windows.Forms.ListViewItem LvItem;

            public assetIdLvItem(int assetId, System.Windows.Forms.ListViewItem lvi)
            {
                this.assetId = assetId; LvItem = lvi;
            }

            /// <summary>
            /// Reads the layout written by ToByteArray: a 32-bit asset id, then Name and Text as
            /// length-prefixed strings. Both sides must change together.
            /// </summary>
            public assetIdLvItem(byte[] ba)
            {
                using (BinaryReader br = new BinaryReader(new MemoryStream(ba)))
                {
                    assetId = br.ReadInt32();
                    System.Windows.Forms.ListViewItem lv = new System.Windows.Forms.ListViewItem();
                    lv.Name = br.ReadString();
                    lv.Text = br.ReadString();
                    LvItem = lv;
                }
            }

            public override string ToString()
            {
                return String.Format("{0} ({1})", this.LvItem.Name, this.LvItem.Text);
            }
            
            /// <summary>
            /// Layout is Int32 assetId, then LvItem.Name and LvItem.Text written through
            /// BinaryWriter.Write(string).
            /// </summary>
            public byte[] ToByteArray()
            {
                MemoryStream ms = new MemoryStream();
                using (BinaryWriter bw = new BinaryWriter(ms))
                {
                    bw.Write(this.assetId);
                    bw.Write(this.LvItem.Name);
                    bw.Write(this.LvItem.Text);
                    // Flushes before ToArray so every written byte is in the stream.
                    bw.Flush();
                    return ms.ToArray();
                }
            }
        }

        [Serializable]
        internal class WatchlistAssetInfoList : List<assetIdLvItem>
        {
            public WatchlistAssetInfoList() : base() { }

            /// <summary>
            /// Expects a 32-bit item count. Each item then follows as a 32-bit byte length and that
            /// many bytes in the assetIdLvItem layout.
            /// </summary>
            public WatchlistAssetInfoList(byte[] ba)
            {
                using (MemoryStream ms = new MemoryStream(ba))
                {
                    using (BinaryReader br = new BinaryReader(ms))
                    {
                        int numItems = br.ReadInt32();
                        for (int i = 0; i < numItems; i++)
                        {
                            int sizeOfNext = br.ReadInt32();
                            this.Add(new assetIdLvItem(br.ReadBytes(sizeOfNext)));
                        }
                    }
                }
            }

            public byte[] ToByteArray()
            {
                MemoryStream ms = new MemoryStream();
                using (BinaryWriter bw = new BinaryWriter(ms))
                {
                    bw.Write(this.Count);
                    foreach (assetIdLvItem value in this)
                        {
                            byte[] ba = value.ToByteArray();
                            // The length prefix lets the reader take each item's bytes without
                            // parsing them.
                            bw.Write(ba.Length);
                            bw.Write(ba);
                        }
                }
                // MemoryStream.ToArray still works after the writer has closed the stream.
                return ms.ToArray();
            }
        }
    }
    class NavTreeItem
    {
        public int NavID;
        public int ParentID;
        public int PrintOrder;
        public string Description;
        public string Dbs; // May have more than one db.
        public string Tables; // Tables to add to final query.
        public string TablesWhere; // Where clause for above tables
        public bool HasChildren;

        public NavTreeItem(int navid, string description, string dbs, int parentid, string tables, string tablesWhere, bool hasChildren)
        {
            NavID = navid;
            Description = description;
            ParentID = parentid;
            Tables = tables;
            TablesWhere = tablesWhere;
            HasChildren = hasChildren;
            Dbs = dbs;
        }
    }
    class NavtreeList : Dictionary<int, NavTreeItem>
    {
        /// <summary>
        /// Loads active navtree rows whose pcode shares a bit with lastUpdate, keyed by navid. A
        /// duplicate navid or a read error is logged and ends the load, keeping the rows already
        /// added.
        /// </summary>
        public NavtreeList(SQLiteConnection con, ulong lastUpdate)
        {
            Nis.Tools.NGTable table = null;
            try
            {
                string qs = String.Format("SELECT navid,description,dbs,parentnavid,tables,tableswhere,subsetspresent FROM navtree WHERE pcode&{0}>0 and recordstatus=1 ORDER BY parentnavid,printorder,description", lastUpdate);
                table = new Nis.Tools.NGTable(con, qs);
                while (table.EOF == false)
                {
                    int navid = table.FieldAsInteger(0);
                    NavTreeItem nav = new NavTreeItem(navid, table.FieldAsString(1), table.FieldAsString(2), table.FieldAsInteger(3), table.FieldAsString(4), table.FieldAsString(5), table.FieldAsBool(6));
                    this.Add(navid, nav);

                    table.Next();
                }
                table.Close();
            }
            catch (Exception ex)
            {
                table?.Close();
                Console.WriteLine("GetNavTreeList Exception {" + ex.Message + "}");
            }
        }


        public void populateTreeview(ref BrightIdeasSoftware.TreeListView tv)
        {
            tv.Items.Clear();

            Dictionary<int, System.Windows.Forms.ListViewItem> dic = new Dictionary<int, System.Windows.Forms.ListViewItem>();
            try
            {
                foreach (NavTreeItem nav in new List<NavTreeItem>(this.Values))
                {
                    System.Windows.Forms.ListViewItem anItem = new System.Windows.Forms.ListViewItem();
                    anItem.Name = nav.Description.Trim();
                    anItem.Text = anItem.Name;
                    anItem.Tag = nav.NavID;
                    dic.Add(nav.NavID, anItem);
                    // Only top-level nodes, those with ParentID 0, are added to the tree view;
                    // each item's Tag carries its NavID.
                    if (nav.ParentID == 0)
                    {
                        tv.Items.Add(anItem);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("GetNavTreeList Exception {" + ex.Message + "}");
            }
        }


        /// <summary>
        /// Walks ParentID links up to the node whose parent is 0 and returns that node's id. An
        /// unknown navid comes back unchanged. Every ancestor must be present and the chain must
        /// end at 0, or the lookup throws or never ends.
        /// </summary>
        public int RootParent(int navid)
        {
            int RootParentID = navid;
            if (ContainsKey(navid))
            {
                RootParentID = this[navid].ParentID;
                while (RootParentID != 0)
                {
                    navid = RootParentID;
                    RootParentID = this[navid].ParentID;
                }
            }
            return navid;
        }
    }

    class NavTreeFilter
    {
        public long FilterID;
        public long FilterGroupID; //Key to  Filtergroup
        public string FilterName;
        public string FilterDesc;
        public string Tables;
        public string JoinWhere;
        public string FilterWhere;
        public bool Checked = false;
        public bool DefaultCheck = false;
        public FilterDependencyList FiltDependency = null;
        public FilterDependencyList FiltGrpDependency = null;
        public int PrintOrder;
        public ulong LastUpdate;
        public bool IsActiveFilter = true;
        public List<int> IncludedNavids;

        public NavTreeFilter()
        {}

        public NavTreeFilter(SQLiteConnection con, long filterId, string filterName, string filterDesc, long filterGroupID, FilterDependencyList fDependency, FilterDependencyList fgDependency, string tables, string joinwhere, string filterWhere, int printOrder, string navids)
        {
            FilterID = filterId;
            // A single & marks a mnemonic in Windows Forms menu text, so it is doubled to show
            // literally.
            FilterName = filterName.Replace("&", "&&");  // Need to escape & for winforms menu  items
            FilterDesc = filterDesc;
            FilterGroupID = filterGroupID;
            FiltDependency = fDependency;
            FiltGrpDependency = fgDependency;
            Tables = tables;
            JoinWhere = joinwhere;
            FilterWhere = filterWhere;
            PrintOrder = printOrder;

            IncludedNavids = new List<int>();
            // navids is a comma list of ids and inclusive ranges, so "3,7-9" gives 3, 7, 8, 9. A
            // range whose start is above its end adds nothing, repeats are kept, and a non-numeric
            // part throws FormatException.
            if (navids.Length > 0)
            {
                string[] ids = navids.Split(',');
                foreach (string id in ids)
                {
                    string[] startEnd = id.Split('-');
                    if (startEnd.Length == 1)
                    {
                        IncludedNavids.Add(Convert.ToInt32(startEnd[0]));
                    }
                    else
                    {
                        int start = Convert.ToInt32(startEnd[0]); int end = Convert.ToInt32(startEnd[1]);
                        for (int i = start; i <= end; i++)
                        {
                            IncludedNavids.Add(i);
                        }
                    }
                }
            }

        }
    }
    class NavTreeFilterList : Dictionary<long, NavTreeFilter>
    {
        public NavTreeFilterList(SQLiteConnection con, ulong lastupdate)
        {
            Nis.Tools.NGTable table = null;
            try
            {
                string qs = "SELECT n1.filterid,n1.filtergroupid,n1.filterdependency,filtername,n1.description,tables,joinwhere,filterwhere,n1.printorder,n2.filtergrouptype,n1.navids,n1.filtergroupdependency,n2.defaultfilterid ";
                qs += "FROM navtreefilter n1, navtreefiltergroup n2 ";
                qs += "WHERE n1.recordstatus=1 AND n1.pcode&{0}>0 AND n1.filtergroupid=n2.filtergroupid ";
                qs += "ORDER BY n1.printorder,n1.filtername";

                qs = String.Format(qs, lastupdate);
                table = new Nis.Tools.NGTable(con, qs);
                while (table.EOF == false)
                {
                    FilterDependencyList fDependency = null;
                    // A null column leaves the dependency list null.
                    string fd = table.FieldNAsString(2);
                    if (fd != null)
                    {
                        fDependency = new FilterDependencyList(fd);
                    }

                    FilterDependencyList fgDependency = null;
                    string fgd = table.FieldNAsString(11);
                    if (fgd != null)
                    {
                        fgDependency = new FilterDependencyList(fgd);
                    }

                    NavTreeFilter aFilter = new NavTreeFilter(con, table.FieldAsInt64(0), table.FieldAsString(3), table.FieldAsString(4), table.FieldAsInt64(1), fDependency, fgDependency, table.FieldAsString(5), table.FieldAsString(6), table.FieldAsString(7), table.FieldAsInteger(8), table.FieldAsString(10));
                    // Check-box filters start checked; in a radio group ("R"), only the group's
                    // default filter does.
                    aFilter.DefaultCheck = true;
                    if (table.FieldAsString(9) == "R")
                    {
                        aFilter.DefaultCheck = ((table.FieldAsInt64(12)) == aFilter.FilterID);
                    }
                    // These two filters start unchecked whatever their group type.
                    if ((aFilter.FilterID == 18) || (aFilter.FilterID == 104))
                    {
                        aFilter.DefaultCheck = false;
                    }
                    // Checked starts from DefaultCheck, the value ResetFilters returns to.
                    aFilter.Checked = aFilter.DefaultCheck;
                    this.Add(aFilter.FilterID, aFilter);

                    table.Next();
                }
                table.Close();
            }
            catch (Exception ex)
            {
                table?.Close();
                Console.WriteLine("GetNavTreeList Exception {" + ex.Message + "}");
            }
        }


        public List<long> GetMemberIDs(long filterGrpID)
        {
            List<long> memberList = new List<long>();
            foreach (NavTreeFilter n in this.Values)
            {
                if (n.FilterGroupID == filterGrpID)
                {
                    memberList.Add(n.FilterID);
                }
            }
            return memberList;
        }


        public List<NavTreeFilter> GetMemberList(long filterGrpID)
        {
            List<NavTreeFilter> memberList = (new List<NavTreeFilter>(this.Values))
                .FindAll(f => { return (f.FilterGroupID == filterGrpID); });
            // Sorted by PrintOrder, then by FilterName using the current culture's string
            // comparison.
            memberList.Sort(
                delegate (NavTreeFilter f1, NavTreeFilter f2)
                {
                    int val = (f1.PrintOrder.CompareTo(f2.PrintOrder));
                    if (val == 0)
                    {
                        val = (f1.FilterName.CompareTo(f2.FilterName));
                    }
                    return val;
                });
            return memberList;
        }


        /// <summary>
        /// Ids not in the list count as shown. A checked filter is shown only when every filter it
        /// depends on is shown, checked recursively, so a dependency cycle would not end.
        /// </summary>
        bool shouldShowFilter(long filterID)
        {
            if (this.ContainsKey(filterID) == false)
            {
                return true;
            }
            NavTreeFilter nvf = this[filterID];
            bool bShow = nvf.Checked;
            if ((bShow == true) && (nvf.FiltDependency.Count > 0))
            {
                foreach (long depfilterID in nvf.FiltDependency.Keys)
                {
                    if (shouldShowFilter(depfilterID) == false)
                    {
                        bShow = false;
                    }
                }
            }
            return bShow;
        }


        /// <summary>
        /// Selects on IsActiveFilter only; Checked plays no part here.
        /// </summary>
        public List<long> GetShownFilters(long filterGrpID)
        {
            return GetMemberIDs(filterGrpID).FindAll(id =>
            {
                return this[id].IsActiveFilter;
            });
        }

        public void ResetFilters()
        {
            foreach (NavTreeFilter nf in this.Values)
            {
                nf.Checked = nf.DefaultCheck;
                nf.IsActiveFilter = true;
            }
        }
    }

    class NavTreeFilterGroup
    {
        public long FilterGroupID;
        public string FilterGroupName;
        public string TabGroup;
        public int TabGrpID;
        public FilterGroupType FilterGroupType;
        public bool IsActiveFilterGroup = true;
        public bool ShowGroupOnThisTabPage = true;
        public List<int> IncludedNavids = new List<int>();
        public FilterDependencyList Dependency;
        public long DefaultFilterId;

        public List<long> FilterIDs; // List of filters in this group.

        public List<long> ActiveFilterIDs = new List<long>();

        public NavTreeFilterGroup(long id, string name, string tabGrp, int tgid, FilterGroupType filterGroupType, FilterDependencyList dependency, long defFilterId, ulong pcode, SQLiteConnection con)
        {
            FilterGroupID = id;
            FilterGroupName = name;
            TabGroup = tabGrp;
            TabGrpID = tgid;
            FilterGroupType = filterGroupType;
            Dependency = dependency;
            DefaultFilterId = defFilterId;

            Nis.Tools.NGTable table = null;
            try
            {
                // Each group reads its own navids with a further query, in the same
                // comma-and-range form as filter navids. A read error is logged and leaves
                // IncludedNavids as far as it got.
                string qs = String.Format("SELECT navids FROM navtreefiltergroup WHERE recordstatus=1 AND filtergroupid={0};", id);
                table = new Nis.Tools.NGTable(con, qs);
                while (table.EOF == false)
                {
                    string[] ids = table.FieldAsString(0).Split(',');
                    foreach (string idOrRange in ids)
                    {
                        string[] startEnd = idOrRange.Split('-');
                        if (startEnd.Length == 1)
                        {
                            IncludedNavids.Add(Convert.ToInt32(startEnd[0]));
                        }
                        else
                        {
                            int start = Convert.ToInt32(startEnd[0]); int end = Convert.ToInt32(startEnd[1]);
                            for (int i = start; i <= end; i++)
                            {
                                IncludedNavids.Add(i);
                            }
                        }
                    }

                    table.Next();
                }
                table.Close();
            }
            catch (Exception ex)
            {
                table?.Close();
                Console.WriteLine("GetNavTreeList Exception {" + ex.Message + "}");
            }
        }
    }
    class NavTreeFilterGroupList : Dictionary<long, NavTreeFilterGroup>
    {
        public NavTreeFilterGroupList(SQLiteConnection con, ulong lastupdate)
        {
            try
            {
                String qs = "SELECT filtergroupid,filtergroupname,filtergrouptype,filterdependency,tabgroup,tabgroupid,defaultfilterid FROM navtreefiltergroup WHERE recordstatus=1 AND pcode&{0}>0 ORDER BY printorder,filtergroupname;";
                qs = String.Format(qs, lastupdate);
                Nis.Tools.NGTable table = new Nis.Tools.NGTable(con, qs);

                while (table.EOF == false)
                {

                    FilterDependencyList dependency = new FilterDependencyList(table.FieldAsString(3));

                    string ftype = table.FieldAsString(2);
                    FilterGroupType filterType = FilterGroupType.CheckBox;
                    // Only "R" makes a radio-button group; any other value, including empty, gives
                    // a check-box group.
                    if (ftype.Equals("R"))
                    {
                        filterType = FilterGroupType.RadioButton;
                    }
                    long fgId = table.FieldAsInt64(0);
                    this.Add(fgId, new NavTreeFilterGroup(fgId, table.FieldAsString(1), table.FieldAsString(4), table.FieldAsInteger(5), filterType, dependency, table.FieldAsInt64(6), lastupdate, con));

                    table.Next();
                }
                table.Close();
                // Filters are loaded after all groups. Each group's FilterIDs is filled from the
                // filters whose FilterGroupID matches it, and if anything earlier throws,
                // FilterIDs stays null.
                NavTreeFilterList fList = new NavTreeFilterList(con, lastupdate);
                if (fList != null)
                {
                    foreach (long fgID in this.Keys)
                    {
                        NavTreeFilterGroup fg = this[fgID];
                        fg.FilterIDs = new List<long>();
                        foreach (long fID in fList.Keys)
                        {
                            if (fList[fID].FilterGroupID == fgID)
                            {
                                fg.FilterIDs.Add(fID);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("GetFilterGroupName Exception {" + ex.Message + "}");
            }
        }

        public void ResetFilterGroups()
        {
            foreach (NavTreeFilterGroup nf in this.Values)
            {
                nf.IsActiveFilterGroup = true;
                nf.ShowGroupOnThisTabPage = true;
            }
        }
    }

    /// <summary>
    /// Whenever a new Security is added this tells us how to sort the new list so that it is sorted by assetid
    /// Also if you only supply a list unsorted like RC.RAW which by default is by categorys
    /// this tells us how now to sort it by assetId by default
    /// </summary>
    public class SecurityListComparer : IComparer<Security>
    {
        /// <summary>
        /// Compare one security name with another
        /// </summary>
        /// <param name="x">1st security in the assetId compare</param>
        /// <param name="y">2nd security in the assetId compare</param>
        /// <returns>int -1 if 1st one is before 2nd, 1 if after, 0 if they have the same asset id</returns>
        public int Compare(Security x, Security y)
        {
            // Orders by AssetId only, so securities with equal ids compare as equal.
            return x.AssetId.CompareTo(y.AssetId);
        }
    }

    /// <summary>
    /// This allows a user to build up a list of working Security objects either from a full index list using 
    /// API.GetSymbols or by deselecting ones they don't want to use 
    /// Also has searching and managing a selection list
    /// By default this compares securities in a listed way by assetid
    /// </summary>
    public class SecurityList : List<Security>, IList, System.Collections.IEnumerable, System.Collections.ICollection
    {
        /// <summary>
        /// Create with default comparer and array of size zero. For users to overcome they trappiness of needed this comparer.
        /// </summary>
        public SecurityList()
        {
        }

        /// <summary>
        /// Perform the necessary operation for the Securities in this list by default comparer is IComparer
        /// </summary>
        /// <param name="capacity">the initial number of Securities in the security list</param>
        internal SecurityList(int capacity)
        {
            Capacity = capacity;
        }

        /// <summary>
        /// Allow a user to copy a list (by default comparer is IComparer)
        /// </summary>
        /// <param name="existingList">The SecurityList to clone again</param>
        internal SecurityList(SecurityList existingList)
        {
            AddRange(existingList);
        }

        /// <summary>
        /// Similiar to copy like above
        /// </summary>
        /// <param name="existingList">A similiar SecurityList to the above</param>
        internal SecurityList(HashSet<Security> existingList)
        {
            AddRange(existingList);
        }

        /// <summary>
        /// Allow a user to make a copy including converting one example another type of generic Security List to a proper Security list (by default comparer is IComparer)
        /// </summary>
        /// <param name="existingList">The source list using IList</param>
        public SecurityList(IList existingList)
        {
            foreach (Security s in existingList)
                Add(s);
        }

        /// <summary>
        /// Ids whose symbol and name cannot be found are left out, and the order follows the set's
        /// enumeration.
        /// </summary>
        internal SecurityList(GlobalsForNavtreeStuff g, HashSet<int> assetIdList)
        {
            foreach(int assetId in assetIdList)
            {
                string symbol, name;
                bool found = Api.GetSymbolAndName(assetId, out symbol, out name);
                if (found)
                {
                    Add(new Security(assetId, symbol, name));
                }

            }
        }

        /// <summary>
        /// Make a copy of a list and hand it out as an array
        /// </summary>
        /// <param name="newList">A brand new copy of the list</param>
        internal void Clone(out SecurityList newList)
        {
            newList = new SecurityList(this);
        }

        /// <summary>
        /// Look through the securities in defined List and return ones only that match the predicate
        /// </summary>
        /// <param name="match">A predicate to use in judging which Securities to include that can be inline</param>
        /// <returns>New list of only included ones</returns>
        internal HashSet<Security> MyFindAll(Predicate<Security> match)
        {
            List<Security> found = null;
            try
            {
                found = this.FindAll(match);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            return new HashSet<Security>(found);
        }
    }

    class SearchState
    {
        public byte LvNr;
        public byte ColNr;
        public string Mask;

        internal SearchState(byte lvNr, byte colNr, string mask)
        {
            LvNr = lvNr;
            ColNr = colNr;
            Mask = mask;
        }
    }
}
