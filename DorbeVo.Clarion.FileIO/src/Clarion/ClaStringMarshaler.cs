/*
 * Converts ClaString values to and from native UTF-16 strings for interop calls through
 * ICustomMarshaler. Outbound, MarshalManagedToNative allocates a block from the COM task allocator
 * that holds a 4-byte count set to 1, then the characters and a terminating zero, and returns a
 * pointer just past that count. CleanUpNativeData steps back 4 bytes to free the same block.
 * Inbound, each UTF-16 character is narrowed to one byte and assigned into a new STRING-kind
 * ClaString. One shared instance is created on the first request.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace Clarion
{
    unsafe public class ClaStringMarshaler : ICustomMarshaler
    {
        static ClaStringMarshaler marshaler = null;

        public static ICustomMarshaler GetInstance(string cookie)
        {
            if (marshaler == null)
            {
                marshaler = new ClaStringMarshaler();
            }
            return marshaler;
        }

        public IntPtr MarshalManagedToNative(object pClaStr)
        {
            ClaString claStr = (ClaString)pClaStr;

            int len = claStr.Length;

            // The block holds four bytes for the count, then len characters plus the terminator at
            // two bytes each: len 3 gives 4 + 4 * 2 = 12 bytes.
            int nativeLength = 4 + (len + 1) * sizeof(char);

            IntPtr pNative = (IntPtr)Marshal.AllocCoTaskMem(nativeLength).ToPointer();

            int Address = pNative.ToInt32();

            Address += 4;

            IntPtr pStr = new IntPtr(Address);

            int* counter = (int*)pNative.ToPointer();

            *counter = 1;

            char* chPtr = (char*)pStr.ToPointer();

            byte[] ba = claStr.GetBytes();

            int index = 0;

            while (index < len)
            {
                chPtr[index] = (char)ba[index++];
            }

            chPtr[len] = '\0';

            return pStr;

        }

        public void CleanUpNativeData(IntPtr pNativeData)
        {
            int Address = pNativeData.ToInt32();

            Address -= 4;

            IntPtr pNative = new IntPtr(Address);

            Marshal.FreeCoTaskMem(pNative);

        }

        public object MarshalNativeToManaged(IntPtr pNativeData)
        {

            String arg = Marshal.PtrToStringUni(pNativeData) ?? String.Empty;

            int len = arg.Length;

            byte[] ba = new byte[len + 1];

            int i = 0;

            while (i < len)
            {
                ba[i] = (byte)arg[i++];
            }

            ClaString claStr = new ClaString(ClaString.EStringKind.STRING);

            claStr.AssignString(ba);

            return claStr;

        }

        public void CleanUpManagedData(Object ManagedObj)
        {
        }

        public int GetNativeDataSize()
        {
            return 0;
        }

    }

}
