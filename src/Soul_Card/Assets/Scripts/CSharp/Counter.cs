/*
 * Connects the counter controls in the UI document to the character image. A RectField moves and
 * resizes it, one button opens a PNG picker through Counter_Editor, and another saves the counter
 * texture through ImageDownloader.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class Counter : MonoBehaviour
{
    [SerializeField] private UIDocument document;

    [SerializeField] private UnityEngine.UI.Image chara;

    [SerializeField] private ImageDownloader downloader;
    [SerializeField] private Counter_Editor load;

    private void Start()
    {
        var view = document.rootVisualElement;

        view.Q<RectField>("Counter_control").RegisterValueChangedCallback(evt =>
        {
            RectChange(evt.newValue);
        });

        view.Q<Button>("Counter_pick").RegisterCallback<ClickEvent>(evt =>
        {
            load.OpenFileBrowser();
        });

        view.Q<Button>("Counter_download").RegisterCallback<ClickEvent>(e =>
        {
            downloader.DownloadNewCounter();
        });
    }

    private void RectChange(Rect value)
    {
        var rect = chara.rectTransform;
        // Position is truncated to whole units, while width and height are used as given.
        rect.localPosition = new Vector2((int)value.x, (int)value.y);
        rect.sizeDelta = new Vector2(value.width, value.height);
    }
}
