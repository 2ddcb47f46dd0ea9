/*
 * Backs a virtual ObjectListView of Security rows with two lists: fullList holds every item and
 * secList holds the rows currently shown. The list view reads counts and rows only from secList,
 * and sorting, checking and filtering act on it. Add and remove operations rebuild both lists.
 * MasterListSorter orders rows by a column's value, and two small types carry list-view counters
 * and a name/included pair.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using BrightIdeasSoftware;
using static EllaRel.DataAccess.Navtree;
using System.Collections.Concurrent;

namespace EllaRel.DataAccess
{
  /// <summary>
  /// Values that are null or not IComparable sort before real values in ascending order. For
  /// example, x null and y "A" give -1, and descending order negates this to 1.
  /// </summary>
  class MasterListSorter : Comparer<Security>
    {
        private readonly OLVColumn column;
        private readonly SortOrder sortOrder;
    
        public MasterListSorter(OLVColumn col, SortOrder order)
        {
            this.column = col;
            this.sortOrder = order;
        }

        public override int Compare(Security x, Security y)
        {
            IComparable xValue = this.column.GetValue(x) as IComparable;
            IComparable yValue = this.column.GetValue(y) as IComparable;

            int returnValue;
            if (xValue == null || yValue == null)
            {
                if (xValue == null && yValue == null)
                {
                    returnValue = 0;
                }
                else if (xValue != null)
                {
                    returnValue = 1;
                }
                else
                {
                    returnValue = -1;
                }
            }
            else
            {
                returnValue = xValue.CompareTo(yValue);
            }

            if (this.sortOrder == SortOrder.Ascending)
                return returnValue;
            else
                return 0 - returnValue;
        }
    }

    class VirtualListDataSource :  AbstractVirtualListDataSource
    {
        private SecurityList fullList=new SecurityList();
        private SecurityList secList = new SecurityList();

        public VirtualListDataSource(VirtualObjectListView listView, SecurityList objectList) : base(listView)
        {
            // fullList gets its own list built from the input, and secList is then filled from it
            // by Clone.
            fullList = new SecurityList(objectList.Count);
            fullList.AddRange(objectList);
            fullList.Clone(out secList);
            
            // The initial sort uses column index 1, so the view needs at least two columns.
            this.Sort((OLVColumn)listView.Columns[1], SortOrder.Ascending);
        }

        public VirtualListDataSource(VirtualObjectListView listView, HashSet<Security> objectList) : base(listView)
        {
            fullList = new SecurityList();
            fullList.AddRange(objectList);
            fullList.Clone(out secList);

            this.Sort((OLVColumn)listView.Columns[1], SortOrder.Ascending);
        }



        /// <summary>
        /// The index is into the shown list, not into fullList.
        /// </summary>
        public override int GetObjectIndex(object model)
        {
            return this.secList.IndexOf((Security)model);
        }

        public override Object GetNthObject(int n)
        {
            // The modulo wraps large indexes: with 10 shown rows, n = 12 returns row 2. An empty
            // shown list makes the modulo divide by zero.
            return this.secList[n % this.secList.Count];
        }

        public override void PrepareCache(int from, int to)
        {
            base.PrepareCache(from, to);
        }

        /// <summary>
        /// Only secList is sorted. Lists rebuilt from fullList elsewhere in this class are not
        /// re-sorted here.
        /// </summary>
        public override void Sort(OLVColumn column, SortOrder order)
        {
            this.secList.Sort(new MasterListSorter(column, order));
        }

        /// <summary>
        /// "Search" is handled like empty text. Either one restores the full list when a filter is
        /// active and does nothing otherwise. Column 0 matches symbols and column 1 matches names,
        /// both by case-insensitive substring.
        /// </summary>
        public void ApplyMyFilters(int colNr,string text)
        {
            bool revert = false;
            if (text.Equals("Search") && secList.Count < fullList.Count)
                revert = true;
            else
            {
                if (text.Length == 0 && secList.Count < fullList.Count)
                    revert = true;
            }

            if (revert)
            {
                fullList.Clone(out secList);
                return;
            }
            
            if(text.Length==0 || text.Equals("Search"))
                return;

            text = text.ToLower();
            Predicate<Security> match = null;


            switch (colNr)
            {
                case 0:
                    {
                        match = s => s.Symbol.ToLower().Contains(text); 
                        break;
                    }
                case 1:
                    {
                        match = s => s.Name.ToLower().Contains(text);
                        break;
                    }
                default:
                    break;
            }//switch

            // Matching always starts from fullList, so a new search replaces the previous filter
            // instead of narrowing it.
            HashSet<Security> matches = fullList.MyFindAll(match);
            secList = new SecurityList(matches);
        }

        /// <summary>
        /// Only rows currently shown are changed; items hidden by the filter keep their flag.
        /// </summary>
        public void ChangeCheckOnAllItems(bool isChecked)
        {
            foreach (Security s in secList) 
                s.IsSelected = isChecked;       
        }

        public void Clear()
        {
            fullList.Clear();
            secList.Clear();
        }

        /// <summary>
        /// Removes every item whose IsSelected is true from both lists. Going through a HashSet
        /// drops duplicates and the current sort order.
        /// </summary>
        public override void RemoveObjects(ICollection modelObjects)
        {
            HashSet<Security> remainingFull = new HashSet<Security>(fullList);
            remainingFull.RemoveWhere(s => s.IsSelected);
            fullList = new SecurityList(remainingFull);

            
            HashSet<Security> remainingView = new HashSet<Security>(secList);
            remainingView.RemoveWhere(s => s.IsSelected);
            secList = new SecurityList(remainingView);
        }

        /// <summary>
        /// Reads fullList, so items hidden by the filter are included and duplicate asset ids
        /// collapse to one.
        /// </summary>
        public void GetAssetIdList(out HashSet<int> aidList)
        {
            aidList = new HashSet<int>();
            foreach (Security s in fullList)
                aidList.Add(s.AssetId);
        }

        public void UnFilter()
        {
            fullList.Clone(out secList);
        }

        /// <summary>
        /// Appends to fullList and resets the view to all items, which drops any active filter.
        /// </summary>
        public void AddRange(ref List<Security> items)
        {
            fullList.AddRange(items);
            fullList.Clone(out secList);
        }

        /// <summary>
        /// Merging through a HashSet discards items already present, and the view is reset to the
        /// full list.
        /// </summary>
        public void MyAddRange(HashSet<Security> items)
        {
            if (fullList.Count == 0)
            {
                fullList = new SecurityList(items);
            }
            else
            {
                HashSet<Security> merged = new HashSet<Security>(fullList);
                foreach (Security s in items)
                    merged.Add(s);
                fullList = new SecurityList(merged);
            }
            fullList.Clone(out secList);
        }

        /// <summary>
        /// Collects only checked rows that are visible, each wrapped in new Security(s) rather than
        /// the stored instance.
        /// </summary>
        public void CheckedItems(out HashSet<Security> items)
        {
            items=new HashSet<Security>();

            foreach (Security s in secList)
            {
                if (s.IsSelected)
                   items.Add(new Security(s));
            }
        }

        /// <summary>
        /// Returns every item regardless of filter, each built with new Security(s).
        /// </summary>
        public void AllItems(out HashSet<Security> items)
        {
            items = new HashSet<Security>();
            foreach (Security s in fullList)
                    items.Add(new Security(s));
        }

        /// <summary>
        /// True when at least one visible row is checked. The loop scans the whole list and does
        /// not stop at the first hit.
        /// </summary>
        public bool AnyIsItemChecked
        {
            get
            {
                bool anyChecked = false;
                foreach (Security s in secList)
                {
                    if (s.IsSelected)
                        anyChecked = true;
                }
                return anyChecked;
            }
        }

        public int GetFullObjectCount()
        {
            return fullList.Count;
        }

        /// <summary>
        /// This shown-row count is what the virtual list uses as its item count; GetFullObjectCount
        /// gives the unfiltered total.
        /// </summary>
        public override int GetObjectCount()
        {
            return secList.Count;
        }
    }//CLASS


    class MyVirtualObjectListview : VirtualObjectListView
    {
        public int CheckedCount = 0;
        public int PreviousRowClicked=-1;

        public MyVirtualObjectListview() : base()
        {
        
        }
    }

    /// <summary>
    /// Pairs a watchlist name with a flag saying whether it is included.
    /// </summary>
    class WatchListCombineItem
    {
        public string Name;
        public bool Included;

        internal WatchListCombineItem(string name,bool included)
        {
            this.Name = name;
            this.Included = included;
        }
    } //WatchListCombineItem

}
