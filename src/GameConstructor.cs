using UnityEngine;

namespace CyneVik.GameConstructor
{
    /// <summary>
    /// Settings that ship with the game: the ten world backgrounds and the social pages that the
    /// congratulations panel links to.
    /// </summary>
    public class GameConstructor : SingletonPrefab<GameConstructor>
    {
        public Sprite[] backgrounds;
        public string urlTwitter = "https://twitter.com/";
        public string urlVk = "https://vk.com/";
        public string urlFacebook = "https://www.facebook.com/";

        void Awake()
        {
            // The art is not here: blank placeholders stand in for the backgrounds.
            backgrounds = new Sprite[10];
            for (int i = 0; i < backgrounds.Length; i++)
            {
                backgrounds[i] = new Sprite { name = "Background " + i };
            }
        }
    }
}
