using System;
using System.Windows;
using NoticeShared;
using UIShared;

namespace NoticeUI;

/// <summary>
/// Interaction logic for App.xaml
/// </summary>
public partial class App : Application, ICallbackObserver
{
    /// <summary>
    /// Like LoadingUI: --pipe_server_name= is the pipe the notices come in on, --pipe_client_name= the
    /// pipe the replies go out on, --main_process_id= the main program to follow. The popup window
    /// is made here (hidden until the first notice), registered with the hub, and the hub started.
    /// </summary>
    protected override void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);
        RunArgs(e.Args, "--pipe_server_name", name => NoticeModel.PipeSeverName = name);
        RunArgs(e.Args, "--pipe_client_name", name => NoticeModel.PipeClientName = name);
        RunArgs(e.Args, "--main_process_id", id => NoticeModel.MainExeProcessId = int.TryParse(id, out var pid) ? pid : -1);
        var window = new MainWindow();
        MainWindow = window;
        NoticeModel.AddObserver(window);
        NoticeModel.Start();
    }

    /// <summary>
    /// A page's action (PageHost) goes to every registered view model.
    /// </summary>
    public void OnCallback(string callback)
    {
        CallbackMessager.Instance.Notify(callback);
    }

    private static void RunArgs(string[] args, string key, Action<string> action)
    {
        foreach (var item in args ?? new string[0])
        {
            var arry = item.Split(new[] { '=' }, 2);
            if (arry.Length == 2 && arry[0] == key && !string.IsNullOrEmpty(arry[1]))
                action(arry[1]);
        }
    }
}
