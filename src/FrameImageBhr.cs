/*
 * Plays a list of sprites on one Image at a fixed rate, driven from Update. Awake copies
 * rawSprites and derives the frame duration, and OnEnable can start playback. UpdateFrame advances
 * one sprite each time enough scaled or unscaled time has built up. Without looping, playback ends
 * by hiding the image and calling the callback given to Play.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 通用序列帧动画组件
/// </summary>
public class FrameImageBhr : MonoBehaviour
{
    public Image img;
    public Sprite[] rawSprites;

    public int frame_Second = 30;
    /// <summary>//每秒钟帧数   包含两种情况  动态  静态    静态的情况下  每帧播放的时间为   1/frame_Second</summary>
    public bool loop = true;
    /// <summary>序列帧动画是否循环播放</summary>
    public bool playAwake = true;
    /// <summary>是否默认播放</summary>
    public bool useUnScaleTime;
    /// <summary>是否使用不受Timescale影响的时间</summary>

    private bool isInPlay;
    /// <summary>是否是播放状态</summary>
    public bool IsInPlay { get { return isInPlay; } }

    private List<Sprite> sprites = new List<Sprite>();
    /// <summary>帧图片资源</summary>

    private float frameDuration;
    /// <summary>单帧图片的持续时间</summary>
    private float deltaTime;
    private int spriteIndex;
    /// <summary>当前帧图片的序号</summary>


    private System.Action playComplete;
    /// <summary>播放完毕的通知</summary>



    // Use this for initialization
    void Awake()
    {
        if (rawSprites != null)
        {
            for (int i = 0; i < rawSprites.Length; i++)
            {
                sprites.Add(rawSprites[i]);
            }            
        }

        if (frame_Second <= 0) frame_Second = 30;
        // A rate of 30 gives about 0.033 seconds per frame; zero or negative rates fall back to 30
        // first.
        frameDuration = 1f / frame_Second;
        deltaTime = 0f;
        spriteIndex = 0; //默认值
    }

    private void OnEnable()
    {
        // Autoplay keeps whatever completion callback an earlier Play call left.
        if (playAwake) _Play();
    }

    // Update is called once per frame
    void Update()
    {
        UpdateFrame();
    }


    private void UpdateFrame()
    {
        if (isInPlay == false) return;

        if (useUnScaleTime) deltaTime += Time.unscaledDeltaTime;
        else deltaTime += Time.deltaTime;

        if (deltaTime < frameDuration) return;

        if (loop == false && spriteIndex >= sprites.Count)
        {
            Stop();

            if (playComplete != null)
                playComplete();
            return;
        }

        if (sprites != null && sprites.Count > 0)
        {
            var spr = sprites[spriteIndex];
            if (null != img )
            {
                img.sprite = spr;
            }
            
        }
        

        spriteIndex += 1;
        if (spriteIndex >= sprites.Count)
        {
            // Without looping, the last frame is shown for one frame duration, then followed by
            // Stop, which hides the image, and then the completion callback.
            if (loop == true) spriteIndex = 0;
        }

        // Time beyond the frame duration is dropped, so at most one frame advances per Update.
        deltaTime = 0f;
    }

    private void _Play()
    {
        if (img.enabled == false)
        {
            img.enabled = true;
        }
        // sprites must hold at least one entry and img must be set. Because spriteIndex starts at
        // 0, the first tick shows sprites[0] again, so it stays on screen for two frame durations.
        img.sprite = sprites[0];
        isInPlay = true;
        spriteIndex = 0;
        deltaTime = 0f;        
    }

    public void Play(System.Action complete = null)
    {
        _Play();
        playComplete = complete;

    }

    public void Stop()
    {
        img.enabled = false;
        isInPlay = false;
        spriteIndex = 0;
        deltaTime = 0f;
    }

    public void Pause()
    {
        // The index and the elapsed time are kept, so Resume continues from the same frame.
        isInPlay = false;
    }

    public void Resume()
    {
        isInPlay = true;
    }
}
