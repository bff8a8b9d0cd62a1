/*
 * Declares an empty MonoBehaviour component that adds no fields or behavior.
 */
using Game.Config;
using DraroTia.Business;
using DraroTia;
using Swift;
using UnityEngine;
using UnityEngine.Networking;

public class HotFixMgr : MonoBehaviour
{
}
