/*
 * Saves the card or counter texture as a PNG in the Downloads folder under the user's profile. It
 * writes card.png or counter.png, replacing any earlier file of that name. TextureTo2D first makes
 * a readable copy by blitting the texture into a temporary RenderTexture and reading its pixels
 * back.
 */
using System;
using System.IO;
using UnityEngine;

public class ImageDownloader : MonoBehaviour
{
    [SerializeField] private string fileName;
    [SerializeField] private Texture cardTexture;
    [SerializeField] private Texture counterTexture;

    public void DownloadNewCard()
    {
        Texture2D source = TextureTo2D(cardTexture);

        string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads");
        byte[] bytes = source.EncodeToPNG();

        File.WriteAllBytes(Path.Combine(path, "card.png"), bytes);
    }

    public void DownloadNewCounter()
    {
        Texture2D source = TextureTo2D(counterTexture);

        string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads");
        byte[] bytes = source.EncodeToPNG();

        File.WriteAllBytes(Path.Combine(path, "counter.png"), bytes);
    }

    private Texture2D TextureTo2D(Texture texture)
    {
        Texture2D texture2D = new Texture2D(texture.width, texture.height, TextureFormat.ARGB32, false);

        RenderTexture rt = new RenderTexture(texture.width, texture.height, 0, RenderTextureFormat.Default);

        // ReadPixels reads from the active render target, so the blit target must be made active
        // first. It is cleared again afterwards.
        RenderTexture.active = rt;
        Graphics.Blit(texture, rt);

        texture2D.ReadPixels(new Rect(0, 0, texture.width, texture.height), 0, 0);
        // Apply commits the pixels just read so EncodeToPNG sees them.
        texture2D.Apply();

        RenderTexture.active = null;
        rt.Release();

        return texture2D;
    }
}
