/*
 * Captures the current screen, stamps a QR code into its lower-right corner, saves the result as a
 * PNG in persistent storage and opens the Android share chooser for that file. ShareScreenshot
 * starts this work as a coroutine. Further calls are ignored until it finishes, which happens once
 * the app has regained focus after the chooser.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;

public class ShareScreenShotUtil : MonoBehaviour
{
    /// <summary>
    /// Holds whichever instance ran Awake most recently.
    /// </summary>
    public static ShareScreenShotUtil Instance;

    private string contents = "https://game.example/download";

    Coroutine co;

    void Awake()
    {
        Instance = this;
    }

    public void ShareScreenshot()
    {
        // co is cleared only at the end of the coroutine, so calls made while a share is running
        // do nothing.
        if (co == null)
            co = StartCoroutine(_ShareScreenshot());
    }

    IEnumerator _ShareScreenshot()
    {
        // Waits for the end of the frame so the capture holds the fully rendered frame.
        yield return new WaitForEndOfFrame();

        var path = Path.Combine(Application.persistentDataPath, "ScreenShot.png");
        Texture2D shotTex = GenShotTexture();
        // The 256-pixel QR texture is shrunk to 128 by 128 before it is stamped.
        Texture2D codeTex = SetTextureSize(GeneQRCode(), 128, 128);

        //背景+二维码 => Png => Persistent
        SaveTextureToPng(path, MixTexture(shotTex, codeTex));

        yield return new WaitForSeconds(0.3f);

        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent", new object[0]);
        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));

        AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
        // The image is shared as a plain file URI built from the persistent path.
        AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + path);

        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), "");
        intentObject.Call<AndroidJavaObject>("setType", "image/png");

        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject chooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, LanguageMgr.Instance.GetText("SHARESCREENSHOTUTIL_49", "分享到"));
        currentActivity.Call("startActivity", chooser);

        yield return new WaitForSeconds(1);
        // Waits at least one second, then until the app has focus again, before another share is
        // allowed.
        yield return new WaitUntil(() => Application.isFocused);

        co = null;
    }

    //获取截图
    Texture2D GenShotTexture()
    {
        Texture2D tex;
        //截取屏幕图片
        tex = ScreenCapture.CaptureScreenshotAsTexture();
        return tex;
    }

    //生成本地二维码
    Texture2D GeneQRCode()
    {
        //生成二维码贴图
        EncodingOptions options = new QrCodeEncodingOptions
        {
            CharacterSet = "UTF-8",
            Width = 256,
            Height = 256,
            Margin = 1
        };

        Texture2D tex = new Texture2D(256, 256);

        BarcodeWriter writer = new BarcodeWriter();
        writer.Format = BarcodeFormat.QR_CODE;
        writer.Options = options;
        // Write returns the QR pixels at the configured 256 by 256 size, which matches the texture
        // created above.
        tex.SetPixels32(writer.Write(contents));
        tex.Apply();

        return tex;
    }

    //贴图缩放
    Texture2D SetTextureSize(Texture2D tex, int w, int h)
    {
        Texture2D texture = new Texture2D(w, h);

        // Uses nearest-neighbour sampling. Shrinking 256 to 128 gives a step of 2, so target pixel
        // (i, j) copies source pixel (2i, 2j).
        float incX = tex.width * 1f / w;
        float incY = tex.height * 1f / h;
        for (int i = 0; i < w; i++)
        {
            for (int j = 0; j < h; j++)
            {
                Color color = tex.GetPixel((int)(i * incX), (int)(j * incY));
                texture.SetPixel(i, j, color);
            }
        }

        texture.Apply();
        return texture;
    }

    //生成背景贴图加二维码
    Texture2D MixTexture(Texture2D shotTex, Texture2D codeTex)
    {
        // Works on a copy, so the screenshot texture itself is not changed.
        Texture2D mixTex = Instantiate(shotTex);
        // Unity pixel coordinates start at the bottom-left, so these columns and rows form the
        // lower-right corner. For a 1920-wide shot and a 128 code, that is columns 1792 to 1919
        // and rows 0 to 127.
        int w = shotTex.width - codeTex.width;
        for (int i = w; i < shotTex.width; i++)
        {
            for (int j = 0; j < codeTex.height; j++)
            {
                mixTex.SetPixel(i, j, codeTex.GetPixel(i - w, j));
            }
        }

        mixTex.Apply();
        return mixTex;
    }

    //Texture保存为Png
    bool SaveTextureToPng(string filePath, Texture2D tex)
    {
        try
        {
            // Copies the pixels into an RGBA32 texture without mipmaps before encoding.
            Texture2D texRGB24 = new Texture2D(tex.width, tex.height, TextureFormat.RGBA32, false);
            texRGB24.SetPixels(0, 0, tex.width, tex.height, tex.GetPixels());
            texRGB24.Apply();
            byte[] pngData = texRGB24.EncodeToPNG();

            if (pngData != null && pngData.Length > 0)
            {
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }

                File.WriteAllBytes(filePath, pngData);
            }
        }
        catch (IOException) //文件IO读写异常
        {
            // Only an IO exception gives false. An empty encoding writes nothing and still returns
            // true.
            return false;
        }

        return true;
    }
}
