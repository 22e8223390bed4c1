using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Forms;
using FenviDex.Properties;
using Newtonsoft.Json;
using WinSuperBrowserShared.Model.Updater;
using static WinSuperBrowserShared.Model.Updater.AppEntity;

namespace FenviDex
{
    /// <summary>
    /// 升级窗口：下载升级包和MD5列表，校验、解压，标记升级就绪，显示进度和错误。
    /// 升级数据由 UpdateModel.CheckData 检查后给出；管道 Res.pipeName 上应答当前状态。
    /// </summary>
    public class UpdatingViewForm : Form
    {
        private readonly AppEntity entity = UpdateModel.Current;
        private readonly UpdateModel model;
        private readonly PictureBox picState = new PictureBox();
        private readonly Label lblStatus = new Label();
        private readonly ProgressBar progressBar = new ProgressBar();
        private readonly Button btnClose = new Button();
        private NamedPipeServer pipeServer;
        /// <summary>
        /// The last reported percent. The update task writes it and pipe replies read it.
        /// </summary>
        private int progress;

        public UpdatingViewForm()
        {
            model = new UpdateModel(entity);
            Text = "Update " + entity.Version;
            Icon = Resources.updatelogo;
            ClientSize = new Size(420, 150);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;

            PictureBox header = new PictureBox { Image = Resources.Header, BackgroundImage = Resources.update_title_bg, Bounds = new Rectangle(0, 0, 420, 40), SizeMode = PictureBoxSizeMode.StretchImage };
            picState.Bounds = new Rectangle(12, 52, 32, 32);
            picState.SizeMode = PictureBoxSizeMode.StretchImage;
            lblStatus.Bounds = new Rectangle(52, 52, 356, 36);
            progressBar.Bounds = new Rectangle(12, 92, 396, 20);
            btnClose.Bounds = new Rectangle(328, 118, 80, 26);
            btnClose.Text = "Close";
            btnClose.BackgroundImage = Resources.ButtonInDefault;
            btnClose.Click += (s, e) => Close();
            Controls.AddRange(new Control[] { header, picState, lblStatus, progressBar, btnClose });
        }

        /// <summary>
        /// The pipe starts before the update, so queries are answered from the first step. The
        /// update runs off the UI thread, and the handle already exists for BeginInvoke in Report.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            pipeServer = new NamedPipeServer(LangHelper.Get(Res.pipeName), OnPipeRequest);
            pipeServer.AsyncStartPipeServer();
            Task.Run(() => RunUpdate());
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Errors while stopping are ignored, so closing always completes.
            try
            {
                pipeServer?.StopPipeServer();
            }
            catch (Exception)
            {
            }
            base.OnFormClosed(e);
        }

        //管道请求的应答：当前版本、状态、进度
        private string OnPipeRequest(string msg)
        {
            // Replies with keys Version, Status and Progress. The request text is ignored.
            return JsonConvert.SerializeObject(new { entity.Version, entity.Status, Progress = progress });
        }

        /// <summary>
        /// Runs the steps in order: md5 list, bundle download, md5 checks, unpack, file checks,
        /// then mark ready. Any failure reports an error status and stops.
        /// </summary>
        private void RunUpdate()
        {
            string msg = null;
            // The phase reached so far. The catch block uses it to choose the error status.
            UploadStatus step = UploadStatus.getInfo;
            try
            {
                Report(step, 0, "Getting update info");
                string root = entity.UploadRootPath;
                // Only a URL is downloaded. A local path is used as it is. Afterwards Md5FilePath
                // points at the local copy.
                if (entity.Md5FilePath.StartsWith("http", StringComparison.OrdinalIgnoreCase))
                {
                    string md5Path = root + Path.DirectorySeparatorChar + "md5.json";
                    Download(entity.Md5FilePath, md5Path, null);
                    entity.Md5FilePath = md5Path;
                }

                step = UploadStatus.downloading;
                Report(step, 0, "Downloading " + entity.Version);
                Download(entity.DownloadURL, root + Path.DirectorySeparatorChar + "Bundle.zip", p => Report(UploadStatus.downloading, p, "Downloading " + entity.Version + " " + p + "%"));
                Report(UploadStatus.downloaded, 100, "Checking files");

                step = UploadStatus.checkFile;
                // Short-circuits: the zip check runs only if the md5 list loaded. msg holds the
                // reason from whichever step failed.
                if (!model.LoadFileCheckMd5Entity(ref msg) || !model.CheckZipMd5(ref msg))
                {
                    Report(UploadStatus.checkFileError, 100, msg);
                    return;
                }
                // Set before Decompress, so an exception during unpacking or file checks maps to
                // cannotWrite.
                step = UploadStatus.ready;
                if (!model.Decompress(ref msg))
                {
                    Report(UploadStatus.cannotWrite, 100, msg);
                    return;
                }
                if (!model.CheckAllFileMd5(ref msg))
                {
                    Report(UploadStatus.checkFileError, 100, msg);
                    return;
                }
                Report(UploadStatus.checkFile, 100, "Files checked");
                // Ready is recorded only after every check has passed.
                entity.Status = (int)UploadStatus.ready;
                model.SetUpdateReady();
                Report(UploadStatus.ready, 100, "Update " + entity.Version + " is ready");
                // Waits 2 s so the ready message can be seen. The continuation runs off the UI
                // thread, hence BeginInvoke.
                Task.Delay(2000).ContinueWith(t => BeginInvoke(new Action(Close)));
            }
            catch (Exception e)
            {
                // getInfo or downloading gives downloadError, checkFile gives checkFileError, and
                // anything later gives cannotWrite. The last percent is kept.
                UploadStatus error = step == UploadStatus.getInfo || step == UploadStatus.downloading ? UploadStatus.downloadError
                    : step == UploadStatus.checkFile ? UploadStatus.checkFileError : UploadStatus.cannotWrite;
                Report(error, progress, e.Message);
            }
        }

        /// <summary>
        /// Streams the response into path and replaces any existing file. onProgress may be null.
        /// </summary>
        private void Download(string url, string path, Action<int> onProgress)
        {
            WebRequest request = WebRequest.Create(url);
            using (WebResponse response = request.GetResponse())
            using (Stream input = response.GetResponseStream())
            using (FileStream output = File.Create(path))
            {
                // ContentLength is -1 when the size is unknown, and then no progress is reported.
                long total = response.ContentLength, done = 0;
                byte[] buffer = new byte[65536];
                int n;
                while ((n = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    output.Write(buffer, 0, n);
                    done += n;
                    if (total > 0)
                    {
                        // Multiplies in long before dividing, so large files don't overflow. For
                        // example, 3 MB of 12 MB gives 25.
                        onProgress?.Invoke((int)(done * 100 / total));
                    }
                }
            }
        }

        private void Report(UploadStatus status, int percent, string text)
        {
            // Status and progress are set before the handle check, so the pipe and the log see
            // them even before the window exists.
            entity.Status = (int)status;
            progress = percent;
            SaveRunTime.Log(status + " " + percent + "% " + text);
            // BeginInvoke needs a window handle. Until one exists only the state and the log
            // change.
            if (!IsHandleCreated)
            {
                return;
            }
            BeginInvoke(new Action(() =>
            {
                lblStatus.Text = text;
                // Clamped to 0..100, because ProgressBar throws for values outside its range.
                progressBar.Value = Math.Max(0, Math.Min(100, percent));
                // Any status below zero shows the error image.
                picState.Image = status < 0 ? Resources.Error : Resources.Information;
            }));
        }
    }
}
