// Stand-in for the Unity engine (UnityEngine): WWW, Texture2D, TextureFormat and Sprite.
// WWW reads file:// URLs from disk at once; there is no network.
using System;
using System.IO;
using System.Text;

namespace UnityEngine;

public class WWW : IDisposable {
    public WWW(string url) {
        if (!url.StartsWith("file://")) {
            error = "No network: cannot load " + url;
            return;
        }
        // "file:///abs/path" gives "/abs/path" (extra leading slashes collapse to one).
        string path = url.Substring(7);
        if (path.StartsWith("/")) path = "/" + path.TrimStart('/');
        if (File.Exists(path)) bytes = File.ReadAllBytes(path);
        else error = "File not found: " + path;
    }

    public string error { get; }
    public byte[] bytes { get; } = new byte[0];
    public int bytesDownloaded => bytes.Length;
    public float progress => 1f;
    public bool isDone => true;
    public string text => Encoding.UTF8.GetString(bytes);

    public void LoadImageIntoTexture(Texture2D tex) => tex.LoadImage(bytes);

    public void Dispose() { }
}

public enum TextureFormat { Alpha8, RGB24, RGBA32, ARGB32 }

// Keeps the bytes it is given; images are not decoded, so width and height stay as constructed.
public class Texture2D : Object {
    byte[] data = new byte[0];

    public Texture2D(int width, int height, TextureFormat format, bool mipChain) {
        this.width = width;
        this.height = height;
    }

    public int width { get; }
    public int height { get; }

    public byte[] GetRawTextureData() => data;

    public bool LoadImage(byte[] data) {
        this.data = data ?? new byte[0];
        return this.data.Length > 0;
    }
}

public class Sprite : Object {
    public Texture2D texture { get; private set; }

    public static Sprite Create(Texture2D texture) => new Sprite { texture = texture };
}
