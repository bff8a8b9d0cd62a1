/*
 * Pulses the object's X and Y scale between 0.99 and 1.0, moving one way over shakeTime seconds
 * and then back; Z scale is set to 0.
 */
using UnityEngine;

public class ShakeScaleCtrlBhrEX : MonoBehaviour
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

			// Example with shakeTime 1: curTime 0.5 gives 0.5*0.01+0.99 = 0.995.
			float scale = curTime/shakeTime * 0.01f + 0.99f;
			trans.localScale = new Vector3(scale,scale,0);
		}
	}
}
