/*
 * Tests two loading paths over a temporary file tree. The first resolves ResourceMgr keys through
 * a two-entry resource index to Resources assets, which ResourceLoadMgr loads frame by frame. The
 * second is ABResMgr, which reads bundles from the package or the local patch folder; GFile reads
 * of patch files are covered too. The constructor swaps in the index and registers the two text
 * assets. Dispose unloads what both managers hold and restores the saved index before the files
 * go, so no test sees another's loaded assets. Async tests advance by pumping
 * ResourceLoadMgr.OnFrame until their callback or flag fires.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using MileTro;
using UnityEngine;
using Xunit;

namespace Tests.Platform
{
    /// <summary>
    /// Loading through the resource loaders (keys of the resource index, from Resources) and
    /// through ABResMgr (bundles of the package or the local patch folder).
    /// </summary>
    [Collection("Engine")]
    public class ResourceLoadingTests : IDisposable
    {
        /// <summary>
        /// Packages one bundle at abs/panel whose asset panel reads packaged; the patch test later
        /// writes a file at the same relative path under the patch folder.
        /// </summary>
        readonly PlatformFiles files = new PlatformFiles(("abs/panel", PlatformFiles.Bundle(("panel", "packaged"))));
        /// <summary>
        /// Captured before the constructor replaces the index, so Dispose can put the shared
        /// singleton's index back for later tests in the Engine collection.
        /// </summary>
        readonly Dictionary<string, AssetBundleInfo> savedInfos = ResourceMgr.Instance.allResInfos;

        public ResourceLoadingTests()
        {
            // hero depends on fx, so a request for hero must bring fx in too; both entries are
            // GAMEOBJECT type with a .unity3d bundle name.
            ResourceMgr.Instance.allResInfos = new Dictionary<string, AssetBundleInfo>
            {
                { "hero", new AssetBundleInfo { assetBundleName = "Configs/hero.unity3d", abType = ABOperType.GAMEOBJECT, depends = new[] { "fx" } } },
                { "fx", new AssetBundleInfo { assetBundleName = "Configs/fx.unity3d", abType = ABOperType.GAMEOBJECT } },
            };
            // Each asset's text equals its key, so a finished request can be checked by reading
            // its text.
            Resources.Put("Configs/hero", new TextAsset(Encoding.UTF8.GetBytes("hero")));
            Resources.Put("Configs/fx", new TextAsset(Encoding.UTF8.GetBytes("fx")));
        }

        public void Dispose()
        {
            // Releases whatever the test left loaded, so no asset or cached bundle carries over
            // into the next test.
            ResourceLoadMgr.Instance.UnloadUnusedAssets();
            ABResMgr.UnloadUnusedAssets();
            ResourceMgr.Instance.allResInfos = savedInfos;
            files.Dispose();
        }

        /// <summary>
        /// Each pumped step first advances ResourceLoadMgr by one frame, which is what moves queued
        /// requests forward, and then checks done.
        /// </summary>
        static void Pump(Func<bool> done)
        {
            PlatformFiles.Pump(() =>
            {
                ResourceLoadMgr.Instance.OnFrame();
                return done();
            });
        }

        [Fact]
        public void AnAsyncRequestLoadsItsKeyAfterItsDependencies()
        {
            LoadRequest loaded = null;
            // The test waits on the callback's argument rather than on req, because req is
            // returned before loading has finished.
            LoadRequest req = ResourceMgr.Instance.CreateRequestAsynPreloading("hero", null, r => loaded = r);
            Pump(() => loaded != null);

            // Only hero was asked for, so fx being loaded shows its dependency was loaded as well.
            Assert.True(ResourceLoadMgr.Instance.IsLoaded("fx"));
            Assert.Equal("hero", ((TextAsset)req.Load()).text);
            Assert.Same(req.mainAsset, req.Load("main"));

            // Disposing the request does not unload: hero stays loaded until UnloadUnusedAssets,
            // which then drops hero and its dependency fx together.
            req.Dispose();
            Assert.True(ResourceLoadMgr.Instance.IsLoaded("hero"));
            ResourceLoadMgr.Instance.UnloadUnusedAssets();
            Assert.False(ResourceLoadMgr.Instance.IsLoaded("hero"));
            Assert.False(ResourceLoadMgr.Instance.IsLoaded("fx"));
        }

        [Fact]
        public void PreloadingReportsDoneOnceEveryKeyIsLoaded()
        {
            // fx is queued on its own and also as hero's dependency; the preload still finishes,
            // with global progress exactly 1.
            var preload = new PreLoading();
            preload.Add("hero");
            preload.Add("fx");
            bool done = false;
            preload.Load(() => done = true);
            Pump(() => done);

            Assert.True(preload.IsDone);
            Assert.Equal(1f, preload.GetGlobalProgress());
            Assert.Equal("fx", ((TextAsset)preload.GetLoadRequest("fx").Load()).text);
            preload.Dispose();
        }

        [Fact]
        public void AnUnknownKeyIsRefused()
        {
            // A key absent from the index gives no error value; the call throws
            // NullReferenceException.
            Assert.Throws<NullReferenceException>(() => ResourceMgr.Instance.CreateRequestAsyn("missing", null, null));
        }

        [Fact]
        public void ABResMgrLoadsFromThePackageUntilAPatchReplacesIt()
        {
            // The first load finds the packaged bundle by the asset path.
            Assert.Equal("packaged", ABResMgr.LoadMainAsset<TextAsset>("Assets/UI/Panel.prefab").text);

            string patch = ClientUtil.LocalPatchPath + "/abs/panel";
            Directory.CreateDirectory(Path.GetDirectoryName(patch));
            File.WriteAllBytes(patch, PlatformFiles.Bundle(("panel", "patched")));
            // The bundle is already cached, so the patch file written just before is not read yet
            // and packaged is still served.
            Assert.Equal("packaged", ABResMgr.Load<TextAsset>("panel", "panel").text);

            // Dropping the cached bundle makes the next load open it again, and this time the
            // patch folder copy is found.
            ABResMgr.UnloadUnusedAssets();
            Assert.Equal("patched", ABResMgr.LoadMainAssetPermanent<TextAsset>("panel").text);
            ABResMgr.UnloadUnusedAssets();
            // The permanent load keeps the patched bundle through UnloadUnusedAssets and the
            // file's deletion, so the next read still gives patched.
            File.Delete(patch);
            Assert.Equal("patched", ABResMgr.LoadPermanent<TextAsset>("panel", "panel").text);
            // Assert.Throws needs the exact type, so an unknown bundle must throw a plain
            // Exception.
            Assert.Throws<Exception>(() => ABResMgr.LoadMainAsset("missing"));
        }

        [Fact]
        public void GFileReadsAPatchFileWithoutItsByteOrderMark()
        {
            Directory.CreateDirectory(ClientUtil.LocalPatchPath);
            // The file starts with the UTF-8 preamble bytes, which ReadString has to strip to
            // return exactly notes.
            File.WriteAllBytes(ClientUtil.LocalPatchPath + "/notes.txt", Encoding.UTF8.GetPreamble().Concat(Encoding.UTF8.GetBytes("notes")).ToArray());

            // GFile resolves the bare file name against the local patch folder.
            Assert.True(GFile.Exist("notes.txt"));
            Assert.Equal("notes", GFile.ReadString("notes.txt"));
            Assert.False(GFile.Exist("missing.txt"));
        }
    }
}
