/*
 * Shares opened data dictionary files between workbench views. A request resolves the file name
 * through the redirection file and normalizes it, then reuses a cached DDDataDictionary for that
 * name or opens one. It records the requester in two maps: user to file name, and file name to a
 * DctDetails holding each user and its read-only flag. When a user raises DataDictionaryUserClosed
 * its entries go, and the dictionary is closed once no users remain. Opening catches version
 * exceptions and, with the user's consent, runs an upgrade under a please-wait dialog and raises
 * the conversion events.
 */
namespace DorbeVo.DataDictionary
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Windows.Forms;

    using ICSharpCode.Core;
    using ICSharpCode.SharpDevelop;
    using ICSharpCode.SharpDevelop.Gui;
    using ICSharpCode.SharpDevelop.Gui.XmlForms;

    using DorbeVo.DataDictionary.Design;
    using DorbeVo.DataDictionary.Schema;

    public class DataDictionaryService : IDataDictionaryUserProvider
    {
        /// <summary>
        /// Created or found lazily by DataDictionaryCategory; stays null until the first SetText or
        /// ClearText while a main window exists.
        /// </summary>
        private static MessageViewCategory dataDictionaryCategory = null;
        /// <summary>
        /// Set true only when WorkbenchCreated fires and false in OnIDEClosed; SetMessage, SetText
        /// and ClearText do nothing while it is false.
        /// </summary>
        private static bool thereIsAMainWindow;
        /// <summary>
        /// Keyed by the redirected, normalized path, so each file has one shared DDDataDictionary
        /// and one DctDetails; the public OpenDictionary locks on this object.
        /// </summary>
        private static Dictionary<string, DctDetails> dctsByName = new Dictionary<string, DctDetails>();
        /// <summary>
        /// Each user maps to exactly one file name; a second open by the same user throws
        /// DataDictionaryMultiOpenException.
        /// </summary>
        private static Dictionary<IDataDictionaryUser, string> dctsByUser = new Dictionary<IDataDictionaryUser, string>();
        private static Dictionary<string, System.Threading.Semaphore> dctsBeingLoaded = new Dictionary<string, System.Threading.Semaphore>();
        /// <summary>
        /// Result of the UpgradeV6 call in Convert, written inside the worker delegate and read
        /// after PleaseWaitDlg.OpenDlg returns.
        /// </summary>
        private static bool upgradeOk = false;
        /// <summary>
        /// When false, DoConvert accepts the upgrade without showing the question box.
        /// </summary>
        private static bool askOnConvert = true;

        internal static void StartupCode()
        {
        }

        private static MessageViewCategory DataDictionaryCategory
        {
            get
            {
                if (dataDictionaryCategory == null)
                {
                    // Reuses an existing category of the same name so that all output lands in one
                    // "Dictionary" pane.
                    dataDictionaryCategory = CompilerMessageView.Instance.GetCategory("Dictionary");

                    if (dataDictionaryCategory == null)
                    {
                        dataDictionaryCategory = new MessageViewCategory("Dictionary");
                        CompilerMessageView.Instance.AddCategory(dataDictionaryCategory);
                    }
                }
                return dataDictionaryCategory;
            }
        }

        public static void SetMessage(string text)
        {
            if (thereIsAMainWindow)
                StatusBarService.SetMessage(text);
        }

        public static void SetText(string text)
        {

            if (thereIsAMainWindow)
                DataDictionaryCategory.AppendLine(text);
        }
        public static void ClearText()
        {
            if (thereIsAMainWindow)
                DataDictionaryCategory.ClearText();
        }


        /// <summary>
        /// Instances are made only in SetupHandlers, to act as the provider for
        /// DataDictionaryUserService.
        /// </summary>
        private DataDictionaryService()
        {
        }

        /// <summary>
        /// Runs before any static member is first used; if the workbench does not exist yet,
        /// handler wiring waits until WorkbenchCreated.
        /// </summary>
        static DataDictionaryService()
        {
            if (WorkbenchSingleton.Workbench == null)
                WorkbenchSingleton.WorkbenchCreated += new EventHandler(OnWorkbenchCreated);
            else
                SetupHandlers();
        }

        static void SetupHandlers()
        {
            ((DefaultWorkbench)WorkbenchSingleton.Workbench).Closed += new EventHandler(OnIDEClosed);
            WorkbenchSingleton.Workbench.ViewClosed += new ViewContentEventHandler(OnWorkbenchViewClosed);
            WorkbenchSingleton.Workbench.ActiveWorkbenchWindowChanged += new EventHandler(OnWorkbenchActiveWorkbenchWindowChanged);
            // DataDictionaryUserService then reaches this class through the explicit
            // IDataDictionaryUserProvider member.
            DataDictionaryUserService.ServiceProvider = new DataDictionaryService();
        }

        static void OnWorkbenchCreated(object sender, EventArgs e)
        {
            // Removing a new delegate works because removal matches target and method, so this
            // handler runs once.
            WorkbenchSingleton.WorkbenchCreated -= new EventHandler(OnWorkbenchCreated);
            thereIsAMainWindow = true;
            SetupHandlers();
        }

        static string curDict = null;
        /// <summary>
        /// Keeps curDict as the file name of the active view's dictionary, or null when the active
        /// content is not a registered user; CurrentDataDictionary returns it.
        /// </summary>
        static void OnWorkbenchActiveWorkbenchWindowChanged(object sender, EventArgs e) {
            IDataDictionaryUser ddu = WorkbenchSingleton.Workbench.ActiveContent as IDataDictionaryUser;
            if (ddu != null && dctsByUser.ContainsKey(ddu)) {
                curDict = dctsByUser[ddu];
            } else {
                curDict = null;
            }
        }

        /// <summary>
        /// Only clears curDict when the closed view used the current file; the maps are cleaned in
        /// DataDictionaryClosed, not here.
        /// </summary>
        static void OnWorkbenchViewClosed(object sender, ViewContentEventArgs e)
        {
            // since we dont share our dictionaries between views yet, we dont need
            // to worry about not disposing things too early
            if (e.Content is IDataDictionaryUser)
            {
                IDataDictionaryUser ddu = e.Content as IDataDictionaryUser;

                if (ddu != null && dctsByUser.ContainsKey(ddu))
                {
                    if (curDict == dctsByUser[ddu])
                    {
                        curDict = null;
                    }
                }
            }
        }

        static void OnIDEClosed(object sender, EventArgs e)
        {
            ((DefaultWorkbench)WorkbenchSingleton.Workbench).Closed -= new EventHandler(OnIDEClosed);
            thereIsAMainWindow = false;

            // clear the events
            WorkbenchSingleton.Workbench.ViewClosed -= new ViewContentEventHandler(OnWorkbenchViewClosed);
            WorkbenchSingleton.Workbench.ActiveWorkbenchWindowChanged -= new EventHandler(OnWorkbenchActiveWorkbenchWindowChanged);
        }

        /// <summary>
        /// Upgrades a very old dictionary by running UpgradeV6 on the please-wait dialog. If the
        /// upgrade fails, the original exception is thrown into the outer catch. There it is
        /// swallowed with a notice naming bakFile when that file exists, and rethrown otherwise.
        /// </summary>
        static void Convert(DDDataDictionary dct, string fileName, string bakFile, VeryOldVersionException ex)
        {
            System.Threading.ThreadStart ts = null;
            try
            {
                ConversionStarted(fileName);
                // Lets pending UI messages, such as repaints from DictionaryConversionStart
                // handlers, run before the modal dialog opens.
                Application.DoEvents();

                if (ts == null) 
                    ts = delegate()
                    {
                        try
                        {
                            Clarion.ASL.Commands.AttachToClarion();
                            upgradeOk = dct.UpgradeV6(fileName, bakFile);
                        }
                        catch (Exception e)
                        {
                            // The error is shown and swallowed here; the caller learns of the
                            // failure only through upgradeOk.
                            MessageBox.Show(String.Format(ResourceService.GetString("DorbeVo.DataDictionary.Upgrade.ConversionFailed"), e.Message), ResourceService.GetString("DorbeVo.DataDictionary.Upgrade.Title"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    };

                PleaseWaitDlg.OpenDlg(ts, ResourceService.GetString("DorbeVo.DataDictionary.Upgrading.Title"), String.Format(ResourceService.GetString("DorbeVo.DataDictionary.Upgrading.Message"), fileName, bakFile));

                if (!upgradeOk)
                    throw ex;
            }
            catch (Exception)
            {
                if (File.Exists(bakFile))
                    MessageBox.Show(String.Format(ResourceService.GetString("DorbeVo.DataDictionary.Upgrade.Crash"), bakFile), ResourceService.GetString("DorbeVo.DataDictionary.Upgrade.Title"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                else
                    throw;
            }
        }

        /// <summary>
        /// Same flow as Convert for the newer old format, with its own success flag: a failed
        /// upgrade reaches the outer catch as the original exception.
        /// </summary>
        static void ConvertC7(DDDataDictionary dct, string fileName, string bakFile, OldVersionException ex)
        {
            System.Threading.ThreadStart ts = null;
            // A local captured by the delegate, so each call starts at false.
            bool c7UpgradeOk = false;
            try
            {
                ConversionStarted(fileName);
                Application.DoEvents();

                if (ts == null)
                    ts = delegate()
                    {
                        try
                        {
                            Clarion.ASL.Commands.AttachToClarion();
                            // Uses the static Upgrade on the file names; the dct instance passed
                            // in is not used by it.
                            DDDataDictionary.Upgrade(fileName, bakFile);
                            c7UpgradeOk = true;
                        }
                        catch (Exception e)
                        {
                            MessageBox.Show(String.Format(ResourceService.GetString("DorbeVo.DataDictionary.Upgrade.ConversionFailed"), e.Message), ResourceService.GetString("DorbeVo.DataDictionary.Upgrade.Title"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    };

                PleaseWaitDlg.OpenDlg(ts, ResourceService.GetString("DorbeVo.DataDictionary.Upgrading.Title"), String.Format(ResourceService.GetString("DorbeVo.DataDictionary.Upgrading.Message"), fileName, bakFile));

                if (!c7UpgradeOk)
                    throw ex;
            }
            catch (Exception)
            {
                if (File.Exists(bakFile))
                    MessageBox.Show(String.Format(ResourceService.GetString("DorbeVo.DataDictionary.Upgrade.Crash"), bakFile), ResourceService.GetString("DorbeVo.DataDictionary.Upgrade.Title"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                else
                    throw;
            }
        }

        public static bool AskOnConvert
        {
            get
            {
                return askOnConvert;
            }
            set
            {
                askOnConvert = value;
            }
        }

        /// <summary>
        /// Picks an unused backup name and asks whether to convert. For example, if x.old_dct
        /// exists, ChangeExtension turns it into x.2.old_dct, then x.3.old_dct, and so on until no
        /// file exists. It fills "(file)" and "(bakfile)" in the message and returns true when
        /// asking is off or the user clicks OK. The chosen name goes back through bakFile.
        /// </summary>
        private static bool DoConvert(string fileName, ref string bakFile, string errMessage)
        {
            int n = 2;
            string basebakFile = bakFile;
            while (File.Exists(bakFile))
                bakFile = Path.ChangeExtension(basebakFile, "." + (n++) + Path.GetExtension(basebakFile));

            errMessage = errMessage.Replace("(file)", fileName).Replace("(bakfile)", bakFile);
            if (!askOnConvert || WorkbenchSingleton.ThreadSafeShowMessage(errMessage, ResourceService.GetString("DorbeVo.DataDictionary.Upgrade.Title"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
                return true;

            return false;
        }

        /// <summary>
        /// Backing field for the custom event accessors, so OnDictionaryLoading can invoke it
        /// directly.
        /// </summary>
        static EventHandler<DataDictionaryLoadingEventArgs> dictionaryLoading;

        public static event EventHandler<DataDictionaryLoadingEventArgs> DictionaryLoading
        {
            add { dictionaryLoading = (EventHandler<DataDictionaryLoadingEventArgs>)System.Delegate.Combine(dictionaryLoading, value); }
            remove { dictionaryLoading = (EventHandler<DataDictionaryLoadingEventArgs>)System.Delegate.Remove(dictionaryLoading, value); }
        }

        /// <summary>
        /// Returns true when there are no handlers. All handlers share one args object, so the
        /// Cancel value left by the last handler decides; true Cancel makes the open return null.
        /// </summary>
        private static bool OnDictionaryLoading(string fileName)
        {
            if (dictionaryLoading != null)
            {
                DataDictionaryLoadingEventArgs args = new DataDictionaryLoadingEventArgs(fileName);
                dictionaryLoading(null, args);
                return !args.Cancel;
            }

            return true;
        }

        /// <summary>
        /// Raises DataDictionaryConverted inside the please-wait dialog on the UI thread. Off that
        /// thread, it re-posts itself through SafeThreadCall and returns. With no subscribers it
        /// does nothing.
        /// </summary>
        static void OnDictionaryConverted(DDDataDictionary dictionary, int oldVersion, string fileName, string bakFile)
        {
            System.Threading.ThreadStart ts = null;
            if (DataDictionaryConverted != null)
            {
                if (WorkbenchSingleton.InvokeRequired)
                {
                    WorkbenchSingleton.SafeThreadCall(new ICSharpCode.SharpDevelop.Action<DDDataDictionary, int, string, string>(OnDictionaryConverted), dictionary, oldVersion, fileName, bakFile);
                    return;
                }

                Application.DoEvents();
                if (ts == null)
                    ts = delegate
                        {
                            Clarion.ASL.Commands.AttachToClarion();
                            DataDictionaryConverted(null, new DataDictionaryConvertedEventArgs(dictionary, oldVersion));
                        };
                PleaseWaitDlg.OpenDlg(ts, ResourceService.GetString("DorbeVo.DataDictionary.Upgrading.Title"), String.Format(ResourceService.GetString("DorbeVo.DataDictionary.Upgrading.Message"), fileName, bakFile));
            }
        }

        public static event EventHandler<DataDictionaryConvertedEventArgs> DataDictionaryConverted;
        public static event EventHandler<Clarion.Dct.DictionaryWarningEventArgs> DictionaryCausedWarning;

        /// <summary>
        /// Gives DictionaryLoading subscribers a chance to cancel (null result), resolves
        /// redirection against the current directory, then opens the file. On success it hooks
        /// DictionaryClosed so both handlers can be removed later. Version exceptions either show a
        /// message and return null, or lead to an upgrade.
        /// </summary>
        private static DDDataDictionary OpenDictionary(ref string fileName, bool readOnly, Clarion.Core.Redirection.RedirectionFile redFile)
        {
            if (!OnDictionaryLoading(fileName))
                return null;

            if (redFile.Exists(fileName, System.IO.Directory.GetCurrentDirectory()))
                fileName = redFile.OpenName(fileName, System.IO.Directory.GetCurrentDirectory());

            DDDataDictionary dd = new DDDataDictionary(fileName);
            dd.DictionaryCausedWarning += new EventHandler<Clarion.Dct.DictionaryWarningEventArgs>(WarningHandler);

            // try to open
            try
            {
                // A false result from Open returns null without hooking DictionaryClosed; the
                // WarningHandler subscription stays on that instance.
                if (dd.Open(fileName, readOnly, false))
                {
                    dd.DictionaryClosed += new EventHandler(DictionaryClosed);
                    return dd;
                }
                else
                    return null;
            }
            catch (Exception e)
            {
                if (e is NewerVersionException)
                {
                    WorkbenchSingleton.ThreadSafeShowMessage(e.Message, ResourceService.GetString("DorbeVo.DataDictionary.Error"));
                    return null;
                }
                else
                    if (e is OldVersionException)
                    {
                        OldVersionException oe = (OldVersionException)e;

                        // Files with FileVersion below 9 are refused with a message instead of
                        // being upgraded.
                        if (oe.FileVersion < 9)
                        {
                            WorkbenchSingleton.ThreadSafeShowMessage(ResourceService.GetString("DorbeVo.DataDictionary.Error.OldC7Version"), ResourceService.GetString("DorbeVo.DataDictionary.Error"));
                            return null;
                        }
                        // The backup sits beside the file with the .old_dct extension; DoConvert
                        // may number it.
                        String bak2FileName = Path.ChangeExtension(fileName, ".old_dct");
                        string msg2 = String.Format(ResourceService.GetString("DorbeVo.DataDictionary.UpgradeC7.Message"), oe.Version);
                        if (DoConvert(fileName, ref bak2FileName, msg2))
                        {

                            // After the upgrade, the result comes from a fresh recursive open of
                            // the converted file, with its own DictionaryLoading check. The dd
                            // used for the attempt is not returned.
                            WorkbenchSingleton.SafeThreadCall(new ICSharpCode.SharpDevelop.Action<DDDataDictionary, string, string, OldVersionException>(ConvertC7), dd, fileName, bak2FileName, oe);
                            DDDataDictionary ddold = OpenDictionary(ref fileName, readOnly, redFile);

                            // StructureVersion from the caught exception becomes the old version
                            // reported to DataDictionaryConverted.
                            OnDictionaryConverted(ddold, ((OldVersionException)e).StructureVersion, fileName, bak2FileName);
                            ConversionFinished();
                            return ddold;
                        }
                        else
                            throw new ArgumentException("fileName");
                    }
                    else
                        if (e is VeryOldVersionException)
                        {
                            // Unlike the branch above, the original dd is returned without
                            // reopening, and old version 0 is reported.
                            String bakFileName = Path.ChangeExtension(fileName, ".old_dct");
                            string msg = ResourceService.GetString("DorbeVo.DataDictionary.Upgrade.Message");
                            if (DoConvert(fileName, ref bakFileName, msg))
                            {
                                WorkbenchSingleton.SafeThreadCall(new ICSharpCode.SharpDevelop.Action<DDDataDictionary, string, string, VeryOldVersionException>(Convert), dd, fileName, bakFileName, e as VeryOldVersionException);
                                OnDictionaryConverted(dd, 0, fileName, bakFileName);
                                ConversionFinished();
                                return dd;
                            }
                            else
                                throw new ArgumentException("fileName");
                        }
                        else
                            if (e is UnknownStructureException)
                            {
                                WorkbenchSingleton.ThreadSafeShowMessage(e.Message, ResourceService.GetString("DorbeVo.DataDictionary.Error"));
                                return null;
                            }
                            else
                                if (e is UnknownVersionException)
                                {
                                    WorkbenchSingleton.ThreadSafeShowMessage(e.Message, ResourceService.GetString("DorbeVo.DataDictionary.Error"));
                                    return null;
                                }
                                else
                                    throw;
            }
        }

        /// <summary>
        /// Forwards warnings from every dictionary opened here to the static event, keeping the
        /// dictionary as sender.
        /// </summary>
        static void WarningHandler(object sender, Clarion.Dct.DictionaryWarningEventArgs args) {
            if (DictionaryCausedWarning != null) {
                DictionaryCausedWarning(sender, args);
            }
        }

        public static event EventHandler<ConversionStartEventArgs> DictionaryConversionStart;
        /// <summary>
        /// Raised by both converters before their dialog opens.
        /// </summary>
        public static void ConversionStarted(string fileName)
        {
            if (DictionaryConversionStart != null)
                DictionaryConversionStart(null, new ConversionStartEventArgs(fileName));
        }

        public static event EventHandler DictionaryConversionFinished;
        /// <summary>
        /// Raised after a successful conversion and its DataDictionaryConverted notice.
        /// </summary>
        public static void ConversionFinished()
        {
            if (DictionaryConversionFinished != null)
                DictionaryConversionFinished(null, EventArgs.Empty);
        }

        /// <summary>
        /// Removes both handlers added when the dictionary opened, so a closed dictionary no longer
        /// forwards warnings.
        /// </summary>
        static void DictionaryClosed(object sender, EventArgs args)
        {
            DDDataDictionary dd = (DDDataDictionary)sender;

            dd.DictionaryClosed -= new EventHandler(DictionaryClosed);
            dd.DictionaryCausedWarning -= new EventHandler<Clarion.Dct.DictionaryWarningEventArgs>(WarningHandler);
        }

        public static string CurrentDataDictionary
        {
            get
            {
                return curDict;
            }
        }

        /// <summary>
        /// Uses the current directory as the base for redirection lookup.
        /// </summary>
        public static DDDataDictionary OpenDictionary(IDataDictionaryUser requester, string fileName, bool forceReadOnly)
        {
            return OpenDictionary(requester, fileName, System.IO.Directory.GetCurrentDirectory(), forceReadOnly);
        }

        /// <summary>
        /// The whole body runs under the lock, including prompts and conversions, so a concurrent
        /// open waits. Two views opening the same file under different spellings get one shared
        /// DDDataDictionary. That holds once the names redirect and normalize to the same path.
        /// </summary>
        public static DDDataDictionary OpenDictionary(IDataDictionaryUser requester, string fileName, string directory, bool forceReadOnly)
        {
            lock (dctsByName)
            {
                Clarion.Core.Redirection.RedirectionFile redFile = Clarion.Core.Redirection.RedirectionFile.GetRedirectionFile(directory, Clarion.Core.Versions.GetVersion(null, true).Name, true, true);

                if (redFile.Exists(fileName, directory))
                    fileName = redFile.OpenName(fileName, directory);

                // The private OpenDictionary may rewrite fileName again through its ref parameter;
                // that final name is what both maps store.
                fileName = FileUtility.NormalizePath(fileName);

                DDDataDictionary dd;
                DctDetails dcts = null;
                bool needAdd = false;

                if (!dctsByName.TryGetValue(fileName, out dcts))
                {
                    dd = OpenDictionary(ref fileName, forceReadOnly, redFile);

                    if (dd != null)
                    {
                        needAdd = true;
                        dcts = new DctDetails(dd);
                    }
                }
                else
                    dd = dcts.DataDictionary;

                // Only an open dictionary is registered; otherwise dd, possibly null, is returned
                // with no user recorded.
                if (dd != null)
                    if (dd.IsOpen)
                    {
                        if (dctsByUser.ContainsKey(requester))
                            throw new DataDictionaryMultiOpenException();
                        // map the user to a filename
                        dctsByUser.Add(requester, fileName);

                        requester.DataDictionaryUserClosed += new EventHandler(DataDictionaryClosed);

                        // add the filename and dictionary if needed
                        if (needAdd)
                            dctsByName.Add(fileName, dcts);

                        // ReadOnly is set on the shared instance, so one read-only request makes
                        // it read-only for every current user until DataDictionaryClosed resets
                        // it.
                        if (forceReadOnly) dcts.DataDictionary.ReadOnly = true;
                        dcts.Users.Add(requester, forceReadOnly);
                    }

                return dd;
            }
        }

        /// <summary>
        /// Undoes the registration for the closing user. The sender must be registered, since the
        /// indexers throw KeyNotFoundException for an unknown user or file name.
        /// </summary>
        static void DataDictionaryClosed(object sender, EventArgs e)
        {
            IDataDictionaryUser ddu = (IDataDictionaryUser)sender;

            ddu.DataDictionaryUserClosed -= new EventHandler(DataDictionaryClosed);

            string fileName = dctsByUser[ddu];
            dctsByUser.Remove(ddu);

            DctDetails deets = dctsByName[fileName];
            Dictionary<IDataDictionaryUser, bool> users = deets.Users;
            users.Remove(ddu);

            // The last user out closes the dictionary and drops it from the cache, so a later open
            // reads the file again.
            if (users.Count == 0)
            {
                deets.DataDictionary.Close();
                dctsByName.Remove(fileName);
            }
            else
            {
                // set readonly back to false if all users are readwrite
                bool wasReadOnly = true;
                foreach (KeyValuePair<IDataDictionaryUser, bool> kvp in users)
                {
                    if (kvp.Value)
                    {
                        wasReadOnly = false;
                        break;
                    }
                }
                // Example: users {A:false, B:true}; when B closes, no remaining flag is true, so
                // ReadOnly returns to false; if A were also true it would stay read-only.
                if (wasReadOnly) deets.DataDictionary.ReadOnly = false;
            }
        }

        /// <summary>
        /// Per-file record: the shared dictionary and each user mapped to the forceReadOnly flag it
        /// asked for.
        /// </summary>
        class DctDetails
        {
            private DDDataDictionary dd;
            private Dictionary<IDataDictionaryUser, bool> users;

            internal DctDetails(DDDataDictionary dataDictionary)
            {
                dd = dataDictionary;
                users = new Dictionary<IDataDictionaryUser, bool>();
            }

            internal DDDataDictionary DataDictionary
            {
                get { return dd; }
            }

            internal Dictionary<IDataDictionaryUser, bool> Users
            {
                get { return users; }
            }
        }

        #region IDataDictionaryUserProvider Members

        /// <summary>
        /// Creates a new DataDictionaryUser for each call and does not touch the maps here.
        /// </summary>
        IDictionaryUser IDataDictionaryUserProvider.OpenDictionary(string fileName, bool forceReadOnly)
        {
            return new DataDictionaryUser(fileName, forceReadOnly);
        }

        #endregion
    }



    /// <summary>
    /// Layout comes from an embedded xfrm resource. The "noMoreCheckBox" is shown checked when the
    /// InformUserOfDefaultUserName property is false, so the stored value is the inverse of the
    /// box.
    /// </summary>
    class DefaultUserWarningForm : BaseSharpDevelopForm
    {
        internal DefaultUserWarningForm()
        {
            SetupFromXmlStream(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("DorbeVo.DataDictionary.Resources.DefaultUserWarningForm.xfrm"));

            ((CheckBox)ControlDictionary["noMoreCheckBox"]).CheckState = PropertyService.Get<bool>("InformUserOfDefaultUserName", true) ? CheckState.Unchecked : CheckState.Checked;
            this.Get<Button>("ok").Click += OKClicked;
        }

        void OKClicked(object sender, EventArgs args)
        {
            CheckBox noMoreCheckBox = (CheckBox)ControlDictionary["noMoreCheckBox"];
            // The preference is written only when OK is clicked; closing any other way leaves it
            // unchanged.
            PropertyService.Set<bool>("InformUserOfDefaultUserName", noMoreCheckBox.CheckState == CheckState.Unchecked);
        }
    }

}
