/*
 * A global publish and subscribe hub: listeners are kept in a list per event id string, and
 * Execute calls them in order with an optional Dbase payload.
 */
using Newtonsoft.Json;
using Swift;
using Swift.Lib;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;




public class EventSystemManager
{
    public static EventSystemManager Instance = new EventSystemManager();

    public delegate void EventListener(Dbase db);

    private Dictionary<string, List<EventListener>> listeners = new Dictionary<string, List<EventListener>>();

    public void Init()
    {
        listeners.Clear();
    }

    /// <summary>
    /// 添加监听 
    /// </summary>
    public void AddListener(string eventId, EventListener action)
    {
        List<EventListener> eventLst = null;
        if (listeners.TryGetValue(eventId, out eventLst))
        {
            //去重 监听
            eventLst.Remove(action);
            // Removing first keeps one entry per delegate and moves a re-added delegate to the end
            // of the call order.
            eventLst.Add(action);
        }
        else
        {
            eventLst = new List<EventListener>();
            eventLst.Add(action);
            listeners[eventId] = eventLst;
        }
    }

    
    /// <summary>
    /// 移除监听
    /// </summary>
    public void RemoveListener(string eventId, EventListener action)
    {
        List<EventListener> eventLst = null;
        if (listeners.TryGetValue(eventId, out eventLst))
        {
            eventLst.Remove(action);
            if (eventLst.Count == 0)
            {
                // Empty lists are dropped, so the id no longer appears in the dictionary.
                listeners.Remove(eventId);
            }
        }

    }

    public void Execute(string eventId, Dbase db = null)
    {
        List<EventListener> callers;
        if (listeners.TryGetValue(eventId, out callers))
        {

            for (int i = 0; i < callers.Count; i++)
            {
                var caller = callers[i];
                caller?.Invoke(db);
                // If the running listener removed itself or an earlier listener, the list shifted
                // left, so the index steps back. E.g. with [A, B, C], A removing itself leaves B
                // at index 0; i goes to -1, then back to 0, and B is called.
                if (i < callers.Count && callers[i] != caller)
                {
                    i--;
                }
            }


        }
    }





}
