/*
 * Connects the form controls in this object's UIDocument to a card preview in a second UIDocument,
 * so that edits show on the card as they are made. Start registers every callback first and then
 * looks up the preview elements; the callbacks only run on later input, when those fields are set.
 * Tag toggles, tagNames and the icons under CardIcons are matched by position. TagChange limits
 * how many tags are on and rebuilds the tag label. The two range handlers size and place the
 * character image.
 */
using UnityEngine;
using UnityEngine.UIElements;
using System;
using System.Collections.Generic;

public class New_Data : MonoBehaviour
{
    UIDocument mainDocument;
    [SerializeField] UIDocument cardDocument;
    VisualElement icons;
    Label tagText;
    /// <summary>
    /// Filled in the order of TagParent's children; index i must match tagNames[i] and tags[i].
    /// </summary>
    List<Toggle> tagToggles = new List<Toggle>(); //各トグル
    VisualElement[] tags; //カードアイコン
    readonly byte maxToggles = 7; //最大トグル数
    string[] tagNames = { 
        "Draw" ,
        "Information",
        "Killing",
        "Link",
        "Monocoin",
        "Support" ,
        "Suppression" ,
        "Turncoat" ,
        "Win Cond."
    };


    //以下プレビュー
    IStyle chara;
    [SerializeField] ImageDownloader downloader;
    Label card_name, card_title;
    [SerializeField] LoadImg load;

    void Start()
    {
        mainDocument = GetComponent<UIDocument>();
        var root = mainDocument.rootVisualElement;

        //タグトグル入力
        foreach (var child in root.Q<Foldout>("TagParent").Children())
        {
            Toggle toggle = (Toggle)child;
            tagToggles.Add(toggle);
            // Passes the toggle itself so TagChange can undo the change that went over the limit.
            toggle.RegisterValueChangedCallback(x => TagChange(toggle));
        }

        //キャラ入力
        root.Q<MinMaxSlider>("WidthSlider").RegisterValueChangedCallback(evt => CharaWidth(evt.newValue));
        // The field gives a Vector2Int, which converts to the Vector2 that CharaHeight takes.
        root.Q<Vector2IntField>("HeightSlider").RegisterValueChangedCallback(evt => CharaHeight(evt.newValue));
        // chara is set at the end of Start, so a click always finds it assigned.
        root.Q<Button>("ImgPick").RegisterCallback<ClickEvent>(async evt => chara.backgroundImage = await load.OpenFileBrowserAsync());

        //ダウンロード
        root.Q<Button>("DownloadCard").RegisterCallback<ClickEvent>(evt => downloader.DownloadNewCard());

        //Name, TitleとPreviewの紐づけ
        root.Q<TextField>("Name").RegisterValueChangedCallback(evt =>
            card_name.text = string.IsNullOrEmpty(evt.newValue) ? "???" : evt.newValue);
        root.Q<TextField>("Title").RegisterValueChangedCallback(evt =>
            card_title.text = string.IsNullOrEmpty(evt.newValue) ? "???" : evt.newValue);


        //==============================================================================
        var cardRoot = cardDocument.rootVisualElement;

        icons = cardRoot.Q<VisualElement>("CardIcons");

        List<VisualElement> tagIcons = new List<VisualElement>();
        foreach(VisualElement child in icons.Children()){
            tagIcons.Add(child);
        }
        // Each icon is matched to the toggle at the same child index.
        tags = tagIcons.ToArray();

        tagText = cardRoot.Q<Label>("TagText");
        chara = cardRoot.Q<VisualElement>("Character").style;
        card_name = cardRoot.Q<Label>("Name");
        card_title = cardRoot.Q<Label>("Title");
    }

    /// <summary>
    /// The range (20, 120) gives width 100 and center 70, so left is 70 - 50 = 20, which equals
    /// value.x.
    /// </summary>
    void CharaWidth(Vector2 value)
    {
        float width = value.y - value.x; //カードの幅
        chara.width = width;
        float center = (value.x + value.y) / 2; //カードの中央
        chara.left = center - width / 2;
    }

    /// <summary>
    /// Works the same way as CharaWidth: the range (10, 60) gives height 50 and bottom 10.
    /// </summary>
    void CharaHeight(Vector2 value)
    {
        float height = value.y - value.x; //カードの高さ
        chara.height = height;
        float center = (value.x + value.y) / 2; //カードの中央
        chara.bottom = center - height / 2;
    }

    /// <summary>
    /// Counts every toggle that is on. If the toggle that was just turned on makes the count more
    /// than maxToggles, it is turned back off. Then one pass shows or hides each icon and joins the
    /// names of the tags that are on, two to a line.
    /// </summary>
    void TagChange(Toggle changedToggle)
    {
        var sb = new System.Text.StringBuilder();
        byte count = 0;

        // ON状態のトグル数を取得
        int onCount = 0;
        foreach (var toggle in tagToggles)
        {
            if (toggle.value) onCount++;
        }

        // 最大トグル数を超えて新たにONにしようとした場合はOFFに戻す
        if (changedToggle.value && onCount > maxToggles)
        {
            // With maxToggles 7, turning on an eighth toggle gives onCount 8, so that toggle is
            // reset.
            changedToggle.value = false;
        }

        for (int i = 0; i < tagToggles.Count; i++)
        {
            if (tagToggles[i].value)
            {
                // 2つ目以降のON項目の前にセパレータを挿入
                if (count > 0)
                {
                    // count==1 → 2番目のON → "/" (count % 2 == 1 のとき)
                    // count==2 → 3番目のON → 改行
                    // count==3 → 4番目のON → "/" (count % 2 == 1 のとき)
                    // count==4 → 5番目のON → 改行
                    sb.Append(count % 2 == 1 ? " / " : "\n");
                }
                sb.Append(tagNames[i]);
                count++;
            }
            // Every icon is updated on each change, not just the one that changed.
            tags[i].style.display = tagToggles[i].value ? DisplayStyle.Flex : DisplayStyle.None;
        }
        // Three tags A, B and C that are on give "A / B", a line break, then "C".
        tagText.text = sb.ToString();
    }
}
