/*
 * Loads a PNG into a StyleBackground for UI Toolkit elements, either from a given path or from one
 * picked in a file browser. OpenFileBrowserAsync turns the browser's callback into an awaitable
 * path and then awaits LoadImageAsync. Failures are logged, and the method then returns a
 * background built from a null texture.
 */
using System.Threading.Tasks;
using AnotherFileBrowser.Windows;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UIElements;

public class LoadImg : MonoBehaviour
{
    public async Task<StyleBackground> LoadImageAsync(string path)
    {
        using var uwr = UnityWebRequestTexture.GetTexture(path);
        var operation = uwr.SendWebRequest();

        // Polls the request and yields each time, so frames keep running until the request
        // finishes.
        while (!operation.isDone)
        {
            await Task.Yield();
        }

        if (uwr.result == UnityWebRequest.Result.ConnectionError ||
            uwr.result == UnityWebRequest.Result.ProtocolError)
        {
            Debug.LogError(uwr.error);
            return (Texture2D)null;
        }

        Texture2D texture = DownloadHandlerTexture.GetContent(uwr);

        // The sprite covers the whole texture and has a centred pivot.
        Sprite s = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));

        return new StyleBackground(s);
    }

    public async Task<StyleBackground> OpenFileBrowserAsync()
    {
        // The browser callback completes this task. An empty path becomes an exception, so the
        // await below ends up in the catch block.
        var tcs = new TaskCompletionSource<string>();

        BrowserProperties bp = new BrowserProperties()
        {
            filter = "PNG files | *.png",
            filterIndex = 0
        };

        new FileBrowser().OpenFileBrowser(bp, path =>
        {
            if (!string.IsNullOrEmpty(path))
            {
                tcs.SetResult(path);
            }
            else
            {
                tcs.SetException(new System.Exception("No file selected"));
            }
        });

        try
        {
            var path = await tcs.Task;

            return await LoadImageAsync(path);
        }
        catch (System.Exception ex)
        {
            Debug.LogError("File browser error: " + ex.Message);
            return (Texture2D)null;
        }
    }
}
