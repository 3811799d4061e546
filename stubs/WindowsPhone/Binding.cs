// Stand-in for Silverlight data binding: {Binding} with Path, Mode, Converter, ElementName, Source, and TemplateBinding.
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace System.Windows.Data
{
    /// <summary>
    /// There is no OneTime here. Silverlight's BindingMode also has OneTime = 2, which reads the
    /// source once and never follows its changes.
    /// </summary>
    public enum BindingMode { OneWay = 1, TwoWay = 3 }

    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public class Binding
    {
        public Binding() { Mode = BindingMode.OneWay; }
        public Binding(string path) : this() { Path = new PropertyPath(path); }
        public PropertyPath Path { get; set; }
        public BindingMode Mode { get; set; }
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public CultureInfo ConverterCulture { get; set; }
        public string ElementName { get; set; }
        public object Source { get; set; }
        public string StringFormat { get; set; }
        public object FallbackValue { get; set; }
        public object TargetNullValue { get; set; }
    }

    public abstract class BindingExpressionBase
    {
        internal DependencyObject Target;
        internal DependencyProperty Property;
        internal virtual bool KeepsOnLocalSet { get { return false; } }
        internal virtual bool UsesInheritedSource { get { return false; } }
        internal abstract void Attach();
        internal abstract void Detach();
        internal abstract void Refresh();
        internal virtual void OnTargetChanged() { }
    }

    /// <summary>Binds a target property to a path on the data context, a named element or a given source.</summary>
    public class BindingExpression : BindingExpressionBase
    {
        readonly Binding binding;
        readonly List<Action> unhook = new List<Action>();
        object leaf; string leafName;
        bool updating;

        internal BindingExpression(DependencyObject target, DependencyProperty dp, Binding binding) { Target = target; Property = dp; this.binding = binding; }

        internal override bool KeepsOnLocalSet { get { return binding.Mode == BindingMode.TwoWay; } }
        internal override bool UsesInheritedSource { get { return binding.Source == null; } }

        internal override void Attach() { Refresh(); }
        internal override void Detach() { Unhook(); }

        void Unhook() { foreach (var u in unhook) u(); unhook.Clear(); }

        object ResolveSource()
        {
            if (binding.Source != null) return binding.Source;
            var fe = Target as FrameworkElement;
            if (binding.ElementName != null) return fe?.FindName(binding.ElementName);
            if (fe == null) return null;
            if (Property == FrameworkElement.DataContextProperty) return (fe.ParentCore as FrameworkElement)?.DataContext;
            return fe.DataContext;
        }

        internal override void Refresh()
        {
            Unhook();
            object value = ResolveSource();
            leaf = null; leafName = null;
            var steps = binding.Path == null ? new string[0] : binding.Path.Steps;
            bool resolved = value != null || steps.Length == 0;
            for (int i = 0; i < steps.Length && value != null; i++)
            {
                var owner = value;
                var name = steps[i];
                Hook(owner, name);
                if (i == steps.Length - 1) { leaf = owner; leafName = name; }
                value = ReadMember(owner, name, out resolved);
                if (!resolved) break;
            }
            if (value == null && steps.Length > 0 && leaf == null) resolved = false;
            SetTarget(resolved ? value : binding.FallbackValue, resolved);
        }

        void Hook(object owner, string name)
        {
            if (owner is DependencyObject d && DependencyProperty.Find(d.GetType(), name) is DependencyProperty dp)
            {
                Action<DependencyObject, DependencyPropertyChangedEventArgs> h = (s, e) => { if (e.Property == dp) Refresh(); };
                d.AnyPropertyChanged += h;
                unhook.Add(() => d.AnyPropertyChanged -= h);
            }
            else if (owner is INotifyPropertyChanged npc)
            {
                PropertyChangedEventHandler h = (s, e) => { if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name) Refresh(); };
                npc.PropertyChanged += h;
                unhook.Add(() => npc.PropertyChanged -= h);
            }
        }

        static object ReadMember(object owner, string name, out bool found)
        {
            found = true;
            if (owner is DependencyObject d && DependencyProperty.Find(d.GetType(), name) is DependencyProperty dp) return d.GetValue(dp);
            var p = owner.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static); // static: the resource strings class
            if (p != null) return p.GetValue(owner);
            found = false;
            return null;
        }

        void SetTarget(object value, bool resolved)
        {
            if (resolved)
            {
                if (binding.Converter != null)
                    value = binding.Converter.Convert(value, Property.PropertyType, binding.ConverterParameter, binding.ConverterCulture ?? CultureInfo.CurrentCulture);
                if (value == null && binding.TargetNullValue != null) value = binding.TargetNullValue;
                if (binding.StringFormat != null && value != null) value = string.Format(CultureInfo.CurrentCulture, binding.StringFormat.Contains("{") ? binding.StringFormat : "{0:" + binding.StringFormat + "}", value);
            }
            if (value == null && Property.PropertyType.IsValueType) value = Property.DefaultValue;
            updating = true;
            try { Target.SetValueCore(Property, value); }
            finally { updating = false; }
        }

        internal override void OnTargetChanged()
        {
            // Each call writes the source at once, and Binding here has no UpdateSourceTrigger.
            // Silverlight writes a TextBox's Text back only when the box loses focus.
            if (updating || binding.Mode != BindingMode.TwoWay || leaf == null) return;
            object value = Target.GetValue(Property);
            if (binding.Converter != null)
                value = binding.Converter.ConvertBack(value, typeof(object), binding.ConverterParameter, binding.ConverterCulture ?? CultureInfo.CurrentCulture);
            if (leaf is DependencyObject d && DependencyProperty.Find(d.GetType(), leafName) is DependencyProperty dp) { d.SetValue(dp, value); return; }
            var p = leaf.GetType().GetProperty(leafName, BindingFlags.Public | BindingFlags.Instance);
            if (p != null && p.CanWrite) p.SetValue(leaf, ValueConverter.Coerce(value, p.PropertyType));
        }
    }

    /// <summary>{TemplateBinding Property}: one way from the templated control.</summary>
    internal class TemplateBindingExpression : BindingExpressionBase
    {
        readonly DependencyObject source; readonly DependencyProperty sourceProperty;
        Action<DependencyObject, DependencyPropertyChangedEventArgs> handler;

        internal TemplateBindingExpression(DependencyObject target, DependencyProperty dp, DependencyObject source, DependencyProperty sourceProperty)
        { Target = target; Property = dp; this.source = source; this.sourceProperty = sourceProperty; }

        internal override void Attach()
        {
            handler = (s, e) => { if (e.Property == sourceProperty) Refresh(); };
            source.AnyPropertyChanged += handler;
            Refresh();
        }

        internal override void Detach() { source.AnyPropertyChanged -= handler; }
        internal override void Refresh() { Target.SetValueCore(Property, source.GetValue(sourceProperty)); }
    }
}

