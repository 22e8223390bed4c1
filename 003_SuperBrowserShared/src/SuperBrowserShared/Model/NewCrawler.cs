namespace SuperBrowserShared.Model
{
    /// <summary>
    /// A crawler's data provider; the gateway ends its flow reports on stop. No crawler is started,
    /// so it has no flow to end.
    /// </summary>
    public class NewCrawler
    {
        public void StopSendFlow()
        {
        }
    }
}
