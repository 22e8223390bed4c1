using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Renci.SshNet;
using Renci.SshNet.Sftp;
using System;
using System.CodeDom.Compiler;
using System.Drawing;
using System.IO.Compression;
using System.Management;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Web;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using SuperBrowserShared;
using SuperBrowserShared.Model;
using SuperBrowserShared.Model.EnvironmentCheck;
using SuperBrowserShared.Native;

namespace SuperBrowser.Model
{
  public class Tools : ITools
  {
    public static string TAG;
    private static readonly byte[] key;
    private static readonly byte[] iv;

    /// <summary>
    /// NoInlining stops the JIT from folding this method into its callers, so it always appears as
    /// its own frame in stack traces.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public JObject CheckProxy(string ip, string port, string username, string pasword, string type)
    {
      return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public JObject CheckRDP(string ip, string port, string username, string pasword)
    {
      return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public DiskInfo GetDiskInfo(string diskName)
    {
      return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public SystemInfo GetSystemInfo()
    {
      return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private string ImgToBase64String(Bitmap image)
    {
      return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool GetSystemProxyStatus()
    {
      return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void CloseSystemProxy()
    {
      return;
    }

    /// <summary>
    /// Field names in JSON come from the JsonProperty attributes, so renaming a C# property leaves
    /// the exchanged keys unchanged; changing an attribute breaks readers of existing JSON.
    /// </summary>
    public class IpInfo
    {
      [JsonProperty("ip")]
      public string Ip { get; set; }

      /// <summary>
      /// The port is kept as a string, so deserialization performs no numeric range check.
      /// </summary>
      [JsonProperty("port")]
      public string Port { get; set; }

      [JsonProperty("username")]
      public string Username { get; set; }

      /// <summary>
      /// The password is written into the JSON as plain text along with the other connection
      /// details.
      /// </summary>
      [JsonProperty("password")]
      public string Password { get; set; }

      [JsonProperty("type")]
      public string Type { get; set; }
    }
  }
}
