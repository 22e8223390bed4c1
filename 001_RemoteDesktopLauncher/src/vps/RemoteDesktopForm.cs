using System;
using System.Windows.Forms;
using Newtonsoft.Json;
using NoticeShared;
using RdpClient;

namespace vps
{
    /// <summary>
    /// 远程桌面窗口：连接 RDPInfo 指定的节点，并通过 PipeName 管道把会话状态告诉启动它的程序
    /// </summary>
    public class RemoteDesktopForm : Form
    {
        public string PipeName { get; set; }
        public RDPInfo RDPInfo { get; set; }

        private RdpClientControl rdp;
        private NamedPipeClient pipe;
        /// <summary>
        /// Set once a "disconnected" report has gone out. After that every report is dropped, so
        /// the launcher gets exactly one end of session.
        /// </summary>
        private bool ended;

        public RemoteDesktopForm()
        {
            Width = 1024;
            Height = 768;
            StartPosition = FormStartPosition.CenterScreen;
            rdp = new RdpClientControl { Dock = DockStyle.Fill };
            rdp.OnConnected += (s, e) => Report("connected", 0);
            rdp.OnLoginComplete += (s, e) => Report("loginComplete", 0);
            // The server ending the session closes the window. OnFormClosed then sends no second
            // report, because ended is already set.
            rdp.OnDisconnected += (s, reason) =>
            {
                Report("disconnected", reason);
                Close();
            };
            Controls.Add(rdp);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            Text = RDPInfo.TitleName;
            // The pipe is opened before Connect so the connection events raised afterwards have a
            // pipe to report through.
            pipe = new NamedPipeClient(PipeName);
            rdp.Server = RDPInfo.UseIp();
            rdp.Port = RDPInfo.UsePort();
            rdp.UserName = RDPInfo.UserName;
            rdp.Password = RDPInfo.Passwd;
            // 在本地回放声音
            rdp.AudioRedirectionMode = 0;
            rdp.Connect();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            rdp.Disconnect();
            // 关闭窗口即结束会话：管道关闭前报告本地断开（已报告过断开则不再报告）
            Report("disconnected", RdpClientControl.ReasonLocal);
            pipe?.Dispose();
            base.OnFormClosed(e);
        }

        /// <summary>
        /// 会话状态：{"id":节点ID,"state":"connected"|"loginComplete"|"disconnected","reason":断开原因}
        /// </summary>
        private void Report(string state, int reason)
        {
            if (ended) return;
            ended = state == "disconnected";
            pipe?.SendMessage(JsonConvert.SerializeObject(new { id = RDPInfo.Id, state, reason }));
        }
    }
}
