// Stand-in for Xamarin.Forms: BindableObject, BindableProperty and Binding (bindings follow INotifyPropertyChanged
// sources along dotted paths, two-way where the mode says so; BindingContext is inherited down the element tree).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Xamarin.Forms.Xaml;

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
        internal BindingPropertyChangedDelegate Changed;

        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
            BindingMode defaultBindingMode = BindingMode.OneWay, BindingPropertyChangedDelegate propertyChanged = null)
        {
            return new BindableProperty
            {
                PropertyName = propertyName, ReturnType = returnType, DefaultBindingMode = defaultBindingMode, Changed = propertyChanged,
                DefaultValue = defaultValue ?? (returnType.IsValueType ? Activator.CreateInstance(returnType) : null)
            };
        }
    }

    public abstract class BindingBase
    {
        public BindingMode Mode { get; set; }
    }

    public sealed class Binding : BindingBase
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
        readonly Dictionary<BindableProperty, object> values = new Dictionary<BindableProperty, object>();
        readonly Dictionary<BindableProperty, BindingExpression> bindings = new Dictionary<BindableProperty, BindingExpression>();
        object context;
        bool contextSet;

        public event PropertyChangedEventHandler PropertyChanged;

        public object BindingContext
        {
            get { return context; }
            set { contextSet = true; ChangeContext(value); }
        }

        public object GetValue(BindableProperty property)
        {
            return values.TryGetValue(property, out var value) ? value : property.DefaultValue;
        }

        public void SetValue(BindableProperty property, object value)
        {
            // A value set this way leaves any binding on the property in place, so the next change
            // at the source overwrites it; Xamarin.Forms removes a OneWay or OneTime binding when
            // SetValue is called.
            SetValue(property, value, true);
        }

        public void SetBinding(BindableProperty targetProperty, BindingBase binding)
        {
            if (bindings.TryGetValue(targetProperty, out var old))
                old.Detach();
            // Only Binding is accepted here: any other BindingBase throws InvalidCastException,
            // while Xamarin.Forms also takes others, such as TemplateBinding.
            var expression = bindings[targetProperty] = new BindingExpression((Binding)binding, this, targetProperty);
            if (context != null)
                expression.Apply(context);
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        internal void SetValue(BindableProperty property, object value, bool toSource)
        {
            if (value != null && !property.ReturnType.IsInstanceOfType(value))
                value = XamlLoader.Convert(value, property.ReturnType);
            var old = GetValue(property);
            values[property] = value;
            if (Equals(old, value))
                return;
            OnPropertyChanged(property.PropertyName);
            property.Changed?.Invoke(this, old, value);
            if (toSource && bindings.TryGetValue(property, out var binding))
                binding.PushBack(value);
        }

        // The context given by the parent; a context set on the object itself wins.
        internal void InheritContext(object value)
        {
            if (!contextSet)
                ChangeContext(value);
        }

        void ChangeContext(object value)
        {
            if (ReferenceEquals(context, value))
                return;
            context = value;
            foreach (var binding in bindings.Values.ToList())
                binding.Apply(value);
            // Changing the context raises no PropertyChanged here; Xamarin.Forms raises it with
            // the name BindingContext.
            OnContextChanged();
        }

        internal virtual void OnContextChanged() { }
    }

    // One binding applied to one target property: watches every object along the path.
    sealed class BindingExpression
    {
        readonly Binding binding;
        readonly BindableObject target;
        readonly BindableProperty property;
        readonly List<(INotifyPropertyChanged, PropertyChangedEventHandler)> watched = new List<(INotifyPropertyChanged, PropertyChangedEventHandler)>();
        object root, leaf;
        PropertyInfo leafProperty;

        internal BindingExpression(Binding binding, BindableObject target, BindableProperty property)
        {
            this.binding = binding;
            this.target = target;
            this.property = property;
        }

        BindingMode Mode => binding.Mode == BindingMode.Default ? property.DefaultBindingMode : binding.Mode;

        internal void Apply(object source)
        {
            Detach();
            root = source;
            leaf = null;
            leafProperty = null;
            if (source == null)
                return;
            var parts = (binding.Path ?? ".").Split('.').Where(p => p.Length > 0).ToArray();
            object value = source;
            for (int i = 0; i < parts.Length; i++)
            {
                var part = parts[i];
                if (value is INotifyPropertyChanged notifier && Mode != BindingMode.OneTime)
                {
                    PropertyChangedEventHandler handler = (s, e) =>
                    {
                        if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == part)
                            Apply(root);
                    };
                    notifier.PropertyChanged += handler;
                    watched.Add((notifier, handler));
                }
                // Each part is looked up only as a plain public property, so an indexer part such
                // as Items[0] finds nothing and the target keeps its old value; Xamarin.Forms
                // binding paths accept indexers.
                var info = value.GetType().GetProperty(part);
                if (info == null)
                    return;
                leaf = value;
                leafProperty = info;
                value = info.GetValue(value);
                if (value == null && i < parts.Length - 1)
                    return;
            }
            if (Mode == BindingMode.OneWayToSource)
                PushBack(target.GetValue(property));
            else
                target.SetValue(property, XamlLoader.Convert(value, property.ReturnType), false);
        }

        internal void PushBack(object value)
        {
            if ((Mode == BindingMode.TwoWay || Mode == BindingMode.OneWayToSource) && leafProperty != null && leafProperty.CanWrite)
                leafProperty.SetValue(leaf, XamlLoader.Convert(value, leafProperty.PropertyType));
        }

        internal void Detach()
        {
            foreach (var (notifier, handler) in watched)
                notifier.PropertyChanged -= handler;
            watched.Clear();
        }
    }
}
