using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

namespace Tests.Platform
{
    /// <summary>
    /// The package and data folder this area's tests run in. ClientUtil and GFile read those paths
    /// once, at first use, so one pair serves the whole run; each instance sets them, packs the
    /// shipped package plus the given assets, loads the tables as the game's start does (the
    /// texts come from them) and puts the engine's paths and the tables back when disposed.
    /// </summary>
    sealed class PlatformFiles : IDisposable
    {
        static readonly string Root = Path.Combine(Path.GetTempPath(), "platform-" + Guid.NewGuid().ToString("N"));
        static readonly string Persistent = Path.Combine(Root, "persistent");
        static readonly string Apk = Path.Combine(Root, "game.apk");

        readonly string savedData = Application.dataPath;
        readonly string savedPersistent = Application.persistentDataPath;
        readonly Game.Config.ConfigMgr savedConfig = Game.Config.ConfigMgr.Instance;

        static PlatformFiles()
        {
            Directory.CreateDirectory(Root);
            AppDomain.CurrentDomain.ProcessExit += (s, e) => Directory.Delete(Root, true);
        }

        public PlatformFiles(params (string path, byte[] data)[] assets)
        {
            // A new file each time: GFile keeps the package it opened first.
            string tmp = Apk + ".tmp";
            var entries = new List<(string, byte[])>();
            using (ZipArchive shipped = ZipFile.OpenRead(savedData))
                foreach (ZipArchiveEntry e in shipped.Entries)
                    using (var ms = new MemoryStream())
                    using (Stream s = e.Open())
                    {
                        s.CopyTo(ms);
                        entries.Add((e.FullName, ms.ToArray()));
                    }
            entries.AddRange(Array.ConvertAll(assets, a => ("assets/" + a.path, a.data)));
            File.WriteAllBytes(tmp, Zip(entries.ToArray()));
            File.Move(tmp, Apk, true);
            Application.dataPath = Apk;
            Application.persistentDataPath = Persistent;
            if (Directory.Exists(ClientUtil.LocalPatchPath))
                Directory.Delete(ClientUtil.LocalPatchPath, true);
            MileTro.ResourceMgr.Instance.InitApk();
            GlobalConst.LoadConstDb();
            Game.Config.ConfigMgr.Instance = new Game.Config.ConfigMgr();
            Game.Config.ConfigMgr.Instance.Init();
        }

        public void Dispose()
        {
            Engine.Reset();
            Application.dataPath = savedData;
            Application.persistentDataPath = savedPersistent;
            Game.Config.ConfigMgr.Instance = savedConfig;
        }

        /// <summary>A stand-in asset bundle holding text assets.</summary>
        public static byte[] Bundle(params (string name, string text)[] assets)
        {
            return Zip(Array.ConvertAll(assets, a => (a.name, Encoding.UTF8.GetBytes(a.text))));
        }

        /// <summary>A manifest bundle; each line is "bundle hash".</summary>
        public static byte[] Manifest(params string[] lines)
        {
            return Bundle(("AssetBundleManifest", string.Join("\n", lines)));
        }

        /// <summary>Runs frames until done holds.</summary>
        public static void Pump(Func<bool> done, double seconds = 20)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(watch.Elapsed.TotalSeconds < seconds, "timed out");
                Engine.Frame();
                Thread.Sleep(2);
            }
        }

        static byte[] Zip((string name, byte[] data)[] entries)
        {
            var ms = new MemoryStream();
            using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
                foreach (var e in entries)
                    using (Stream s = zip.CreateEntry(e.name).Open())
                        s.Write(e.data, 0, e.data.Length);
            return ms.ToArray();
        }
    }
}
