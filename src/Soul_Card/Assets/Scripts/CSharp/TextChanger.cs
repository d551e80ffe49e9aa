/*
 * Marks game keywords in card text with TextMeshPro color tags, and lets the user show either the
 * colored text or the raw markup, or copy it to the clipboard. InputText joins the patterns in
 * each color array with "|" and runs one regex replace per color, each on the result of the one
 * before.
 */
using TMPro;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class TextChanger : MonoBehaviour
{
    [SerializeField] TMP_Text output;
    //金色で表示するキーワード一覧
    string[] yellow = { @"\bGM\b", @"\bFree Action\b" };
    //紫色で表示するキーワード一覧
    string[] violet = { @"\bPM\b" };
    //赤色で表示するキーワード一覧
    string[] red = { @"(?<!\bTurncoat\s)\bBlackened\b", @"\bDespair\b" };
    //濃い赤色で表示するキーワード一覧
    string[] darkRed = { @"\bTurncoat( Blackened)?\b" };
    //水色で表示するキーワード一覧
    string[] cyan = { @"\bHope\b", @"\bFounder\b" };
    //緑色で表示するキーワード一覧
    string[] green = { @"\bTalk/Trade\b" };
    //銅色で表示するキーワード一覧
    string[] bronze = { @"\bMonocoins?\b" };

    /// <summary>
    /// The red pattern skips "Blackened" directly after "Turncoat ", so darkRed colors the whole
    /// phrase "Turncoat Blackened" just once.
    /// </summary>
    public string InputText(string value)
    {
        string item = value;
        Dictionary<string, string> patterns = new Dictionary<string, string>()
        {
            { string.Join("|", yellow), "#FFD700" },
            { string.Join("|", violet), "#800080" },
            { string.Join("|", red), "#FF0000" },
            { string.Join("|", darkRed), "#630000" },
            { string.Join("|", cyan), "#00FFFF" },
            { string.Join("|", green), "#00FF00" },
            { string.Join("|", bronze), "#CD7F32" }
        };
        foreach (var pattern in patterns)
        {
            // "$&" puts the matched text back inside the color tag.
            item = Regex.Replace(item, pattern.Key, "<color="+pattern.Value+">$&</color>");
        }

        return item;
    }

    public void ActiveCode(bool isOn)
    {
        // When isOn is true, rich text is turned off, so the color tags show as plain text.
        output.richText = !isOn;
    }

    public void Copy()
    {
        // Copies the text with its color tags, whatever the current display mode.
        GUIUtility.systemCopyBuffer = output.text;
    }
}
