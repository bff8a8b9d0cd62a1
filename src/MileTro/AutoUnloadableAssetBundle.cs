/*
 * Wraps an AssetBundle, or a single object loaded another way, with a per-name cache of loaded
 * assets and an optional automatic unload. The low bit of abType marks a bundle that must stay
 * loaded; with that bit clear, the first load of the main asset caches it and unloads the bundle
 * with Unload(false), so later reads of it come from the cache. Every constructor except the
 * object one calls Preload, which loads the main asset or all assets, chosen by abType with that
 * bit removed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Swift;

namespace MileTro
{
    public class AutoUnloadableAssetBundle
    {
        private AssetBundle ab;
        private string main;
        private int abType;

        public AutoUnloadableAssetBundle(byte[] bs, AssetBundleInfo info)
        {
            ab = AssetBundle.LoadFromMemory(bs);
            abType = info.abType;
            main = info.main;

            Preload();
        }
        public AutoUnloadableAssetBundle(WWW www, AssetBundleInfo info)
        {
            ab = www.assetBundle;
            if (null == ab)
            {
                if (info != null)
                    LogManager.Instance.Error("asset load failed and reload, path: " + info.assetBundleName);
            }
            abType = info.abType;
            main = info.main;

            Preload();
        }
        public AutoUnloadableAssetBundle(AssetBundle ab, AssetBundleInfo info)
        {
            this.ab = ab;
            abType = info.abType;
            main = info.main;

            Preload();
        }

        /// <summary>
        /// Used for objects from Resources: there is no bundle, and the object is cached under the
        /// fixed name "main", which LoadRequest.Load() reads.
        /// </summary>
        public AutoUnloadableAssetBundle(UnityEngine.Object ob, AssetBundleInfo info)
        {
            ab = null;
            abType = info.abType;
            main = "main";
            dic.Add(main, ob);
        }



        /// <summary>
        /// Field initializers run before any constructor body, so this cache is ready for Preload
        /// and the object constructor even though it is declared below them.
        /// </summary>
        private Dictionary<string, UnityEngine.Object> dic = new Dictionary<string, UnityEngine.Object>();
        public void Dispose()
        {
            dic.Clear();
            if (ab != null)
            {
                ab.Unload(false);
                ab = null;
            }
        }
        private void Preload()
        {
            // Example: abType 2 gives 2 with bit 0 clear, so main is loaded and the bundle is
            // unloaded at once; abType 3 also gives 2 but keeps the bundle. For 8, LoadAll throws
            // unless bit 0 is set, so 9 works and 8 does not. Other values preload nothing.
            int explicitType = GetExplicitType();
            switch (explicitType)
            {
                case 2:
                    {
                        Load(main, typeof(UnityEngine.Object));
                        break;
                    }
                case 8:
                    {
                        LoadAll();
                        break;
                    }
                case 14:
                    {
                        Load(main, typeof(UnityEngine.RuntimeAnimatorController));
                        break;
                    }
                case 16:
                    {
                        Load(main, typeof(UnityEngine.Object));
                        break;
                    }
            }
        }
        private bool CanAutoUnload()
        {
            return (abType & 1) == 0;
        }

        private int GetExplicitType()
        {
            return abType & ~1;
        }
        public UnityEngine.Object[] LoadAll()
        {
            if (CanAutoUnload())
            {
                throw new System.Exception("类型为 DONT_UNLOAD 的AB才允许执行 LoadAll 操作。");
            }
            return ab.LoadAllAssets();
        }
        public UnityEngine.Object mainAsset
        {
            get
            {
                int explicitType = GetExplicitType();
                return Load(main, typeof(UnityEngine.Object));
            }
        }
        public AssetBundleRequest LoadAsync(string name, Type type)
        {
            return ab.LoadAssetAsync(name, type);
        }
        public UnityEngine.Object Load(string name, Type type)
        {
            UnityEngine.Object obj;
            // A cached entry is returned only if it fits the requested type; a mismatch returns
            // null without reading the bundle again, and a null result is cached too.
            if (dic.TryGetValue(name, out obj))
            {
                if (obj != null && type.IsAssignableFrom(obj.GetType()))
                {
                    return obj;
                }
                else
                {
                    return null;
                }
            }
            obj = ab.LoadAsset(name, type);
            dic.Add(name, obj);

            // Unload(false) keeps objects already loaded, including the one just cached, and ab
            // becomes null from here on.
            if (name == main && CanAutoUnload())
            {
                ab.Unload(false);
                ab = null;
            }

            return obj;
        }

        public GameObject InstantiateObject()
        {
            UnityEngine.Object main = mainAsset;
            // The main asset must be a GameObject; anything else, including null, throws.
            if (main != null && main is GameObject)
            {
                return (GameObject.Instantiate(main) as GameObject);
            }
            throw new Exception(
                string.Format(
                    "mainAsset:{0}类型不是GameObject，不允许执行InstantiateObject操作", main
                    )
                );
        }
    }
}
