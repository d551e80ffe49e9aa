/*
 * Lets the user pick a PNG and shows it on the character Image. OpenFileBrowser passes the chosen
 * path to the LoadImage coroutine, which fetches it through UnityWebRequest and wraps the texture
 * in a sprite. That sprite covers the whole image, has a centred pivot and is then assigned.
 * Connection or protocol errors are only logged and leave the current sprite unchanged.
 */
using System.Collections;
using System.Collections.Generic;
using AnotherFileBrowser.Windows;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class Counter_Editor : MonoBehaviour
{
    [SerializeField] private Image character;

    public void OpenFileBrowser()
    {
        BrowserProperties bp = new BrowserProperties();

        bp.filter = "PNG files | *.png";
        bp.filterIndex = 0;

        new FileBrowser().OpenFileBrowser(bp, path =>
        {
            StartCoroutine(LoadImage(path));
        });
    }

    IEnumerator LoadImage(string path)
    {
        using (UnityWebRequest uwr = UnityWebRequestTexture.GetTexture(path))
        {
            yield return uwr.SendWebRequest();

            if (uwr.result == UnityWebRequest.Result.ConnectionError ||
                uwr.result == UnityWebRequest.Result.ProtocolError)
            {
                Debug.Log(uwr.error);
            }
            else
            {
                Texture2D tex = DownloadHandlerTexture.GetContent(uwr);

                Sprite s = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));

                character.sprite = s;
            }
        }
    }
}
