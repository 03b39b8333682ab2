/*
 * CMemo adds no behaviour to CBlob. Its new indexers redeclare the base ones and forward to the
 * same GetProp and SetProp, with index 0 as the default.
 */
namespace Clarion
{
    public class CMemo : CBlob
    {
        public CMemo(int iNum, CFile oFile) : base(iNum, oFile)
	    {
	    }

        public new object this[PROP nProp]
        {
            get { return GetProp(nProp, 0); }
            set { SetProp(nProp, 0, value); }
        }

        public new object this[PROP nProp, int nIndex]
        {
            get { return GetProp(nProp, nIndex); }
            set { SetProp(nProp, nIndex, value); }
        }
    }
}
