// Stand-in for DorbeVo.Licensing, the library that reads the licence information (developer key,
// name, public key, blacklisted ids) out of ClarionFL.DLL. That file is not part of this build, so
// the information does not exist and every value is empty: the licence check refuses.
namespace DorbeVo.Licensing
{
    public static class License
    {
        public static bool InfoExist()
        {
            return false;
        }

        public static string DeveloperKey
        {
            get { return null; }
        }

        public static string DeveloperName
        {
            get { return null; }
        }

        public static string PublicKey
        {
            get { return null; }
        }

        public static string[] PrivateIds
        {
            get { return null; }
        }
    }
}
