// Stand-in for SeriousBit.Licensing's serial manager, which checks activation serials. No serial
// is ever valid here: the licence check stays in force and refuses.
using System;

namespace SeriousBit.Licensing
{
    public class SerialsManager
    {
        public SerialsManager(string developerName, string developerKey)
        {
        }

        public string PublicKey { get; set; }

        public int[] BlackList { get; set; }

        public int GetID(string serial)
        {
            return 0;
        }

        public bool IsValid(string serial)
        {
            return false;
        }

        public string GetInfo(string serial)
        {
            throw new InvalidOperationException("Invalid serial");
        }

        public bool HasExpirationDate(string serial)
        {
            throw new InvalidOperationException("Invalid serial");
        }

        public DateTime GetExpirationDate(string serial)
        {
            throw new InvalidOperationException("Invalid serial");
        }
    }
}
