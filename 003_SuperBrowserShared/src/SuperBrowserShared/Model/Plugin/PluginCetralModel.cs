using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace SuperBrowserShared.Model.Plugin
{
    /// <summary>
    /// Re-checks a browser's plugin folders every CheckInterval ms until cancelled; a folder that fails the check
    /// (BuiltinPluginModel.CheckPluginPath against the files its version recorded) goes to onCheckFailure.
    /// </summary>
    public class PluginCetralModel
    {
        public static readonly PluginCetralModel Instance = new PluginCetralModel();

        public static int CheckInterval = 10000;

        public CancellationTokenSource StartCheckPluginFileLoop(List<string> builtinPlugInPathList, Action<string> onCheckFailure)
        {
            var source = new CancellationTokenSource();
            Task.Run(async () =>
            {
                while (!source.IsCancellationRequested)
                {
                    await Task.Delay(CheckInterval);
                    foreach (string path in builtinPlugInPathList.ToArray())
                        if (!source.IsCancellationRequested && !BuiltinPluginModel.CheckPluginPath(path, PluginPathInfo.FilesOf(path)))
                            onCheckFailure(path);
                }
            });
            return source;
        }
    }
}
