using System;
using System.IO;
using FensaLia.Data;
using Server;

namespace Desktop
{
    /// <summary>
    /// The game data and sheets the start ships with: on a first start, when the asset cache is
    /// empty, it is filled from them, as Api.UpdateAssetsAsync fills it from the web API. They are
    /// the placeholder data that the web API stand-in serves (stubs/Server/Assets), so the main
    /// menu opens even when no server can be reached.
    /// </summary>
    public static class BundledAssets
    {
        public static void InstallIfMissing()
        {
            FileVersions.SetVersionsPath();
            FileVersions.LoadFileDescriptions();
            if (FileVersions.LoadAssetsVersion(out _) != -1)
                return;

            var store = AssetStore.Load(Path.Combine(AppContext.BaseDirectory, "Assets"));
            FileVersions.UpdateFile("AssetsVersion", store.AssetsId, false, BitConverter.GetBytes(store.AssetsId));
            foreach (var asset in store.Assets.Values)
                FileVersions.UpdateFile(asset.Name, asset.Version, asset.IsXml, asset.File);
            FileVersions.SaveFileDescriptions();
        }
    }
}
