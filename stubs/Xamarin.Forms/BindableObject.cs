// Stand-in for Xamarin.Forms: bindable objects, bindable properties and data bindings.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Xamarin.Forms
{
    public enum BindingMode { Default, TwoWay, OneWay, OneWayToSource, OneTime }

    public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue);

    public sealed class BindableProperty
    {
        BindableProperty() { }

        public string PropertyName { get; private set; }
        public Type ReturnType { get; private set; }
        public object DefaultValue { get; private set; }
        public BindingMode DefaultBindingMode { get; private set; }
        internal BindingPropertyChangedDelegate PropertyChanged { get; private set; }

        /// <summary>
        /// Takes only the change callback, with no validate, coerce, changing or
        /// default-value-creator arguments as in Xamarin.Forms.
        /// </summary>
        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType,
            object defaultValue = null, BindingMode defaultBindingMode = BindingMode.OneWay,
            BindingPropertyChangedDelegate propertyChanged = null)
        {
            if (defaultValue == null && returnType.IsValueType)
                defaultValue = Activator.CreateInstance(returnType);
            return new BindableProperty
            {
                PropertyName = propertyName,
                ReturnType = returnType,
                DefaultValue = defaultValue,
                DefaultBindingMode = defaultBindingMode == BindingMode.Default ? BindingMode.OneWay : defaultBindingMode,
                PropertyChanged = propertyChanged
            };
        }
    }

    public abstract class BindingBase
    {
        public BindingMode Mode { get; set; }
    }

    /// <summary>
    /// Has only Path and Mode, with no Source, Converter or StringFormat, so every binding reads
    /// from the target's BindingContext.
    /// </summary>
    public class Binding : BindingBase
    {
        public Binding(string path, BindingMode mode = BindingMode.Default)
        {
            Path = path;
            Mode = mode;
        }

        public string Path { get; set; }
    }

    public class BindableObject : INotifyPropertyChanged
    {
        public static readonly BindableProperty BindingContextProperty =
            BindableProperty.Create(nameof(BindingContext), typeof(object), typeof(BindableObject), null);

        readonly Dictionary<BindableProperty, object> values = new Dictionary<BindableProperty, object>();
        readonly Dictionary<BindableProperty, BindingExpression> bindings = new Dictionary<BindableProperty, BindingExpression>();
        bool ownBindingContext;

        public event PropertyChangedEventHandler PropertyChanged;

        public object BindingContext
        {
            get => GetValue(BindingContextProperty);
            set => SetValue(BindingContextProperty, value);
        }

        public object GetValue(BindableProperty property)
        {
            return values.TryGetValue(property, out var value) ? value : property.DefaultValue;
        }

        // A value set from code replaces a one-way binding; a two-way binding stays and receives the value.
        public void SetValue(BindableProperty property, object value)
        {
            if (bindings.TryGetValue(property, out var expression) && !expression.WritesToSource)
            {
                expression.Detach();
                bindings.Remove(property);
            }
            if (property == BindingContextProperty)
                ownBindingContext = true;
            SetValueCore(property, value, null);
        }

        public void SetBinding(BindableProperty property, BindingBase binding)
        {
            RemoveBinding(property);
            var mode = binding.Mode == BindingMode.Default ? property.DefaultBindingMode : binding.Mode;
            var expression = new BindingExpression(this, property, (Binding)binding, mode);
            bindings[property] = expression;
            expression.Apply(BindingContext);
        }

        public void RemoveBinding(BindableProperty property)
        {
            if (bindings.TryGetValue(property, out var old))
            {
                old.Detach();
                bindings.Remove(property);
            }
        }

        // Sets a value while keeping any binding on the property (used by the controls themselves and by bindings).
        internal void SetValueCore(BindableProperty property, object value, BindingExpression from)
        {
            // Values from code and from bindings both pass through TypeConversion, which turns an
            // unconvertible value into null or the type's zero. Xamarin.Forms instead throws
            // ArgumentException from SetValue, and leaves the target unchanged when a binding's
            // value can't be converted.
            value = TypeConversion.Convert(value, property.ReturnType);
            var old = GetValue(property);
            values[property] = value;
            if (Equals(old, value))
                return;
            // No PropertyChanging event is raised before the change, unlike Xamarin.Forms.
            property.PropertyChanged?.Invoke(this, old, value);
            if (property == BindingContextProperty)
                OnBindingContextChanged();
            OnPropertyChanged(property.PropertyName);
            if (from == null && bindings.TryGetValue(property, out var expression) && expression.WritesToSource)
                expression.UpdateSource(value);
        }

        public static void SetInheritedBindingContext(BindableObject bindable, object value)
        {
            if (bindable == null || bindable.ownBindingContext)
                return;
            bindable.SetValueCore(BindingContextProperty, value, null);
        }

        /// <summary>
        /// Raises no BindingContextChanged event, unlike Xamarin.Forms.
        /// </summary>
        protected virtual void OnBindingContextChanged()
        {
            var context = BindingContext;
            foreach (var expression in bindings.Values.ToList())
                expression.Apply(context);
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    // Follows a (dotted) path from the binding context, listening to INotifyPropertyChanged at each step.
    internal sealed class BindingExpression
    {
        readonly BindableObject target;
        readonly BindableProperty property;
        readonly string[] parts;
        readonly BindingMode mode;
        readonly List<(INotifyPropertyChanged Source, PropertyChangedEventHandler Handler)> listeners =
            new List<(INotifyPropertyChanged, PropertyChangedEventHandler)>();
        object context;
        object lastObject;
        PropertyInfo lastProperty;
        bool updating;

        public BindingExpression(BindableObject target, BindableProperty property, Binding binding, BindingMode mode)
        {
            this.target = target;
            this.property = property;
            this.mode = mode;
            var path = (binding.Path ?? "").Trim();
            parts = path == "" || path == "." ? new string[0] : path.Split('.').Select(p => p.Trim()).ToArray();
        }

        public bool WritesToSource => mode == BindingMode.TwoWay || mode == BindingMode.OneWayToSource;

        public void Apply(object newContext)
        {
            context = newContext;
            if (mode == BindingMode.OneWayToSource)
            {
                Resolve(false);
                UpdateSource(target.GetValue(property));
            }
            else
                UpdateTarget();
        }

        public void Detach()
        {
            foreach (var (source, handler) in listeners)
                source.PropertyChanged -= handler;
            listeners.Clear();
        }

        object Resolve(bool listen)
        {
            Detach();
            lastObject = null;
            lastProperty = null;
            object current = context;
            for (int i = 0; i < parts.Length; i++)
            {
                if (current == null)
                    return property.DefaultValue;
                if (listen && current is INotifyPropertyChanged notifier)
                {
                    var name = parts[i];
                    PropertyChangedEventHandler handler = (s, e) =>
                    {
                        if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name)
                            UpdateTarget();
                    };
                    notifier.PropertyChanged += handler;
                    listeners.Add((notifier, handler));
                }
                // Each step must be a public instance property. An indexer step such as Items[0]
                // finds none and yields the default, where Xamarin.Forms reads through the
                // indexer.
                var info = current.GetType().GetProperty(parts[i], BindingFlags.Public | BindingFlags.Instance);
                if (info == null)
                    return property.DefaultValue;
                if (i == parts.Length - 1)
                {
                    lastObject = current;
                    lastProperty = info;
                }
                current = info.GetValue(current);
            }
            return current;
        }

        void UpdateTarget()
        {
            if (updating)
                return;
            var value = Resolve(mode != BindingMode.OneTime);
            updating = true;
            try { target.SetValueCore(property, value, this); }
            finally { updating = false; }
        }

        public void UpdateSource(object value)
        {
            if (updating || lastObject == null || !lastProperty.CanWrite)
                return;
            updating = true;
            try { lastProperty.SetValue(lastObject, TypeConversion.Convert(value, lastProperty.PropertyType)); }
            finally { updating = false; }
        }
    }

    // Simple value conversions used by bindings: to string, enums, IConvertible, implicit operators.
    internal static class TypeConversion
    {
        public static object Convert(object value, Type type)
        {
            var underlying = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null)
                return type.IsValueType && underlying == type ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(value))
                return value;
            try
            {
                if (underlying == typeof(string))
                    return value.ToString();
                if (underlying.IsEnum)
                    return value is string s ? Enum.Parse(underlying, s) : Enum.ToObject(underlying, value);
                var implicitOperator = FindImplicit(underlying, value.GetType()) ?? FindImplicit(value.GetType(), value.GetType(), underlying);
                if (implicitOperator != null)
                    return implicitOperator.Invoke(null, new[] { value });
                if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(underlying))
                    return System.Convert.ChangeType(value, underlying, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
            }
            return underlying.IsValueType ? Activator.CreateInstance(underlying) : null;
        }

        static MethodInfo FindImplicit(Type owner, Type from, Type to = null)
        {
            to = to ?? owner;
            return owner.GetMethods(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(m => m.Name == "op_Implicit" && m.ReturnType == to
                    && m.GetParameters()[0].ParameterType.IsAssignableFrom(from));
        }
    }
}
