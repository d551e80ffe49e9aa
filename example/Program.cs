// Soul Card's start: plays Unity's part for the editor scene. It builds the scene, calls each Start,
// passes typed lines to the editor and prints what changed.
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UIElements;

// Invariant culture makes float.Parse and printed numbers use a dot on any machine, so "10.7"
// parses as 10.7 and sizes print as "64.00".
CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
var assets = Path.Combine(AppContext.BaseDirectory, "Soul_Card", "Assets");
var scene = new List<MonoBehaviour>();

var editor = new GameObject("Editor");
var main = Document(editor, "Main.uxml");
var card = Document(new GameObject("Card"), "Card.uxml");
// Each JSON file in Data/Categories becomes one Category_Editor named after its file, so
// Despair.json gives "Despair".
var categories = Directory.GetFiles(Path.Combine(assets, "Data", "Categories"), "*.json").Select(Category).ToList();
var counterImage = Add<Image>(null);
var output = Add<TMP_Text>(null);

var changer = Add<TextChanger>(null, ("output", output));
var downloader = Add<ImageDownloader>(null, ("cardTexture", new RenderTexture(600, 840, 24, RenderTextureFormat.Default)),
    ("counterTexture", new RenderTexture(256, 256, 24, RenderTextureFormat.Default)));
var load = Add<LoadImg>(null);
var counterEditor = Add<Counter_Editor>(null, ("character", counterImage));
Add<New_Data>(editor, ("cardDocument", card), ("downloader", downloader), ("load", load));
Add<AbilityData>(null, ("mainview", main), ("cardView", card), ("changer", changer));
Add<Card_colors>(null, ("mainDocument", main), ("cardDocument", card), ("categories", categories));
Add<Counter>(null, ("document", main), ("chara", counterImage), ("downloader", downloader), ("load", counterEditor));

// Start is found as a non-public instance method and called in the order of the Add calls. A type
// with no such method is skipped, and the UIDocuments, not in the list, get no call.
foreach (var component in scene)
{
    component.GetType().GetMethod("Start", BindingFlags.NonPublic | BindingFlags.Instance)?.Invoke(component, null);
}

// The first snapshot is taken after the Start calls, so only what each typed line changes is
// printed.
var before = State();
string line;
while ((line = Console.ReadLine()) != null)
{
    try
    {
        Run(line.Trim());
    }
    catch (Exception ex)
    {
        // Reflection wraps exceptions thrown inside invoked methods in TargetInvocationException;
        // unwrapping prints the real type, such as NullReferenceException.
        ex = ex is TargetInvocationException { InnerException: { } inner } ? inner : ex;
        Console.WriteLine($"{ex.GetType().Name}: {ex.Message}");
    }

    var after = State();
    // Only keys whose text differs from the last snapshot are printed, with newlines escaped so
    // each change stays on one output line.
    foreach (var (key, value) in after.Where(entry => before[entry.Key] != entry.Value))
    {
        Console.WriteLine($"{key}: {value?.Replace("\n", "\\n")}");
    }

    before = after;
}

UIDocument Document(GameObject owner, string view)
{
    var document = owner.AddComponent<UIDocument>();
    document.visualTreeAsset = new VisualTreeAsset(Path.Combine(assets, "UI", view));
    return document;
}

Category_Editor Category(string path)
{
    var category = new Category_Editor { name = Path.GetFileNameWithoutExtension(path) };
    JsonUtility.FromJsonOverwrite(File.ReadAllText(path), category);
    return category;
}

// Sets the component's serialized fields as the scene would.
T Add<T>(GameObject owner, params (string Field, object Value)[] fields) where T : MonoBehaviour, new()
{
    // With no owner, a new GameObject named after the type is made to hold the component.
    var component = (owner ?? new GameObject(typeof(T).Name)).AddComponent<T>();
    foreach (var (field, value) in fields)
    {
        // Each name must be a non-public instance field declared on T; a name that is not found
        // leaves GetField null, and the start then fails.
        typeof(T).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(component, value);
    }

    scene.Add(component);
    return component;
}

