/*
 * Adds a serialized Texture2D array to SpriteAtlas, with a property to read and set it.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;
using Object = System.Object;

public class MultiSpriteAtlas : SpriteAtlas
{
    [SerializeField]
    private Texture2D[] textures;

    public Texture2D[] Textures
    {
        get { return textures; }
        set { textures = value; }
    }
}
