/*
 * Closes the camp switch dialog by deactivating its own object when the back button is pressed.
 */
using UnityEngine;
using UnityEngine.UI;

public class LotterySwitchDlg : MonoBehaviour
{
    private void Awake()
    {
        UICtrlPair ui = GetComponent<UICtrlPair>();
        ui.GetCtrlComponent<Button>("BackBtn").onClick.AddListener(OnBackBtn);
    }

    void OnBackBtn()
    {
        gameObject.SetActive(false);
    }
}