void Run(string command)
{
    if (command == "")
    {
        return;
    }

    // The command splits once: the first word picks the target and the rest, spaces kept, is the
    // argument, so "Title Lucky Student" sets Title to "Lucky Student".
    var words = command.Split(' ', 2);
    var arg = words.Length > 1 ? words[1] : null;

    if (words[0].Contains('.'))
    {
        Call(words[0].Split('.'), arg);
        return;
    }

    // Only the main document is searched, depth first, so Card elements can be read but not typed
    // into.
    var element = main.rootVisualElement.Q<VisualElement>(words[0]) ?? throw new ArgumentException($"No element named {words[0]}");
    if (element is Button)
    {
        element.SendEvent(new ClickEvent());
        return;
    }

    // The argument splits on runs of spaces, so "10 110" gives 10 and 110; the Vector2Int cast
    // truncates toward zero.
    float Number(int i) => float.Parse(arg.Split(' ', StringSplitOptions.RemoveEmptyEntries)[i]);
    // Going through the value property means a change event fires only when the value differs. A
    // ToggleButtonGroup argument is an option index, so "1" gives mask 2, and a text field with no
    // argument gets the empty string.
    element.GetType().GetProperty("value").SetValue(element, element switch
    {
        Toggle or Foldout => bool.Parse(arg),
        SliderInt => int.Parse(arg),
        MinMaxSlider => new Vector2(Number(0), Number(1)),
        Vector2IntField => new Vector2Int((int)Number(0), (int)Number(1)),
        RectField => new Rect(Number(0), Number(1), Number(2), Number(3)),
        ToggleButtonGroup => new ToggleButtonGroupState(1ul << int.Parse(arg)),
        _ => (object)(arg ?? ""),
    });
}

void Call(string[] target, string arg)
{
    var component = scene.FirstOrDefault(c => c.GetType().Name == target[0]) ?? throw new ArgumentException($"No component named {target[0]}");
    var method = component.GetType().GetMethod(target[1]) ?? throw new ArgumentException($"No method named {target[1]}");
    // Every parameter gets the same argument converted from text, such as "true" to bool; with no
    // argument "" is passed, which fails for a non-string parameter.
    var result = method.Invoke(component, method.GetParameters().Select(p => Convert.ChangeType(arg ?? "", p.ParameterType)).ToArray());
    if (method.ReturnType != typeof(void))
    {
        Console.WriteLine(result);
    }
}

Dictionary<string, string> State()
{
    var state = new Dictionary<string, string>();
    Describe(main.rootVisualElement, "", state);
    Describe(card.rootVisualElement, "Card.", state);
    var rect = counterImage.rectTransform;
    state["Counter image"] = $"{Show(counterImage.sprite)}, position {rect.localPosition}, size {rect.sizeDelta}";
    // With rich text on, tags are stripped so only the visible text shows:
    // "<color=#FF0000>Despair</color>" prints as "Despair".
    state["Output"] = output.richText ? Regex.Replace(output.text, "<[^>]*>", "") : output.text;
    state["Clipboard"] = GUIUtility.systemCopyBuffer;
    return state;
}

void Describe(VisualElement element, string prefix, Dictionary<string, string> state)
{
    if (!string.IsNullOrEmpty(element.name))
    {
        var value = element.GetType().GetProperty("value")?.GetValue(element) ?? (element as TextElement)?.text;
        // Only style values that differ from their type's default are listed, so display=None
        // shows but Flex does not.
        var styles = typeof(IStyle).GetProperties().Select(p => (p.Name, Value: p.GetValue(element.style)))
            .Where(s => !s.Value.Equals(Activator.CreateInstance(s.Value.GetType())))
            .Select(s => $"{s.Name}={(s.Value is StyleBackground b ? Show(b.sprite) : s.Value)}");
        // The value comes first, and Trim drops the gap when it is empty, giving lines like
        // "display=None".
        state[prefix + element.name] = string.Join(" ", styles.Prepend(value?.ToString())).Trim();
    }

    foreach (var child in element.Children())
    {
        Describe(child, prefix, state);
    }
}

string Show(Sprite sprite) => sprite == null ? "no sprite" : $"sprite {sprite.rect.width}x{sprite.rect.height}";
