/*
 * Holds the native runtime library singleton and runs modal dialogs on behalf of native callers.
 * ThreadSafeDialog.ShowDialog finds the UI thread through an open form and runs the delegate that
 * a subclass returns from CalledFunc, either directly or marshalled onto that form's thread.
 * Subclasses carry their inputs and outputs in public fields: the file dialog writes the chosen
 * name and filter index back, the message box goes through RTLProcs.MESSAGE, and the string-button
 * variant shows an IMessage built from the add-in tree.
 */
using System;
using System.Runtime.InteropServices;
using DorbeVo.Clarion.FileIO;
using __Clarion;
using DorbeVo.Ide.Core;
using ICSharpCode.SharpDevelop.Gui;
using System.Threading;

namespace Clarion.ASL
{
    public partial class Win32RTL : Win32DLL
    {
        static Win32RTL rtl = null;

        /// <summary>
        /// Copies the 16 bytes of Guid.ToByteArray, whose first three fields are little-endian,
        /// into res, which must point to at least 16 writable bytes.
        /// </summary>
        public unsafe static void ToGUID(void* res, Guid @in)
        {
            byte[] bytes = @in.ToByteArray();
            for (int i = 0; i < 16; ++i)
                ((byte*)res)[i] = bytes[i];
        }

        /// <summary>
        /// Unlike Win32ASL.Init, a second call keeps the already loaded instance.
        /// </summary>
        public static void Init()
        {
            if (rtl == null)
                rtl = new Win32RTL();
        }

        public static Win32RTL RTL()
        {
            return rtl;
        }

        public static void Cleanup()
        {
            rtl.DoCleanup();
            rtl = null;
        }
    }

    public abstract class ThreadSafeDialog
    {
        public delegate int DiagDelegate();

        protected System.Windows.Forms.IWin32Window mainWindow;

        protected abstract DiagDelegate CalledFunc();

        /// <summary>
        /// Pending messages are pumped first, and only the first non-null open form is used. If the
        /// caller is on another thread, the dialog runs on the form's thread through BeginInvoke,
        /// while this thread keeps pumping its own messages in a DoEvents loop that sleeps 10 ms
        /// per pass. With no open form the dialog runs directly and mainWindow keeps its previous
        /// value.
        /// </summary>
        public int ShowDialog()
        {
            System.Windows.Forms.Application.DoEvents();
            foreach (System.Windows.Forms.Form candidate in System.Windows.Forms.Application.OpenForms)
            {
                this.mainWindow = candidate;
                if (candidate != null)
                {
                    if (candidate.InvokeRequired)
                    {
                        System.IAsyncResult ar = candidate.BeginInvoke(CalledFunc());
                        while (!ar.IsCompleted)
                        {
                            System.Windows.Forms.Application.DoEvents();
                            Thread.Sleep(10);
                        }
                        // EndInvoke hands back the delegate's result boxed as object, hence the
                        // cast.
                        return (int)candidate.EndInvoke(ar);
                    }
                    else
                        return CalledFunc().Invoke();
                }
            }
            return CalledFunc().Invoke();
        }
    }

    class ThreadSafeFileDialog : ThreadSafeDialog
    {
        public string title;
        public string name;
        public string filter;
        public uint flags;
        public int index;

