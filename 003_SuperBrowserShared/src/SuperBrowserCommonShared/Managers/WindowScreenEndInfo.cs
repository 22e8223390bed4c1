namespace SuperBrowserCommonShared.Managers
{
    /// <summary>
    /// 登录页结束时的场景信息
    /// </summary>
    public class WindowScreenEndInfo
    {
        public string ScenePack { get; }
        public string AppSceneId { get; }
        public ScreenEndType Type { get; }

        /// <summary>
        /// Immutable once built; a changed scene needs a new instance.
        /// </summary>
        public WindowScreenEndInfo(string scenePack, string appSceneId, ScreenEndType type)
        {
            ScenePack = scenePack;
            AppSceneId = appSceneId;
            Type = type;
        }
    }
}
