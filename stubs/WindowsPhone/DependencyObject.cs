// Stand-in for Silverlight's dependency property system (System.Windows.DependencyObject and friends).
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Data;
using System.Windows.Threading;

namespace System.Windows
{
    public delegate void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e);

    public class PropertyMetadata
    {
        internal bool HasDefault;
        public PropertyMetadata(object defaultValue) { DefaultValue = defaultValue; HasDefault = true; }
        public PropertyMetadata(PropertyChangedCallback propertyChangedCallback) { PropertyChangedCallback = propertyChangedCallback; }
        public PropertyMetadata(object defaultValue, PropertyChangedCallback propertyChangedCallback) : this(defaultValue) { PropertyChangedCallback = propertyChangedCallback; }
        public object DefaultValue { get; private set; }
        public PropertyChangedCallback PropertyChangedCallback { get; private set; }
    }

    public class DependencyPropertyChangedEventArgs : EventArgs
    {
        internal DependencyPropertyChangedEventArgs(DependencyProperty property, object oldValue, object newValue) { Property = property; OldValue = oldValue; NewValue = newValue; }
        public DependencyProperty Property { get; private set; }
        public object OldValue { get; private set; }
        public object NewValue { get; private set; }
    }

    public delegate void DependencyPropertyChangedEventHandler(object sender, DependencyPropertyChangedEventArgs e);

    public sealed class DependencyProperty
    {
        static readonly Dictionary<(Type, string), DependencyProperty> registry = new Dictionary<(Type, string), DependencyProperty>();

        internal string Name;
        internal Type PropertyType, OwnerType;
        internal PropertyMetadata Metadata;
        internal bool IsAttached;
        object defaultValue;

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata)
        {
            var dp = new DependencyProperty { Name = name, PropertyType = propertyType, OwnerType = ownerType, Metadata = typeMetadata };
            // A value type with no default given starts at default(T), as in Silverlight.
            dp.defaultValue = typeMetadata != null && typeMetadata.HasDefault && typeMetadata.DefaultValue != null ? typeMetadata.DefaultValue
                : propertyType.IsValueType ? Activator.CreateInstance(propertyType) : null;
            lock (registry) registry[(ownerType, name)] = dp;
            return dp;
        }

        public static DependencyProperty RegisterAttached(string name, Type propertyType, Type ownerType, PropertyMetadata defaultMetadata)
        {
            var dp = Register(name, propertyType, ownerType, defaultMetadata);
            dp.IsAttached = true;
            return dp;
        }

        internal object DefaultValue { get { return defaultValue; } }

        /// <summary>The property registered under this name on the type or one of its bases.</summary>
        internal static DependencyProperty Find(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                RuntimeHelpers.RunClassConstructor(t.TypeHandle);
                lock (registry)
                    if (registry.TryGetValue((t, name), out var dp)) return dp;
            }
            return null;
        }

        public override string ToString() { return OwnerType.Name + "." + Name; }
    }

    public abstract partial class DependencyObject
    {
        readonly Dictionary<DependencyProperty, object> values = new Dictionary<DependencyProperty, object>();
        internal Dictionary<DependencyProperty, BindingExpressionBase> bindings;

        /// <summary>
        /// With no Deployment.Current the Dispatcher stays null, and CheckAccess then returns true
        /// on any thread, whereas a Silverlight object is always tied to the UI thread's
        /// dispatcher.
        /// </summary>
        protected DependencyObject() { Dispatcher = Deployment.Current != null ? Deployment.Current.Dispatcher : null; }

        public Dispatcher Dispatcher { get; internal set; }
        public bool CheckAccess() { return Dispatcher == null || Dispatcher.CheckAccess(); }

        /// <summary>Raised after any effective value change (bindings and template bindings listen here).</summary>
        internal event Action<DependencyObject, DependencyPropertyChangedEventArgs> AnyPropertyChanged;

        /// <summary>
        /// Neither GetValue nor SetValue checks the calling thread, so both work off the UI thread
        /// here, unlike Silverlight, which throws UnauthorizedAccessException for cross-thread
        /// access to a dependency object.
        /// </summary>
        public object GetValue(DependencyProperty dp)
        {
            if (values.TryGetValue(dp, out var v)) return v;
            return GetUnsetValue(dp);
        }

        internal virtual object GetUnsetValue(DependencyProperty dp) { return dp.DefaultValue; }

        internal bool HasLocalValue(DependencyProperty dp) { return values.ContainsKey(dp); }

        public void SetValue(DependencyProperty dp, object value)
        {
            BindingExpressionBase b = null;
            if (bindings != null && bindings.TryGetValue(dp, out b) && !b.KeepsOnLocalSet)
            {
                b.Detach();
                bindings.Remove(dp);
                b = null;
            }
            SetValueCore(dp, value);
            if (b != null) b.OnTargetChanged();
        }

        public void ClearValue(DependencyProperty dp)
        {
            if (bindings != null && bindings.TryGetValue(dp, out var b)) { b.Detach(); bindings.Remove(dp); }
            var old = GetValue(dp);
            values.Remove(dp);
            Changed(dp, old, GetValue(dp));
        }

        internal void SetValueCore(DependencyProperty dp, object value)
        {
            value = ValueConverter.Coerce(value, dp.PropertyType);
            var old = GetValue(dp);
            values[dp] = value;
            Changed(dp, old, value);
        }

        /// <summary>Tells of an effective value change that came from the tree, not from a local value.</summary>
        internal void Changed(DependencyProperty dp, object old, object value)
        {
            if (Equals(old, value)) return;
            var e = new DependencyPropertyChangedEventArgs(dp, old, value);
            OnPropertyChangedCore(e);
            if (dp.Metadata != null && dp.Metadata.PropertyChangedCallback != null) dp.Metadata.PropertyChangedCallback(this, e);
            AnyPropertyChanged?.Invoke(this, e);
        }

        internal virtual void OnPropertyChangedCore(DependencyPropertyChangedEventArgs e) { }

        internal void SetBindingExpression(DependencyProperty dp, BindingExpressionBase expression)
        {
            if (bindings == null) bindings = new Dictionary<DependencyProperty, BindingExpressionBase>();
            if (bindings.TryGetValue(dp, out var old)) old.Detach();
            bindings[dp] = expression;
            expression.Attach();
        }

        internal IEnumerable<BindingExpressionBase> Bindings { get { return bindings != null ? new List<BindingExpressionBase>(bindings.Values) : new List<BindingExpressionBase>(); } }
    }

    public class Deployment : DependencyObject
    {
        internal Deployment(Dispatcher dispatcher) { Dispatcher = dispatcher; }
        public static Deployment Current { get; internal set; }
    }
}
