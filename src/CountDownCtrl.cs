/*
 * Polls a deadline once per interval in Update. SetData arms the timer, and each tick passes the
 * remaining time, divided by 1000, to onTimeLeft. Reaching the deadline disarms the timer and
 * fires onTimeArrival once, while Stop disarms it with no callback.
 */
using System;
using Swift;
using UnityEngine;

public class CountDownCtrl : MonoBehaviour
{
    private long nextTime;
    private float timer;
    private bool isInTimer;

    //时间间隔
    private int interval = 1;

    private Action<long> onTimeLeft;
    private Action onTimeArrival;

    public void SetData(long nextTime, Action<long> onTimeLeft, Action onTimeArrival)
    {
        this.nextTime = nextTime;
        this.onTimeLeft = onTimeLeft;
        this.onTimeArrival = onTimeArrival;

        CreateTimer();
    }

    public void Stop()
    {
        DeleteTimer();
    }

    //创建定时器
    private void CreateTimer()
    {
        if (nextTime <= 0 || interval <= 0) return;
        // Starting at the full interval makes the first Update report at once rather than one
        // interval later; a non-positive deadline leaves the timer off.
        timer = interval;
        isInTimer = true;
    }

    //删除定时器
    private void DeleteTimer()
    {
        timer = 0f;
        isInTimer = false;
    }

    public void Update()
    {
        if (!isInTimer) return;

        timer += Time.deltaTime;
        if (timer < interval) return;

        // Subtracting rather than zeroing carries leftover time into the next tick.
        timer -= interval;

        //计算剩余时间
        long leftTime = nextTime - TimeUtil.GetTime();
        if (leftTime > 0)
        {
            // Integer division means 4500 left is reported as 4.
            onTimeLeft?.Invoke(leftTime / 1000);
        }
        else
        {
            DeleteTimer();
            onTimeArrival?.Invoke();
        }
    }
}
