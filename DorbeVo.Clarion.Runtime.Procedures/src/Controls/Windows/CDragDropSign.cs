/*
 * Takes any number of drag-and-drop signature strings as constructor arguments.
 */
using System;


namespace Clarion.Controls.Windows
{

    public class CDragDropSign
    {

        public CDragDropSign(params String[] signatures)
        {

        }
    }

}
