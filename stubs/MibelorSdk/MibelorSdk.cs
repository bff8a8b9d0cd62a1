// Stands in for the Mibelor sign-in SDK's Unity plug-in: the members the game calls. Login answers
// at once with a user id taken from the MIBELOR_USER_ID environment variable, else the PlayerPrefs
// key "MibelorUserId", else the device id; the report calls record nothing.
using System;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// The SDK singleton; its answers are JSON text, as the plug-in's are.
/// </summary>
public class MibelorSdk
{
    public static readonly MibelorSdk Instance = new MibelorSdk();

    private MibelorSdk()
    {
    }

    public void Init()
    {
    }

    /// <summary>
    /// Calls back with {status:"1", userId, token}; the token is new at each login.
    /// </summary>
    public void Login(Action<string> callback)
    {
        string userId = Environment.GetEnvironmentVariable("MIBELOR_USER_ID");
        if (string.IsNullOrEmpty(userId))
            userId = PlayerPrefs.GetString("MibelorUserId", SystemInfo.deviceUniqueIdentifier);
        callback(ToJson(new Dictionary<string, string> {
            { "status", "1" }, { "userId", userId }, { "token", Guid.NewGuid().ToString("N") } }));
    }

    /// <summary>
    /// Type "1" is the device's description; the stand-in knows no other.
    /// </summary>
    public string GetDeviceInfo(string type)
    {
        if (type != "1")
            return "{}";
        return ToJson(new Dictionary<string, string> {
            { "uid", SystemInfo.deviceUniqueIdentifier }, { "os_version", SystemInfo.operatingSystem },
            { "packageName", Application.identifier } });
    }

    /// <summary>
    /// No channel stands behind the stand-in, so every property is empty.
    /// </summary>
    public string GetProperties(PropEnum prop)
    {
        return "";
    }

    public void Start(string name, string json, string extra)
    {
    }

    public void EventReport(string channel, string eventName, string json)
    {
    }

    public void AccountCenter()
    {
    }

    private static string ToJson(Dictionary<string, string> fields)
    {
        return JsonSerializer.Serialize(fields);
    }
}
