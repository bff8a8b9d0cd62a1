/*
 * Checks that ShareScreenShotUtil writes a screenshot to the persistent data folder and stamps a
 * QR code of the download link in its bottom-right corner. The test deletes any old file, triggers
 * the share and pumps until the file appears. It then reads the raw image layout and decodes a
 * 128-pixel square with ZXing.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;

namespace Tests.Platform
{
    [Collection("Engine")]
    public class ShareScreenshotTests : IDisposable
    {
        readonly PlatformFiles files = new PlatformFiles();

        public void Dispose()
        {
            files.Dispose();
        }

        [Fact]
        public void ShareStampsAQrCodeOfTheDownloadLinkOnTheScreenshot()
        {
            var share = new GameObject("share").AddComponent<ShareScreenShotUtil>();
            string path = Path.Combine(Application.persistentDataPath, "ScreenShot.png");
            // Removed first so the pump waits for a newly written file rather than an old one.
            File.Delete(path);

            share.ShareScreenshot();
            PlatformFiles.Pump(() => File.Exists(path));

            // The stand-in's PNG: width, height, then RGBA pixels from the bottom row up.
            byte[] png = File.ReadAllBytes(path);
            int width = BitConverter.ToInt32(png, 0), height = BitConverter.ToInt32(png, 4);
            Assert.Equal(Screen.width, width);
            Assert.Equal(Screen.height, height);
            const int size = 128;
            byte[] gray = new byte[size * size];
            for (int row = 0; row < size; row++)
                for (int x = 0; x < size; x++)
                    gray[row * size + x] = png[8 + 4 * ((size - 1 - row) * width + width - size + x)];
            Result code = new QRCodeReader().decode(new BinaryBitmap(new HybridBinarizer(new RGBLuminanceSource(gray, size, size, RGBLuminanceSource.BitmapFormat.Gray8))));

            Assert.NotNull(code);
            Assert.Equal("https://game.example/download", code.Text);
        }
    }
}
