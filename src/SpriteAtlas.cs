using System;
using UnityEngine;

/// <summary>
/// A set of named sprites set in the inspector; icons are fetched from it by name.
/// </summary>
public class SpriteAtlas : MonoBehaviour
{
    [Serializable]
    public class SpritePair
    {
        public string name;
        public Sprite sprite;
    }

    public SpritePair[] sprites = new SpritePair[0];

    public SpritePair[] GetSprites()
    {
        return sprites;
    }

    /// <summary>
    /// The sprite of that name, or null.
    /// </summary>
    public Sprite GetSprite(string name)
    {
        foreach (SpritePair pair in sprites)
        {
            if (pair.name == name)
            {
                return pair.sprite;
            }
        }
        return null;
    }
}
