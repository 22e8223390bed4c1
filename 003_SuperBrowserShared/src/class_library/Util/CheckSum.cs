namespace class_library.Util
{
    public class CheckSum
    {
        //same job as the updater's FenviDex.Utility.FileMd5 (compiled once, in this assembly)
        public static string MD5File(string fullname)
        {
            return FenviDex.Utility.FileMd5(fullname);
        }
    }
}
