/*
 * Boots the game as its first scene does: Boot(true) adds a StartUp component whose Awake starts
 * up the game. The tests then drive it with Engine.Frame calls. They check that start-up completes
 * with every table filled, that timers and work queued from another thread run in frame order, and
 * that log lines from the game's loggers and from Unity end up in LogHelper.LogFile.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using Game.Config;
using Swift;
using UnityEngine;
using Xunit;

namespace Tests.Start
{
    [Collection("Engine")]
    public class StartUpTests
    {
        [Fact]
        public void BootLoadsEveryTableAndRunsFrames()
        {
            var errors = new List<string>();
            // Only LogType.Exception entries are collected, so logged errors and warnings do not
            // fail this test.
            Application.LogCallback onLog = (text, stack, type) => { if (type == LogType.Exception) errors.Add(text); };
            // The handler is attached before Boot so that exceptions thrown from Awake are caught
            // too.
            Application.logMessageReceived += onLog;
            try
            {
                using (var boot = new Boot(true))
                {
                    // Start-up is not complete when the component is created; the frames let it
                    // finish before IsStart is checked.
                    for (int i = 0; i < 5; i++)
                        Engine.Frame();
                    Assert.True(boot.StartUp.IsStart);
                    Assert.Same(boot.StartUp, StartUp.Instance);
                    Assert.Equal("127.0.0.1", GlobalConst.LoginIp);
                    Assert.Equal(new[] { 0, 6001, 6002 }, GlobalConst.HeroSlotOpen);
                    // Reflection covers every public ConfigMgr method named Get…Infos. Each one is
                    // invoked with no arguments, its result is cast to IDictionary, and its name
                    // is passed as the failure message so a failure names the empty table.
                    foreach (MethodInfo get in typeof(ConfigMgr).GetMethods())
                    {
                        // Every table Init reads (notices load on UpdateNoticeInfo) holds the shipped rows.
                        if (get.Name.StartsWith("Get") && get.Name.EndsWith("Infos") && get.Name != "GetNoticeInfos")
                            Assert.True(((System.Collections.IDictionary)get.Invoke(ConfigMgr.Instance, null)).Count > 0, get.Name);
                    }
                    Assert.Empty(errors);
                }
            }
            finally
            {
                // Boot's Dispose removes only LogHelper.LogFromUnity, so this handler is detached
                // here.
                Application.logMessageReceived -= onLog;
            }
        }

        [Fact]
        public void TimersAndQueuedWorkRunInFrameOrder()
        {
            using (new Boot(true))
            {
                var fired = new List<string>();
                // Timers are added in the order 100, 70, 50 ms to show that they fire by due time,
                // not by the order they were added. The last argument is passed to the callback as
                // s.
                int late = Global.SetActiveTime("late", 100, s => fired.Add("late@" + Time.frameCount), null);
                Global.SetActiveTime("second", 70, s => fired.Add("second@" + Time.frameCount), null);
                Global.SetActiveTime("first", 50, s => fired.Add((string)s + "@" + Time.frameCount), "first");
                int dropped = Global.SetActiveTime("dropped", 50, s => fired.Add("dropped"), null);
                // The handle is passed by ref and set to 0, and the deleted timer never fires.
                Global.DeleteActiveTimer(ref dropped);
                Assert.Equal(0, dropped);
                int start = Time.frameCount;
                // Execute is called from another thread, and the thread is joined before any
                // frame, so the work is already queued when the first frame runs it on the main
                // thread.
                var worker = new Thread(() => MainLooper.Instance.Execute(() => fired.Add("queued@" + Time.frameCount)));
                worker.Start();
                worker.Join();
                for (int i = 0; i < 4; i++)
                    Engine.Frame(0.04f);
                // 40 ms frames: 50 and 70 ms are due in the second frame, earliest first, 100 ms in the third; queued work runs in the first.
                Assert.Equal(new[] { "queued@" + (start + 1), "first@" + (start + 2), "second@" + (start + 2), "late@" + (start + 3) }, fired);
                Global.DeleteActiveTimer(ref late);
            }
        }

        [Fact]
        public void LogLinesReachTheFile()
        {
            using (new Boot(true))
            {
                // The {} placeholder is filled with 51, giving "[Info] loaded 51 tables".
                LogManager.Instance.Info("loaded {} tables", 51);
                LogManager.Instance.Exception(new System.InvalidOperationException("broken"));
                // A Unity warning reaches the file through LogHelper.LogFromUnity, the Unity log
                // handler that Boot's Dispose detaches.
                Debug.LogWarning("from the engine");
                LogHelper.Log("written once");
                // The file is read right after the calls, with no frame in between, so each line
                // must already be written.
                string log = File.ReadAllText(LogHelper.LogFile);
                Assert.Contains("[Info] loaded 51 tables", log);
                Assert.Contains("[Ex] broken", log);
                Assert.Contains("[Warning] from the engine", log);
                // LogHelper shows its lines in the engine's log too; they are not written a second time.
                Assert.Single(log.Split('\n'), l => l.Contains("written once"));
            }
        }
    }
}
