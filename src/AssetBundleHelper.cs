/*
 * Loads the mod's embedded asset bundle and keeps two HDRP render pipeline assets from it in
 * static fields. LoadAssetBundle is a coroutine: it gets the bytes from ExtractResources, waits
 * for the asynchronous load, reads both assets, then sets Initialized.
 */
using System.Collections;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.Rendering.HighDefinition;

namespace XLMod
{
    public static class AssetBundleHelper
    {
        public static HDRenderPipelineAsset DefaultHDRenderPipelineAsset;
        public static HDRenderPipelineAsset CustomHDRenderPipelineAsset;

        public static HDRenderPipelineAsset CustomHDRenderPipelineAssetWithAoAndMetal;
        /// <summary>
        /// Becomes true only after both assets have been read from a loaded bundle, and stays false
        /// if the bundle did not load.
        /// </summary>
        public static bool Initialized = false;

        public static IEnumerator LoadAssetBundle()
        {
            var assetBundleCreateRequest = AssetBundle.LoadFromMemoryAsync(ExtractResources("XLMod.Resources.xlmodassets"));
            yield return assetBundleCreateRequest;

            AssetBundle assetBundle = assetBundleCreateRequest?.assetBundle;

            if (assetBundle == null)
                yield break;

            CustomHDRenderPipelineAsset = (HDRenderPipelineAsset)assetBundle.LoadAsset("Assets/XLModRenderPipelineAssetWithDecals.asset");
            CustomHDRenderPipelineAssetWithAoAndMetal = (HDRenderPipelineAsset)assetBundle.LoadAsset("Assets/XLModRenderPipelineAssetWithDecalsAoAndMetal.asset");

            Initialized = true;
            // Unload(false) frees the bundle itself, while the assets already loaded from it stay
            // usable.
            assetBundle.Unload(false);
        }

        /// <summary>
        /// Returns null when no embedded resource has that name; otherwise the stream length sizes
        /// the buffer.
        /// </summary>
        public static byte[] ExtractResources(string filename)
        {
            using (Stream manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(filename))
            {
                if (manifestResourceStream == null)
                    return null;

                byte[] data = new byte[manifestResourceStream.Length];
                manifestResourceStream.Read(data, 0, data.Length);

                return data;
            }
        }
    }
}
