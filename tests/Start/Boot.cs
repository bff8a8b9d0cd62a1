using System;
using System.IO;
using UnityEngine;

namespace Tests.Start
{
    /// <summary>
    /// Starts the game as its first scene does, in a temp persistentDataPath, and undoes it.
    /// </summary>
    sealed class Boot : IDisposable
    {
        readonly string savedPath = Application.persistentDataPath;
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "start-" + Guid.NewGuid().ToString("N"));
        public StartUp StartUp;

        /// <summary>With scene, a GameObject carrying StartUp is made (its Awake boots); else only the package and the tables are loaded.</summary>
        public Boot(bool scene)
        {
            Application.persistentDataPath = Directory.CreateDirectory(Dir).FullName;
            if (scene)
            {
                StartUp = new GameObject("StartUp").AddComponent<StartUp>();
                return;
            }
            Tests.Shared.Client.LoadTables();
        }

        public void Dispose()
        {
            Application.logMessageReceived -= LogHelper.LogFromUnity;
            Engine.Reset();
            Application.persistentDataPath = savedPath;
            Directory.Delete(Dir, true);
        }
    }
}
