/*
 * A static registry that maps each message number to one executor and to a list of hooks.
 * ProcessCommand runs the executor, logging a missing one or its exception, and then runs the
 * hooks either way. GameSession also calls CallHook with a request ID after a successful reply, so
 * hooks fire for both pushes and responses.
 */
using System;
using System.Collections.Generic;

using Swift.Lib;

public class MessageDispatcher {

    public delegate void MessageExecutor(UInt16 msgNo, Swift.Lib.Dbase args);
    public delegate void MessageHook(UInt16 msgNo);

    public static Dictionary<UInt16, List<MessageHook>> hooks = new Dictionary<ushort, List<MessageHook>>();
    public static Dictionary<UInt16, MessageExecutor> executors = new Dictionary<ushort, MessageExecutor>();

    public static void CallHook(UInt16 msgNo)
    {
        List<MessageHook> list = null;
        if (hooks.TryGetValue (msgNo, out list)) {
            // Iterating a copy lets a hook register or unregister hooks during the call; a failing
            // hook is logged and the rest still run.
            MessageHook[] snapshot = list.ToArray ();
            for( int i = 0; i < snapshot.Length; ++i ) {
                try {
                    snapshot [i] (msgNo);
                } catch (Exception e) {
                    Swift.LogManager.Instance.Exception (e);
                }
            }
        }
    }

    public static void ProcessCommand(UInt16 msgNo, Dbase args) {
        try {
            MessageExecutor executor = null;
            if ( executors.TryGetValue (msgNo, out executor) ) {
                executor (msgNo, args);
            } else {
                Swift.LogManager.Instance.Error ("have no register msg:" + msgNo);
            }
        }catch( Exception e ){
            Swift.LogManager.Instance.Exception (e);
        }
        CallHook (msgNo);
    }

    public static void RegisterCallback(UInt16 msgNo, MessageExecutor executor) {
        // Indexer assignment replaces an earlier executor for msgNo instead of throwing as Add
        // would.
        executors[msgNo] = executor;
    }

    public static void RegisterHook(UInt16 msgNo, MessageHook hook) {
        List<MessageHook> list = null;
        if (!hooks.TryGetValue (msgNo, out list)) {
            list = hooks [msgNo] = new List<MessageHook>();
        }

        // Duplicates are ignored, so a hook runs once per call however often it is registered.
        if (!list.Contains (hook)) {
            list.Add (hook);
        }
    }

    public static void UnregisterCallback(UInt16 msgNo, MessageExecutor executor) {
        // Removes the entry for msgNo whatever executor is passed.
        executors.Remove(msgNo);
    }

    public static void UnregisterHook(UInt16 msgNo, MessageHook hook) {
        List<MessageHook> list = null;
        if (!hooks.TryGetValue (msgNo, out list)) {
            return;
        }

        if (list.Contains (hook)) {
            list.Remove (hook);
            //删除最后一个 释放msgNo 哈希空间
            if (list.Count == 0) {
                hooks.Remove (msgNo);
            }
        }
    }
}
