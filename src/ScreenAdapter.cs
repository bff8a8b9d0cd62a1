/*
 * Sets the CanvasScaler match once in Awake, so later resolution changes are not picked up.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 屏幕分辨率自适应
/// 这个类的主要作用是为了实现分辨率的自适应
/// 
/// 根据实际屏幕宽高比选择最合适的wh控制方式
/// 标准的设计分辨率是750 * 1334 16:9
/// 如果屏幕的宽高比小于 16:9 就以750为基准
/// 大于则以1334为基准
/// </summary>
public class ScreenAdapter : MonoBehaviour
{
    private const int Width = 750;
    private const int Height = 1334;
    private const float Ratio = 1.7786666f;
	
	private void Awake()
	{
	    var _result = GetComponent<CanvasScaler>();
        if (null != _result)
	    {
            float _ratio = Screen.height * 1.0f / Screen.width;
            // 1334/750 = 1.7787. A 1080x2340 screen (2.17) matches width (0), and a 1536x2048 one
            // (1.33) matches height (1).
            _result.matchWidthOrHeight = _ratio >= Ratio ? 0 : 1;
	    }
	}

}
