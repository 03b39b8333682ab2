using System;
using System.Collections.Generic;

namespace DorbeVo.DataDictionary.Design
{
    /// <summary>
    /// Base class for Dictionary tree
    /// </summary>
    internal abstract class DCTBaseTreeModel
    {
        private IDataDictionary _DCT;
        internal IDataDictionary DCT
        {
            get { return _DCT; }
            set { _DCT = value; }
        }

        /// <summary>
        /// Creates a new control container
        /// </summary>
        /// <param name="dct">Data are changed here</param>
        public DCTBaseTreeModel(IDataDictionary dct)
        {
            if (dct == null)
            {
                // A dictionary is required from construction; note that the DCT setter below does
                // not repeat this null check.
                throw new System.ArgumentNullException("dct");
            }
            _DCT = dct;
        }
    }
}
