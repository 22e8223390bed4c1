/*
 * Wraps a Loading window that shows either a message or a progress value, and runs every window
 * access on the WPF application's dispatcher thread. The constructor creates the window hidden.
 * ShowMessage and ShowProcess update the window and make it visible and active the first time it
 * is shown, while Hiden hides it and drops the reference. SetData sends a DataInfo record to one
 * of these methods according to its type code. If Application.Current is null, the window is never
 * created, so all later calls return early.
 */
using System;
using System.Windows.Controls;
using System.Windows;

namespace LoadingUI
{
    public class GarlaTraLoading
    {
        Loading loading;

        public GarlaTraLoading()
        {
            CheckCreateLoadingUI();
        }

        void CheckCreateLoadingUI()
        {

            // The lock covers the null check and the creation together. Dispatcher.Invoke is
            // synchronous, so the window already exists when the lock is released.
            lock (this)
            {
                if (loading == null)
                {
                    UiHandler(() => { loading = new Loading() { Visibility = Visibility.Hidden }; });
                }
            }
        }

        /// <summary>
        /// 顯示訊息
        /// </summary>
        /// <param name="title">標題 (可用 \r\n)</param>
        /// <param name="message">訊息內容</param>
        public void ShowMessage(string title, string message)
        {
            // Also true after Hiden, which drops the window; a new GarlaTraLoading is needed to
            // show again.
            if (loading == null)
            {
                return;
            }
            UiHandler(() =>
            {
                loading.SetMessage(title, message);
                // Activate runs only when the window changes from hidden to visible, so repeated
                // updates do not steal focus again.
                if (loading.Visibility != Visibility.Visible)
                {
                    loading.Visibility = Visibility.Visible;
                    loading.Activate();
                }
            });
        }

        /// <summary>
        /// 顯示進度
        /// </summary>
        /// <param name="title">標題 (可用 \r\n)</param>
        /// <param name="process">0 ~ 100</param>
        public void ShowProcess(string title, int process)
        {
            if (loading == null)
            {
                return;
            }
            UiHandler(() =>
            {
                loading.SetProcess(title, process);
                if (loading.Visibility != Visibility.Visible)
                {
                    loading.Visibility = Visibility.Visible;
                    loading.Activate();
                }
            });
        }

        public void Hiden()
        {
            if (loading == null)
            {
                return;
            }
            UiHandler(() =>
            {
                loading.Visibility = Visibility.Hidden;
                loading = null;
            });
        }

        /// <summary>
        /// Runs act synchronously on the dispatcher. If Application.Current is null, act is
        /// skipped, and any exception from act or Invoke is swallowed.
        /// </summary>
        public void UiHandler(Action act)
        {
            try
            {
                if (Application.Current != null)
                {
                    Application.Current.Dispatcher.Invoke(act);
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Only the field that matches the type is used: message for type 1, process for type 2,
        /// title for both.
        /// </summary>
        public struct DataInfo
        {
            /// <summary>
            /// 0=關閉
            /// 1=顯示訊息並開啟
            /// 2=顯示進度並開啟
            /// </summary>
            public int type;
            public int process;
            public string title;
            public string message;
        }

        public void SetData(DataInfo data)
        {
            // Any type value other than 0, 1 or 2 is ignored.
            switch (data.type)
            {
                case 0: //關閉
                    Hiden();
                    break;
                case 1: //顯示訊息
                    ShowMessage(data.title, data.message);
                    break;
                case 2: //顯示進度
                    ShowProcess(data.title, data.process);
                    break;
            }
        }
    }
}
