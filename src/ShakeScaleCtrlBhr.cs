/*
 * Pulses the object's X and Y scale between 0.9 and 1.1, moving one way over shakeTime seconds and
 * then back; Z scale is set to 0.
 */
using UnityEngine;

public class ShakeScaleCtrlBhr : MonoBehaviour
{
	public float shakeTime = 1f;
	private bool fade = true;
	private Transform trans;
	private float curTime;


    private void Awake()
	{
		trans = GetComponent<Transform>();
		curTime = shakeTime;
	}

	private void OnDisable()
	{
		curTime = shakeTime;
		trans.localScale = Vector3.one;
	}

	private void Update()
	{
		if(null != trans)
		{
			if(fade)
			{
				curTime -= Time.deltaTime;
				if(curTime <= 0)
				{
					curTime = 0;
					fade = false;
				}
			}
			else
			{
				curTime += Time.deltaTime;
				if(curTime >= shakeTime)
				{
					curTime = shakeTime;
					fade = true;
				}
			}

			// Example with shakeTime 1: curTime 0.5 gives 0.5*0.2+0.9 = 1.0.
			float scale = curTime/shakeTime * 0.2f + 0.9f;
			trans.localScale = new Vector3(scale,scale,0);
		}
	}
}
