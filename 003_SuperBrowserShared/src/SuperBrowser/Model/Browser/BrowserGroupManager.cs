namespace SuperBrowser.Model.Browser
{
    /// <summary>
    /// Browser groups and their settings. No data in this build defines a group, so every group id
    /// gives the default group (left to right).
    /// </summary>
    public class BrowserGroupManager
    {
        private static readonly BrowserGroupManager instance = new BrowserGroupManager();

        private readonly BrowserGroup defaultGroup = new BrowserGroup();

        public static BrowserGroupManager GetInstance()
        {
            return instance;
        }

        public BrowserGroup GetGroup(string group)
        {
            return defaultGroup;
        }

        public class BrowserGroup
        {
            public GroupSetting setting = new GroupSetting();
        }

        public class GroupSetting
        {
            public bool HasRightToLeft;
        }
    }
}
