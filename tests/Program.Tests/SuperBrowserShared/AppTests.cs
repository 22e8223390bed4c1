using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using SuperBrowserShared;
using Xunit;

namespace Program.Tests.SuperBrowserShared
{
    /// <summary>
    /// App keeps static state (callbacks, PublicConfig, the sessions): each test sets what it reads
    /// and the class runs its tests one after another.
    /// </summary>
    public class AppTests
    {
        private static bool? StartWith(params string[] args)
        {
            PublicConfig.IsRunWebDriver = false;
            bool? created = null;
            new App(isRunWebDriver => created = isRunWebDriver, () => { }).OnStartup(args);
            PublicConfig.IsRunWebDriver = false;
            return created;
        }

        [Fact]
        public void StartArguments_ReachOnCreateOrOpenTheWorkbench()
        {
            Assert.True(StartWith("/runwebdriver=9515"));
            Assert.False(StartWith("/unknown", "runwebdriver"));
            var opened = new ManualResetEventSlim();
            Action<string> onLog = message => { if (message.StartsWith("OpenUrl")) opened.Set(); };
            BaseConfig.Log.LogEvent += onLog;
            try
            {
                Assert.False(StartWith("/openworkbench"));
                Assert.True(opened.Wait(5000));
            }
            finally
            {
                BaseConfig.Log.LogEvent -= onLog;
            }
        }

        [Fact]
        public void Startup_RecordsSessionAndExitEndsIt()
        {
            var count = BaseConfig.ComputerUseTime.GetCount();
            var app = new App(null, () => { });
            app.OnStartup(new string[0]);
            var session = BaseConfig.CurComputerUseTime;
            Assert.Equal(count + 1, BaseConfig.ComputerUseTime.GetCount());
            Assert.Same(BaseConfig.ComputerUseTime.GetItem(count), session);
            Assert.Equal(ComputerUseTimeItem.Status.InUse, session.CurrentStaus);
            Assert.True(DateTime.Now - session.LoginTime < TimeSpan.FromMinutes(1));
            var login = session.LoginTime;
            app.OnExit();
            Assert.Equal(login, session.LoginTime);
            Assert.True(session.LogoutTime >= login);
        }

        [Fact]
        public void Startup_ChoosesLanguageFromCultureOnlyWhenNoneIsSet()
        {
            var culture = Thread.CurrentThread.CurrentUICulture;
            var language = BaseConfig.CurrentTextEnum;
            try
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("zh-CN");
                BaseConfig.CurrentTextEnum = TextEnum.None;
                StartWith();
                Assert.Equal(TextEnum.ZHCN, BaseConfig.CurrentTextEnum);

                Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
                StartWith();
                Assert.Equal(TextEnum.ZHCN, BaseConfig.CurrentTextEnum);
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = culture;
                BaseConfig.CurrentTextEnum = language;
            }
        }

        [Fact]
        public void Startup_AttachesLogHandlers()
        {
            var listener = new Recorder();
            Trace.Listeners.Add(listener);
            try
            {
                StartWith();
                var mark = Guid.NewGuid().ToString();
                BaseConfig.Log.Write("info " + mark);
                BaseConfig.Log.WriteUI("ui " + mark);
                BaseConfig.Log.WriteException(new InvalidOperationException("error " + mark));
                var text = string.Join("\n", listener.Lines.ToArray());
                Assert.Contains("info " + mark, text);
                Assert.Contains("ui " + mark, text);
                Assert.Contains("error " + mark, text);
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }
        }

        [Fact]
        public void OnExit_RunsExitCallbacksOnce()
        {
            int own = 0, added = 0;
            var app = new App(null, () => own++);
            App.AddExitCallBack(() => added++);
            app.OnStartup(new string[0]);
            app.OnExit();
            app.OnExit();
            Assert.Equal(1, own);
            Assert.Equal(1, added);
        }

        private class Recorder : TraceListener
        {
            public readonly List<string> Lines = new List<string>();

            public override void Write(string message)
            {
                lock (Lines) Lines.Add(message);
            }

            public override void WriteLine(string message)
            {
                lock (Lines) Lines.Add(message);
            }
        }
    }
}
