/*
 * Per-category icon, card tint and icon size read by Card_colors.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Data/Category")]
public class Category_Editor : ScriptableObject
{
    public Sprite icon;
    public Color cardColor;
    public Vector2 newSize;
}
