/*
 * Runs the program and turns any exception that escapes startup into a warning message box instead
 * of an unhandled crash. Main is marked STAThread, calls Life.GlobalMain.__CLA_Main, and sorts a
 * failure by its type and inner exception. It shows an install hint when a missing file is the
 * cause. Life_Startup._Startup calls __InitThreadSupport on ten global classes in a fixed order.
 */
#region  ADDITIONAL NAMESPACES
using System;
using System.Windows.Forms;
#endregion

namespace Clarion.RTL.__CLA_InternalSupport
{
#region  CLASS LIFE::__STARTUP
  public class Life_Startup
  {

    public static void _Startup()
    {
#region  CODE
    // Calling a static member runs the class's static constructor first. For
    // GlobalMainForm_Designer, that constructor registers thread start and finish handlers with
    // CThreadSupport, while the called method itself is empty.
    Life.GlobalEngine.__InitThreadSupport();
    Life.GlobalConfig.__InitThreadSupport();
    Life.GlobalAssemblyInfo.__InitThreadSupport();
    Life.GlobalAbout_Designer.__InitThreadSupport();
    Life.GlobalMainForm.__InitThreadSupport();
    Life.GlobalAbout.__InitThreadSupport();
    Life.GlobalFormRandom.__InitThreadSupport();
    Life.GlobalFormRandom_Designer.__InitThreadSupport();
    Life.GlobalMain.__InitThreadSupport();
    Life.GlobalMainForm_Designer.__InitThreadSupport();

#endregion
    }
  }

#endregion
#region  CLASS ::__CLA_
  internal class __CLA_
  {
    /// <summary>
    /// Windows Forms expects the UI thread to be a single-threaded apartment.
    /// </summary>
    [STAThread]
    public static void Main()
    {
#region  CODE
#region  TRY
      try {
#region  PROJECT INITIALIZATION
        Life.GlobalMain.__CLA_Main();
#endregion
      } catch (System.IO.FileNotFoundException __CLA_FNFE_) {
        MessageBox.Show("Exception Type: " + __CLA_FNFE_.GetType().ToString() + "\r\n\r\n" +  __CLA_FNFE_.Message + "\r\n\r\nVerify that all the required files are properly installed." ,"Application Error",System.Windows.Forms.MessageBoxButtons.OK,System.Windows.Forms.MessageBoxIcon.Warning,System.Windows.Forms.MessageBoxDefaultButton.Button1);
      } catch (Exception __CLA_EXP_) {
#region  TRY - ONERROR HANDLER
#region  SELECT
        if (__CLA_EXP_.InnerException != null) {
#region  FILE NOT FOUND?
          // A missing file can arrive wrapped in another exception. IsAssignableFrom also matches
          // subclasses of FileNotFoundException.
          if (typeof(System.IO.FileNotFoundException).IsAssignableFrom(__CLA_EXP_.InnerException.GetType())) {
            MessageBox.Show("Exception Type: " + __CLA_EXP_.GetType().ToString() + "\r\n\r\n" +  __CLA_EXP_.InnerException.Message + "\r\n\r\nVerify that all the required files are properly installed." ,"Application Error",System.Windows.Forms.MessageBoxButtons.OK,System.Windows.Forms.MessageBoxIcon.Warning,System.Windows.Forms.MessageBoxDefaultButton.Button1);
          } else {
#endregion
            // The title shows the outer type, but the text shows the inner message.
            MessageBox.Show("Exception Type: " + __CLA_EXP_.GetType().ToString() + "\r\n\r\n" +  __CLA_EXP_.InnerException.Message ,"Application Error",System.Windows.Forms.MessageBoxButtons.OK,System.Windows.Forms.MessageBoxIcon.Warning,System.Windows.Forms.MessageBoxDefaultButton.Button1);
          }
        } else {
          MessageBox.Show("Exception Type: " + __CLA_EXP_.GetType().ToString() + "\r\n\r\n" +  "The application encountered an error and cannot continue." + __CLA_EXP_.Message + "\r\n\r\n" ,"Application Error",System.Windows.Forms.MessageBoxButtons.OK,System.Windows.Forms.MessageBoxIcon.Warning,System.Windows.Forms.MessageBoxDefaultButton.Button1);
        }
#endregion
#endregion
      }
#endregion
    }
#endregion
  }

#endregion
}
