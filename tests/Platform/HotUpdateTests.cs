/*
 * Runs GameUpdater and VersionChecker against a LoopbackHttp content server, using a PlatformFiles
 * package as the shipped side. The remote manifest set in the constructor keeps a at h1, moves b
 * from h1 to h2 and adds c at h3, so by default an update should fetch only b and c. Update and
 * Check each add their component, pump engine frames until its callbacks report, and return what
 * they got. The tests then inspect the server's hit counts and queries, the cache folder, and the
 * list that ABCaching reads back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

namespace Tests.Platform
{
    /// <summary>
    /// Hot update and version check against a content server on a loopback port. The package
    /// holds bundles a and b and version 1.2.
    /// </summary>
    [Collection("Engine")]
    public class HotUpdateTests : IDisposable
    {
        /// <summary>
        /// PlatformFiles puts these under "assets/", so the package has assets/abs/abs and
        /// assets/abs/clientcfg.
        /// </summary>
        readonly PlatformFiles files = new PlatformFiles(
            ("abs/abs", PlatformFiles.Manifest("a h1", "b h1")),
            ("abs/clientcfg", PlatformFiles.Bundle(("clientcfg", "{\"version\":\"1.2\"}"))));
        readonly LoopbackHttp server = new LoopbackHttp();

        public HotUpdateTests()
        {
            // Dispose clears the remote path again.
            ABUtil.RemoteAssetBundlePath = server.Url;
            server.Files["/abs"] = PlatformFiles.Manifest("a h1", "b h2", "c h3");
            server.Files["/b"] = PlatformFiles.Bundle(("b", "new b"));
            server.Files["/c"] = PlatformFiles.Bundle(("c", "c"));
            server.Files["/clientcfg"] = PlatformFiles.Bundle(("clientcfg", "{\"version\":\"1.2\"}"));
        }

        public void Dispose()
        {
            server.Dispose();
            files.Dispose();
            ABUtil.RemoteAssetBundlePath = null;
        }

        /// <summary>Runs an update to its end; null on success, else the error.</summary>
        static string Update(bool accept = true)
        {
            string error = null;
            bool done = false;
            var updater = new GameObject("updater").AddComponent<GameUpdater>();
            // The last callback receives a count, a size and a feedBack object. Answering
            // FeedBack(accept) says yes or no to the download.
            updater.StartUpdate(() => done = true, e => { error = e; done = true; }, null, (count, size, feedBack) => feedBack.FeedBack(accept));
            PlatformFiles.Pump(() => done);
            return error;
        }

        [Fact]
        public void StartUpdateDownloadsTheChangedBundlesIntoTheCache()
        {
            Assert.Null(Update());

            // The cached b must match the served bytes exactly.
            Assert.Equal(server.Files["/b"], File.ReadAllBytes(ABUtil.ABFileName2CachePath("b")));
            Assert.True(File.Exists(ABUtil.ABFileName2CachePath("c")));
            // Bundle a is unchanged from the package, so it is never copied into the cache.
            Assert.False(File.Exists(ABUtil.ABFileName2CachePath("a")));
            Dictionary<string, ABMetaNode> cached = new ABCaching().Read();
            // The cache list holds only the downloaded bundles, b and c.
            Assert.Equal(2, cached.Count);
            Assert.Equal("h2", cached["b"].hash);
        }

        [Fact]
        public void ANextUpdateKeepsUnchangedBundlesRefetchesChangedAndDeletesDropped()
        {
            server.Files["/d"] = PlatformFiles.Bundle(("d", "d"));
            // The first run works from b h2, c h3 and d h4, with a left out.
            server.Files["/abs"] = PlatformFiles.Manifest("b h2", "c h3", "d h4");
            Assert.Null(Update());

            // The second run keeps b, drops c and moves d from h4 to h5.
            server.Files["/abs"] = PlatformFiles.Manifest("b h2", "d h5");
            Assert.Null(Update());

            // Across both runs b is fetched once and d twice.
            Assert.Equal(1, server.HitCount("/b"));
            Assert.Equal(2, server.HitCount("/d"));
            // Queries keeps the last request's query; the refetch of d carried its new hash.
            Assert.Equal("?v=h5", server.Queries["/d"]);
            Assert.False(File.Exists(ABUtil.ABFileName2CachePath("c")));
            Dictionary<string, ABMetaNode> cached = new ABCaching().Read();
            Assert.Equal(new[] { "b", "d" }, new SortedSet<string>(cached.Keys));
            Assert.Equal("h5", cached["d"].hash);
        }

        [Fact]
        public void DecliningTheDownloadFailsAndFetchesNothing()
        {
            Assert.NotNull(Update(false));

            // A declined download fetches nothing and writes no cache list.
            Assert.Equal(0, server.HitCount("/b"));
            Assert.False(File.Exists(ABUtil.CacheCfgPath));
        }

        [Fact]
        public void AMissingBundleFailsAfterFiveTriesAndSavesNoCacheList()
        {
            server.Files.TryRemove("/c", out _);

            Assert.NotNull(Update());

            // Each try reaches the server and is counted, so five hits means five tries.
            Assert.Equal(5, server.HitCount("/c"));
            Assert.False(File.Exists(ABUtil.CacheCfgPath));
        }

        /// <summary>Runs StartCheck to its end; gives its Result and what it reported.</summary>
        static bool Check(out string error, out bool reinstall)
        {
            string err = null;
            bool update = false;
            var checker = new GameObject("checker").AddComponent<VersionChecker>();
            // StartCheck is a coroutine, so it runs on the checker. The pump stops at the first
            // error, the reinstall request or a true Result.
            checker.StartCoroutine(checker.StartCheck(e => err = e, () => update = true));
            PlatformFiles.Pump(() => err != null || update || checker.Result);
            error = err;
            reinstall = update;
            return checker.Result;
        }

        [Fact]
        public void VersionCheckPassesWhenTheRemoteVersionIsThePackaged()
        {
            string error;
            bool reinstall;
            Assert.True(Check(out error, out reinstall));
            Assert.Null(error);
            Assert.False(reinstall);
        }

        [Fact]
        public void VersionCheckAsksForAReinstallOnAnotherVersion()
        {
            // The test expects 1.20 to count as a different version from the packaged 1.2, even
            // though the two are equal as numbers.
            server.Files["/clientcfg"] = PlatformFiles.Bundle(("clientcfg", "{\"version\":\"1.20\"}"));
            string error;
            bool reinstall;
            Assert.False(Check(out error, out reinstall));
            Assert.True(reinstall);
            Assert.Null(error);
        }

        [Fact]
        public void VersionCheckReportsAnUnreachableVersionFileAfterFiveTries()
        {
            server.Files.TryRemove("/clientcfg", out _);
            string error;
            bool reinstall;
            Assert.False(Check(out error, out reinstall));
            Assert.NotNull(error);
            // Every try at the missing file is counted, five in all.
            Assert.Equal(5, server.HitCount("/clientcfg"));
        }
    }
}
