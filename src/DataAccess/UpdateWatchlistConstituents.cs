/*
 * Rebuilds the watchlist files in Api.WatchlistPath and mirrors each watchlist's symbols into a
 * sorted text file. RefreshAllWatchlists processes the plain watchlist types in parallel through
 * ProcessWatchlist, then the combined (.wlc) lists one at a time, then clears the database cache.
 * ProcessWatchlist loads one file, refreshes its filters, rebuilds dynamic or set contents and
 * saves it. RefreshTextfiles writes txt/<name>.txt files through RefreshTextFileOnWatchlist, which
 * replaces a file only when its contents differ, and stamps txt/lastupdated.flg if any file was
 * replaced.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using static Alvolix.Utils.NgUtils;

namespace EllaRel.DataAccess
{
    public static class UpdateWatchlistConstituents
    {
        /// <summary>
        /// Lock object serializing writes to lastupdated.flg between concurrent RefreshTextfiles
        /// calls in this process.
        /// </summary>
        private static readonly object LastUpdatedFlagFile = new object();
        private static uint lu;


        /// <summary>
        /// Returns bare file names, not full paths, of top-level .wls files whose loaded Watchlist
        /// reports zero constituents. There is no existence check, so a missing folder makes
        /// GetFiles throw.
        /// </summary>
        internal static List<string> FindAllStaticWatchlistsWithZeroConstituentsForFixing()
        {
            List<string> badWatchlistList = new List<string>();
            DirectoryInfo di = new DirectoryInfo(Api.WatchlistPath);
            foreach (FileInfo f in di.GetFiles("*.wls", SearchOption.TopDirectoryOnly))
            {
                Watchlist w = new Watchlist(f.FullName);
                if (w.ConstituentCount == 0)
                {
                    badWatchlistList.Add(f.Name);
                }
            }
            return badWatchlistList;
        }

        public static void RefreshAllWatchlists()
        {
            APIHelper.RefreshPlastupdate();
         
            Api.AppendToAPILog("RefreshAllWatchlists called with lastupdate "+APIHelper.LastUpdate.ToString(), true);
            if (!Directory.Exists(Api.WatchlistPath))
            {
                Api.AppendToAPILog("RefreshAllWatchlists cannot continue because "+Api.WatchlistPath+" does not exist", true);
                return;
            }

            DirectoryInfo di = new DirectoryInfo(Api.WatchlistPath);

            List<string> fileslist = new List<string>();
            
            // The extension test below narrows the wildcard match to .wlp, .wld, .wlh and .wls, so
            // .wlc files are left for the second pass.
            foreach (FileInfo f in di.GetFiles("*.wl?", SearchOption.TopDirectoryOnly))
            {
                if (f.Extension.ToLower().Equals(".wlp") || f.Extension.ToLower().Equals(".wld") || f.Extension.ToLower().Equals(".wlh")||f.Extension.ToLower().Equals(".wls"))
                {
                    fileslist.Add(f.FullName);
                }
            }

            // Each file gets its own Watchlist instance, and processing order is not fixed.
            // Parallel.ForEach returns only after every file is done, so the combined pass below
            // sees the saved results.
            Parallel.ForEach(fileslist, (fullname) =>
            {
                Api.AppendToAPILog("RefreshAllWatchlists: Processing "+fullname, true);
                ProcessWatchlist(fullname);
             });

            DirectoryInfo di2 = new DirectoryInfo(Api.WatchlistPath);
            //Save this list of combined watchlists because we will be changing .wlc and .wld on the fly 
            List<string> combinedlist = new List<string>();
            foreach (FileInfo f in di2.GetFiles("*.wlc", SearchOption.TopDirectoryOnly))
            {
                combinedlist.Add(f.FullName);
            }

            // Combined watchlists run sequentially after every other type has been refreshed.
            foreach (string watchlistname in combinedlist)
            {
                Api.AppendToAPILog("RefreshAllWatchlists (combined): Processing "+watchlistname, true);
                ProcessWatchlist(watchlistname);
            }

            Api.ClearDBCache();//just in case watchlists changed
        }

        private static HashSet<int> getFilteredassetIdList()
        {
            return null;
        }


        /// <summary>
        /// Any exception is written to the console and swallowed, so one bad file does not stop
        /// RefreshAllWatchlists from going on to the rest.
        /// </summary>
        public static void ProcessWatchlist(string fullWlPath)
        {
            APIHelper.RefreshPlastupdate();

            try
            {
                Watchlist w = new Watchlist(fullWlPath);
                
                // Runs for every type. Types other than Dynamic and Set get only this refresh
                // before the save.
                w.RefreshFilterGroupsAndLists(false);

                if(w.WatchListType==WatchListType.Dynamic)
                    w.RefreshassetDyamicAssetIdList();
                else if(w.WatchListType==WatchListType.Set)
                    w.BuildAssetListFromCombined();

                w.Save();  //We always save... even if no changes 
            }
            catch(Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// The default "*" covers every watchlist. A specific name matches that watchlist's files
        /// with any .wl? extension.
        /// </summary>
        public static void RefreshTextfiles(string watchlistname="*")
        {
            Api.AppendToAPILog("RefreshTextfiles called on "+watchlistname, true);

            APIHelper.RefreshPlastupdate();

            if (!Directory.Exists(Api.WatchlistPath))
                return;

            bool changes = false;
            string txtPath = Path.Combine(Api.WatchlistPath, "txt");
            // CreateDirectory does nothing when the folder already exists.
            Directory.CreateDirectory(txtPath);
            DirectoryInfo di = new DirectoryInfo(Api.WatchlistPath);
            foreach (FileInfo f in di.GetFiles(watchlistname + ".wl?", SearchOption.TopDirectoryOnly))
            {
                if (f.FullName.EndsWith("wlh"))//ignored for text files 
                    continue;

                // The flag is passed in and ORed back, so once any file is replaced it stays true.
                // For example, the first file replaced gives true, and an unchanged second file
                // returns that same true.
                changes|=RefreshTextFileOnWatchlist(changes, txtPath, f);
            }

            

            if (changes)
            {
                // The timestamp is local time in yyyy-MM-dd HH:mm:ss and is written only when at
                // least one text file was replaced.
                lock (LastUpdatedFlagFile)
                {
                    Api.AppendToAPILog("RefreshTexfile: Changes detected... updating lastupdated.flg", true);

                    using (TextWriter writer = File.CreateText(Path.Combine(txtPath, "lastupdated.flg")))
                    {
                        writer.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only after the text file is actually replaced. On no change, an error or an
        /// exception it returns the incoming flag unchanged.
        /// </summary>
        private static bool RefreshTextFileOnWatchlist(bool changes, string txtPath, FileInfo f)
        {
            try
            {
                if (f.Extension.ToLower().EndsWith(".wlh"))
                    return false;

                //Name of the new text file
                StringBuilder sb = new StringBuilder(f.Name);
                // Drops a four-character extension, e.g. "Tech.wls" becomes "Tech", which gives
                // txt/Tech.txt.
                sb.Length -= 4;//Remove the .wls or whatever

                string basename = sb.ToString();
                string txtFullName = Path.Combine(txtPath, basename) + ".txt";


                // The watchlist is looked up by file name, not by full path.
                ValueTuple<OperationResult,Watchlist> watchlistResult = Api.GetWatchlist(f.Name);
                OperationResult opResult = watchlistResult.Item1;
                Watchlist w = watchlistResult.Item2;




                    if (!opResult.IsSuccess())
                    {
                        Api.AppendToAPILog("Problem reading watchlist "+f.Name+" "+opResult.ErrorMessage, true);
                        return changes;
                    }

                SecurityList securityList;
                if (!(opResult = w.GetSecurityList(out securityList)).IsSuccess())
                {
                    Api.AppendToAPILog("Problem reading securityList "+f.Name+" "+opResult.ErrorMessage, true);
                    return changes;
                }

                bool mustWriteNewTextFile = false;
                string tempFullName = Path.Combine(txtPath, basename) + ".new";

                    
                // Sorting by symbol gives a stable line order, so the digest comparison below
                // reflects content rather than list order.
                securityList.Sort((Security a, Security b) => { return a.Symbol.CompareTo(b.Symbol); });

                //write new file
                using (TextWriter writer = File.CreateText(tempFullName))
                {
                    foreach (Security s in securityList)
                    writer.WriteLine(s.Symbol);
                }

                //Check if we need to do a replace for this asset list
                if (File.Exists(txtFullName))
                {
                    FileInfo txtFile = new FileInfo(txtFullName);

                    if(securityList.Count>0 && txtFile.Length==0)//because empty watchlists were occuring from the .net database code 
                    {
                        mustWriteNewTextFile = true;
                    }
                    else
                    {
                        // Equal MD5 digests mean identical contents; then the old file is kept and
                        // the .new file is deleted.
                        byte[] oldDigest = CalcMd5Digest(txtFullName);
                        byte[] newDigest = CalcMd5Digest(tempFullName);
                        mustWriteNewTextFile = !Md5Compare(oldDigest, newDigest);                   
                    }
                }
                else
                    mustWriteNewTextFile = true;

                //Replace?
                if (mustWriteNewTextFile)
                {
                    Api.AppendToAPILog("RefreshTextFileOnWatchlist: Changes detected in "+txtFullName+" ... "+securityList.Count.ToString()+" symbols now in watchlist", true);

                    //delete old one
                    if (File.Exists(txtFullName))
                    {
                        try
                        {
                            // The ReadOnly flag set after the previous replace is cleared first,
                            // because File.Delete refuses read-only files.
                            FileAttributes attributes = File.GetAttributes(txtFullName);
                            attributes &= ~FileAttributes.ReadOnly;
                            File.SetAttributes(txtFullName, attributes);
                            File.Delete(txtFullName);
                        }
                        catch(Exception ex)
                        {
                            // A failed delete is only logged. File.Move below then throws because
                            // the target still exists, and the method returns without counting a
                            // change.
                            Api.AppendToAPILog("RefreshTextFileOnWatchlist exception in deleting older version of watchlist: "+ex.Message, true);
                        }
                    }


                    //replace
                    try
                    {
                        File.Move(tempFullName, txtFullName);
                        FileAttributes attributes = File.GetAttributes(txtFullName);
                        // The new text file is marked read-only, which is why the delete step
                        // above clears that flag first.
                        attributes |= FileAttributes.ReadOnly;
                        File.SetAttributes(txtFullName, attributes);
                    }
                    catch(Exception ex)
                    {
                        Api.AppendToAPILog("RefreshTextFileOnWatchlist exception in moving .new version of watchlist to txt file: "+ex.Message, true);
                        return changes;
                    }
                    return true;
                }
                else
                {
                    //get rid of tempfile
                    File.Delete(tempFullName);
                }
            }
            catch (Exception ex)
            {
                Api.AppendToAPILog("RefreshTextFileOnWatchlist exception: "+ex.Message, true);
            }

            return changes;

        }
    }
}
