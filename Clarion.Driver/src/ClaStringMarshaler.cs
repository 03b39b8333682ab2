using System;
using System.Runtime.InteropServices;

namespace Clarion
{
    // Class with a private static member to hold the marshaler instance
    // returned by the factory method.
    public class ClaStringMarshaler: ICustomMarshaler
    {
        /// <summary>
        /// The shared instance is created lazily with no lock, so two first calls at once may each
        /// build one; since it holds no state this does no harm.
        /// </summary>
        static ClaStringMarshaler marshaler;

        // The GetInstance method is called by the CLR runtime. The method
        // is a static method of a class that implements the
        // ICustomMarshaler interface. The runtime requires that the method
        // have a single parameter of type String and return a reference to
        // an ICustomMarshaler interface. The first time that the runtime
        // needs an instance of the custom marshaler, the runtime calls
        // GetInstance. The custom marshaler is intended to return a single
        // instance of the marshaler every time GetInstance is called.
        // Because the marshaler doesn't maintain any state, even though there
        // might be many callers to GetInstance, you can have a shared
        // instance that is returned by all callers.
        public static ICustomMarshaler GetInstance(string cookie)
        {
            if (marshaler == null)
            {
                marshaler = new ClaStringMarshaler();
            }
            return marshaler;
        }

        public unsafe IntPtr MarshalManagedToNative(object pClaStr)
        {
            ClaString claStr = (ClaString)pClaStr;
            int iLen = claStr.Length;
            // A 4-byte count sits before the text, and there is room for a terminating null: 3
            // characters take 12 bytes.
            int requiredSize = (iLen + 1) * sizeof(char) + 4;
            IntPtr spBstr = new IntPtr(Marshal.AllocCoTaskMem(requiredSize).ToPointer());
            long iSpBstr = spBstr.ToInt64();
            // The pointer handed out points past the count, so native code sees the text first.
            iSpBstr = iSpBstr + 4;
            IntPtr pBstr = new IntPtr(iSpBstr);
            // Starting the count at 1 keeps native code from freeing the block.
            int* pInitRefCount = (int*)spBstr.ToPointer();
            // make this static string sit around forever!
            *pInitRefCount = 1;
            // put data into string
            char* pStr = (char*)pBstr.ToPointer();
            byte[] dBytes = claStr.GetBytes();
            int i;
            // Each single byte is widened to one UTF-16 character, with no code-page translation.
            for (i = 0; i < iLen; i++)
                *(pStr + i) = (char)dBytes[i];
            // Put the nullchar on
            *(pStr + iLen) = '\0';
            return pBstr;
        }

        public void CleanUpNativeData(IntPtr pNativeData)
        {
            long iData = pNativeData.ToInt64();
            // Steps back over the count to reach the block that was really allocated. Only
            // pointers made by MarshalManagedToNative may be passed here.
            iData = iData - 4;
            IntPtr spData = new IntPtr(iData);
            Marshal.FreeCoTaskMem(spData);
        }

        public object MarshalNativeToManaged(IntPtr pNativeData)
        {
            String sRet = Marshal.PtrToStringUni(pNativeData);
            int iLen = sRet.Length;
            // There is one spare byte at the end, left as zero, after the characters narrowed back
            // to bytes.
            byte[] bpsRet = new byte[iLen + 1];
            int i;
            for (i = 0; i < iLen; i++)
                bpsRet[i] = (byte)sRet[i];
            ClaString cStr = new ClaString(ClaString.EStringKind.CSTRING);
            cStr.AssignString(bpsRet);
            return cStr;
        }

        public void CleanUpManagedData(Object ManagedObj)
        {
            // no work to do
        }

        public int GetNativeDataSize()
        {
            // unused
            return 0;
        }
    }
}
