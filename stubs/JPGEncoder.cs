// Replacement of the outside JPEG encoder script (JPGEncoder): the constructor encodes the
// texture's RGBA pixels with StbImageWriteSharp, so the bytes are ready when it returns.
using System.IO;
using StbImageWriteSharp;
using UnityEngine;

public class JPGEncoder
{
    byte[] bytes;

    public JPGEncoder(Texture2D texture, float quality)
    {
        using (MemoryStream stream = new MemoryStream())
        {
            new ImageWriter().WriteJpg(texture.pixels, texture.width, texture.height, ColorComponents.RedGreenBlueAlpha, stream, (int)quality);
            bytes = stream.ToArray();
        }
    }

    public byte[] GetBytes()
    {
        return bytes;
    }
}
