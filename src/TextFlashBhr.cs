/*
 * Makes a Text blink by moving its alpha linearly from 1 to 0 and back, each half taking flashTime
 * seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextFlashBhr : MonoBehaviour
{
    Text txt;
    public float flashTime = 1;
    float curTime;
    bool fade = true;

    void Awake()
    {
        txt = GetComponent<Text>();
        curTime = flashTime;
    }

    private void OnDisable()
    {
        // Disabling restores full opacity and the timer, but fade keeps its last direction.
        curTime = flashTime;
        txt.color = new Color(txt.color.r, txt.color.g, txt.color.b, 1);
    }

    // Update is called once per frame
    void Update()
    {
        if (null != txt)
        {
            if(fade)
            {
                curTime -= Time.deltaTime;
                if (curTime <= 0)
                {
                    curTime = 0;
                    fade = false;
                }
            }
            else
            {
                curTime += Time.deltaTime;
                if (curTime >= flashTime)
                {
                    curTime = flashTime;
                    fade = true;
                }
            }
            // Alpha is curTime / flashTime. With flashTime 1, half a second into a fade the alpha
            // is 0.5.
            txt.color = new Color(txt.color.r, txt.color.g, txt.color.b, curTime / flashTime);
        }
    }
}
