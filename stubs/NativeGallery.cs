// Stand-in for the NativeGallery plug-in (the device gallery): the host says which file the user
// picks, or none; the answer comes on the next frame, as from the device's picker. LoadImageAtPath
// reads the real size from a PNG or JPEG header and makes a blank texture of it.
using System;
using System.IO;
using UnityEngine;

public static class NativeGallery
{
    public enum Permission { Denied = 0, Granted = 1, ShouldAsk = 2 }
    public delegate void MediaPickCallback(string path);

    /// <summary>Set by the host: the file the user picks, or null when the user cancels.</summary>
    public static string PickedPath;

    public static Permission GetImageFromGallery(MediaPickCallback callback, string title = "", string mime = "image/*")
    {
        string path = PickedPath;
        Engine.nextFrame.Add(() => callback(path));
        return Permission.Granted;
    }

    /// <summary>Null for a file that is no image; the longer side is capped at maxSize when it is positive.</summary>
    public static Texture2D LoadImageAtPath(string imagePath, int maxSize = -1, bool markTextureNonReadable = true, bool generateMipmaps = true, bool linearColorSpace = false)
    {
        if (!File.Exists(imagePath) || !ReadSize(File.ReadAllBytes(imagePath), out int width, out int height)) return null;
        float scale = maxSize > 0 && Math.Max(width, height) > maxSize ? (float)maxSize / Math.Max(width, height) : 1;
        return new Texture2D((int)Math.Round(width * scale), (int)Math.Round(height * scale)) { name = Path.GetFileNameWithoutExtension(imagePath) };
    }

    static bool ReadSize(byte[] b, out int width, out int height)
    {
        width = height = 0;
        int Word(int at) => b[at] << 8 | b[at + 1];
        if (b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
        {
            width = Word(16) << 16 | Word(18);
            height = Word(20) << 16 | Word(22);
            return true;
        }
        // A JPEG: walk the segments to the first start-of-frame marker.
        for (int at = 2; b.Length > 3 && b[0] == 0xFF && b[1] == 0xD8 && at + 9 < b.Length && b[at] == 0xFF; at += 2 + Word(at + 2))
        {
            int marker = b[at + 1];
            if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
            {
                height = Word(at + 5);
                width = Word(at + 7);
                return true;
            }
        }
        return false;
    }
}

namespace NativeGalleryNamespace
{
    internal static class NamespaceMarker { }
}
