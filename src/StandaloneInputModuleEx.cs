using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Input module with switches (set through StandaloneInputManager): a touch on a registered object,
/// or one inside it, passes by that object's switch; any other touch passes by CommonSwitch.
/// </summary>
public class StandaloneInputModuleEx : StandaloneInputModule
{
    public bool CommonSwitch = true;
    public List<GameObject> SpecialSwitchLst = new List<GameObject>();
    public Dictionary<GameObject, bool> SpecialSwitchDic = new Dictionary<GameObject, bool>();

    protected override void ProcessTouchPress(PointerEventData pointerEvent, bool pressed, bool released)
    {
        GameObject target = pointerEvent.pointerCurrentRaycast.gameObject;
        for (Transform t = target == null ? null : target.transform; t != null; t = t.parent)
        {
            bool sw;
            if (SpecialSwitchDic.TryGetValue(t.gameObject, out sw))
            {
                if (sw)
                {
                    base.ProcessTouchPress(pointerEvent, pressed, released);
                }
                return;
            }
        }
        if (CommonSwitch)
        {
            base.ProcessTouchPress(pointerEvent, pressed, released);
        }
    }
}
