using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace EllaRel.DataAccess
{
    /// <summary>
    /// Named list of securities stored in one binary file whose extension selects the kind: ".wls"
    /// fixed ids, ".wld" ids rebuilt from filter settings, ".wlc" combined from other lists.
    /// </summary>
    public class Watchlist
    {
        #region Declarations

        public DateTime CreationDate;

        /// <summary>
        /// Written only when not null, behind marker byte 3 in the file; a null value writes marker
        /// 0 and is left unset on load.
        /// </summary>
        internal SearchState SearchState;

        private int constituentCount;
        /// <summary>
        /// Count of how many stocks are in the static watchlist
        /// </summary>
        public int ConstituentCount
        {
            get => constituentCount; set => constituentCount = value;
        }

        /// <summary>
        /// Set by Load only when the file exists and reading does not throw; combined lists skip
        /// any member whose Found is false.
        /// </summary>
        public bool Found;
        /// <summary>
        /// Selects the nav tree entry that drives the query tables and which filters and groups
        /// apply; it is the first Int32 in the file.
        /// </summary>
        internal int NavidSelected { get; set; }

        /// <summary>
        /// Name of the watchlist
        /// </summary>
        public string Name;

        /// <summary>
        /// Type of watchlist
        /// </summary>
        public WatchListType WatchListType;

        /// <summary>
        /// Comma-separated FilterIDs, parsed with Convert.ToInt64 in FilterCheckedStateLoad; empty
        /// means no filter ids are recorded.
        /// </summary>
        public string FilterState = "";

        public string Author;
        
        /// <summary>
        /// A set, so a duplicate id never produces a duplicate security.
        /// </summary>
        public HashSet<int> AssetIdList = new HashSet<int>();

        /// <summary>
        /// Member list names without extension, each flagged to be added to the result or to be
        /// removed from it; null is saved as a count of 0.
        /// </summary>
        internal List<WatchListCombineItem> CombinedWatchlists;
        internal WatchListCombineType CombineMethod;

        internal NavtreeList NavTreeList;
        internal NavTreeFilterGroupList FilterGrpList;
        internal NavTreeFilterList FilterList;
        /// <summary>
        /// Always stored lower case with the leading dot, so FullPathName is Name plus one of
        /// ".wld", ".wls" or ".wlc".
        /// </summary>
        private string ext;
        private FileStream fs;
        /// <summary>
        /// The file layout and filter revision this code writes. Load overwrites it with the stored
        /// value, and the upgrade steps raise it one step at a time back to 5.
        /// </summary>
        private ushort schemaID = 5;
        public string SqlText;

        #endregion

        #region Constructors
        /// <summary>
        /// Fetches fresh nav tree, filter and group tables; only the Full load path needs them,
        /// because the Fast path returns before any filter work.
        /// </summary>
        private void Init()
        {
            APIHelper.RefreshPlastupdate();
            NavTreeList = Api.GetNavtreeList();
            FilterList = Api.GetFilterList();
            FilterGrpList = Api.GetFilterGroupList();
        }

        /// <summary>
        /// Watchlist constructor
        /// </summary>
        /// <param name="name">Start by stating the file, then set the type to static or dynamic</param>
        /// <param name="isStatic">true if this is a static watchlist, false for dynamic</param>
        public Watchlist(string name, bool isStatic)
        {
            Init();
            Name = name;
            Author = "Me";
            if (!isStatic)
            {
                WatchListType = WatchListType.Dynamic;
                ext = ".wld";
            }
            else
            {
                WatchListType = WatchListType.Static;
                ext = ".wls";
            }

            // An empty name skips loading and leaves a blank list of the chosen kind.
            if (Name.Length > 0)
            {
                if (new FileInfo(FullPathName).Exists)
                {
                    // Every constructor passes true here, but Load does not read this parameter;
                    // the load kind alone comes from loadedAs.
                    Load(true);
                }
            }
        }

        private WLLoadType loadedAs;
        /// <summary>
        /// A Fast load leaves the filter tables null, so BuildQuery and the filter methods must not
        /// run on a list built this way.
        /// </summary>
        public Watchlist(string name, WatchListType typeofWL, WLLoadType loadType)
        {
            // Set before Load is called, since Load reads it to choose between reading ids and
            // skipping past them.
            loadedAs = loadType;
            if (loadType == WLLoadType.Full)
            {
                Init();
            }

            Name = name;
            Author = "Me";
            WatchListType = typeofWL;
            // A value other than the three named kinds leaves ext null, and FullPathName then ends
            // in just the name.
            switch (typeofWL)
            {
                case WatchListType.Dynamic:
                    ext = ".wld";
                    break;
                case WatchListType.Static:
                    ext = ".wls";
                    break;
                case WatchListType.Set:
                    ext = ".wlc";
                    break;
            }

            if (Name.Length > 0)
            {
                if (new FileInfo(FullPathName).Exists)
                {
                    Load(true);
                }
            }
        }

        public enum WLLoadType { Full, Fast };

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Watchlist constructor.
        /// </summary>
        /// <param name="fullPath">The complete path to the watchlist.</param>
        public Watchlist(string fullPath, WLLoadType loadType)
        {
            // Init runs before loadedAs is set in this constructor; nothing in Init reads
            // loadedAs, so the order does not matter here.
            if (loadType == WLLoadType.Full)
            {
                Init();
            }

            loadedAs = loadType;
            FileInfo fi = new FileInfo(fullPath);
            // Lowered so ".WLS" and ".wls" map to the same kind; any other extension leaves
            // WatchListType at its default value.
            ext = fi.Extension.ToLower();
            switch (ext)
            {
                case ".wld":
                    WatchListType = WatchListType.Dynamic;
                    break;
                case ".wls":
                    WatchListType = WatchListType.Static;
                    break;
                case ".wlc":
                    WatchListType = WatchListType.Set;
                    break;
            }

            // Removes every occurrence of the extension text, not only the trailing one; for
            // example "a.wls.b.wls" becomes "a.b".
            Name = fi.Name.Replace(fi.Extension, "");

            if (fi.Exists)
            {
                Load(true);
            }
        }

        /// <summary>
        /// Watchlist constructor.
        /// </summary>
        /// <param name="fullPath">The complete path to the watchlist.</param>
        public Watchlist(string fullPath)
        {

            Init();
            
            FileInfo fi = new FileInfo(fullPath);
            ext = fi.Extension.ToLower();
            switch (ext)
            {
                case ".wld":
                    WatchListType = WatchListType.Dynamic;
                    break;
                case ".wls":
                    WatchListType = WatchListType.Static;
                    break;
                case ".wlc":
                    WatchListType = WatchListType.Set;
                    break;
            }

            Name = fi.Name.Replace(fi.Extension, "");

            if (fi.Exists)
            {
                Load(true);
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Returns the full path of this watchlist.
        /// </summary>
        public string FullPathName => Path.Combine(Api.WatchlistPath, Name + ext);

        /// <summary>
        /// Saves this watchlist to the default path.
        /// </summary>
        internal bool Save() => Save(FullPathName);

		/// <summary>
		/// Saves this watchlist.
		/// </summary>
		internal bool Save(string fullPath)
		{
			bool saved = false;
			// The creation date is reset on every save, so it records the time of the last write.
			CreationDate = DateTime.Now;

			if (Name.Length > 0)
			{
				try
				{
					// FileMode.Create truncates any existing file; the field fs keeps the stream
					// object once it is disposed.
					using (fs = new FileStream(fullPath, FileMode.Create))
					{
						using (BinaryWriter f = new BinaryWriter(fs))
						{
							// The field order here has to match Load: navid, date, filter state,
							// count plus ids, author, search marker, schema id, combine method,
							// then members.
							f.Write(NavidSelected);
							f.Write(CreationDate.ToOADate());
							f.Write(FilterState);

							// The count is refreshed from the set, so the stored count always
							// matches the number of ids written after it.
							ConstituentCount = AssetIdList.Count;
							f.Write(ConstituentCount);
							foreach (int x in AssetIdList) f.Write(x);

							f.Write(Author);

							if (SearchState == null)
							{
								f.Write((byte)0);
							}
							else
							{
								// Marker 3 means level, column and mask are stored in full; Load
								// also accepts marker 1, which this method never writes.
								f.Write((byte)3);

								f.Write(SearchState.LvNr);
								f.Write(SearchState.ColNr);
								f.Write(SearchState.Mask);
							}

							// Schemaid start indexing at 1 so we can track the number of Schema changes
							// The load procedure will call a post process events based in the current schema that the watchlist expects
							f.Write(schemaID);

							f.Write((int)CombineMethod);
							if (CombinedWatchlists == null)
							{
								f.Write(0);
							}
							else
							{
								f.Write(CombinedWatchlists.Count);
								foreach (WatchListCombineItem x in CombinedWatchlists)
								{
									f.Write(x.Name);
									f.Write(x.Included);
								}
							}

							f.Close();
						}
						fs.Close();
					}
					
					saved = true;
				}
				catch
				{
					// Every exception is reported as this message box, so callers only ever see
					// false.
					MessageBox.Show("A watchlist may be prevented from saving if the " +
					                "file is being accessed by an external application.",
						"Watchlist " + Name + " could not be saved.");
					saved = false;
				}
			}

			if (saved)
			{
				// Runs only after a successful write.
				UpdateWatchlistConstituents.RefreshTextfiles(Name);
			}

			return saved;
		}

		/// <summary>
		/// Returns a SecurityList containing the contents of this watchlist.
		/// </summary>
        [Obsolete("Use OperationResult/GetSecurityList instead")]
        public void GetAssetList(out SecurityList items)
		{
			items = new SecurityList();

			try
			{
				if (WatchListType == WatchListType.Set)
				{
					buildCombinedWatchlistSecuritySet(out items);
				}
				else
				{
					// Uses the cached count, not AssetIdList.Count; after a Fast load the set is
					// empty while the count is not, so this yields nothing.
					if (ConstituentCount > 0)
					{
						items = new SecurityList();

						foreach (int x in AssetIdList)
						{
							Api.GetSymbolAndName(x, out string symbol, out string name);
							// A null symbol means the id did not resolve, and that id is dropped
							// from the result.
							if (symbol != null)
							{
								items.Add(new Security(x, symbol, name));
							}
						}
					}
				}
			}
			catch { }
        }

        /// <summary>
        /// Returns a SecurityList containing the contents of this watchlist.
        /// </summary>
        public OperationResult GetSecurityList(out SecurityList items )
        {
            items = new SecurityList();

            try
            {
                if (WatchListType == WatchListType.Set)
                {
                    return buildCombinedWatchlistSecuritySet(out items);
                }

                if (ConstituentCount > 0)
                {
                    items = new SecurityList();

                    foreach (int x in AssetIdList)
                    {
                        Api.GetSymbolAndName(x, out string symbol, out string name);
                        if (symbol != null)
                        {
                            items.Add(new Security(x, symbol, name));
                        }
                    }

                    // Sorted by symbol with string.CompareTo, which is culture-sensitive; this
                    // differs from the comparer order used for combined lists.
                    items.Sort((x, y) => x.Symbol.CompareTo(y.Symbol));
                }
                
                return OperationResult.Success;
            }
            catch
            {
                return OperationResult.ErrorAccessingItem;
            }
        }

		/// <summary>
		/// Returns a OperationResult containing the contents of this combined watchlist.
		/// </summary>
		private OperationResult buildCombinedWatchlistSecuritySet(out SecurityList items)
        {
            OperationResult returnOp = OperationResult.Success;

			if (CombinedWatchlists != null && CombinedWatchlists.Count > 0)
			{
				SecurityListComparer comparer = new SecurityListComparer();
                List<Security> inUnionButNotIntersection = null;

                items = new SecurityList();
                // Works on a local copy, so forcing Union for a single member does not change the
                // stored CombineMethod.
                WatchListCombineType combinemethod = CombineMethod;

                int numberIncluded = 0, numberRead = 0;
                foreach (WatchListCombineItem x in CombinedWatchlists)
                {
                    if (x.Included) numberIncluded++;
                }

                // If only one item included in total effectively just using a union is the same as using an intersection
                if (numberIncluded <= 1) combinemethod = WatchListCombineType.Union;
                
                if (combinemethod == WatchListCombineType.Intersection)
                {
                    // Stays null for Union; the intersection branch is the only code that reads
                    // it.
                    inUnionButNotIntersection = new List<Security>();
                }

                foreach (WatchListCombineItem x in CombinedWatchlists)
                {
                    if (x.Included)
                    {
                        bool fileexists = true;
                        // Members are looked up by name as fixed, then rebuilt, then combined, and
                        // the first file found wins.
                        string itemPath = Path.Combine(Api.WatchlistPath, x.Name + ".wls");
                        if (!File.Exists(itemPath))
                        {
                            itemPath = Path.Combine(Api.WatchlistPath, x.Name + ".wld");
                            if (!File.Exists(itemPath))
                            {
                                itemPath = Path.Combine(Api.WatchlistPath, x.Name + ".wlc");
                                if (!File.Exists(itemPath))
                                {
                                    fileexists = false;
                                }
                            }
                        }

                        if (fileexists)
                        {
                            // A member that is itself a combined list recurses; a cycle of lists
                            // that include one another would never end.
                            Watchlist wl = new Watchlist(itemPath);

                            if (wl.Found)
                            {
                                if (wl.GetSecurityList(out SecurityList results) ==  OperationResult.Success)
                                {
                                    // From the third list on, the intersection so far stands for the
                                    // items seen, so only those in it are kept.
                                    if (inUnionButNotIntersection != null && numberRead++ >= 2)
                                    {
                                        inUnionButNotIntersection = items;
                                        items = new SecurityList();
                                    }
                                    foreach (Security assetSymbol in results)
                                    {
                                        if (combinemethod == WatchListCombineType.Union)
                                        {
                                            // Keeps items sorted under the comparer so each insert
                                            // can be found by binary search; ~nIndex is the insert
                                            // position when no match exists.
                                            int nIndex = items.BinarySearch(assetSymbol, comparer);

                                            if (nIndex < 0)
                                                items.Insert(~nIndex, assetSymbol);
                                        }
                                        else
                                        {
                                            // We do two checks here, the first is to record items seen for the
                                            // first time, the second is to add items seen more than once to the
                                            // intersection if not already present.
                                            int nIndex = inUnionButNotIntersection.BinarySearch(assetSymbol, comparer);

                                            if (nIndex < 0)
                                            {
                                                inUnionButNotIntersection.Insert(~nIndex, assetSymbol);
                                            }
                                            else
                                            {
                                                int nIndex2 = items.BinarySearch(assetSymbol, comparer);

                                                if (nIndex2 < 0)
                                                    items.Insert(~nIndex2, assetSymbol);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Exclusions run only after every inclusion, so a security in an excluded list is
                // removed whatever order the members have.
                foreach (WatchListCombineItem x in CombinedWatchlists)
                {
                    if (!x.Included)
                    {
                        bool fileexists = true;
						string itemPath = Path.Combine(Api.WatchlistPath, x.Name + ".wls");
						if (!File.Exists(itemPath))
						{
							itemPath = Path.Combine(Api.WatchlistPath, x.Name + ".wld");
							if (!File.Exists(itemPath))
							{
								itemPath = Path.Combine(Api.WatchlistPath, x.Name + ".wlc");
								if (!File.Exists(itemPath))
								{
									fileexists = false;
								}
							}
						}

						if (fileexists)
                        {
                            Watchlist wl = new Watchlist(itemPath);

							if (wl.Found)
							{
								if (wl.GetSecurityList(out SecurityList results) ==  OperationResult.Success)
								{
                                    // BinarySearch needs results sorted with the same comparer;
                                    // GetSecurityList sorts by Symbol, which may not match that
                                    // comparer.
                                    results.Sort(comparer);

									// Walks backwards so RemoveAt does not shift the indexes still
									// to be visited.
									for (int i = items.Count - 1; i >= 0; i--)
									{
                                        if (results.BinarySearch(items[i], comparer) >= 0)
                                        {
                                            items.RemoveAt(i);
                                        }
									}
								}
							}
						}
                    }
                }
                // Caches the combined size, so GetReadDynamicWLCount and later checks see the
                // current result.
                ConstituentCount = items.Count();
			}
			else
			{
				ConstituentCount = 0;
				items = new SecurityList();

                returnOp = OperationResult.Warning;
			}

            return returnOp;
		}

		/// <summary>
		/// Returns a OperationResult containing the contents of this watchlist.
		/// Combined watchlist uses abbreviated names
		/// </summary>
		public OperationResult GetAbbrSecurityList(out SecurityList items)
        {
            items = new SecurityList();
      
            try
            {
                if (WatchListType == WatchListType.Set)
                {
                    return buildCombinedWatchlistSecuritySet(out items);
                }

                // Unlike GetSecurityList, an empty fixed or rebuilt list returns
                // DatabaseNotAvailable, not Success.
                if (ConstituentCount > 0)
                {
                    items = new SecurityList();

                    foreach (int x in AssetIdList)
                    {
                        // Same as GetSecurityList but uses abbreviated symbols; combined lists
                        // still go through buildCombinedWatchlistSecuritySet, which uses full
                        // names.
                        Api.GetAbbrSymbolAndName(x, out string symbol, out string name);
                        if (symbol != null)
                        {
                            items.Add(new Security(x, symbol, name));
                        }
                    }

                    items.Sort((x, y) => x.Symbol.CompareTo(y.Symbol));
                    return OperationResult.Success;
                }

                return OperationResult.DatabaseNotAvailable;
            }
            catch
            {
                return OperationResult.ErrorAccessingItem;
            }
        }
#endregion

        #region Private Methods

        /// <summary>
        /// Returns a List of AssetInfo containing the contents of this watchlist.
        /// </summary>
        /// <param name="items"></param>
        internal void GetAssetList(out List<AssetInfo> items)
        {
            items = new List<AssetInfo>();
            try
            {
                if (ConstituentCount > 0)
                {

                    // Ids with no asset info are skipped; errors are swallowed and leave a partial
                    // list.
                    foreach (int x in AssetIdList)
                    {
                        AssetInfo a = Api.GetAssetInfo(x);
                        if (a != null) items.Add(a);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Loads a watchlist.
        /// </summary>
        private void Load( bool setAllFiltersAsUncheckedIfNotExplicitlyChecked = false )
        {
            // Found stays false when the file is missing, and every other field keeps its
            // constructor value.
            APIHelper.RefreshPlastupdate();

            if (File.Exists(FullPathName))
            {
                //get the watchlist NavID to ensure the filters are correctly set
                Found = true;
                try
                {
                    using (fs = new FileStream(FullPathName, FileMode.Open))
                    {
                        using (BinaryReader f = new BinaryReader(fs))
                        {
                            // Read order must match Save exactly; the early fields have no length
                            // checks, so a short file throws and sets Found to false.
                            NavidSelected = f.ReadInt32();

                            CreationDate = DateTime.FromOADate(f.ReadDouble());

                            FilterState = f.ReadString();

                            ConstituentCount = f.ReadInt32();

                            AssetIdList = new HashSet<int>();
                            if (loadedAs == WLLoadType.Full)
                            {
                                for (int i = 0; i < ConstituentCount; i++)
                                {
                                    AssetIdList.Add(f.ReadInt32());
                                }
                            }
                            else
                            {
                               // Fast load skips 4 bytes for each id; for example, a count of 250
                               // moves past 1000 bytes.
                               f.BaseStream.Position += ConstituentCount * 4;
                            }

                            // Older files end early. Each later field is read only if more than
                            // one byte is left, otherwise its default stays in place.
                            if (f.BaseStream.Length > f.BaseStream.Position + 1)
                            {
                                Author = f.ReadString();
                            }
                            else
                            {
                                Author = "Me";
                            }

                            // Any error in the optional trailing fields is ignored, keeping the
                            // fields already read and leaving Found true.
                            try
                            {
                                if (f.BaseStream.Length > f.BaseStream.Position + 1)
                                {
                                    byte marker = f.ReadByte();
                                    switch (marker)
                                    {
                                        // Marker 1 is the older search layout: the column is held
                                        // as text, and the level is 2 for rebuilt lists and 1
                                        // otherwise.
                                        case 1:
                                            string[] v = new string[2];
                                            v[0] = f.ReadString();
                                            v[1] = f.ReadString();
                                            byte lvNr = 1;
                                            if (WatchListType == WatchListType.Dynamic) lvNr = 2;
                                            SearchState = new SearchState(lvNr, Convert.ToByte(v[0]), v[1]);
                                            break;
                                        case 3:
                                            SearchState = new SearchState(f.ReadByte(), f.ReadByte(), f.ReadString());
                                            break;
                                        default:
                                            break;
                                    }
                                }

                                // At the end on the chunk we just loaded, start reading the schemaID
                                // If we don't read the schemaid (i.e. if it is an older format lacking this component) then the schemaid will remain at some old value
                                // If we do read the schemaid then it is in the range from 1 to n where n is the highest number of schema changes + 1
                                if (f.BaseStream.Length > f.BaseStream.Position + 1)
                                {
                                    // When no schema id is present, the field keeps its initial
                                    // value of 5, so a file with no id is treated as current.
                                    schemaID = f.ReadUInt16();
                                }


                                if (f.BaseStream.Length > f.BaseStream.Position + 1)
                                {
                                    int calcMethod = f.ReadInt32();
                                    try
                                    {
                                        // An enum cast never throws, so any undefined integer is
                                        // kept as is, and the fallback in the catch is never
                                        // reached.
                                        CombineMethod = (WatchListCombineType)calcMethod;
                                    }
                                    catch
                                    {
                                        CombineMethod = WatchListCombineType.Intersection;
                                    }
                                }

                                // The same test as Length > Position + 1, written another way.
                                if (f.BaseStream.Length - 1 > f.BaseStream.Position)
                                {
                                    int combinedItemCount = f.ReadInt32();

                                    CombinedWatchlists = new List<WatchListCombineItem>();
                                    for (int i = 0; i < combinedItemCount; i++)
                                    {
                                        CombinedWatchlists.Add(new WatchListCombineItem(f.ReadString(), f.ReadBoolean()));
                                    }
                                }

                                f.Close();
                            }
                            catch
                            {
                            }
                        }
                        fs.Close();
                    }

                    // Fast loads stop here with the filter tables null, and no schema upgrade is
                    // ever saved for them.
                    if (loadedAs == WLLoadType.Fast)
                    {
                        return;
                    }

                    // Turns on the default for filter 18 on delisted nav ids before the upgrade
                    // steps, because FilterCheckedStateLoad without true uses DefaultCheck.
                    if (IsDelistedNavid(NavidSelected) && FilterList.ContainsKey(18))
                        FilterList[18].DefaultCheck = true;

                    // Each step lifts a file by one revision and saves it, and the steps fall
                    // through in order, so a file at revision 1 goes through every step to 5 in
                    // one load.
                    if (schemaID == 1)
                    {
                        // Revision 1 stores filters that differ from their default; this reads
                        // them that way and then rewrites them as explicit checked ids.
                        FilterCheckedStateLoad();
                        schemaID = 2;
                        FilterCheckedStateSave();
                        // Save writes the raised schemaID; if the save fails, the next load
                        // repeats this step.
                        Save();
                    }

                    if (schemaID == 2)
                    {
                        FilterCheckedStateLoad(true);

                        schemaID = 3;

                        foreach (NavTreeFilter t in FilterList.Values)
                        {
                            // Revision 3 adds group 46, which starts as checked for every upgraded
                            // list.
                            if (t.FilterGroupID == 46) t.Checked = true;
                        }

                        FilterCheckedStateSave();
                        Save();
                    }

                    if (schemaID == 3)
                    {
                        FilterCheckedStateLoad(true);

                        schemaID = 4;

                        // Lists whose author differs from this exact string have these filter ids
                        // cleared during the upgrade.
                        if (Author != "Alvolix")
                        {
                            foreach (NavTreeFilter t in FilterList.Values)
                            {
                                if (t.FilterID == 2 || t.FilterID == 5 || t.FilterID == 6 || t.FilterID == 7 || t.FilterID == 228 || t.FilterID == 137)
                                    t.Checked = false;
                            }
                        }

                        FilterCheckedStateSave();
                        Save();
                    }

                    if (schemaID == 4)
                    {
                        FilterCheckedStateLoad( true);

                        schemaID = 5;

                        foreach (NavTreeFilter t in FilterList.Values)
                        {
                            // Revision 5 adds group 47, which starts as checked for every upgraded
                            // list.
                            if (t.FilterGroupID == 47) t.Checked = true;
                        }

                        FilterCheckedStateSave();
                        Save();
                    }

                    // Every Full load ends by applying the stored ids as the only checked filters.
                    FilterCheckedStateLoad( true);
                }
                catch (Exception ex)
                {
                    Console.Write(ex.ToString());
                    Found = false;
                }
            }
        }

		/// <summary>
		/// Builds one SELECT of asset ids. Every clause is joined with AND, and each shown filter
		/// group adds an OR of its checked filters. Null SqlText means NavidSelected has no nav
		/// tree entry.
		/// </summary>
		private void BuildQuery(out List<Database> validDbList)
		{
			SqlText = null;
			validDbList = null;
			if (!NavTreeList.ContainsKey(NavidSelected)) return;

            SqlText = "";
            validDbList = new List<Database>();

            NavTreeItem navtreeItem = NavTreeList[NavidSelected];

            List<string> tables = new List<string> { "asset a1" };
			// Text from the nav tree and filters is inserted into the SQL as is; only LastUpdate
			// is formatted here.
			List<string> whereClauses = new List<string> { string.Format("(a1.pcode&{0}>0)", APIHelper.LastUpdate) };

			if (navtreeItem.Tables.Length > 0)
			{
				foreach (string t in navtreeItem.Tables.Split(','))
				{
					if (!tables.Contains(t)) tables.Add(t);
				}
			}

			if (navtreeItem.TablesWhere.Length > 0)
			{
				whereClauses.Add(string.Format("({0})", navtreeItem.TablesWhere));
			}



			foreach (NavTreeFilterGroup group in FilterGrpList.Values)
			{
				if (group.IsActiveFilterGroup && group.ShowGroupOnThisTabPage)
				{
					List<string> filterWheres = new List<string>();

					// Groups with radio button types apply a slightly different chain of logic:
					// every checked radio button contributes its filter, and these
					// components are wrapped with an OR operator between them
					if (group.FilterGroupType == FilterGroupType.RadioButton)
					{
						foreach (long filterID in group.FilterIDs)
						{
							NavTreeFilter filter = FilterList[filterID];
							if (filter.IsActiveFilter && filter.Checked)
							{
								if (filter.Tables.Length > 0)
								{
									foreach (string t in filter.Tables.Split(','))
									{
										if (t.Length > 0 && !tables.Contains(t)) tables.Add(t);
									}
								}

								// The inner loop only decides whether any table name is non-empty;
								// the join clause is added once at most either way.
								if (filter.JoinWhere.Length > 0)
								{
									foreach (string t in filter.Tables.Split(','))
									{
										if (t.Length > 0 && !whereClauses.Contains(filter.JoinWhere)) whereClauses.Add(string.Format("{0}", filter.JoinWhere));
									}
								}

								if (filter.FilterWhere.Length > 0)
								{
									filterWheres.Add(string.Format("{0}", filter.FilterWhere));
								}
							}
						}
					}
					else
					{
						// Deal with groups where no active filter is checked
						bool noneChecked = true;
						// noneChecked stays true when no active filter is checked; that group then
						// adds "1=0" and matches nothing.
						foreach (long filterID in group.FilterIDs)
						{
							if (FilterList[filterID].IsActiveFilter && FilterList[filterID].Checked)
							{
								noneChecked = false;
							}
						}

						// Turned off all filters for the group
						if (noneChecked)
						{
							filterWheres.Add("1=0");
						}
						else
						{
							foreach (long filterID in group.FilterIDs)
							{
								NavTreeFilter filter = FilterList[filterID];
								if (filter.IsActiveFilter && filter.Checked)
								{
									if (filter.Tables.Length > 0)
									{
										foreach (string t in filter.Tables.Split(','))
										{
											if (t.Length > 0 && !tables.Contains(t)) tables.Add(t);
										}
									}

									if (filter.JoinWhere.Length > 0)
									{
										foreach (string t in filter.Tables.Split(','))
										{
											if (t.Length > 0 && !whereClauses.Contains(filter.JoinWhere)) whereClauses.Add(string.Format("{0}", filter.JoinWhere));
										}
									}

									if (filter.FilterWhere.Length > 0)
									{
										filterWheres.Add(string.Format("{0}", filter.FilterWhere));
									}
								}
							}
						}
					}

					if (filterWheres.Count > 0)
					{
						StringBuilder filterWhere = new StringBuilder();
						foreach (string x in filterWheres)
						{
							filterWhere.Append(string.Format("({0}) OR ", x));
						}

						// Removes the trailing " OR " (4 characters); filterWheres is not empty
						// here, so the length stays non-negative.
						filterWhere.Length -= 4;
						whereClauses.Add(string.Format("({0})", filterWhere.ToString()));
					}
				}
			}

			StringBuilder fromClause = new StringBuilder();
			foreach (string t in tables)
			{
				fromClause.Append(t + ",");
			}

			// tables always holds "asset a1", so there is always a trailing comma to remove.
			fromClause.Length -= 1;

			StringBuilder whereClause = new StringBuilder();
			foreach (string t in whereClauses)
			{
				whereClause.Append(string.Format("{0}\r\nAND ", t));
			}

			// Removes "\r\nAND " (6 characters); whereClauses always holds the pcode clause.
			whereClause.Length -= 6;

			string sql = "SELECT a1.assetid ";
			sql += "\r\nFROM {0} ";
			sql += "\r\nWHERE {1};";

			SqlText = string.Format(sql, fromClause.ToString(), whereClause.ToString());

			validDbList = new List<Database>();
			// Only names that are defined Database values and currently available are kept; the
			// list can end up empty.
			foreach (string vdb in navtreeItem.Dbs.Split(','))
			{
				if (Enum.IsDefined(typeof(Database), vdb) )
				{
					Database db = (Database)Enum.Parse(typeof(Database), vdb);
					if (Api.DBAvailable(db)) validDbList.Add(db);
				}
			}
		}
        #endregion

        #region Internal Methods
        /// <summary>
        /// Called from an Api static call or from a tab strip change.
        /// </summary>
        /// <param name="resetDelisted">
        /// Sometimes you may want to reset the value of delisted back to the
        /// default checked status (i.e. a change of asset type), but sometimes
        /// you want to keep the delisted settings (such as when the watchlist is
        /// first loaded), and the behaviour is what you would expect anyway because
        /// if the watchlist was loaded from the default filter settings
        /// then these are already the default settings -
        /// and if the window is already open (such as when switching tabs)
        /// then you want to keep the previous checked settings anyway
        /// </param>
        internal void RefreshFilterGroupsAndLists(bool resetDelisted)
        {
	        // The order matters: everything starts active, then the navid, dependency and
	        // all-checked passes switch things off, and SetActiveFilterIDs reads the final state.
	        foreach (var f in FilterList.Values) f.IsActiveFilter = true;

	        if (FilterList.ContainsKey(18))
	        {
		        // Filter 18's default follows whether the navid is delisted; the checked state is
		        // reset only when asked, so a loaded choice is kept.
		        FilterList[18].DefaultCheck = IsDelistedNavid(NavidSelected);
		        if (resetDelisted)
		        {
			        FilterList[18].Checked = FilterList[18].DefaultCheck;
		        }
	        }

	        //Set all filtergroups to default of NavTreeFilterGroup
	        FilterGrpList.ResetFilterGroups();

	        //turn off any groups that do not contain NavId (turn off all filters in filtergroup)
	        TurnoffFilterGroupsThatDoNotContainCurrentNavid();

	        //turn off any filters that do not contain the current NavID
	        //this method deals with the exclude/include options
	        //should be since we have properly set the filtergroups to off
	        TurnoffFiltersThatDoNotContainCurrentNavid();

	        ProcessFilterDependencies();

	        TurnoffFilterGroupsWhereAllFiltersInTheGroupAreOn();

	        SetActiveFilterIDs();
        }
        
		public void ReturnDynamicSecList(out HashSet<int> items)
		{
			items = new HashSet<int>();
			// candidates is null if the query threw, and the foreach then throws
			// NullReferenceException.
			ReturnCandidateList(out var candidates);

			foreach (Security security in candidates)
			{
				items.Add(security.AssetId);
			}
        }

		/// <summary>
		/// Refreshes the asset IDs of this dynamic watchlist.
		/// </summary>
		public void RefreshassetDyamicAssetIdList()
		{
			if (WatchListType != WatchListType.Dynamic)
				return;

			// Replaces the set outright; ConstituentCount is not updated until the next Save. If the
			// query fails, ReturnDynamicSecList throws and the set stays as it was.
			ReturnDynamicSecList(out var ids);
			AssetIdList = ids;
			
		}

		public void ReturnContentsList(out SecurityList items)
		{
			Api.GetSecurityList(AssetIdList, out items);
		}

		internal void ReturnCandidateList(out SecurityList items)
		{
			items = null;

			try
			{
				BuildQuery(out var validDbList);
				Api.GetSecurityList(validDbList, SqlText, SearchState, out items);
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
			}
		}

		/// <summary>
		/// Turns off all filter groups that do not contain the current nav ID
		/// </summary>
		private void TurnoffFilterGroupsThatDoNotContainCurrentNavid()
        {
            foreach (long currGrpID in FilterGrpList.Keys)
            {
                NavTreeFilterGroup group = FilterGrpList[currGrpID];

                // A group is active only if its navid list holds NavidSelected; an empty list
                // turns the group off.
                if (group.IncludedNavids.Contains(NavidSelected))
                    group.IsActiveFilterGroup = true;
                else
                    group.IsActiveFilterGroup = false;
            }
        }


        public void BuildAssetListFromCombined()
        {
            if (WatchListType != WatchListType.Set)
                return;

            // The set is replaced only on Success; a Warning for a list with no members leaves the
            // old ids in place.
            if (buildCombinedWatchlistSecuritySet(out var items) == OperationResult.Success)
            {
                AssetIdList = new HashSet<int>();
                foreach (Security s in items)
                {
                    AssetIdList.Add(s.AssetId);
                }
                ConstituentCount = AssetIdList.Count;
            }
        }

        /// <summary>
        /// Old size calculation for if the watchlist was read before
        /// </summary>
        /// <returns></returns>
        public int GetReadDynamicWLCount()
		{
			if (WatchListType != WatchListType.Set)
				return ConstituentCount;

			buildCombinedWatchlistSecuritySet(out var secList);
			return secList.Count;
		}

        /// <summary>
		/// Old size calculation for if the watchlist was read before
		/// </summary>
		/// <returns></returns>
		public int GetRealStaticWLCount()
		{
			if (WatchListType != WatchListType.Static)
				return ConstituentCount;

			ReturnContentsList( out var secList);
			return secList.Count;
		}

		/// <summary>
		/// turns off all filters that do not contain the current nav ID
		/// </summary>
		private void TurnoffFiltersThatDoNotContainCurrentNavid()
        {
            foreach (long currFilterID in FilterList.Keys)
            {
                NavTreeFilter filter = FilterList[currFilterID];

                // An empty IncludedNavids means the filter applies to every navid, unlike groups,
                // where an empty list turns them off.
                if ((filter.IncludedNavids.Count > 0) && (!filter.IncludedNavids.Contains(NavidSelected)))
                    filter.IsActiveFilter = false;
            }
        }
        #endregion

        #region Filter Checked State
        /// <summary>
        /// Just reading
        /// </summary>
        /// <param name="filterID"></param>
        /// <returns></returns>
        internal bool ChkFilterDependency(long filterID)
        {
            FilterDependencyList reqFilterState = FilterList[filterID].FiltDependency;
            if (reqFilterState.Count == 0)
                return true;
            else
            {
                bool filtersAreCorrect = true;

                List<long> keys = new List<long>(reqFilterState.Keys);
                foreach (long f in keys)
                {
                    if( FilterList.ContainsKey(f) )
                    {
                        NavTreeFilter requiredFilter = FilterList[f];

                        // Need to check all the filter states above this state
                        // Recursive loop
                        if (requiredFilter.FiltDependency.Count > 0 && !ChkFilterDependency(f))
                        {
                            filtersAreCorrect = false;
                        }
                        else if (requiredFilter.IsActiveFilter)
                        {
                            if (FilterList[f].Checked != reqFilterState[f])
                                filtersAreCorrect = false;
                        }
                    }
                }

                return filtersAreCorrect;
            }
        }

        /// <summary>
        /// Just reading
        /// </summary>
        /// <param name="filterGroupID"></param>
        /// <returns></returns>
        internal bool ChkFilterGroupDependency(long filterGroupID)
        {
            //We do encounter problem, where you've completely expired the tables which exist
            //for specific filters, and then try to create a new filter.
            //We end up in the situation where Filters do not exist within the filterlist, but
            //the group is asking for one.
            //
            //To deal with this condition, we just check to see if the filter exists, and if it
            //doesn't then we just assume the user has no intention of specifying a value for it,
            //as they couldn't under current circumstances even if they did - because it would
            //be off to begin with.
            bool filtersCorrect = true;
            FilterDependencyList depList = FilterGrpList[filterGroupID].Dependency;

            if (depList.Count > 0)
            {
                List<long> keys = new List<long>(depList.Keys);
                foreach (long f in keys)
                {
                    if (FilterList.ContainsKey(f))
                    {
                        if (FilterList[f].FiltDependency.Count > 0)
                        {
                            filtersCorrect &= ChkFilterDependency(f);
                        }

                        if (FilterList[f].IsActiveFilter)
                        {
                            if (FilterList[f].Checked != depList[f])
                                filtersCorrect = false;
                        }
                    }
                    else
                    {
                        // A missing filter counts as unchecked, so a dependency that requires it
                        // checked fails.
                        if (depList[f])
                        {
                            filtersCorrect = false;
                        }
                    }
                }
            }

            return filtersCorrect;            
        }

        /// <summary>
        /// processes states - makes changes to filter/group display states
        /// </summary>
        private void ProcessFilterDependencies()
        {
            // a label can be on or off
            // a list of labels can be on or off also
            // independent of whether the label is on or off
            List<long> keys = new List<long>(FilterList.Keys);
            // Filters are processed before groups because the group checks read IsActiveFilter,
            // which this loop may clear.
            foreach (long k in keys)
            {
                if (!ChkFilterDependency(k))
                {
                    FilterList[k].IsActiveFilter = false;
                }
            }

            keys = new List<long>(FilterGrpList.Keys);
            foreach (long f in keys)
            {
                if (!ChkFilterGroupDependency(f))
                {
                    FilterGrpList[f].IsActiveFilterGroup = false;
                }
            }
        }

        /// <summary>
        /// A label can be on, but it effect is zero
        /// We also still want a tab to display
        /// </summary>
        private void TurnoffFilterGroupsWhereAllFiltersInTheGroupAreOn()
        {
            foreach( NavTreeFilterGroup grp in FilterGrpList.Values )
            {
                if (grp.IsActiveFilterGroup)
                {
                    if (grp.FilterGroupType == FilterGroupType.RadioButton)
                    {
                        int countActive = 0;
						foreach (long filterID in grp.FilterIDs)
						{
							if (FilterList[filterID].IsActiveFilter)
							{
								countActive += 1;
							}
						}

						// A radio group is shown only when there are two or more choices.
						grp.ShowGroupOnThisTabPage = countActive > 1;

                        continue;
                    }

                    bool allFiltersChecked = true;
                    int countActiveFilters = 0;
                    foreach (long filterID in grp.FilterIDs)
                    {
                        NavTreeFilter filter = FilterList[filterID];
                        // Counts checked filters even when inactive; a group with every filter
                        // checked filters nothing, so it is switched off.
                        if (!filter.Checked)
                            allFiltersChecked = false;

                        if( filter.IsActiveFilter )
                        {
                            countActiveFilters += 1;
                        }
                    }

                    if (allFiltersChecked)
                        grp.IsActiveFilterGroup = false;

                    grp.ShowGroupOnThisTabPage = countActiveFilters > 1;
                }
                else
                {
                    grp.ShowGroupOnThisTabPage = false;
                }
            }
		}

        /// <summary>
        /// we already turned off all the senseless filters now we want to create groups of the active filters
        /// </summary>
        private void SetActiveFilterIDs()
        {
            foreach (NavTreeFilterGroup grp in FilterGrpList.Values)
            {
                grp.ActiveFilterIDs = new List<long>();
                foreach (long filterID in grp.FilterIDs)
                {
                    if (FilterList[filterID].IsActiveFilter)
                        grp.ActiveFilterIDs.Add(filterID);
                }
            }
        }

        /// <summary>
        /// With true, only the stored ids are checked. Otherwise a stored id flips that filter's
        /// default; for example, default on plus listed gives off.
        /// </summary>
        internal void FilterCheckedStateLoad( bool setAllFiltersAsUncheckedIfNotExplicitlyChecked = false)
        {
            try
            {
                // Runs before parsing; a malformed id throws mid-loop, leaving the filters partly
                // set, and the error is only written to the console.
                FilterList.ResetFilters();

                if (FilterState.Length > 0)
                {
                    string[] storedIds = FilterState.Split(',');

                    List<long> chkList = new List<long>();
                    foreach (string f in storedIds)
                    {
                        chkList.Add(Convert.ToInt64(f));
                    }

                    foreach (NavTreeFilter filter in FilterList.Values)
                    {
                        if (setAllFiltersAsUncheckedIfNotExplicitlyChecked)
                        {
                            if ( chkList.Contains(filter.FilterID) )
                            {
                                filter.Checked = true;
                            }
                            else
                            {
                                filter.Checked = false;
                            }
                        }
                        else
                        {
                            filter.Checked = filter.DefaultCheck;
                            if( chkList.Contains(filter.FilterID) )
                            {
                                filter.Checked = !filter.DefaultCheck;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        internal void FilterCheckedStateSave()
        {
            StringBuilder sb = new StringBuilder();

            foreach (NavTreeFilter filter in FilterList.Values)
            {
                // Only filters whose group exists are saved, so a checked filter in an unknown
                // group is lost on the next save.
                if (FilterGrpList.ContainsKey(filter.FilterGroupID))
                {
                    if (filter.Checked)
                    {
                        sb.Append(string.Format("{0},", filter.FilterID));
                    }
                }
            }

            // Removes the trailing comma; Math.Max keeps the length at zero when nothing is
            // checked.
            sb.Length = Math.Max(0, sb.Length - 1);
            FilterState = sb.ToString();
        }


        /// <summary>
        /// Checks to see if the current NavID is a delisted NavID
        /// </summary>
        /// <param name="navid"></param>
        /// <returns></returns>
        internal bool IsDelistedNavid(int navid)
        {
            // Fixed navid ranges counted as delisted; the bounds are inclusive.
            if ((navid >= 1650) && (navid <= 1699)) return true;
            if ((navid >= 16101) && (navid <= 16199)) return true;
            if ((navid >= 16301) && (navid <= 16399)) return true;
            if ((navid >= 16501) && (navid <= 16599)) return true;
            return false;
        }

        #endregion


        /// <summary>
        /// This is a bit painful as we have to hit the database again
        /// </summary>
        public int ValidConstituentCount
        {
            // Calls Api.IsValidTicker once for each id on every read.
            get
            {
                int total = 0;
                foreach (int assetid in AssetIdList)
                {
                    if (Api.IsValidTicker(assetid)) 
                        total += 1;
                }
                return total;
            }
        }

    }
}
