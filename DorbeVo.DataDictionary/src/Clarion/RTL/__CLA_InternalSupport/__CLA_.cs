/*
 * Serves as the process entry point: Main calls GlobalGlobalMember.__CLA_Main and, if that throws,
 * shows the failure in one message box instead of letting the exception escape. A
 * FileNotFoundException gets a hint to check the installation. Any other exception is checked for
 * an inner exception, and a wrapped FileNotFoundException gets the same hint. Once the box is
 * closed, Main returns, so the process ends either way.
 */
using Clarion.RTL.__CLA_InternalSupport;
using ICSharpCode.Core;
using DorbeVo.DataDictionary;
using System;
using System.Windows.Forms;

namespace Clarion.RTL.__CLA_InternalSupport
{
    internal class __CLA_
    {
        /// <summary>
        /// Windows Forms needs the entry thread to be a single-threaded apartment for dialogs and
        /// other COM-based features.
        /// </summary>
        [STAThread]
        public static void Main()
        {
                try
                {
                    GlobalGlobalMember.__CLA_Main();
                }
                catch (System.IO.FileNotFoundException e)
                {
                    MessageBox.Show("Exception Type: " + e.GetType().ToString() +
                        "\r\n\r\n" + e.Message +
                        "\r\n\r\nVerify that all the required files are properly installed.",
                        "Application Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                }
                catch (Exception e)
                {
                    // Wrapper exceptions carry the useful text in InnerException, so the inner
                    // message is shown while the type stays the outer one; for example, a
                    // TargetInvocationException wrapping a FileNotFoundException prints the outer
                    // type name with the file-not-found message.
                    if (e.InnerException != null)
                    {
                        if (typeof(System.IO.FileNotFoundException).IsAssignableFrom(e.InnerException.GetType()))
                        {
                            MessageBox.Show("Exception Type: " + e.GetType().ToString() +
                                "\r\n\r\n" + e.InnerException.Message +
                                "\r\n\r\nVerify that all the required files are properly installed.",
                                "Application Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                        }
                        else
                        {
                            MessageBox.Show("Exception Type: " + e.GetType().ToString() +
                                "\r\n\r\n" + e.InnerException.Message,
                                "Application Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                        }
                    }
                    else
                    {
                        // With no inner exception, the outer message follows a generic
                        // cannot-continue line.
                        MessageBox.Show("Exception Type: " + e.GetType().ToString() +
                            "\r\n\r\nThe application encountered an error and cannot continue." +
                            "\r\n\r\n" + e.Message +
                            "\r\n\r\n",
                            "Application Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                    }
                }
        }
    }
}
