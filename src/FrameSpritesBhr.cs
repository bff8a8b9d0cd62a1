/*
 * Plays a frame-by-frame animation on a SpriteRenderer. Awake gathers the frames from spriteAltas,
 * or from rawSprites when no atlas is set, and works out the seconds per frame. Update adds scaled
 * or unscaled time and moves forward one frame each time a full frame's duration has built up.
 * Play, Stop, Pause and Resume share isInPlay, spriteIndex and deltaTime. A non-looping run stops
 * after its last frame and then calls the callback passed to Play.
 */
using System.Collections.Generic;
using Swift;
using UnityEngine;

public class FrameSpritesBhr : MonoBehaviour
{
    public SpriteRenderer spriteRender;
    /// <summary>
    /// Frames per second. Awake replaces a value of zero or less with 30.
    /// </summary>
    public int frame_Second = 30;
    public bool loop = true;
    public bool playAwake = true;

    private List<Sprite> sprites = new List<Sprite>();
    public SpriteAtlas spriteAltas;
    public Sprite[] rawSprites;
    public bool useUnScaleTime;

    public TextAsset cartoonConfig;
    private bool isInPlay = false;
    /// <summary>
    /// Seconds per frame, set to 1 / frame_Second. For example, 30 gives about 0.0333.
    /// </summary>
    private float frameDuration;
    /// <summary>
    /// Time built up since the last frame change. Any extra time is carried over, not thrown away.
    /// </summary>
    private float deltaTime;
    private int spriteIndex;
    private Dictionary<string, CartoonInfo> cartoons;

    private System.Action playComplete;

    public bool IsInPlay
    {
        get
        {
            return isInPlay;
        }
    }

    void Awake()
    {
        // The atlas wins. rawSprites is read only when spriteAltas is null.
        if (null != spriteAltas)
        {
            SpriteAtlas.SpritePair[] _sprites = spriteAltas.GetSprites();
            for (int i =0; i < _sprites.Length; i++)
            {
                sprites.Add(_sprites[i].sprite);
            }
        }
        else if (rawSprites != null)
        {
            for (int i =0; i < rawSprites.Length; i++)
            {
                sprites.Add(rawSprites[i]);
            }
        }
        
        if (frame_Second <= 0)
        {
            frame_Second = 30;
        }
        // The check above keeps this from dividing by zero or giving a negative duration.
        frameDuration = 1f / frame_Second;
        deltaTime = 0;
        spriteIndex = 0;

        ReadCartoon();
    }

    void OnEnable()
    {
        // Awake runs before the first OnEnable, so sprites is already filled here.
        if (playAwake)
        {
            _Play();
        }
    }

    void Update()
    {
        UpdateFrame();
    }

    private void ReadCartoon()
    {
        if (null == cartoonConfig)
            return;
        
        cartoons = SerializeUtil.Deserialize<Dictionary<string,CartoonInfo>>(cartoonConfig.text);
    }

    private void UpdateFrame()
    {
        if (!isInPlay)
            return;

        if (useUnScaleTime)
        {
            deltaTime += Time.unscaledDeltaTime;
        }
        else
        {
            deltaTime += Time.deltaTime;
        }
        
        if (deltaTime < frameDuration)
            return;

        if (sprites != null && sprites.Count > 0)
        {
            // spriteIndex stays below Count because it is wrapped or reset below.
            Sprite sprite = sprites[spriteIndex];
            if (null != spriteRender)
            {
                spriteRender.sprite = sprite;
                
                if (cartoons != null)
                {
                    CartoonInfo curInfo = null;
                    cartoons.TryGetValue(sprite.name, out curInfo);
                }
            }
        }

        spriteIndex++;
        if (spriteIndex >= sprites.Count)
        {
            if (loop)
            {
                spriteIndex = 0;
            }
            else
            {
                // Stop runs before the callback, so the callback can call Play again without
                // having its state overwritten.
                Stop();
                if(playComplete != null)
                {
                    playComplete.Invoke();
                }
            }
        }
        // Only one frame moves per Update, and the rest is kept. For example, 0.05 - 0.0333
        // carries 0.0167 over, so a slow frame rate catches up over later updates.
        deltaTime -= frameDuration;
    }

    private void _Play()
    {
        if(!spriteRender.enabled)
        {
            spriteRender.enabled = true;
        }

        // Needs at least one sprite, or indexing throws.
        spriteRender.sprite = sprites[0];
        isInPlay = true;
        
        spriteIndex = 0;
        deltaTime = 0;
    }

    public void Play(System.Action complete = null)
    {
        _Play();
        // Replaces any earlier callback, even with null. The autoplay in OnEnable leaves it as it
        // was.
        this.playComplete = complete;
    }

    public void Stop()
    {
        spriteRender.enabled = false;
        isInPlay = false;
        spriteIndex = 0;
        deltaTime = 0;
    }

    public void Pause()
    {
        // The index and built-up time are kept, so Resume carries on from the same frame.
        isInPlay = false;
    }

    public void Resume()
    {
        isInPlay = true;
    }
}
