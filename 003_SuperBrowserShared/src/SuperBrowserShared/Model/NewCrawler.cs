namespace SuperBrowserShared.Model
{
    /// <summary>
    /// A crawler's data provider; the gateway ends its flow reports on stop. No crawler is started
    /// in the first commit, so it has no flow to end.
    /// </summary>
    public class NewCrawler
    {
        public void StopSendFlow()
        {
        }
    }
}
