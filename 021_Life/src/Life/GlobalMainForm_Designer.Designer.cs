using System;
using Clarion;
using Clarion.RTL;

namespace Life
{
  /// <summary>
  /// Provides all the services for clarion globals.
  /// This class is operating at the context root scope. It is limited to only the programming
  /// elements that are marked 'global' : global embeds, global data, external function
  /// definitions etc.
  /// </summary>
  [Clarion.GlobalClassAttribute()]
  public class GlobalMainForm_Designer
  {
    /// <summary>
    /// Initializes the global thread data for each running thread.
    /// </summary>
    static GlobalMainForm_Designer()
    {
        CThreadSupport.AddOnStartHandler(__OnStartThread);
        CThreadSupport.AddOnFinishHandler(__OnFinishThread);
    }
    private static void __OnStartThread(object sender, EventArgs args)
    {
    }
    private static void __OnFinishThread(object sender, EventArgs args)
    {
    }
    public static void __InitThreadSupport()
    {
    }
  }
}
