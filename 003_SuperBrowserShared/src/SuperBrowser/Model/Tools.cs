/*
 * Probes remote endpoints and reports on the local machine. CheckProxy and CheckRDP both go
 * through Check, which opens a TCP connection with five-second limits, hands the stream to a
 * protocol-specific handshake and turns the outcome into a JSON result. Read supplies the
 * exact-length reads those handshakes need. GetSystemInfo samples per-process CPU time twice, half
 * a second apart, and combines the results with WMIHelper figures. The registry methods read or
 * clear the current user's ProxyEnable value, and IpInfo is a JSON-mapped record of one endpoint.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Renci.SshNet;
using Renci.SshNet.Sftp;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Win32;
using WinSuperBrowserShared.Model;
using ProcessInfo = SuperBrowserShared.Model.EnvironmentCheck.ProcessInfo;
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
    private const string InternetSettings = @"Software\Microsoft\Windows\CurrentVersion\Internet Settings";

    /// <summary>
    /// Connects to ip:port (5 s) and runs handshake on the stream, which returns null on success or
    /// why it failed: {"ret": 0 | 1, "msg", "time": ms}.
    /// </summary>
    private static JObject Check(string ip, string port, Func<NetworkStream, string> handshake)
    {
      // Started before connecting, so "time" covers both the connect and the handshake, including
      // failed attempts.
      var watch = Stopwatch.StartNew();
      string msg;
      try
      {
        using (var client = new TcpClient())
        {
          // A bad port string makes int.Parse throw here, which ends up as ret 1 with the parse
          // error as msg.
          if (!client.ConnectAsync(ip, int.Parse(port)).Wait(5000))
            throw new TimeoutException("connect timed out");
          var stream = client.GetStream();
          stream.ReadTimeout = stream.WriteTimeout = 5000;
          msg = handshake(stream);
        }
      }
      catch (Exception e)
      {
        // A failure inside ConnectAsync arrives wrapped by Wait, so the inner exception's message
        // is the one that names the real cause.
        msg = (e.InnerException ?? e).Message;
      }
      // Example: a handshake returning null after 120 ms gives {"ret":0,"msg":"ok","time":120},
      // and any returned string gives ret 1 with that string.
      return new JObject { ["ret"] = msg == null ? 0 : 1, ["msg"] = msg ?? "ok", ["time"] = watch.ElapsedMilliseconds };
    }

    private static byte[] Read(NetworkStream stream, int count)
    {
      var data = new byte[count];
      // Stream.Read may return fewer bytes than asked, so this loops until count bytes have
      // arrived. A zero return means the peer closed the connection and is reported as an error
      // rather than returning partial data.
      for (int read = 0, n; read < count; read += n)
        if ((n = stream.Read(data, read, count - read)) == 0)
          throw new IOException("connection closed");
      return data;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public JObject CheckProxy(string ip, string port, string username, string pasword, string type)
    {
      // 与代理握手：socks5 协商方法并认证；http(s) 请代理 CONNECT 到其自身
      return Check(ip, port, stream =>
      {
        if ((type ?? "").ToLower().StartsWith("socks"))
        {
          var auth = !string.IsNullOrEmpty(username);
          // Per SOCKS5 this offers exactly one method: 2 (username/password) when a username is
          // given, otherwise 0 (no authentication). The reply must echo that same method.
          stream.Write(new byte[] { 5, 1, (byte)(auth ? 2 : 0) }, 0, 3);
          var reply = Read(stream, 2);
          if (reply[0] != 5 || reply[1] != (auth ? 2 : 0))
            return "socks5 method refused";
          if (!auth)
            return null;
          byte[] user = Encoding.UTF8.GetBytes(username), pass = Encoding.UTF8.GetBytes(pasword ?? "");
          // Username/password sub-negotiation: version 1, then length-prefixed user and password.
          // Each length is a single byte, so only the low 8 bits of a longer value are sent.
          var request = new byte[] { 1, (byte)user.Length }.Concat(user).Concat(new[] { (byte)pass.Length }).Concat(pass).ToArray();
          stream.Write(request, 0, request.Length);
          return Read(stream, 2)[1] == 0 ? null : "socks5 authentication failed";
        }
        // The target of CONNECT is the proxy's own address, so only the proxy's answer is tested,
        // not reachability of any other host. Credentials, when present, go as Basic auth of
        // "username:pasword".
        var connect = "CONNECT " + ip + ":" + port + " HTTP/1.1\r\nHost: " + ip + ":" + port + "\r\n"
          + (string.IsNullOrEmpty(username) ? "" : "Proxy-Authorization: Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(username + ":" + pasword)) + "\r\n") + "\r\n";
        var bytes = Encoding.ASCII.GetBytes(connect);
        stream.Write(bytes, 0, bytes.Length);
        var status = new StreamReader(stream, Encoding.ASCII).ReadLine() ?? "";
        // For "HTTP/1.1 200 Connection established" the second space-separated token is "200",
        // which counts as success. A closed stream yields "" and fails.
        return status.Split(' ').ElementAtOrDefault(1) == "200" ? null : "http proxy answered: " + status;
      });
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public JObject CheckRDP(string ip, string port, string username, string pasword)
    {
      // X.224 连接请求，须得到连接确认 (TPKT 3, CC 0xD0)
      return Check(ip, port, stream =>
      {
        // The fourth byte, 11, is the TPKT total length and equals this array's length.
        var request = new byte[] { 3, 0, 0, 11, 6, 0xE0, 0, 0, 0, 0, 0 };
        stream.Write(request, 0, request.Length);
        var reply = Read(stream, 6);
        return reply[0] == 3 && (reply[5] & 0xF0) == 0xD0 ? null : "no X.224 connection confirm";
      });
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public DiskInfo GetDiskInfo(string diskName)
    {
      // Case-insensitive prefix match, so "c" matches a drive path such as "C:\". Returns null
      // when nothing matches, and an empty name matches the first drive listed.
      return WMIHelper.Instance.GetLogicalDrives().FirstOrDefault(m => m.DiskPath.StartsWith(diskName, StringComparison.OrdinalIgnoreCase));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public SystemInfo GetSystemInfo()
    {
      // 各进程的快照：已退出或无权访问的进程略过
      var wmi = WMIHelper.Instance;
      // Processes that have exited or deny access count as 0 ms instead of throwing.
      Func<Process, double> cpu = p => { try { return p.TotalProcessorTime.TotalMilliseconds; } catch (Exception) { return 0; } };
      var before = Process.GetProcesses().ToDictionary(p => p.Id, cpu);
      var watch = Stopwatch.StartNew();
      System.Threading.Thread.Sleep(500);
      var processes = new List<ProcessInfo>();
      foreach (var p in Process.GetProcesses())
      {
        try
        {
          string path = null;
          try { path = p.MainModule.FileName; } catch (Exception) { }
          before.TryGetValue(p.Id, out var start);
          // CpuUsed is the share of all cores over the sleep. Example: 250 ms of CPU across a 500
          // ms window on 4 cores gives 250 / 500 / 4 * 100 = 12.5. A process started after the
          // first snapshot has start 0, so all its CPU time counts.
          processes.Add(new ProcessInfo { ProcessID = p.Id, ProcessName = p.ProcessName, ProcessorTime = cpu(p) / 1000, WorkingSet = p.WorkingSet64, ProcessPath = path,
            CpuUsed = Math.Round((cpu(p) - start) / watch.ElapsedMilliseconds / Environment.ProcessorCount * 100, 2) });
        }
        catch (Exception)
        {
        }
      }
      // Icons are extracted only for the top-5 lists, not for every process. ProcessPath is null
      // when MainModule could not be read, and then the icon stays null.
      Func<ProcessInfo, ProcessInfo> icon = m =>
      {
        try { m.IconBase64 = m.ProcessPath == null ? null : ImgToBase64String(Icon.ExtractAssociatedIcon(m.ProcessPath).ToBitmap()); } catch (Exception) { }
        return m;
      };
      // The WMI memory values are multiplied by 1,048,576, so 16384 becomes 17,179,869,184.
      return new SystemInfo
      {
        ProcessorCount = wmi.GetProcessorCount(),
        PhysicalMemory = wmi.GetPhysicalMemory() * 1024 * 1024,
        MemoryAvailable = wmi.GetMemoryAvailable() * 1024 * 1024,
        ClockSpeed = wmi.GetMaxClockSpeed(),
        TotalCpuUsed = (float)Math.Round(processes.Sum(m => m.CpuUsed), 2),
        HighMemoryProcessInfos = processes.OrderByDescending(m => m.WorkingSet).Take(5).Select(icon).ToList(),
        HighCpuProcessInfos = processes.OrderByDescending(m => m.CpuUsed).Take(5).Select(icon).ToList(),
      };
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private string ImgToBase64String(Bitmap image)
    {
      using (var stream = new MemoryStream())
      {
        image.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
        return Convert.ToBase64String(stream.ToArray());
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool GetSystemProxyStatus()
    {
      using (var reg = Registry.CurrentUser.OpenSubKey(InternetSettings))
        return reg?.GetValue("ProxyEnable") as int? == 1;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void CloseSystemProxy()
    {
      // CreateSubKey opens the key or creates it if absent, so the write does not fail on a
      // missing key.
      using (var reg = Registry.CurrentUser.CreateSubKey(InternetSettings))
        reg.SetValue("ProxyEnable", 0, RegistryValueKind.DWord);
    }

    /// <summary>
    /// Endpoint description whose JSON keys are the lowercase names ip, port, username, password
    /// and type. Port is kept as a string, matching the string parameters of the check methods.
    /// </summary>
    public class IpInfo
    {
      [JsonProperty("ip")]
      public string Ip { get; set; }

      [JsonProperty("port")]
      public string Port { get; set; }

      [JsonProperty("username")]
      public string Username { get; set; }

      [JsonProperty("password")]
      public string Password { get; set; }

      [JsonProperty("type")]
      public string Type { get; set; }
    }
  }
}
