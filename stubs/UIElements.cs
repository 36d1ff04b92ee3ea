// Stand-in for Unity's UI Toolkit (not Unity): an element tree with stored styles, bubbling events, a frame-clock scheduler and a plain UXML reader.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace UnityEngine.UIElements
{
    public enum DisplayStyle { Flex, None }
    public enum Position { Relative, Absolute }
    public enum PickingMode { Position, Ignore }
    public enum SliderDirection { Horizontal, Vertical }
    public enum TimeUnit { Second }
    public enum EasingMode { Ease, EaseInOutBack }

    // An unset value equals no enum value (so an unset display is neither Flex nor None), as the game's checks expect.
    public struct StyleEnum<T> where T : struct
    {
        internal T value; internal bool set;
        public StyleEnum(T v) { value = v; set = true; }
        public static implicit operator StyleEnum<T>(T v) => new StyleEnum<T>(v);
        public static bool operator ==(StyleEnum<T> a, StyleEnum<T> b) => a.set == b.set && EqualityComparer<T>.Default.Equals(a.value, b.value);
        public static bool operator !=(StyleEnum<T> a, StyleEnum<T> b) => !(a == b);
    }

    public struct StyleLength
    {
        internal float px; internal bool set;
        public static implicit operator StyleLength(float v) => new StyleLength { px = v, set = true };
    }

    public struct StyleList<T>
    {
        internal List<T> value;
        public StyleList(List<T> v) { value = v; }
        public static implicit operator StyleList<T>(List<T> v) => new StyleList<T>(v);
    }

    public struct TimeValue { internal float value; internal TimeUnit unit; public TimeValue(float value, TimeUnit unit) { this.value = value; this.unit = unit; } }
    public struct EasingFunction { internal EasingMode mode; public EasingFunction(EasingMode mode) { this.mode = mode; } }

    public struct Background
    {
        internal Texture2D texture; internal RenderTexture renderTexture;
        public static Background FromTexture2D(Texture2D t) => new Background { texture = t };
        public static Background FromRenderTexture(RenderTexture t) => new Background { renderTexture = t };
    }

    public struct StyleBackground
    {
        internal Background value;
        public StyleBackground(Texture2D t) { value = Background.FromTexture2D(t); }
        public StyleBackground(Background b) { value = b; }
        public static implicit operator StyleBackground(Background b) => new StyleBackground(b);
        public static implicit operator StyleBackground(Texture2D t) => new StyleBackground(t);
    }

    // Inline style: values are stored, never animated or cascaded from style sheets.
    public class InlineStyle
    {
        public StyleEnum<DisplayStyle> display;
        public StyleEnum<Position> position;
        public StyleLength top, left, width, height;
        public StyleBackground backgroundImage;
        public StyleList<TimeValue> transitionDuration;
        public StyleList<EasingFunction> transitionTimingFunction;
    }

    public class ElementTransform { public Vector3 position; }

    public class StyleSheet : ScriptableObject
    {
        /// <summary>
        /// The file is not read, so the sheet holds no rules and attaching it changes no style,
        /// unlike Unity, which imports the USS.
        /// </summary>
        internal static StyleSheet StandInFromFile(string path) => new StyleSheet();
    }

    public struct TimerState { }

    public class ScheduledItem
    {
        internal VisualElement element; internal Action action; internal double due; internal long every; internal Func<bool> until;
        /// <summary>
        /// The delay is added to the due time, so calling this twice adds both delays, whereas
        /// Unity's StartingIn sets the delay and keeps only the last one.
        /// </summary>
        public ScheduledItem StartingIn(long ms) { due += ms; return this; }
        public ScheduledItem Every(long ms) { every = ms; return this; }
        public ScheduledItem Until(Func<bool> stop) { until = stop; return this; }
    }

    public struct ElementScheduler
    {
        internal VisualElement element;
        public ScheduledItem Execute(Action action)
        {
            var item = new ScheduledItem { element = element, action = action, due = Time.time * 1000.0 };
            StandInUI.items.Add(item);
            return item;
        }
        /// <summary>
        /// The callback always receives a default TimerState with all its times zero, unlike Unity,
        /// which passes the timer's start and current times.
        /// </summary>
        public ScheduledItem Execute(Action<TimerState> action) => Execute(() => action(default));
    }

    public delegate void EventCallback<in T>(T evt);

    public abstract class EventBase { public VisualElement target { get; internal set; } }
    public class ClickEvent : EventBase { }
    public class MouseEnterEvent : EventBase { }
    public class MouseOverEvent : EventBase { }
    public class MouseOutEvent : EventBase { }
    public class MouseCaptureEvent : EventBase { }
    public class MouseCaptureOutEvent : EventBase { }
    public class GeometryChangedEvent : EventBase { }
    public class TransitionEndEvent : EventBase { }
    public class ChangeEvent<T> : EventBase { public T newValue { get; internal set; } }

    public class VisualElement
    {
        readonly List<VisualElement> children = new List<VisualElement>();
        readonly List<string> classes = new List<string>();
        Dictionary<Type, List<Delegate>> callbacks;
        List<StyleSheet> sheets;
        internal UIDocument document;

        public string name { get; set; }
        public VisualElement parent { get; private set; }
        // Its type, then its name (DebugUIScreens keeps what comes before the space).
        public override string ToString() => GetType().Name + " " + name;
        public InlineStyle style { get; } = new InlineStyle();
        public ElementTransform transform { get; } = new ElementTransform();
        public PickingMode pickingMode { get; set; }
        public List<StyleSheet> styleSheets => sheets ??= new List<StyleSheet>();
        public ElementScheduler schedule => new ElementScheduler { element = this };

        public void Add(VisualElement child)
        {
            child.parent?.children.Remove(child);
            child.parent = this;
            children.Add(child);
        }
        public void Remove(VisualElement child)
        {
            if (child.parent != this) return;
            children.Remove(child);
            child.parent = null;
        }
        public void Clear()
        {
            foreach (var c in children) c.parent = null;
            children.Clear();
        }
        public IEnumerable<VisualElement> Children() => children;

        public void AddToClassList(string c) { if (!classes.Contains(c)) classes.Add(c); }
        public void RemoveFromClassList(string c) => classes.Remove(c);
        public void ToggleInClassList(string c) { if (!classes.Remove(c)) classes.Add(c); }

        public VisualElement Q(string name = null, string className = null) => Q<VisualElement>(name, className);
        public T Q<T>(string name = null, string className = null) where T : VisualElement =>
            SelfAndDescendants().OfType<T>().FirstOrDefault(e => (name == null || e.name == name) && (className == null || e.classes.Contains(className)));
        internal IEnumerable<VisualElement> SelfAndDescendants()
        {
            yield return this;
            foreach (var c in children) foreach (var d in c.SelfAndDescendants()) yield return d;
        }

        // Size from the style's px values, else the parent's; position from left/top.
        public Rect layout => new Rect(style.left.px, style.top.px,
            style.width.set ? style.width.px : parent?.layout.width ?? 0f, style.height.set ? style.height.px : parent?.layout.height ?? 0f);
        /// <summary>
        /// The offset adds only each ancestor's left, top and transform position, with no scale or
        /// rotation, unlike Unity, which uses the full world transform.
        /// </summary>
        Vector2 WorldOffset()
        {
            Vector2 o = default;
            for (var e = this; e != null; e = e.parent) o += new Vector2(e.layout.x + e.transform.position.x, e.layout.y + e.transform.position.y);
            return o;
        }
        public Vector2 LocalToWorld(Vector2 p) => p + WorldOffset();
        public Vector2 WorldToLocal(Vector2 p) => p - WorldOffset();

        public void RegisterCallback<T>(EventCallback<T> callback) where T : EventBase
        {
            callbacks ??= new Dictionary<Type, List<Delegate>>();
            if (!callbacks.TryGetValue(typeof(T), out var list)) callbacks[typeof(T)] = list = new List<Delegate>();
            if (!list.Contains(callback)) list.Add(callback);
        }
        public void UnregisterCallback<T>(EventCallback<T> callback) where T : EventBase
        {
            if (callbacks != null && callbacks.TryGetValue(typeof(T), out var list)) list.Remove(callback);
        }

        // Sends the event to this element, then up its ancestors; an exception is printed and dispatch goes on.
        internal void Send<T>(T evt) where T : EventBase
        {
            evt.target = this;
            for (var e = this; e != null; e = e.parent)
            {
                if (e.callbacks == null || !e.callbacks.TryGetValue(typeof(T), out var list)) continue;
                foreach (var cb in list.ToArray())
                    try { ((EventCallback<T>)cb)(evt); } catch (Exception ex) { Debug.LogException(ex); }
            }
        }

        internal VisualElement Top() { var e = this; while (e.parent != null) e = e.parent; return e; }

        public class UxmlFactory : UxmlFactory<VisualElement, UxmlTraits> { }
        public class UxmlTraits : UnityEngine.UIElements.UxmlTraits
        {
            public override void Init(VisualElement ve, IUxmlAttributes bag, CreationContext cc)
            {
                if (bag.TryGetAttributeValue("name", out var n)) ve.name = n;
                if (bag.TryGetAttributeValue("class", out var c))
                    foreach (var k in c.Split(' ', StringSplitOptions.RemoveEmptyEntries)) ve.AddToClassList(k);
                // Only name, class and text are read, and attributes such as style, picking-mode
                // and tooltip are ignored, unlike Unity's traits, which apply them.
                if (ve is TextElement t && bag.TryGetAttributeValue("text", out var s)) t.text = s;
            }
        }
    }

    public class TextElement : VisualElement { public string text { get; set; } = ""; }
    public class Label : TextElement { }
    public class Button : TextElement { }

    // Children as the game's Slider looks them up: an input box (class "unity-slider-int__input") holding the dragger ("unity-dragger").
    public class SliderInt : VisualElement
    {
        internal int low, high, current;
        /// <summary>
        /// The label, direction and page size are ignored, so there is no label child. If start is
        /// greater than end, setting value throws from Math.Clamp, unlike Unity, which allows an
        /// inverted range.
        /// </summary>
        public SliderInt(string label, int start, int end, SliderDirection direction, float pageSize)
        {
            low = start; high = end;
            var input = new VisualElement();
            input.AddToClassList("unity-slider-int__input");
            input.Add(new VisualElement { name = "unity-dragger" });
            Add(input);
        }
        public int value
        {
            get => current;
            set
            {
                int v = Math.Clamp(value, low, high);
                if (v == current) return;
                current = v;
                Send(new ChangeEvent<int> { newValue = v });
            }
        }
    }

    public class UIDocument : MonoBehaviour
    {
        VisualElement root;
        /// <summary>
        /// The root has a fixed size of 1920 by 1080, unlike Unity, where it follows the panel's
        /// size.
        /// </summary>
        public VisualElement rootVisualElement => root ??= new VisualElement { document = this, style = { width = 1920, height = 1080 } };
    }

    public interface IUxmlAttributes { bool TryGetAttributeValue(string attributeName, out string value); }
    public struct CreationContext { }

    public abstract class UxmlTraits { public virtual void Init(VisualElement ve, IUxmlAttributes bag, CreationContext cc) { } }

    internal interface IStandInFactory { VisualElement Create(IUxmlAttributes bag, CreationContext cc); }

    public class UxmlFactory<TCreatedType, TTraits> : IStandInFactory where TCreatedType : VisualElement, new() where TTraits : UxmlTraits, new()
    {
        VisualElement IStandInFactory.Create(IUxmlAttributes bag, CreationContext cc)
        {
            var ve = new TCreatedType();
            new TTraits().Init(ve, bag, cc);
            return ve;
        }
    }

    public class UxmlStringAttributeDescription
    {
        public string name { get; set; }
        public string defaultValue { get; set; }
        public string GetValueFromBag(IUxmlAttributes bag, CreationContext cc) => bag.TryGetAttributeValue(name, out var v) ? v : defaultValue;
    }

    // UXML: each tag (any prefix or namespace) names a stand-in element or a project element class; <Style> is ignored.
    public class VisualTreeAsset : ScriptableObject
    {
        XmlDocument xml; string path;
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        internal static VisualTreeAsset StandInFromFile(string path)
        {
            var xml = new XmlDocument();
            xml.Load(path);
            return new VisualTreeAsset { xml = xml, path = path };
        }

        public VisualElement CloneTree() { var ve = new VisualElement(); CloneTree(ve); return ve; }
        public void CloneTree(VisualElement target) { foreach (var e in Elements(xml.DocumentElement)) target.Add(Make(e)); }

        static IEnumerable<XmlElement> Elements(XmlElement parent) => parent.ChildNodes.OfType<XmlElement>().Where(e => e.LocalName != "Style");

        VisualElement Make(XmlElement xe)
        {
            var type = Find(xe.LocalName) ?? throw new Exception($"UXML {path}: unknown element <{xe.Name}>");
            var bag = new Bag { xe = xe };
            var factory = type.GetNestedType("UxmlFactory");
            VisualElement ve;
            if (factory != null && typeof(IStandInFactory).IsAssignableFrom(factory))
                ve = ((IStandInFactory)Activator.CreateInstance(factory)).Create(bag, default);
            else
            {
                ve = (VisualElement)Activator.CreateInstance(type);
                new VisualElement.UxmlTraits().Init(ve, bag, default);
            }
            foreach (var child in Elements(xe)) ve.Add(Make(child));
            return ve;
        }

        static Type Find(string tag)
        {
            if (types.TryGetValue(tag, out var t)) return t;
            string shortName = tag.Substring(tag.LastIndexOf('.') + 1);
            var all = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes()).Where(x => typeof(VisualElement).IsAssignableFrom(x)).ToList();
            // A full-name match is tried first, then any VisualElement type with the same short
            // name in any namespace, and a miss is cached as null. Unity resolves a tag through
            // its xmlns namespace.
            return types[tag] = all.FirstOrDefault(x => x.FullName == tag) ?? all.FirstOrDefault(x => x.Name == shortName);
        }

        class Bag : IUxmlAttributes
        {
            internal XmlElement xe;
            public bool TryGetAttributeValue(string attributeName, out string value)
            {
                var a = xe.GetAttributeNode(attributeName);
                value = a?.Value;
                return a != null;
            }
        }
    }

    // The engine's and console's way into the UI (stand-in only).
    internal static class StandInUI
    {
        internal static readonly List<ScheduledItem> items = new List<ScheduledItem>();
        static VisualElement hovered;

        static IEnumerable<VisualElement> Roots() => StandIn.Live<UIDocument>().Select(d => d.rootVisualElement);

        // Scheduled items run on the frame clock while their element is under a live document.
        internal static void Step()
        {
            var roots = new HashSet<VisualElement>(Roots());
            double now = Time.time * 1000.0 + 1.0;
            foreach (var item in items.ToArray())
            {
                if (item.due > now || !roots.Contains(item.element.Top())) continue;
                if (item.until != null && item.until()) { items.Remove(item); continue; }
                try { item.action(); } catch (Exception ex) { Debug.LogException(ex); }
                if (item.every > 0) item.due = Math.Max(item.due + item.every, now - 1.0);
                else items.Remove(item);
            }
        }

        static bool Shown(VisualElement e) => e.style.display != DisplayStyle.None;

        static IEnumerable<VisualElement> Displayed(VisualElement e)
        {
            if (!Shown(e)) yield break;
            yield return e;
            foreach (var c in e.Children()) foreach (var d in Displayed(c)) yield return d;
        }

        static VisualElement Find(string text, int nth) => Roots().SelectMany(Displayed)
            .Where(e => e.name == text || (e is TextElement t && t.text == text)).Skip(Math.Max(nth, 1) - 1).FirstOrDefault();

        internal static bool Click(string text, int nth)
        {
            var e = Find(text, nth);
            e?.Send(new ClickEvent());
            return e != null;
        }

        internal static bool Hover(string text, int nth)
        {
            var e = Find(text, nth);
            if (e == null) return false;
            if (hovered != null && hovered != e) hovered.Send(new MouseOutEvent());
            hovered = e;
            e.Send(new MouseEnterEvent());
            e.Send(new MouseOverEvent());
            return true;
        }

        // As a drag: the slider takes mouse capture, its value changes, then it releases capture.
        internal static bool Slide(string name, int value)
        {
            var slider = Roots().SelectMany(Displayed).Where(e => e.name == name).Select(e => e.Q<SliderInt>()).FirstOrDefault(s => s != null);
            if (slider == null) return false;
            slider.Send(new MouseCaptureEvent());
            slider.value = value;
            slider.Send(new MouseCaptureOutEvent());
            return true;
        }

        // Each displayed screen (child of a document root) as a header, then its displayed texts as "Parent/Name: text".
        internal static IEnumerable<string> ScreenLines()
        {
            foreach (var root in Roots())
                foreach (var screen in root.Children().Where(Shown).ToList())
                {
                    string title = Title(screen);
                    yield return "[Screen] " + title;
                    foreach (var line in Texts(screen, title)) yield return "  " + line;
                }
        }

        static string Title(VisualElement e) => string.IsNullOrEmpty(e.name) ? e.GetType().Name : e.name;

        static IEnumerable<string> Texts(VisualElement e, string parentName)
        {
            foreach (var c in e.Children().Where(Shown).ToList())
            {
                if (c is TextElement t && !string.IsNullOrEmpty(t.text))
                    yield return $"{parentName}/{Title(c)}: {t.text.TrimEnd('\n').Replace("\n", " | ")}";
                foreach (var line in Texts(c, string.IsNullOrEmpty(c.name) ? parentName : c.name)) yield return line;
            }
        }
    }
}
