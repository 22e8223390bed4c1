namespace Notice1.NoticeConfig
{
    /// <summary>
    /// 不帶 NoticeInfo 的顯示設定：Length 為滑入的時間與距離
    /// </summary>
    public class NoticeCore
    {
        public int Length { get; set; }
    }
}
