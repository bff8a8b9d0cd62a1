/*
 * Shows one consumable item entry. Awake finds the icon, frame and text controls by name through
 * the UICtrlPair on the same object and adds a click listener to the icon. SetData must then be
 * called to store the Stuff and the callback and to fill the controls from the item's config info.
 * A click on the icon passes the stored Stuff back to that callback.
 */
using UnityEngine;
using DraroTia;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System;

namespace Ixvera
{  
    namespace Gs
    {    
        public class DrugItemDlg : MonoBehaviour
        {           
            private Image imgIcon;
            private Image imgFrame;
            private Text txtNum;
            private Text txtEffect;
            private Text txtRank;
            private Stuff item;
            private Action<Stuff> OnClickEvent;

            void Awake()
            {
                UICtrlPair uiPair = GetComponent<UICtrlPair>();
                this.imgIcon = uiPair.GetCtrlComponent<Image>("imgIcon");
                this.imgFrame = uiPair.GetCtrlComponent<Image>("imgFrame");
                this.txtNum = uiPair.GetCtrlComponent<Text>("txtNum");
                this.txtEffect = uiPair.GetCtrlComponent<Text>("txtEffect");
                this.txtRank = uiPair.GetCtrlComponent<Text>("txtRank");
                // The listener is added only once, here. Later SetData calls replace the stored
                // item and callback, so handlers do not pile up.
                EventTriggerListener.Get(this.imgIcon.gameObject).onPointerClick.AddListener(OnIconClick);
            }

            void Start()
            {
            }

            void Update()
            {
            }

            public void SetData(Stuff st, Action<Stuff> ClickEvent)
            {
                item = st;
                this.OnClickEvent = ClickEvent;
                imgIcon.sprite = IconMgr.GetItem(st.stInfo.icon.ToString());
                imgFrame.sprite = IconMgr.GetComFrame(st.stInfo.rank.ToString());
                txtNum.text = st.Count.ToString();
                txtEffect.text = st.stInfo.desc;
                // The localized format comes from LanguageMgr, with a built-in fallback. Its {0}
                // receives level_id.
                txtRank.text = string.Format(LanguageMgr.Instance.GetText("DRUGITEMDLG_48", "{0}阶"), st.stInfo.level_id);
            }

            private void OnIconClick(PointerEventData data)
            {
                // If SetData has not run yet, or the callback passed in was null, the click does
                // nothing.
                OnClickEvent?.Invoke(item);
            }

        }
    }
}
