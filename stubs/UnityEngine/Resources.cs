// Stand-in for the Unity engine (not on this machine): assets by path. The host registers what the
// game loads (prefabs, sprite sheets, clips); the real art and sound can't be had.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static Dictionary<string, Object[]> assets = new Dictionary<string, Object[]>();

        /// <summary>Host: registers the asset or assets found under a path.</summary>
        public static void Register(string path, params Object[] found) { assets[path] = found; }

        public static Object Load(string path) { return assets.TryGetValue(path, out Object[] a) ? a.FirstOrDefault() : null; }
        public static T Load<T>(string path) where T : Object { return LoadAll<T>(path).FirstOrDefault(); }
        public static Object[] LoadAll(string path) { return assets.TryGetValue(path, out Object[] a) ? a : new Object[0]; }
        public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path).OfType<T>().ToArray(); }
        public static void UnloadUnusedAssets() { }
    }
}
