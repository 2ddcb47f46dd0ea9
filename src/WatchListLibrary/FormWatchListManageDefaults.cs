/*
 * Shows a dialog that lists watchlist names found inside numbered zip bundles in an install folder
 * taken from the registry, with each name's tick state restored from a binary settings file. The
 * constructor fills the list, and inStart keeps the ItemCheck handler quiet until that is done, so
 * OK stays disabled until the user changes a tick. On OK, unticked names that still have a .wld or
 * .wls file are checked against combined watchlist (.wlc) files, and the whole action is refused
 * if a combined watchlist using one of them would survive. Otherwise those files and their txt
 * copies are deleted, and every listed name's state is merged into userEnabledWL and written back
 * to the same settings file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;
using ICSharpCode.SharpZipLib.Zip;
using System.IO;
using EllaRel.DataAccess;
using System.Text.RegularExpressions;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;

namespace EllaRel.WatchListLibrary
{
    class FormWatchListManageDefaults : Form
    {
        private IContainer components;
        private Button btnOK;
        private Button btnCancel;
        private Label label1;
        private CheckedListBox clbAlvolixWLs;

        /// <summary>
        /// Stays true until the constructor has filled the list, so that any ItemCheck raised
        /// during filling leaves OK disabled.
        /// </summary>
        private bool inStart = true;

        /// <summary>
        /// Saved tick choices. They are loaded at startup and matched by exact name there, then
        /// updated by case-insensitive name on OK and written back whole.
        /// </summary>
        private List<EnabledAlvolixWatchlists> userEnabledWL = new List<EnabledAlvolixWatchlists>();

        /// <summary>
        /// Limits what the settings file may deserialize to the list or array of
        /// EnabledAlvolixWatchlists, any type from that type's assembly, primitives and string. Any
        /// other type throws SerializationException, which the loader's catch treats as no saved
        /// choices.
        /// </summary>
        private sealed class UserWatchlistSettingsBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // With throwOnError false, a type that cannot be resolved comes back null and so
                // ends at the throw below.
                Type type = Type.GetType(typeName + ", " + assemblyName, false);
                if (type != null &&
                    (type == typeof(List<EnabledAlvolixWatchlists>) ||
                     type == typeof(EnabledAlvolixWatchlists[]) ||
                     type.Assembly == typeof(EnabledAlvolixWatchlists).Assembly ||
                     type.IsPrimitive ||
                     type == typeof(string)))
                {
                    return type;
                }
                throw new SerializationException("Unexpected type in saved watchlist settings: " + typeName);
            }
        }

        /// <summary>
        /// InitializeComponent must run first because populateListOfAlvolixWLS adds items to
        /// clbAlvolixWLs. inStart is cleared only after that fill.
        /// </summary>
        public FormWatchListManageDefaults()
        {
            InitializeComponent();
            populateListOfAlvolixWLS();
            inStart = false;
        }

        /// <summary>
        /// Builds a regex character class from the escaped invalid file-name characters. It returns
        /// false as soon as any one of them appears in testName.
        /// </summary>
        private bool IsValidFilename(string testName)
        {
            Regex containsABadCharacter = new Regex("[" + Regex.Escape(new String(Path.GetInvalidFileNameChars())) + "]");
            if (containsABadCharacter.IsMatch(testName)) { return false; };

            return true;
        }

        /// <summary>
        /// Returns defVal when the subkey is missing or the value is null. Exceptions from opening
        /// or reading the key are left for the caller, which here wraps the calls in a try.
        /// </summary>
        private object readRegValue(RegistryKey root, string section, string item, object defVal)
        {
            Microsoft.Win32.RegistryKey key = root.OpenSubKey(section);

            if (key == null) { return defVal; }

            object tempV = key.GetValue(item, defVal);

            if (tempV == null) { return defVal; }

            return tempV;
        }

        /// <summary>
        /// Fills the list only when the last-update value is nonzero and the install's bin folder
        /// exists. Each name's tick comes from the saved choice for that name, or is ticked when no
        /// choice is saved.
        /// </summary>
        private void populateListOfAlvolixWLS()
        {
            EllaRel.DataAccess.APIHelper.RefreshPlastupdate();
            ulong plastupdate = EllaRel.DataAccess.APIHelper.LastUpdate;
            // A zero value returns before the settings file is read, so both the list and
            // userEnabledWL stay empty.
            if (plastupdate == 0)
            {
                return;
            }

            // find installpath for alvolix
            string installpath = "";
            try
            {
                // InstallPath is preferred and BasePath is the fallback. A non-string value makes
                // the cast throw, and the empty catch keeps whatever was read so far. An empty
                // path makes Path.Combine give a plain "bin", relative to the current directory.
                installpath = (string)readRegValue(Registry.CurrentUser, @"Software\NDU\alvolix", "InstallPath", "");
                if (installpath.Length == 0)
                {
                    installpath = (string)readRegValue(Registry.CurrentUser, @"Software\NDU\alvolix", "BasePath", "");
                }
            }
            catch { }

            string userWL = Path.Combine(EllaRel.DataAccess.Api.WatchlistPath, "useralvolixwatchlist.set");
            if (File.Exists(userWL))
            {
                Console.WriteLine("Reading saved file");
                Stream openFileStream = null;
                try
                {
                    openFileStream = File.OpenRead(userWL);
                    BinaryFormatter deserializer = new BinaryFormatter();
                    // The binder has to be set before Deserialize so that type checks apply to the
                    // whole stream.
                    deserializer.Binder = new UserWatchlistSettingsBinder();
                    userEnabledWL = (List<EnabledAlvolixWatchlists>)deserializer.Deserialize(openFileStream);
                }
                catch (Exception x)
                {
                    // An unreadable file counts as no saved choice, so every list starts ticked.
                    Console.WriteLine(x.ToString());
                }
                finally
                {
                    if (openFileStream != null)
                    {
                        openFileStream.Close();
                    }
                }
            }

            // A missing bundles folder, like a zero last-update value, leaves the list empty.
            if (!Directory.Exists(Path.Combine(installpath, "bin")))
            {
                return;
            }

            // Only files named like AlvolixWatchlists.<something>.zip are returned. The regex
            // below then requires the middle part to be digits.
            foreach (string file in Directory.GetFiles(Path.Combine(installpath, "bin"), "AlvolixWatchlists.*.zip"))
            {
                
                // The dots are unescaped and so match any character. The regex runs on the full
                // path, and group 1 takes the digit run, for example 4 from
                // AlvolixWatchlists.4.zip.
                Regex re = new Regex(@"AlvolixWatchlists.(\d+).zip");
                Match matchline = re.Match(file);
                if (matchline.Success)
                {
                    // A digit run larger than the ulong range makes Convert.ToUInt64 throw, and
                    // nothing in this method catches it.
                    ulong wlversion = Convert.ToUInt64(matchline.Groups[1].Value);

                    // A bundle is used only when every bit of its number is set in plastupdate.
                    // With plastupdate 13 (binary 1101), bundles 4 and 5 pass (13&4=4, 13&5=5),
                    // bundle 2 fails (13&2=0), and bundle 0 always passes.
                    if ((plastupdate & wlversion) == wlversion)
                    {
                        foreach (string entryName in getWLFileFromZipfiles(file))
                        {
                            // Lowercasing the extension lets .WLS and .WLD entries count as well.
                            string extensiontoCompare = System.IO.Path.GetExtension(entryName).ToLower();
                            if (extensiontoCompare == ".wls" || extensiontoCompare == ".wld")
                            {

                                // The folder part of a zip entry is dropped here. A name found in
                                // two bundles is added to the list twice.
                                string filenameWithoutExt = System.IO.Path.GetFileNameWithoutExtension(entryName);
                                bool enabling = true;
                                // The lookup is case-sensitive. If no saved entry matches,
                                // enabling stays true.
                                EnabledAlvolixWatchlists testEWL = userEnabledWL.Find(delegate(EnabledAlvolixWatchlists x) { return x.WLName == filenameWithoutExt; });

                                if (testEWL != null)
                                {
                                    enabling = testEWL.Enabled;
                                }

                                clbAlvolixWLs.Items.Add(filenameWithoutExt, enabling);
                            }
                        }
                    }

                }

            }
        }

        /// <summary>
        /// Returns the names of file entries in the zip, skipping directories. A missing file gives
        /// an empty list. A read error is logged and returns whatever names were collected before
        /// it.
        /// </summary>
        private List<string> getWLFileFromZipfiles(string filename)
        {

            List<string> retFileNames = new List<string>();

            if (!File.Exists(filename))
            { return retFileNames; }

            ZipFile zFile = null;
            FileStream fs = null;

            try
            {
                fs = File.OpenRead(filename);
                // DefaultCodePage is a static SharpZipLib setting. It sets how entry names are
                // decoded, for this and any later ZipFile in the process.
                ZipConstants.DefaultCodePage = 437;
                zFile = new ZipFile(fs);

                #region Get the list of file names
                foreach (ZipEntry zE in zFile)
                {
                    if (!zE.IsFile)
                    {
                        continue;			// Ignore directories
                    }

                    string fName = zE.Name;
                    retFileNames.Add(fName);
                }
                #endregion
            }
            catch (Exception x)
            {
                Console.WriteLine("Exception extracting a zip file with error:");
                Console.WriteLine(x.ToString());
            }
            finally
            {
                if (zFile != null)
                {
                    // Making the ZipFile own the stream lets its Close release fs as well. The
                    // else branch closes fs when the ZipFile constructor failed.
                    zFile.IsStreamOwner = true;
                    zFile.Close();
                }
                else if (fs != null)
                {
                    fs.Close();
                }
            }
            return retFileNames;
        }

        /// <summary>
        /// Loads each .wlc file in the watchlist folder, creating the folder if it is absent. For
        /// each combined watchlist whose items include targetwlname (case-insensitive), it returns
        /// one pair per matching item and appends the combined name and all its component names,
        /// lowercased, to the ref list. Files that throw while loading are skipped.
        /// </summary>
        internal static List<WatchlistLibraryUserControl.CombinedWLContainingWL> checkForDeleteAffectingCombinedWatchlists(String targetwlname, ref List<string> listOfALLCombinedWLAndContents)
        {

            List<WatchlistLibraryUserControl.CombinedWLContainingWL> retWLS = new List<WatchlistLibraryUserControl.CombinedWLContainingWL>();
            DirectoryInfo dinfo = new DirectoryInfo(EllaRel.DataAccess.Api.WatchlistPath);

            if (dinfo.Exists == false) { dinfo.Create(); }

            FileInfo[] infoList;
            infoList = dinfo.GetFiles("*.wlc");
            // The caller passes null on the first call. The list created here is then shared and
            // keeps growing across later calls, and duplicates can build up in it.
            if (listOfALLCombinedWLAndContents == null)
            {
                listOfALLCombinedWLAndContents = new List<string>();
            }

            foreach (FileInfo info in infoList)
            {
                try
                {
                    Watchlist wl = new Watchlist(info.FullName, Watchlist.WLLoadType.Fast);
                    
                    if (wl.Found == true)
                    {
                        bool foundWLAsPartOfCWL = false;
                        foreach (WatchListCombineItem wlci in wl.CombinedWatchlists)
                        {
                            if (wlci.Name.ToLower() == targetwlname.ToLower())
                            {
                                retWLS.Add(new WatchlistLibraryUserControl.CombinedWLContainingWL(wl.Name, wlci.Name));
                                foundWLAsPartOfCWL = true;
                            }
                        }

                        if (foundWLAsPartOfCWL)
                        {
                            listOfALLCombinedWLAndContents.Add(wl.Name.ToLower());
                            foreach (WatchListCombineItem wlci in wl.CombinedWatchlists)
                            {
                                listOfALLCombinedWLAndContents.Add(wlci.Name.ToLower());
                            }
                        }
                    }

                }
                catch { }
            }
            return retWLS;
        }


        /// <summary>
        /// Runs in two passes. The first finds deletions that combined watchlists depend on and may
        /// refuse them all. The second deletes files and records every item's state, then the
        /// choices are saved.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            List<string> listOfDeletedWatchlists = new List<string>();
            List<WatchlistLibraryUserControl.CombinedWLContainingWL> combinedWLsThatContainDeletedWLS = new List<WatchlistLibraryUserControl.CombinedWLContainingWL>();
            
            List<string> targetCWLFilenames = null;

            // Only unticked items whose .wld or .wls file still exists count as deletions.
            // Unticked items with no file skip the combined-watchlist check.
            for (int i = 0; i <= clbAlvolixWLs.Items.Count - 1;i++)
            {
                if (!clbAlvolixWLs.GetItemChecked(i))
                {
                    string wlFileWithoutExt = System.IO.Path.Combine(EllaRel.DataAccess.Api.WatchlistPath, clbAlvolixWLs.Items[i].ToString());
                    if ((File.Exists(wlFileWithoutExt + ".wld")) || (File.Exists(wlFileWithoutExt + ".wls")))
                    {
                        listOfDeletedWatchlists.Add(clbAlvolixWLs.Items[i].ToString());

                        List<WatchlistLibraryUserControl.CombinedWLContainingWL> tempwls = checkForDeleteAffectingCombinedWatchlists(clbAlvolixWLs.Items[i].ToString(), ref targetCWLFilenames);

                        foreach (WatchlistLibraryUserControl.CombinedWLContainingWL cwlcw in tempwls)
                        {
                            bool alreadythere = false;
                            // Drops pairs already collected, comparing both names
                            // case-insensitively.
                            foreach (WatchlistLibraryUserControl.CombinedWLContainingWL cwlcw2 in combinedWLsThatContainDeletedWLS)
                            {
                                if ((cwlcw.CombineWLName.ToLower() == cwlcw2.CombineWLName.ToLower()) && (cwlcw.WLName.ToLower() == cwlcw2.WLName.ToLower()))
                                {
                                    alreadythere = true;
                                }
                            }
                            if (alreadythere == false)
                            {
                                combinedWLsThatContainDeletedWLS.Add(cwlcw);

                            }
                        }
                    }
                }
            }


            bool deleteBlocked = false;

            // Deletion goes ahead only if every name gathered from the affected combined
            // watchlists is itself being deleted. Unticking A, when combined C holds A and B,
            // gathers {c, a, b}. "c" is not among the deletions {A}, so the delete is blocked.
            if (combinedWLsThatContainDeletedWLS.Count > 0)
            {
                foreach (string s in targetCWLFilenames)
                {
                    bool samefile = false;

                    foreach (string sdeleted in listOfDeletedWatchlists)
                    {
                        if (sdeleted.ToLower() == s.ToLower())
                        {
                            samefile = true;
                            break;
                        }
                    }
                    if (samefile == false)
                    {
                        deleteBlocked = true;
                    }

                    if (deleteBlocked == true)
                    {
                        break;
                    }
                }

            }

            if (deleteBlocked == true)
            {
                string msg = "You have elected to delete at least one Watchlist that is part of a Combined Watchlist:";
                string caption = "Unable to delete watchlist";
                foreach (var cwlcw in combinedWLsThatContainDeletedWLS)
                {
                    msg = msg + "\n" +
                        "Watchlist \"" + cwlcw.WLName + "\" is part of \"" + cwlcw.CombineWLName + "\"";
                }
                msg = msg + "\n\n" +
                        "A watchlist cannot be deleted if its a component of a combined watchlist - the combined watchlist needs to be deleted first.";

                MessageBox.Show(msg, caption, MessageBoxButtons.OK, MessageBoxIcon.Stop);

                // Setting DialogResult ends the modal dialog with Cancel, before any file is
                // deleted or any choice is saved.
                DialogResult = DialogResult.Cancel;
                return;
            }



            // Every item's state is recorded. An unticked item is recorded as disabled even when
            // deleting its files fails, and the error is shown while the loop goes on to the next
            // item.
            for (int i = 0; i <= clbAlvolixWLs.Items.Count - 1;i++)
            {
                bool enableStateToSave = true;
                
                if (clbAlvolixWLs.GetItemChecked(i))
                {
                    enableStateToSave = true;
                }
                else
                {
                    enableStateToSave = false;
                    try
                    {
                        string wlFileWithoutExt = System.IO.Path.Combine(Api.WatchlistPath, clbAlvolixWLs.Items[i].ToString());
                        // Only one data file is removed: the .wld if present, otherwise the .wls.
                        if (System.IO.File.Exists(wlFileWithoutExt + ".wld"))
                        {
                            System.IO.File.Delete(wlFileWithoutExt + ".wld");
                        }
                        else if (System.IO.File.Exists(wlFileWithoutExt + ".wls"))
                        {
                            System.IO.File.Delete(wlFileWithoutExt + ".wls");
                        }
                        string fulltxtFile = System.IO.Path.Combine(Api.WatchlistPath, @"txt", clbAlvolixWLs.Items[i].ToString() + ".txt");
                        if (System.IO.File.Exists(fulltxtFile))
                        {
                            try
                            {
                                FileAttributes attributes = File.GetAttributes(fulltxtFile);
                                // The ReadOnly flag is cleared before File.Delete. If clearing
                                // fails, the error is ignored and Delete raises its own exception
                                // into the outer catch.
                                attributes = attributes & ~FileAttributes.ReadOnly;
                                File.SetAttributes(fulltxtFile, attributes);
                            }
                            catch { }

                            System.IO.File.Delete(fulltxtFile);
                        }


                    }
                    catch (Exception x)
                    {
                        MessageBox.Show(x.Message, "Unable to delete watchlist", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    }
                }

                // A name already saved is updated in place (case-insensitive), and a new name is
                // appended. Saved names that no longer appear in the list are kept unchanged.
                bool alreadythere = false;

                foreach (EnabledAlvolixWatchlists ewl in userEnabledWL)
                {
                    if (ewl.WLName.ToLower() == clbAlvolixWLs.Items[i].ToString().ToLower())
                    {
                        alreadythere = true;
                        ewl.Enabled = enableStateToSave;
                        break;
                    }
                }
                if (alreadythere == false)
                {
                    userEnabledWL.Add(new EnabledAlvolixWatchlists(clbAlvolixWLs.Items[i].ToString(), enableStateToSave));
                }
            }


            // save 
            try
            {
                // File.Create overwrites the settings file that populateListOfAlvolixWLS reads at
                // the next opening.
                Stream saveFileStream = File.Create(System.IO.Path.Combine(EllaRel.DataAccess.Api.WatchlistPath, "useralvolixwatchlist.set"));
                BinaryFormatter serializer = new BinaryFormatter();
                serializer.Serialize(saveFileStream, userEnabledWL);
                saveFileStream.Close();

            }
            catch (Exception exp)
            {
                Console.WriteLine(exp.ToString());
                MessageBox.Show(exp.Message, "Unable to save watchlist choices", MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }


            // The result is OK even when saving failed, because that failure was only reported.
            Close();
            DialogResult = DialogResult.OK;

            return;
        }


        /// <summary>
        /// Any tick change after construction enables OK, which the designer code leaves disabled.
        /// </summary>
        private void clbAlvolixWLs_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            if (inStart == true) { return; }
            btnOK.Enabled = true;
            return;
        }

        /// <summary>
        /// Disposes the designer component container along with the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout. Sorted makes the list alphabetical whatever the bundle order, and
        /// CheckOnClick toggles a tick with a single click. The Cancel button carries
        /// DialogResult.Cancel and is the form's CancelButton, so Esc closes the dialog without
        /// saving.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormWatchListManageDefaults));
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.clbAlvolixWLs = new System.Windows.Forms.CheckedListBox();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnOK.Enabled = false;
            this.btnOK.Location = new System.Drawing.Point(12, 368);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(140, 25);
            this.btnOK.TabIndex = 24;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(204, 368);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(140, 25);
            this.btnCancel.TabIndex = 26;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.Location = new System.Drawing.Point(17, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(327, 66);
            this.label1.TabIndex = 27;
            this.label1.Text = "Untick a watchlist to remove it from the Library.\r\n\r\nRe-ticking a watchlist will " +
    "return it with the next data update.";
            // 
            // clbAlvolixWLs
            // 
            this.clbAlvolixWLs.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.clbAlvolixWLs.CheckOnClick = true;
            this.clbAlvolixWLs.FormattingEnabled = true;
            this.clbAlvolixWLs.Location = new System.Drawing.Point(17, 78);
            this.clbAlvolixWLs.Name = "clbAlvolixWLs";
            this.clbAlvolixWLs.Size = new System.Drawing.Size(326, 274);
            this.clbAlvolixWLs.Sorted = true;
            this.clbAlvolixWLs.TabIndex = 28;
            this.clbAlvolixWLs.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.clbAlvolixWLs_ItemCheck);
            // 
            // FormWatchListManageDefaults
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(356, 405);
            this.Controls.Add(this.clbAlvolixWLs);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormWatchListManageDefaults";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Manage Default Watchlists";
            this.ResumeLayout(false);

        }
    }
}
