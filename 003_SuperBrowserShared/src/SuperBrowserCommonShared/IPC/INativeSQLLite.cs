using System;

namespace SuperBrowserCommonShared.IPC
{
    /// <summary>
    /// 本地 SQLite 数据库，由宿主注册原型，CommonNativeIMP.OpenSQLLite 为每个调用者克隆一份
    /// </summary>
    public interface INativeSQLLite : ICloneable
    {
        void ConnectDatabase(string path, string pwd);
    }
}
