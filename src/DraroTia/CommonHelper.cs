/*
 * Returns a new random GUID string, made fresh on each call, for use as a unique identifier.
 */
using System;
using System.IO;
using Game.Config;
using UnityEngine;
using UnityEngine.UI;
using Swift;
using Game;

namespace DraroTia
{
    public static class CommonHelper
    {
        public static string GetUniqueID()
        {
            return Guid.NewGuid().ToString();
        }
    }
}