        /// <summary>
        /// Returns 1 and overwrites name and index when the user confirms, or 0 on cancel, leaving
        /// both fields as they were. Bit 0x1 picks a save dialog over an open one, 0x2 restores the
        /// directory, 0x4 drops the file and path existence checks, and 0x8 enables multiselect for
        /// open dialogs only.
        /// </summary>
        public int DoDialog()
        {
            FileDialog fd;
            const uint FILE_DIALOG_CREATE_PROMPT                 = 0x1;
            const uint FILE_DIALOG_RESTORE_DIRECTORY             = 0x2;
            const uint FILE_DIALOG_IGNORE_NONEXISTENT_FILES      = 0x4;
            const uint FILE_DIALOG_MULTISELECT                   = 0x8;

            if ((flags & FILE_DIALOG_CREATE_PROMPT) != 0)
                fd = FileDialogService.SaveFileDialog();
            else
                fd = FileDialogService.OpenFileDialog(true);

            fd.Title = title;

            if (!String.IsNullOrEmpty(name))
            {
                // An existing directory only sets the start folder; otherwise C:\data\a.txt starts
                // in C:\data with a.txt prefilled, while a bare a.txt only prefills the name.
                if (System.IO.Directory.Exists(name))
                    fd.InitialDirectory = name;
                else
                {
                    if (!System.IO.Path.GetFileName(name).Equals(name))
                        fd.InitialDirectory = System.IO.Path.Combine(System.IO.Path.GetPathRoot(name), System.IO.Path.GetDirectoryName(name));
                    fd.FileName = System.IO.Path.GetFileName(name);
                }
            }
            else
                fd.InitialDirectory = System.Environment.CurrentDirectory;

            fd.Filter = filter;
            fd.FilterIndex = index;
            if ((flags & FILE_DIALOG_RESTORE_DIRECTORY) != 0)
                fd.RestoreDirectory = true;
            if ((flags & FILE_DIALOG_IGNORE_NONEXISTENT_FILES) != 0)
            {
                fd.CheckFileExists = false;
                fd.CheckPathExists = false;
            }
            // The cast holds because without the create-prompt bit an open dialog was built.
            if (((flags & FILE_DIALOG_MULTISELECT) != 0) && ((flags & FILE_DIALOG_CREATE_PROMPT) == 0))
                ((OpenFileDialog)fd).Multiselect = true;

            if (fd.ShowDialog(mainWindow) != System.Windows.Forms.DialogResult.OK)
                return 0;

            // Several files come back as the folder of the first selection followed by each leaf
            // name after a bar, e.g. C:\data|a.txt|b.txt.
            if (((flags & FILE_DIALOG_MULTISELECT) != 0) && ((flags & FILE_DIALOG_CREATE_PROMPT) == 0) && fd.FileNames.Length > 0)
            {
                System.Text.StringBuilder b = new System.Text.StringBuilder();
                b.Append(System.IO.Path.Combine(System.IO.Path.GetPathRoot(fd.FileName), System.IO.Path.GetDirectoryName(fd.FileName)));
                foreach (string fn in fd.FileNames)
                {
                    b.Append("|");
                    b.Append(System.IO.Path.GetFileName(fn));
                }
                name = b.ToString();
            }
            else
                name = fd.FileName;
            index = fd.FilterIndex;

            return 1;
        }

        protected override DiagDelegate CalledFunc()
        {
            
            return 
                new DiagDelegate(DoDialog);
        }
    }

    class ThreadSafeMessageBox : ThreadSafeDialog
    {
        public string title;
        public string message;
        public string icon;
        public short buttons;
        public uint defaultButton;
        public uint mode;

        /// <summary>
        /// Any value outside the five listed RTLProcs.BUTTONS cases falls back to a single OK
        /// button.
        /// </summary>
        public System.Windows.Forms.MessageBoxButtons Buttons
        {
            get
            {
                switch (buttons)
                {
                    case RTLProcs.BUTTONS.ABORTRETRYIGNORE:
                        return System.Windows.Forms.MessageBoxButtons.AbortRetryIgnore;

                    case RTLProcs.BUTTONS.RETRYCANCEL:
                        return System.Windows.Forms.MessageBoxButtons.RetryCancel;

                    case RTLProcs.BUTTONS.OKCANCEL:
                        return System.Windows.Forms.MessageBoxButtons.OKCancel;

                    case RTLProcs.BUTTONS.YESNO:
                        return System.Windows.Forms.MessageBoxButtons.YesNo;

                    case RTLProcs.BUTTONS.YESNOCANCEL:
                        return System.Windows.Forms.MessageBoxButtons.YesNoCancel;

                    default:
                        return System.Windows.Forms.MessageBoxButtons.OK;
                }
            }
        }

