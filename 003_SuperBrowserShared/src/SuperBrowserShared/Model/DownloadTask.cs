/*
 * Tracks one download's fixed identity, its changing status, percentage and message, and a plan of
 * byte ranges that can be saved to and loaded from JSON. DownloadTask changes its state only
 * through UpdateStatus and UpdateProcess, and progress updates are throttled to one per ten
 * seconds unless 100 is reached. SlicesManage holds the total length and a list of SliceOnce
 * ranges, each with a start, end and current seek position. It caps unfinished live slices at 30
 * and derives a whole percentage from the bytes covered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SuperBrowserShared.Model
{
    /// <summary>
    /// 下载任务类
    /// </summary>
    public class DownloadTask
    {
        private readonly string _taskId;
        private readonly string _url;
        private readonly PriorityLevel _priority;
        private readonly object _extendedData;
        private readonly string _group;
        private readonly string _suffix;
        private DownloadStatus _status;
        private int _progress;
        private string _msg;
        /// <summary>
        /// Unix milliseconds of the last accepted progress update; starting at 0 makes the first
        /// check pass.
        /// </summary>
        private long lastProgressTime = 0;
        /// <summary>
        /// Copy hands this same instance to the copy, so slice changes made through either task are
        /// seen by both.
        /// </summary>
        public SlicesManage sliceInfo = null;


        public string TaskId => _taskId;
        public string Url => _url;
        public PriorityLevel Priority => _priority;
        public object ExtendedData => _extendedData;
        public string Group => _group;
        public string Suffix => _suffix;
        public DownloadStatus Status { get => _status; private set => _status = value; }
        public int Progress { get => _progress; private set => _progress = value; }
        public string Msg { get => _msg; private set => _msg = value; }

        public DownloadTask(
            string taskId,
            string url,
            object extendedData = null,
            string group = null,
            string suffix = null,
            PriorityLevel priority = PriorityLevel.NORMAL)
        {
            _taskId = taskId;
            _url = url;
            _group = group;
            _suffix = suffix;
            _priority = priority;
            _extendedData = extendedData;
            _status = DownloadStatus.PENDING;
        }

        /// <summary>
        /// 复制任务对象(可选重置状态，保留原始任务信息)
        /// </summary>
        /// <returns>新的任务对象副本</returns>
        public DownloadTask Copy(bool isInit = false)
        {
            var copyTask = new DownloadTask(_taskId, _url, _extendedData, _group, _suffix, _priority);
            copyTask.Status = _status;
            copyTask.Progress = _progress;
            copyTask.Msg = _msg;
            // With isInit the copy restarts as PENDING with 0 progress and an empty message, but
            // the shared sliceInfo keeps the offsets already reached.
            if (isInit)
            {
                copyTask.Status = DownloadStatus.PENDING;
                copyTask.Progress = 0;
                copyTask.Msg = "";
            }
            copyTask.sliceInfo = sliceInfo;

            return copyTask;
        }

        /// <summary>
        /// 判断是否可以更新进度
        /// </summary>
        /// <returns>如果可以更新进度返回true，否则返回false</returns>
        public bool  CanUpdateProgress()

        {
            // Milliseconds since the Unix epoch, in UTC.
            var curMs = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;

            // Tests the stored Progress, not the incoming value; e.g. last accepted at 5000, now
            // 15001 gives 10001 > 10000, so it returns true and the stamp moves to 15001.
            if ((curMs - lastProgressTime) > 10 * 1000 || Progress >= 100)
            {
                lastProgressTime = curMs;
                return true;
            }

            return false;
        }
        /// <summary>
        /// 更新任务进度
        /// </summary>
        /// <param name="progress">进度百分比（0-100）</param>
        public void UpdateProcess(int progress)
        {
            // Once the status is COMPLETED, FAILED or STOP, progress is no longer changed.
            if (_status != DownloadStatus.COMPLETED && _status != DownloadStatus.FAILED && _status != DownloadStatus.STOP)
            {
                // A final value of 100 or more always passes; other values go through the
                // 10 second throttle.
                if(progress >= 100 || CanUpdateProgress())
                 Progress = Math.Min(100, Math.Max(0, progress));
            }
        }

        /// <summary>
        /// 更新任务状态
        /// </summary>
        /// <param name="status">新的状态</param>
        /// <param name="msg">状态消息</param>
        public void UpdateStatus(DownloadStatus status, string msg = null)
        {
            // Has no guard, so any status may replace any other, and a null msg clears the
            // message.
            Status = status;
            Msg = msg;
        }
    }
    public class SlicesManage
    {
        /// <summary>
        /// A value of 0 or less makes GetProcess return 0.
        /// </summary>
        public long filelen = 0;
        public List<SliceOnce> slices = new List<SliceOnce>();
        public void Clear()
        {
            filelen = 0;
            slices.Clear();
        }
        public void Load(string path)
        {
            var str = System.IO.File.ReadAllText(path);
            LoadFromJsonString(str);
        }

        /// <summary>
        /// Appends to the existing list without clearing it, so call Clear first to avoid duplicate
        /// slices.
        /// </summary>
        public void LoadFromJsonString(string str)
        {
            var json = Newtonsoft.Json.Linq.JObject.Parse(str);
            var _slices = (JArray)json["slices"];
            filelen = (long)json["filelen"];
            foreach (var item in _slices)
            {
                slices.Add(SliceOnce.FromJsonString((JObject)item));
            }

            DebugTrace.Write(json);
        }

        public void Save(string path)
        {
            var str = ToJsonString();

            System.IO.File.WriteAllText(path, str);
        }

        /// <summary>
        /// Only start, seek and end are written per slice; isDownloading and needClear are not
        /// saved and come back false after loading.
        /// </summary>
        public string ToJsonString()
        {
            JObject json = new JObject();
            var _slices = new JArray();
            foreach (var item in slices)
            {
                JObject obj = item.ToJObject();
                _slices.Add(obj);
            }

            json["slices"] = _slices;
            json["filelen"] = filelen;
            return json.ToString(Formatting.Indented);
        }

        public SliceOnce AddSlice(long begin, long end)
        {
            // Counts slices that are neither marked needClear nor finished; once 30 such slices
            // exist, null is returned and nothing is added.
            int index = 0;
            foreach (var item in slices)
            {
                if (item.needClear)
                {
                    continue;
                }

                if (!item.isFinished)
                {
                    index++;
                }
            }

            if (index >= 30)
            {
                return null;
            }

            SliceOnce slice = new SliceOnce();
            slice.start = begin;
            slice.end = end;
            // A new slice starts with seek at its start, so it adds nothing to GetProcess yet.
            slice.seek = begin;
            slices.Add(slice);


            return slice;
        }

        public int GetProcess()
        {
            // Also keeps the division below from dividing by zero.
            if (filelen <= 0)
            {
                return 0;
            }

            long downloadSize = 0;
            foreach (var item in slices)
            {
                if (item.needClear)
                {
                    continue;
                }

                // Finished slices count too; each slice adds the bytes done so far, seek minus
                // start.
                downloadSize += (item.seek - item.start);
            }

            // Scales to hundredths, then truncates to a whole percent: 2500 done of 10000 gives
            // 2500*10000/10000 = 2500, then /100 = 25.
            int process = (int)((downloadSize * 10000 / filelen)/100);
            return process;
        }
    }
    public class SliceOnce
    {
        public long start = 0;
        public long seek = 0;
        public long end = 0;
        public bool isDownloading = false;
        public bool needClear = false;

        public bool isFinished
        {
            // Seek equal to end already counts as done, so end acts as an exclusive bound.
            get { return seek >= end; }
        }

        public JObject ToJObject()
        {
            JObject json = new JObject();
            json["start"] = start;
            json["seek"] = seek;
            json["end"] = end;

            return json;
        }

        /// <summary>
        /// Takes a JObject despite the name, and reads only start, seek and end.
        /// </summary>
        public static SliceOnce FromJsonString(JObject json)
        {
            SliceOnce slice = new SliceOnce();
            slice.start = (long)json["start"];
            slice.seek = (long)json["seek"];
            slice.end = (long)json["end"];

            DebugTrace.Write(json);
            return slice;
        }
    }
}
