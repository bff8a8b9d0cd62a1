using UnityEngine;

/// <summary>
/// PLACEHOLDER so the build compiles: the screen is missing from src and is being written from its callers.
/// </summary>
public class TowerDlg : MonoBehaviour
{
    public void SetData(int cid)
    {
    }
}
