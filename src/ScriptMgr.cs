/*
 * Registry of C# effect scripts: Init must run before any InvokeScript, filling a table keyed by
 * the number in each public static method name of Scripts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Reflection;

public class ScriptMgr
{
    private Dictionary<int, ScriptFormula> allCSharpScripts;

    public static ScriptMgr Instance = new ScriptMgr();

    public void Init()
    {
        this.allCSharpScripts = new Dictionary<int, ScriptFormula>();
        LoadAllCSharpScripts();
    }

    void LoadAllCSharpScripts()
    {
        foreach (MethodInfo method in typeof(Scripts).GetMethods(BindingFlags.Public | BindingFlags.Static))
        {
            // Every public static method must be named Script_ plus digits; any other name makes
            // int.Parse throw during Init.
            string name = method.Name.Replace("Script_", "");
            int id = int.Parse(name);
            this.allCSharpScripts[id] = new ScriptFormula(method);
        }
    }

    public bool InvokeScript(int scriptNo, params object[] paras)
    {
        return this.InvokeScript<bool>(scriptNo, paras);
    }

    public T InvokeScript<T>(int scriptNo, params object[] paras)
    {
        // Zero, negative or unregistered numbers return default(T), which is false for the bool
        // overload.
        if (scriptNo <= 0)
            return default(T);

        ScriptFormula script;
        if (this.allCSharpScripts.TryGetValue(scriptNo, out script))
        {
            return script.Invoke<T>(paras);
        }

        return default(T);
    }
}
