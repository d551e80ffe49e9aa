// Stand-in for Unity's UI Toolkit (UnityEngine.UIElements) without drawing: elements, styles, fields, events and UXML.
using System.Globalization;
using System.Xml.Linq;

namespace UnityEngine.UIElements
{
    public delegate void EventCallback<TEventType>(TEventType evt);

    public class ClickEvent
    {
    }

    public class ChangeEvent<T>
    {
        public ChangeEvent(T newValue) => this.newValue = newValue;

        public T newValue { get; }
    }

    public enum DisplayStyle
    {
        Flex,
        None
    }

    public readonly struct StyleBackground
    {
        public StyleBackground(Sprite v) => sprite = v;

        public Sprite sprite { get; }

        public static implicit operator StyleBackground(Texture2D v) =>
            new(v == null ? null : Sprite.Create(v, new Rect(0, 0, v.width, v.height), new Vector2(0.5f, 0.5f)));
    }

    public interface IStyle
    {
        /// <summary>
        /// Plain floats, enums and colours stand for Unity's StyleLength, StyleEnum and StyleColor
        /// wrappers, so no unit or keyword is kept.
        /// </summary>
        float width { get; set; }
        float height { get; set; }
        float left { get; set; }
        float bottom { get; set; }
        DisplayStyle display { get; set; }
        Color color { get; set; }
        Color unityBackgroundImageTintColor { get; set; }
        StyleBackground backgroundImage { get; set; }
    }

    internal class InlineStyle : IStyle
    {
        public float width { get; set; }
        public float height { get; set; }
        public float left { get; set; }
        public float bottom { get; set; }
        public DisplayStyle display { get; set; }
        public Color color { get; set; }
        public Color unityBackgroundImageTintColor { get; set; }
        public StyleBackground backgroundImage { get; set; }
    }

    public class VisualElement
    {
        private readonly List<VisualElement> _children = new();
        private readonly List<Delegate> _callbacks = new();

        public string name { get; set; }
        public IStyle style { get; } = new InlineStyle();

        public void Add(VisualElement child) => _children.Add(child);

        public IEnumerable<VisualElement> Children() => _children;

        public T Q<T>(string name) where T : VisualElement
        {
            if (this is T self && this.name == name)
            {
                return self;
            }

            return _children.Select(child => child.Q<T>(name)).FirstOrDefault(found => found != null);
        }

        public void RegisterCallback<TEventType>(EventCallback<TEventType> callback) => _callbacks.Add(callback);

        /// <summary>
        /// Matching callbacks on this element are called at once. Unity dispatches the event
        /// through the element's parents (trickle down and bubble up).
        /// </summary>
        public void SendEvent<TEventType>(TEventType evt)
        {
            foreach (var callback in _callbacks.OfType<EventCallback<TEventType>>())
            {
                callback(evt);
            }
        }
    }

    public class TextElement : VisualElement
    {
        public string text { get; set; }
    }

    public class Label : TextElement
    {
    }

    public class Button : TextElement
    {
    }

    public class BaseField<TValueType> : VisualElement
    {
        private TValueType _value;

        public TValueType value
        {
            get => _value;
            set
            {
                if (EqualityComparer<TValueType>.Default.Equals(_value, value))
                {
                    return;
                }

                _value = value;
                SendEvent(new ChangeEvent<TValueType>(value));
            }
        }

        public void SetValueWithoutNotify(TValueType newValue) => _value = newValue;

        public void RegisterValueChangedCallback(EventCallback<ChangeEvent<TValueType>> callback) => RegisterCallback(callback);
    }

    public class TextField : BaseField<string>
    {
        public TextField() => SetValueWithoutNotify("");

        public string text
        {
            get => value;
            set => this.value = value;
        }
    }

    public class Toggle : BaseField<bool>
    {
    }

    public class Foldout : BaseField<bool>
    {
    }

    public class SliderInt : BaseField<int>
    {
    }

    public class MinMaxSlider : BaseField<Vector2>
    {
    }

    public class Vector2IntField : BaseField<Vector2Int>
    {
    }

    public class RectField : BaseField<Rect>
    {
    }

    public class DropdownField : BaseField<string>
    {
    }

    public readonly record struct ToggleButtonGroupState(ulong optionsBitMask);

    public class ToggleButtonGroup : BaseField<ToggleButtonGroupState>
    {
        public ToggleButtonGroup() => SetValueWithoutNotify(new ToggleButtonGroupState(1));
    }

    public class VisualTreeAsset : Object
    {
        private readonly XElement _tree;

        public VisualTreeAsset(string path) => _tree = XElement.Load(path);

        public VisualElement CloneTree() => Build(_tree);

        private static VisualElement Build(XElement node)
        {
            // Unknown UXML tags become plain VisualElements. Attributes with no property of the
            // same name are dropped.
            var type = Type.GetType($"{typeof(VisualElement).Namespace}.{node.Name.LocalName}") ?? typeof(VisualElement);
            var element = (VisualElement)Activator.CreateInstance(type);

            foreach (var attribute in node.Attributes())
            {
                var property = type.GetProperty(attribute.Name.LocalName);
                property?.SetValue(element, Convert.ChangeType(attribute.Value, property.PropertyType, CultureInfo.InvariantCulture));
            }

            foreach (var child in node.Elements())
            {
                element.Add(Build(child));
            }

            return element;
        }
    }

    public class UIDocument : MonoBehaviour
    {
        private VisualElement _root;

        public VisualTreeAsset visualTreeAsset { get; set; }
        /// <summary>
        /// The tree is cloned on first access, and later calls return that same tree.
        /// </summary>
        public VisualElement rootVisualElement => _root ??= visualTreeAsset.CloneTree();
    }
}
