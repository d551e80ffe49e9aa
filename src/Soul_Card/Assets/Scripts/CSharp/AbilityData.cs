/*
 * Mirrors the ability editor panel onto the card preview and builds a combined ability text and a
 * combined notes text. Start finds the UI elements in both documents by position and wires their
 * callbacks, so each list is indexed by ability slot 0 to 2. The Nth child of each parent must
 * therefore belong to the same slot. Edits to names, details and notes, and changes to the count
 * slider, all end in SetAbility and SetNotes. Those two rebuild the full texts for the first
 * abilityCount slots only, and the copy buttons put them on the system clipboard.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UIElements;

public class AbilityData : MonoBehaviour
{
    [SerializeField] private UIDocument mainview, cardView;

    private IStyle _cardAbilities;

    private List<Foldout> _mainAbilities { get; set; } = new();

    private Label fullAbility, fullNotes;
    private List<Label> activeTexts {get; set;} = new();
    private List<Label> abilityNames { get; set; } = new();
  
    private List<Label> namesList { get; set; } = new();
    private List<TextField> detailsList { get; set; } = new();
    private List<TextField> notesList { get; set; } = new();

    [SerializeField] private TextChanger changer;

    /// <summary>
    /// Number of visible ability slots, starting at 1 until the slider reports a change. SetAbility
    /// and SetNotes loop this many entries, so it must not exceed the list sizes.
    /// </summary>
    private int abilityCount = 1;

    private List<VisualElement> abilityBoxes { get; set; } = new();

    // Start is called before the first frame update
    void Start()
    {
        var view = cardView.rootVisualElement;
        _cardAbilities = view.Q<VisualElement>("Data").style;

        // Each child of Ability_Parent is one card slot: its first child is the active/passive
        // label and its second is the name label.
        foreach (var child in view.Q<VisualElement>("Ability_Parent").Children().ToList())
        {
            var children = child.Children().ToList();

            if (children[0] is Label activeText)
                activeTexts.Add(activeText);

            if (children[1] is Label abilityName)
                abilityNames.Add(abilityName);
        }

        var main = mainview.rootVisualElement;

        main.Q<SliderInt>("AbilityCount").RegisterValueChangedCallback(evt =>
        {
            CountChange(evt.newValue);
        });

        var abilityFoldoutNames = new string[] { "Primary", "Secondary", "Tertiary" };

        for (int i = 0; i < abilityFoldoutNames.Length; i++)
        {
            var fold = main.Q<Foldout>(abilityFoldoutNames[i]);
            _mainAbilities.Add(fold);

            foreach (var child in fold.Children())
            {
                // Copies the loop index so each callback keeps its own slot. If the lambda
                // captured i directly, every callback would see 3 after the loop ends.
                var num = i;

                switch (child)
                {
                    case TextField tf:
                        tf.RegisterValueChangedCallback(evt =>
                        {
                            // An empty name shows as ??? on the card, and the box label gets the
                            // same text underlined and bold so the combined text picks it up.
                            // namesList is filled later in Start, which works because this only
                            // runs on edits.
                            abilityNames[num].text = !string.IsNullOrEmpty(evt.newValue) ? evt.newValue : "???";

                            namesList[num].text = $"<u><b>{abilityNames[num].text}</b></u>";

                            SetAbility();
                            SetNotes();
                        });
                        break;
                    case Toggle t:

                        t.RegisterValueChangedCallback(evt =>
                        {
                            // Checking the Secondary toggle writes "Secondary Active", and
                            // unchecking it writes "Secondary Passive".
                            activeTexts[num].text = $"{abilityFoldoutNames[num]} {(evt.newValue ? "Active" : "Passive")}";
                        });
                        break;
                }
            }
        }

        // Only named children of AB_Parent count as ability boxes. Each box must hold a name
        // Label, a details TextField and a notes TextField in that order, and a child of the wrong
        // type is added as null.
        foreach (var child in main.Q<VisualElement>("AB_Parent").Children())
        {
            if (!string.IsNullOrEmpty(child.name))
                abilityBoxes.Add(child);
        }

        foreach (var child in abilityBoxes)
        {
            var children = child.Children().ToList();

            namesList.Add(children[0] as Label);
            detailsList.Add(children[1] as TextField);
            notesList.Add(children[2] as TextField);
        }

        foreach (var child in detailsList)
        {
            child.RegisterValueChangedCallback(evt =>
            {
                SetAbility();
            });
        }

        foreach (var child in notesList)
        {
            child.RegisterValueChangedCallback(evt =>
            {
                SetNotes();
            });
        }

        fullAbility = main.Q<Label>("AB_FULL");
        fullNotes = main.Q<Label>("NOTES_FULL");

        main.Q<Button>("AB_Copy").RegisterCallback<ClickEvent>(evt =>
        {
            CopyAbility();
        });

        main.Q<Button>("Note_Copy").RegisterCallback<ClickEvent>(evt =>
        {
            CopyNotes();
        });
    }

    /// <summary>
    /// Shows the first count foldouts and boxes and hides the rest, then rebuilds both texts. A
    /// foldout that was hidden and is now shown again is collapsed first.
    /// </summary>
    private void CountChange(int count)
    {
        abilityCount = count;
        for (int i = 0; i < _mainAbilities.Count; i++)
        {
            var check = i < count;

            if (_mainAbilities[i].style.display == DisplayStyle.None && check)
                _mainAbilities[i].value = false;

            _mainAbilities[i].style.display = check ? DisplayStyle.Flex : DisplayStyle.None;
            
            abilityBoxes[i].style.display = check ? DisplayStyle.Flex : DisplayStyle.None;
        }

        // Moves the card's Data element: 3 abilities put its bottom at 0, 2 at -101 and 1 at -205.
        // Any other count leaves it unchanged.
        switch (count)
        {
            case 1:
                _cardAbilities.bottom = -205;
                break;
            case 2:
                _cardAbilities.bottom = -101;
                break;
            case 3:
                _cardAbilities.bottom = 0;
                break;
        }

        SetAbility();
        SetNotes();
    }

    /// <summary>
    /// Runs every details field through changer.InputText, then joins the name and converted
    /// details of each visible slot, with a blank line between slots. With abilityCount 2 the
    /// result is name0, newline, details0, two newlines, name1, newline, details1.
    /// </summary>
    private void SetAbility()
    {
        var details = new List<string>();

        foreach (var child in detailsList)
        {
            details.Add(changer.InputText(child.text));
        }
        
        StringBuilder stringBuilder = new StringBuilder();

        for (int i = 0; i < abilityCount; i++)
        {
            stringBuilder.Append(i != 0 ? "\n\n" : "");
            stringBuilder.Append($"{namesList[i].text}\n");
            stringBuilder.Append($"{details[i] ?? ""}");
        }
        
        fullAbility.text = stringBuilder.ToString();
    }

    /// <summary>
    /// Uses the same layout as SetAbility, but each slot gets a fixed underlined bold heading
    /// instead of its name. A note that converts to null or empty prints None.
    /// </summary>
    private void SetNotes()
    {
        var notes = new List<string>();

        foreach (var child in notesList)
        {
            notes.Add(changer.InputText(child.text));
        }
        
        StringBuilder stringBuilder = new StringBuilder();
        string[] type = { "Primary Notes:", "Secondary Notes:", "Tertiary Notes:" };
 
        for (int i = 0; i < abilityCount; i++)
        {
            stringBuilder.Append(i != 0 ? "\n\n" : "");
            stringBuilder.Append($"<u><b>{type[i]}</b></u>\n");
            stringBuilder.Append($"{(string.IsNullOrEmpty(notes[i]) ? "None" : notes[i] ?? "")}");
        }
        fullNotes.text = stringBuilder.ToString();
    }

    public void CopyAbility()
    {
        GUIUtility.systemCopyBuffer = fullAbility.text;
    }

    public void CopyNotes()
    {
        GUIUtility.systemCopyBuffer = fullNotes.text;
    }
}
