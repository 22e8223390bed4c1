using System;
using System.Collections.Generic;

namespace SuperBrowserCommonShared.IPC
{
    /// <summary>
    /// 本地 SQLite 数据库，由宿主注册原型，CommonNativeIMP.OpenSQLLite 为每个调用者克隆一份
    /// </summary>
    public interface INativeSQLLite : ICloneable
    {
        void ConnectDatabase(string path, string pwd);

        /// <summary>Runs a statement with named parameters; returns the rows it changed.</summary>
        int SqlUpdate(string sql, Dictionary<string, string> parms);

        /// <summary>Runs a query with named parameters; each row maps column names to text (null for NULL).</summary>
        List<Dictionary<string, string>> SqlSelect(string sql, Dictionary<string, string> parms);
    }
}
