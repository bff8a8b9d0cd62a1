/*
 * Plays a frame-by-frame animation on a UI Image. Each frame can also be moved and resized from a
 * table of CartoonInfo entries keyed by sprite name. Awake caches the image's RectTransform,
 * gathers the frames from spriteAltas or rawSprites, works out the seconds per frame and reads the
 * optional table. Update builds up scaled or unscaled time and shows the next sprite once a
 * frame's duration has passed. When that sprite's name is in the table, the image is moved to the
 * stored centre offset and set to its native size. Play, Stop, Pause and Resume share isInPlay,
 * spriteIndex and deltaTime. A non-looping run stops and then calls Play's callback.
 */
using System.Collections.Generic;
using Swift;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Unity adds a SpriteAtlas component to this GameObject, but the frames still come from the
/// spriteAltas field.
/// </summary>
[RequireComponent(typeof(SpriteAtlas))]
public class FrameUISpritesBhr : MonoBehaviour
{
    public Image image;
    public int frame_Second = 30;
    public bool loop = true;
    public bool playAwake = true;

    private List<Sprite> sprites = new List<Sprite>();
    public SpriteAtlas spriteAltas;
    public Sprite[] rawSprites;
    public bool useUnScaleTime;

    public TextAsset cartoonConfig;
    private bool isInPlay = false;
    private float frameDuration;
    private float deltaTime;
    private int spriteIndex;
    private Dictionary<string, CartoonInfo> cartoons;
    /// <summary>
    /// Cached in Awake so each frame can set anchoredPosition without a lookup.
    /// </summary>
    private RectTransform imageRt;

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
        // image must be assigned before Awake, or this throws.
        imageRt = image.GetComponent<RectTransform>();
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
        
        // Keeps frameDuration positive and finite.
        if (frame_Second <= 0)
        {
            frame_Second = 30;
        }
        frameDuration = 1f / frame_Second;
        deltaTime = 0;
        spriteIndex = 0;

        ReadCartoon();
    }

    void OnEnable()
    {
        if (playAwake)
        {
            // Shows frame 0 at once. It needs a non-empty sprites list.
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
            Sprite sprite = sprites[spriteIndex];
            if (null != image)
            {
                image.sprite = sprite;
                
                if (cartoons != null)
                {
                    CartoonInfo curInfo = null;
                    cartoons.TryGetValue(sprite.name, out curInfo);

                    // A sprite whose name is not in the table keeps the previous frame's position
                    // and size.
                    if (curInfo != null)
                    {
                        // 这里需要注意一下计算出来的值有些是必须加减才会正确的，Flash导出的时候的坐标问题
                        imageRt.anchoredPosition = new Vector2(curInfo.centerDeltaX, curInfo.centerDeltaY);
                        // This runs after image.sprite is set, so the rect takes the new sprite's
                        // pixel size. An entry with centerDeltaX -4 and centerDeltaY 10 puts the
                        // image at (-4, 10) at that size.
                        image.SetNativeSize();
                    }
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
                // Stop hides the image and resets the index before the callback runs.
                Stop();
                if(playComplete != null)
                {
                    playComplete.Invoke();
                }
            }
        }
        // Subtracting keeps the leftover time for the next frame.
        deltaTime -= frameDuration;
    }

    private void _Play()
    {
        if(!image.enabled)
        {
            image.enabled = true;
        }

        image.sprite = sprites[0];
        isInPlay = true;
        
        spriteIndex = 0;
        deltaTime = 0;
    }

    public void Play(System.Action complete = null)
    {
        _Play();
        // Set after _Play. Passing null clears an earlier callback.
        this.playComplete = complete;
    }

    public void Stop()
    {
        // Hidden here. _Play turns the image back on.
        image.enabled = false;
        isInPlay = false;
        spriteIndex = 0;
        deltaTime = 0;
    }

    public void Pause()
    {
        // The index and built-up time are kept for Resume.
        isInPlay = false;
    }

    public void Resume()
    {
        isInPlay = true;
    }
}
