/*
 * Applies category styling and RGB slider colours to the card preview. Start caches style handles
 * on the card document and wires the category dropdown, the colour toggle group and the three
 * sliders. The toggle group's state at Start stands for text mode, and any other state edits the
 * name background instead. Each mode remembers its own RGB values, and switching modes reloads the
 * sliders from them without firing ChangeColor.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;

public class Card_colors : MonoBehaviour
{
    [SerializeField] private UIDocument mainDocument;
    [SerializeField] private UIDocument cardDocument;

    private IStyle _icon, _abilities;

    [SerializeField] private List<Category_Editor> categories;

    private IStyle _name;
    private IStyle _title, _background;

    private ToggleButtonGroup _colorGroup;
    private ToggleButtonGroupState defState;

    private SliderInt[] colorSliders;

    /// <summary>
    /// Remembered 0 to 255 channel values for text and background, both starting as white.
    /// </summary>
    private int[] textSlide = { 255, 255, 255 },
        backSlide = { 255, 255, 255 };

    private void Start()
    {
        var cardView = cardDocument.rootVisualElement;
        _icon = cardView.Q<VisualElement>("Icon").style;
        _abilities = cardView.Q<VisualElement>("Data").style;

        _name = cardView.Q<Label>("Name").style;
        _title = cardView.Q<Label>("Title").style;

        _background = cardView.Q<VisualElement>("Name_Holder").style;

        var main = mainDocument.rootVisualElement;

        main.Q<DropdownField>("Categories").RegisterValueChangedCallback(evt =>
        {
            ChangeCategory(evt.newValue);
        });

        _colorGroup = main.Q<ToggleButtonGroup>("ColorToggle");

        _colorGroup.RegisterValueChangedCallback(evt =>
        {
            SetSliders(evt.newValue);
        });

        defState = _colorGroup.value;

        colorSliders = new[]
        {
            main.Q<SliderInt>("Red"),
            main.Q<SliderInt>("Green"),
            main.Q<SliderInt>("Blue"),
        };

        foreach (var child in colorSliders)
        {
            child.RegisterValueChangedCallback(evt =>
            {
                ChangeColor();
            });
        }
    }

    /// <summary>
    /// Picks the first Category_Editor asset whose name equals the dropdown choice. Its tint goes
    /// to the Data element, and its sprite and size go to the icon.
    /// </summary>
    private void ChangeCategory(string value)
    {
        Category_Editor category = null;

        foreach (var child in categories)
        {
            if (child.name == value)
            {
                category = child;
                break;
            }
        }

        _abilities.unityBackgroundImageTintColor = category.cardColor;
        _icon.width = category.newSize.x;
        _icon.height = category.newSize.y;
        _icon.backgroundImage = new StyleBackground(category.icon);
    }

    private void ChangeColor()
    {
        // True while the toggle group is still in its starting state, which means the sliders edit
        // the text colour.
        var active = _colorGroup.value == defState;

        int[] slides = active ? textSlide : backSlide;

        for (int i = 0; i < slides.Length; i++)
        {
            slides[i] = colorSliders[i].value;
        }

        // Channels are scaled to 0..1, so 128 becomes about 0.502. Text colour is opaque, while
        // the background tint uses alpha 0.8.
        var color = new Color(Mathf.Clamp01(slides[0] / 255f), Mathf.Clamp01(slides[1] / 255f),
            Mathf.Clamp01(slides[2] / 255f), active ? 1 : 0.8f);

        if (active)
        {
            _name.color = color;
            _title.color = color;
            return;
        }

        _background.unityBackgroundImageTintColor = color;
    }

    /// <summary>
    /// Loads the active mode's stored values into the sliders. SetValueWithoutNotify keeps
    /// ChangeColor from writing them back or recolouring.
    /// </summary>
    private void SetSliders(ToggleButtonGroupState value)
    {
        int[] slides = _colorGroup.value == defState ? textSlide : backSlide;

        for (int i = 0; i < slides.Length; i++)
        {
            colorSliders[i].SetValueWithoutNotify(slides[i]);
        }
    }
}
