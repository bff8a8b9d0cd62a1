/*
 * Loads a JSON config by name from the streaming assets folder and deserializes it to T. For
 * example, name "item" reads Configs/item.txt under Application.streamingAssetsPath.
 */
using UnityEngine.Networking;

namespace CybeLia
{
    using UnityEngine;

    public class JsonLoader
    {
        private const string CFG_DIR = "Configs";
        private const string CFG_SUFFIX = ".txt";

        public static T ReadFromJson<T>(string name)
        {
            return JsonText.Deserialize<T>(ReadAllText(GetJsonPath(name)));
        }

        private static string GetJsonPath(string name)
        {
            return string.Format("{0}/{1}{2}", "Configs", name, ".txt");
        }

        private static string ReadAllText(string path)
        {
            string url = Application.streamingAssetsPath + "/" + path;
            var www = new WWW(url);
            // Spins until the WWW request finishes, blocking the calling thread for the whole
            // read.
            while (!www.isDone)
            {
                
            }

            return www.text;
        }
    }
}
