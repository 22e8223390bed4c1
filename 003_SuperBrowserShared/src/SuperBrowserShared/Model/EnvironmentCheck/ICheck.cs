using Newtonsoft.Json.Linq;

namespace SuperBrowserShared.Model.EnvironmentCheck
{
    /// <summary>
    /// One environment check (CPU and memory, disk, network): started in the background, read by its status and result.
    /// </summary>
    public interface ICheck
    {
        void Start();

        void Stop();

        CheckStatus GetCheckStatus();

        JObject GetCheckResult();

        long GetTimeStamp();

        void StartOptimize(JObject data);
    }
}
