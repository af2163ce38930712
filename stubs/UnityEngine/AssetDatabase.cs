// Stand-in for Unity's UnityEditor.AssetDatabase (Unity itself cannot be had here): an asset is
// saved as the JSON of its serialized fields.
using System.IO;

namespace UnityEditor
{
    public static class AssetDatabase
    {
        // path is relative to the working directory (the Unity project's root); the asset takes
        // the file's name, as in Unity.
        public static void CreateAsset(UnityEngine.Object asset, string path)
        {
            string dir = Path.GetDirectoryName(path);
            if (dir != "")
                Directory.CreateDirectory(dir);
            asset.name = Path.GetFileNameWithoutExtension(path);
            File.WriteAllText(path, UnityEngine.JsonUtility.ToJson(asset));
        }
    }
}