namespace System.Windows
{
    public sealed class PropertyPath
    {
        public PropertyPath(string path) { Path = path ?? ""; }
        public PropertyPath(DependencyProperty dependencyProperty) { Path = dependencyProperty.Name; Property = dependencyProperty; }
        /// <summary>
        /// The path parameters are dropped, whereas Silverlight substitutes them for numbered steps
        /// in the path. A step such as (0) stays the literal name 0 here.
        /// </summary>
        public PropertyPath(string path, params object[] pathParameters) : this(path) { }
        public string Path { get; private set; }
        internal DependencyProperty Property;

        /// <summary>"(A.B).(C.D).E" → "A.B", "C.D", "E"; "" and "." → none.</summary>
        internal string[] Steps
        {
            get
            {
                var steps = new List<string>();
                int i = 0;
                while (i < Path.Length)
                {
                    if (Path[i] == '.' || char.IsWhiteSpace(Path[i])) { i++; continue; }
                    int end;
                    if (Path[i] == '(')
                    {
                        end = Path.IndexOf(')', i);
                        if (end < 0) end = Path.Length;
                        steps.Add(Path.Substring(i + 1, end - i - 1).Trim());
                        i = end + 1;
                    }
                    else
                    {
                        // Indexers are not split out: a step such as Children[0] stays whole as
                        // one name, where a Silverlight path indexes into the collection.
                        end = Path.IndexOf('.', i);
                        if (end < 0) end = Path.Length;
                        steps.Add(Path.Substring(i, end - i).Trim());
                        i = end;
                    }
                }
                return steps.ToArray();
            }
        }
    }
}
