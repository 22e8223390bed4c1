// Stand-in for cpropassist.exe, the outside helper program that MultipleAppModule copies and starts
// ("/mutiple=true"). It reads the login file the module left (cpassist_login in the temp folder)
// and writes what it was started with into login.json beside itself, then exits.
using System;
using System.IO;

namespace CproAssist
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            string login = File.ReadAllText(Path.Combine(Path.GetTempPath(), "cpassist_login"));
            File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "login.json"),
                "{\"args\":\"" + string.Join(" ", args) + "\",\"login\":" + login.Trim() + "}");
        }
    }
}
