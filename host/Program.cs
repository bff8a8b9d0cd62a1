using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The engine's part: makes the first scene's objects, prints the log, runs a number of frames
/// (the first argument, 100 by default), logs in when given a login server's address (the second
/// argument, ip:port), prints what was loaded, then quits.
/// </summary>
static class Program
{
    static void Main(string[] args)
    {
        int frames = args.Length > 0 ? int.Parse(args[0]) : 100;
        Application.logMessageReceived += (text, stack, type) =>
            Console.WriteLine(type == LogType.Log ? text : type + ": " + text + (type == LogType.Exception ? "\n" + stack : ""));

        // The first scene, in its order: boot, network, the UI canvases, the login screen.
        SceneObject(typeof(StartUp));
        SceneObject(typeof(NetworkBehaviour));
        SceneObject(typeof(NetMessageHandler));
        SceneObject(typeof(UICanvasGroup));
        SceneObject(typeof(DlgLogin));

        for (int i = 0; i < frames; i++)
            Engine.Frame();

        // Given a server's address (second argument, ip:port), log in as a player would.
        if (args.Length > 1)
            LogIn(args[1]);

        foreach (MethodInfo get in typeof(Game.Config.ConfigMgr).GetMethods())
        {
            if (get.Name.StartsWith("Get") && get.Name.EndsWith("Infos") && Game.Config.ConfigMgr.Instance != null)
            {
                var table = (ICollection)get.Invoke(Game.Config.ConfigMgr.Instance, null);
                Console.WriteLine("{0}: {1}", get.Name.Substring(3), table == null ? "not loaded" : table.Count + " rows");
            }
        }
        Console.WriteLine("{0} frames run, login server {1}", Time.frameCount, GlobalConst.LoginIp);
        Engine.Quit();
    }

    /// <summary>
    /// Clicks the login button (giving it its label) and runs frames in real time until the
    /// session with the game server is made, 10 s at most.
    /// </summary>
    static void LogIn(string address)
    {
        string[] parts = address.Split(':');
        GlobalConst.LoginIp = parts[0];
        Global.LoginPort = int.Parse(parts[1]);
        DlgLogin login = UnityEngine.Object.FindObjectOfType<DlgLogin>();
        new GameObject("Text").AddComponent<UnityEngine.UI.Text>().transform.SetParent(login.btnLogin.transform, false);
        login.btnLogin.onClick.Invoke();
        var watch = System.Diagnostics.Stopwatch.StartNew();
        while (GameSession.Instance == null && watch.Elapsed.TotalSeconds < 10)
        {
            Engine.Frame();
            System.Threading.Thread.Sleep(10);
        }
        Console.WriteLine(GameSession.Instance == null ? "login failed"
            : "logged in: player " + PlayerMgr.Instance.Player.Profile.Name + ", GameSession made");
    }

    /// <summary>
    /// A scene object carrying one component, with a blank child object for each widget, canvas
    /// or object its inspector fields hold; it wakes once they are set, as a loaded scene does.
    /// </summary>
    static void SceneObject(Type type)
    {
        var go = new GameObject(type.Name);
        go.SetActive(false);
        Component component = go.AddComponent(type);
        foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            // Widgets and canvases only: a field holding one of the game's own screens stays empty.
            if (field.FieldType != typeof(GameObject) && !(typeof(Component).IsAssignableFrom(field.FieldType) && field.FieldType.Assembly == typeof(Component).Assembly))
                continue;
            var child = new GameObject(field.Name);
            child.transform.SetParent(go.transform, false);
            field.SetValue(component, field.FieldType == typeof(GameObject) ? (object)child : child.AddComponent(field.FieldType));
        }
        go.SetActive(true);
    }
}
