using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SuperBrowserShared;
using SuperBrowserShared.Native;

namespace WinSuperBrowserShared
{
	/// <summary>
	/// The loading popup: LoadingUI.exe beside the main exe, started on the first show with
	/// --pipe_server_name (where it reads DataInfo JSON) and --pipe_client_name (where it heartbeats
	/// back and exits when that pipe drops). Close sends the close and, once the popup echoed the shows
	/// it handled, drops the heartbeat pipe; a later show starts a new popup.
	/// </summary>
	public class OpenLoading : IOpenLoading
	{
		private const string LoadingAppFileName = "LoadingUI.exe";
		private static int launches;
		private readonly string browserId;
		private readonly int duplicate;
		private readonly int timeout;
		private readonly object lockObj = new object();
		private NoticeShared.NamedPipeServer replyServer;
		private NoticeShared.NamedPipeClient loadingClient;
		private DateTime deadline;
		private SemaphoreSlim echoes;
		private int shows;
		private Task sending = Task.FromResult(0);

		/// <summary>Pipe LoadingUI listens on (--pipe_server_name) for the current popup.</summary>
		internal string LoadingPipeName { get; private set; }

		/// <summary>Pipe this side listens on (--pipe_client_name, without the session prefix).</summary>
		internal string ReplyPipeName { get; private set; }

		/// <param name="browserid">核id, part of the pipe names</param>
		/// <param name="duplicate">part of the pipe names</param>
		/// <param name="timeout">seconds the messages wait for a started popup to listen</param>
		public OpenLoading(string browserid, int duplicate, int timeout)
		{
			browserId = browserid;
			this.duplicate = duplicate;
			this.timeout = timeout;
		}

		public void ShowMessage(string title, string message)
		{
			Post(JsonConvert.SerializeObject(new { type = 1, title, message }), true);
		}

		public void ShowProcess(string title, int process)
		{
			Post(JsonConvert.SerializeObject(new { type = 2, title, process }), true);
		}

		public void Close()
		{
			Post(JsonConvert.SerializeObject(new { type = 0 }), false);
		}

		/// <summary>
		/// Sends in call order on a background task; a show starts the popup when none runs, a close
		/// ends the popup after its message went out.
		/// </summary>
		private void Post(string json, bool show)
		{
			lock (lockObj)
			{
				if (loadingClient == null)
				{
					if (!show) return;
					Launch();
				}
				var client = loadingClient;
				var server = replyServer;
				var until = deadline;
				var echoed = echoes;
				var shown = show ? ++shows : shows;
				if (!show)
					loadingClient = null;
				sending = sending.ContinueWith(_ =>
				{
					// SendMessage fails until LoadingUI listens. It runs on a thread of its own: queued behind a busy
					// pool, the messages would be held back past their timeout.
					while (!client.SendMessage(json) && DateTime.Now < until)
						Thread.Sleep(200);
					if (!show)
					{
						// LoadingUI echoes every show it handled on the reply pipe before it handles the close: the pipe
						// stays until those echoes came back (or the timeout passed), else the echo fails and the close is lost.
						for (var i = 0; i < shown && echoed.Wait(timeout * 1000); i++) { }
						Stop(server, client);
					}
				}, TaskContinuationOptions.LongRunning);
			}
		}

		private void Launch()
		{
			var name = $"{Process.GetCurrentProcess().Id}_{browserId}_{duplicate}_{Interlocked.Increment(ref launches)}_loading";
			LoadingPipeName = name + "_server";
			ReplyPipeName = name + "_client";
			var heartbeat = $"{Process.GetCurrentProcess().SessionId}_{ReplyPipeName}";
			var client = new NoticeShared.NamedPipeClient(LoadingPipeName);
			var echoed = new SemaphoreSlim(0);
			NoticeShared.NamedPipeServer server = null;
			// LoadingUI's heartbeat pipe (its name, each second) and the echo of each show it handled; "" means it
			// dropped (LoadingUI ended), so the next show starts a new one.
			server = new NoticeShared.NamedPipeServer(ReplyPipeName, data =>
			{
				if (data != string.Empty)
				{
					if (data != heartbeat) echoed.Release();
					return;
				}
				lock (lockObj)
				{
					if (loadingClient != client) return;
					loadingClient = null;
					sending = sending.ContinueWith(_ => Stop(server, client));
				}
			});
			server.AsyncStartPipeServer();
			loadingClient = client;
			replyServer = server;
			echoes = echoed;
			shows = 0;
			deadline = DateTime.Now.AddSeconds(timeout);

			var exe = Path.Combine(BaseConfig.AppPath, LoadingAppFileName);
			if (!File.Exists(exe))
			{
				BaseConfig.Log.Write("OpenLoading: " + exe + " not found");
				return;
			}
			try
			{
				Process.Start(new ProcessStartInfo(exe, $"--pipe_server_name={LoadingPipeName} --pipe_client_name={heartbeat}") { UseShellExecute = false });
			}
			catch (Exception e)
			{
				BaseConfig.Log.WriteException(e);
			}
		}

		private static void Stop(NoticeShared.NamedPipeServer server, NoticeShared.NamedPipeClient client)
		{
			server.StopPipeServer();
			client.Dispose();
		}
	}
}
