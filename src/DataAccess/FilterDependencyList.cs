/*
 * Parses a comma-separated id list into a sorted map from id to an include flag. A token
 * containing '!' has every '!' removed and maps to false, so "3,!7" gives 3→true and 7→false.
 * Empty text leaves the list empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace EllaRel.DataAccess
{
    class FilterDependencyList : SortedList<long, bool>
    {
        public FilterDependencyList(string dependencyText)
        {
            if (dependencyText.Length > 0)
            {
                string[] tokens = dependencyText.Split(',');

                foreach (string s in tokens)
                {
                    string idText = s;
                    bool include = true;

                    if (s.Contains('!'))
                    {
                        include = false;
                        idText = s.Replace("!", "");
                    }

                    // A repeated id makes SortedList.Add throw, and a token that is not an integer
                    // makes Convert.ToInt64 throw, which aborts the constructor.
                    Add(Convert.ToInt64(idText), include);
                }
            }
        }
    }
}
