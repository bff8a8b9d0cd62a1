using System;
using System.IO;
using System.IO.Compression;

namespace Swift.Lib
{
    /// <summary>
    /// Read access to the entries of a zip file, such as the Android package at
    /// Application.dataPath. Entry names are full paths with '/' separators ("assets/...").
    /// </summary>
    public class ZipFile : IDisposable
    {
        private ZipArchive zip;

        public ZipFile(string path, bool writable)
        {
            zip = System.IO.Compression.ZipFile.Open(path, writable ? ZipArchiveMode.Update : ZipArchiveMode.Read);
        }

        public bool ExistFile(string name)
        {
            return zip.GetEntry(name) != null;
        }

        /// <summary>
        /// The entry's bytes, or null when there is no such entry.
        /// </summary>
        public byte[] ReadFile(string name)
        {
            ZipArchiveEntry entry = zip.GetEntry(name);
            if (entry == null)
                return null;
            using (Stream s = entry.Open())
            using (MemoryStream ms = new MemoryStream())
            {
                s.CopyTo(ms);
                return ms.ToArray();
            }
        }

        public void Dispose()
        {
            if (zip != null)
            {
                zip.Dispose();
                zip = null;
            }
        }
    }
}
