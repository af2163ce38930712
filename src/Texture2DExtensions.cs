/*
 * Sets every pixel of a readable texture to one color and uploads the change to the GPU.
 */
using UnityEngine;

public static class Texture2DExtensions
{
    public static void FlattenToColor(this Texture2D tex2d, Color color)
    {
        Color[] colors = tex2d.GetPixels();
        colors.Fill(color);
        tex2d.SetPixels(0, 0, tex2d.width, tex2d.height, colors);
        tex2d.Apply();
    }
}
