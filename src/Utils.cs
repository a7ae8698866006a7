using System.IO;
using UnityEngine;

namespace MyCustomCode
{
    /// <summary>
    /// The in-house ads' files in the data folder: the ads list and one icon per list index.
    /// </summary>
    public static class Utils
    {
        public static string GetSettingsFilePath()
        {
            return Path.Combine(Application.persistentDataPath, "InhouseAds.json");
        }

        public static bool ConfigFileExists()
        {
            return File.Exists(GetSettingsFilePath());
        }

        public static string GetImagePath(int index)
        {
            return Path.Combine(Application.persistentDataPath, "InhouseAd" + index + ".png");
        }

        // Null when the icon is missing or is not an image.
        public static Sprite GetSprite(int index)
        {
            if (!File.Exists(GetImagePath(index)))
                return null;

            Texture2D texture = new Texture2D(2, 2);
            if (!texture.LoadImage(File.ReadAllBytes(GetImagePath(index))))
                return null;

            return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        }
    }
}
