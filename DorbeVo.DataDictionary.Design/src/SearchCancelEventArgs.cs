/*
 * Event arguments that let a handler ask for a search to be cancelled; Cancel starts false.
 */
using System;

namespace DorbeVo.DataDictionary.Design
{
  public class SearchCancelEventArgs : EventArgs
  {
    private bool cancel;

    public SearchCancelEventArgs()
    {
      cancel = false;
    }

    public bool Cancel
    {
      get { return cancel; }
      set { cancel = value; }
    }
  }
}
