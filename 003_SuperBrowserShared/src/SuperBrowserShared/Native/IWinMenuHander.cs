/*
 * Defines the tray menu contract: Init, adding and removing counted notices by key with an
 * optional callback, and hiding the menu.
 */
using System;

namespace SuperBrowserShared.Native
{
    /// <summary>
    /// 托盘菜单接口 (implemented by SuperBrowser.Model.WinMenu.WinMenu)
    /// </summary>
    public interface IWinMenuHander
    {
        void Init();

        void AddNotice(string key, string msg, int count = 1, Action callback = null);

        void RemoveNotice(string key, int count = int.MaxValue);

        void Hiden();
    }
}