        public System.Windows.Forms.MessageBoxIcon Icon
        {
            get
            {
                // Only a four-character string whose first, second and fourth characters match
                // these fixed values is recognised. Its third character picks the icon: 5, 2, 4
                // and 3 give Asterisk, Hand, Exclamation and Question, and anything else gives no
                // icon.
                if ((icon !=  null) && (icon.Length == 4) && (icon[0] == (char)0xFF) && (icon[1] == 0x1) && (icon[3] == 0x7F))
                {
                    int id = icon[2];

                    switch (id)
                    {
                        case 5:
                            return System.Windows.Forms.MessageBoxIcon.Asterisk;

                        case 2:
                            return System.Windows.Forms.MessageBoxIcon.Hand;

                        case 4:
                            return System.Windows.Forms.MessageBoxIcon.Exclamation;

                        case 3:
                            return System.Windows.Forms.MessageBoxIcon.Question;
                    }
                }
                return System.Windows.Forms.MessageBoxIcon.None;
            }
        }

        public System.Windows.Forms.MessageBoxDefaultButton DefaultButton
        {
            get
            {
                const uint BUTTON_NO = 4;
                const uint BUTTON_RETRY = 16;
                const uint BUTTON_IGNORE = 32;
                const uint BUTTON_CANCEL = 64;

                // A button's position depends on the layout: Cancel is third after Yes and No but
                // second elsewhere, and Retry is second after Abort but first in RetryCancel. For
                // example, 64 with YESNOCANCEL gives Button3, and unknown values give Button1.
                switch (defaultButton)
                {
                    case BUTTON_IGNORE:
                        return System.Windows.Forms.MessageBoxDefaultButton.Button3;
                    case BUTTON_CANCEL:
                        if (this.buttons == RTLProcs.BUTTONS.YESNOCANCEL)
                            return System.Windows.Forms.MessageBoxDefaultButton.Button3;
                        return System.Windows.Forms.MessageBoxDefaultButton.Button2;
                    case BUTTON_NO:
                        return System.Windows.Forms.MessageBoxDefaultButton.Button2;
                    case BUTTON_RETRY:
                        if (this.buttons == RTLProcs.BUTTONS.ABORTRETRYIGNORE)
                            return System.Windows.Forms.MessageBoxDefaultButton.Button2;
                        return System.Windows.Forms.MessageBoxDefaultButton.Button1;
                    default:
                        return System.Windows.Forms.MessageBoxDefaultButton.Button1;
                }
            }
        }

        public int DoDialog()
        {
            try
            {
                int result = RTLProcs.MESSAGE(this.message, this.title, this.icon, this.buttons.ToString(), (int)this.defaultButton);
                return result;
            }
            catch (ArgumentException)
            {
                // If MESSAGE throws an ArgumentException, the call is retried once with an empty
                // icon string, and a second such exception propagates to the caller.
                int result = RTLProcs.MESSAGE(this.message, this.title, "", this.buttons.ToString(), (int)this.defaultButton);
                return result;
            }
        }

        protected override DiagDelegate CalledFunc()
        {
            return
                new DiagDelegate(DoDialog);
        }
    }

    class ThreadSafeMessageWithStringButton : ThreadSafeMessageBox
    {
        public static IMessage messageBox = null;
        public string buttonString;

        public static IMessage MessageBox
        {
            get
            {
                if (ThreadSafeMessageWithStringButton.messageBox == null)
                {
                    // Built on first use from the first item registered under /Clarion/Messaging
                    // and cached in the static field; with no such item the indexer throws.
                    ThreadSafeMessageWithStringButton.messageBox = ICSharpCode.Core.AddInTree.BuildItems<IMessage>("/Clarion/Messaging", null)[0];
                }
                return ThreadSafeMessageWithStringButton.messageBox;
            }
        }

        /// <summary>
        /// Hides the base DoDialog, so the CalledFunc override below is what makes ShowDialog run
        /// this version. buttonString is split on bars, so Yes|No|Later gives three labels, and a
        /// null buttonString throws.
        /// </summary>
        public new int DoDialog()
        {
            IMessage m = ThreadSafeMessageWithStringButton.MessageBox;
            string[] buttons = buttonString.Split('|');
            return m.Show(message, title, buttons);
        }

        protected override DiagDelegate CalledFunc()
        {
            return
                new DiagDelegate(DoDialog);
        }
    }
}
