// Stand-in for Xamarin.Forms: XAML support. LoadFromXaml builds a page's tree at run time from the XAML that the build
// step (stubs/Forms/build) embeds as "<x:Class>.xaml": element types through xmlns, literal conversion, attached Grid.*,
// property elements, content properties, event handlers on the root's methods, {x:Static}, {Binding}, markup extensions,
// OnPlatform with x:TypeArguments, DataTemplate (built on demand), x:Name registered for FindByName.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class OnPlatform<T>
    {
        public T iOS { get; set; }
        public T Android { get; set; }

        public static implicit operator T(OnPlatform<T> onPlatform)
        {
            // On a platform other than Android or iOS this stub gives default(T). Xamarin.Forms'
            // OnPlatform<T> also has a Default value for that case.
            return Device.OS == TargetPlatform.Android ? onPlatform.Android : Device.OS == TargetPlatform.iOS ? onPlatform.iOS : default(T);
        }
    }
}

namespace Xamarin.Forms.PlatformConfiguration
{
    // Marks the namespace (imported by the app, nothing in it is used).
    public static class Android { }
}

namespace Xamarin.Forms.Xaml
{
    public interface IMarkupExtension
    {
        object ProvideValue(IServiceProvider serviceProvider);
    }

    public enum XamlCompilationOptions { Compile }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly | AttributeTargets.Module)]
    public sealed class XamlCompilationAttribute : Attribute
    {
        /// <summary>
        /// The option is dropped in this stub: nothing is compiled ahead of time, and a page's XAML
        /// is read only when LoadFromXaml is called.
        /// </summary>
        public XamlCompilationAttribute(XamlCompilationOptions xamlCompilationOptions) { }
    }

    public static class Extensions
    {
        // Builds onto the view the XAML embedded for callingType (resource "<full type name>.xaml").
        public static TXaml LoadFromXaml<TXaml>(this TXaml view, Type callingType)
        {
            using (var stream = callingType.Assembly.GetManifestResourceStream(callingType.FullName + ".xaml"))
            {
                if (stream == null)
                    throw new InvalidOperationException("No XAML resource for " + callingType.FullName);
                var loader = new XamlLoader(view, callingType.Assembly);
                var scope = new Dictionary<string, object>();
                if (view is Element element)
                    element.NameScope = scope;
                loader.Fill(view, XDocument.Load(stream, LoadOptions.SetLineInfo).Root, scope);
            }
            return view;
        }
    }

    sealed class XamlLoader
    {
        const string FormsNs = "http://xamarin.com/schemas/2014/forms", XNs = "http://schemas.microsoft.com/winfx/2009/xaml";
        const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        readonly object root;
        readonly Assembly home;

        internal XamlLoader(object root, Assembly home)
        {
            this.root = root;
            this.home = home;
        }

        // Applies the element's attributes, then its child elements in order, to target; x:Name goes to scope.
        internal void Fill(object target, XElement element, Dictionary<string, object> scope)
        {
            foreach (var attribute in element.Attributes().Where(a => !a.IsNamespaceDeclaration))
            {
                string ns = attribute.Name.NamespaceName, name = attribute.Name.LocalName;
                if (ns == XNs)
                {
                    // Only the name scope gets the object in this stub. Xamarin.Forms also sets a
                    // generated field on the root, whereas here code reaches named views through
                    // FindByName.
                    if (name == "Name")
                        scope[attribute.Value] = target;
                    continue;
                }
                int dot = name.IndexOf('.');
                var owner = dot < 0 ? null : ResolveType(element.GetDefaultNamespace().NamespaceName, name.Substring(0, dot), element);
                SetAttribute(target, owner, dot < 0 ? name : name.Substring(dot + 1), attribute.Value, element);
            }
            foreach (var child in element.Elements())
            {
                string name = child.Name.LocalName;
                int dot = name.IndexOf('.');
                if (dot > 0)
                    SetProperty(target, name.Substring(dot + 1), child.Elements().Select(c => Create(c, scope)).ToList(), child);
                else
                {
                    var content = target.GetType().GetCustomAttribute<ContentPropertyAttribute>(true)
                        ?? throw Error(child, target.GetType() + " has no content property");
                    SetProperty(target, content.Name, new List<object> { Create(child, scope) }, child);
                }
            }
        }

        object Create(XElement element, Dictionary<string, object> scope)
        {
            var type = ResolveType(element.Name.NamespaceName, element.Name.LocalName, element);
            if (type == typeof(DataTemplate))
            {
                var content = element.Elements().Single();
                return new DataTemplate(() =>
                {
                    var names = new Dictionary<string, object>();
                    var made = Create(content, names);
                    if (made is Element e)
                        e.NameScope = names;
                    return made;
                });
            }
            var instance = Activator.CreateInstance(type, true);
            Fill(instance, element, scope);
            return instance;
        }

        // Property element or content: one value that fits the property is set, else the values are added to its list.
        void SetProperty(object target, string name, List<object> values, XElement element)
        {
            var info = FindClrProperty(target.GetType(), name) ?? throw Error(element, target.GetType() + " has no property " + name);
            if (values.Count == 1 && info.GetSetMethod() != null && Fits(values[0], info.PropertyType))
                info.SetValue(target, Convert(values[0], info.PropertyType));
            else if (info.GetValue(target) is IList list)
                foreach (var value in values)
                    list.Add(value);
            else
                throw Error(element, "Cannot give " + name + " its value");
        }

        void SetAttribute(object target, Type owner, string name, string raw, XElement element)
        {
            var evt = owner == null ? target.GetType().GetEvent(name) : null;
            if (evt != null)
            {
                evt.AddEventHandler(target, Handler(evt.EventHandlerType, raw, element));
                return;
            }
            object value = raw.StartsWith("{") ? ProvideValue(raw.Substring(1, raw.Length - 2).Trim(), element) : raw;
            if (value is Binding binding)
            {
                ((BindableObject)target).SetBinding(FindBindable(owner ?? target.GetType(), name, element), binding);
                return;
            }
            var info = owner == null ? FindClrProperty(target.GetType(), name) : null;
            if (info != null && info.GetSetMethod() != null)
                info.SetValue(target, Convert(value, info.PropertyType));
            else
            {
                var property = FindBindable(owner ?? target.GetType(), name, element);
                ((BindableObject)target).SetValue(property, Convert(value, property.ReturnType));
            }
        }

        Delegate Handler(Type handlerType, string methodName, XElement element)
        {
            for (var type = root.GetType(); type != null; type = type.BaseType)
            {
                var method = type.GetMethods(AnyInstance).FirstOrDefault(m => m.Name == methodName);
                if (method != null)
                    return Delegate.CreateDelegate(handlerType, root, method, false)
                        ?? throw Error(element, "No method " + methodName + " with correct signature found on type " + root.GetType());
            }
            throw Error(element, "No method " + methodName + " found on type " + root.GetType());
        }

        // {x:Static prefix:Type.Member}, {Binding [Path]}, {prefix:Name args} for the app's markup extensions.
        object ProvideValue(string markup, XElement element)
        {
            int space = markup.IndexOf(' ');
            string kind = space < 0 ? markup : markup.Substring(0, space);
            var positional = new List<string>();
            var named = new Dictionary<string, string>();
            foreach (var part in (space < 0 ? "" : markup.Substring(space + 1)).Split(',').Select(p => p.Trim()).Where(p => p.Length > 0))
            {
                int eq = part.IndexOf('=');
                if (eq < 0)
                    positional.Add(part);
                else
                    named[part.Substring(0, eq).Trim()] = part.Substring(eq + 1).Trim();
            }
            if (kind == "x:Static")
            {
                int dot = positional[0].LastIndexOf('.');
                var type = ResolvePrefixed(positional[0].Substring(0, dot), element);
                var member = positional[0].Substring(dot + 1);
                var field = type.GetField(member, BindingFlags.Public | BindingFlags.Static);
                return field != null ? field.GetValue(null) : type.GetProperty(member, BindingFlags.Public | BindingFlags.Static).GetValue(null);
            }
            if (kind == "Binding")
            {
                // Only Path, given by position or by name, and Mode are read in this stub. Other
                // named options such as Converter, Source or StringFormat are parsed and then
                // dropped, where Xamarin.Forms applies them.
                var binding = new Binding(positional.FirstOrDefault() ?? (named.TryGetValue("Path", out var path) ? path : "."));
                if (named.TryGetValue("Mode", out var mode))
                    binding.Mode = (BindingMode)Enum.Parse(typeof(BindingMode), mode);
                return binding;
            }
            var extensionType = ResolvePrefixed(kind + "Extension", element, false) ?? ResolvePrefixed(kind, element);
            var extension = Activator.CreateInstance(extensionType);
            if (positional.Count > 0)
                SetAttribute(extension, null, extensionType.GetCustomAttribute<ContentPropertyAttribute>(true).Name, positional[0], element);
            foreach (var pair in named)
                SetAttribute(extension, null, pair.Key, pair.Value, element);
            // Markup extensions get a null service provider in this stub, where Xamarin.Forms
            // passes one that gives access to the target object and property.
            return ((IMarkupExtension)extension).ProvideValue(null);
        }

        Type ResolvePrefixed(string qualified, XElement element, bool required = true)
        {
            int colon = qualified.IndexOf(':');
            var ns = colon < 0 ? element.GetDefaultNamespace() : element.GetNamespaceOfPrefix(qualified.Substring(0, colon));
            return ResolveType(ns.NamespaceName, qualified.Substring(colon + 1), element, required);
        }

        // Default xmlns: Xamarin.Forms; "clr-namespace:N[;assembly=A]": N in any loaded assembly (the app's first); x: System types.
        Type ResolveType(string ns, string name, XElement element, bool required = true)
        {
            var arguments = element.Attribute(XName.Get("TypeArguments", XNs))?.Value;
            if (arguments != null && element.Name.LocalName == name)
                name += "`" + arguments.Split(',').Length;
            string full = ns == FormsNs ? "Xamarin.Forms." + name
                : ns == XNs ? "System." + name
                : ns.StartsWith("clr-namespace:") ? ns.Substring(14).Split(';')[0] + "." + name : null;
            var type = full == null ? null : new[] { home, typeof(Element).Assembly }.Concat(AppDomain.CurrentDomain.GetAssemblies())
                .Select(a => a.GetType(full)).FirstOrDefault(t => t != null);
            if (type == null)
                return required ? throw Error(element, "Type " + name + " not found in xmlns " + ns) : null;
            return type.IsGenericTypeDefinition
                ? type.MakeGenericType(arguments.Split(',').Select(a => ResolvePrefixed(a.Trim(), element)).ToArray())
                : type;
        }

        static PropertyInfo FindClrProperty(Type type, string name) => type.GetProperties().FirstOrDefault(p => p.Name == name);

        static BindableProperty FindBindable(Type type, string name, XElement element)
        {
            var field = type.GetField(name + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
            return field?.GetValue(null) as BindableProperty ?? throw Error(element, type + " has no bindable property " + name);
        }

        static Exception Error(XElement element, string message)
        {
            var line = (IXmlLineInfo)element;
            return new InvalidOperationException("XAML line " + line.LineNumber + ": " + message);
        }

        static bool Fits(object value, Type type) => value == null || type.IsInstanceOfType(value) || Implicit(value.GetType(), type) != null;

        static MethodInfo Implicit(Type from, Type to) =>
            from.GetMethods(BindingFlags.Public | BindingFlags.Static).Concat(to.GetMethods(BindingFlags.Public | BindingFlags.Static))
                .FirstOrDefault(m => m.Name == "op_Implicit" && to.IsAssignableFrom(m.ReturnType) && m.GetParameters()[0].ParameterType.IsAssignableFrom(from));

        // Converts a XAML literal or a bound value to the property's type.
        internal static object Convert(object value, Type type)
        {
            if (value == null)
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(value))
                return value;
            var implicitOperator = Implicit(value.GetType(), type);
            if (implicitOperator != null)
                return implicitOperator.Invoke(null, new[] { value });
            if (!(value is string text))
                return type == typeof(string) ? value.ToString() : System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            if (type.IsEnum)
                return Enum.Parse(type, text, true);
            var numbers = text.Split(',').Select(n => double.TryParse(n, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : double.NaN).ToArray();
            // Here any double property accepts a NamedSize name, for example "Medium" gives 17.
            // Xamarin.Forms converts such names only where a FontSizeConverter applies, and it
            // knows more names than Small, Medium and Large.
            if (type == typeof(double) && double.IsNaN(numbers[0]))
                return Device.GetNamedSize((NamedSize)Enum.Parse(typeof(NamedSize), text), null);
            if (type == typeof(Thickness))
                return numbers.Length == 1 ? new Thickness(numbers[0]) : numbers.Length == 2 ? new Thickness(numbers[0], numbers[1]) : new Thickness(numbers[0], numbers[1], numbers[2], numbers[3]);
            // "2*" gives Star 2 and "*" gives Star 1. "Auto", which Xamarin.Forms accepts, is not
            // handled in this stub and becomes an absolute length of NaN.
            if (type == typeof(GridLength))
                return !text.EndsWith("*") ? new GridLength(numbers[0])
                    : new GridLength(text == "*" ? 1 : double.Parse(text.TrimEnd('*'), CultureInfo.InvariantCulture), GridUnitType.Star);
            // Names of public static fields of the type itself resolve here, such as Red for Color
            // or Center for LayoutOptions. A hex color such as #FF0000 is not parsed, unlike in
            // Xamarin.Forms, and reaches ChangeType, which throws.
            var named = type.GetField(text, BindingFlags.Public | BindingFlags.Static);
            if (named != null && named.FieldType == type)
                return named.GetValue(null);
            return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}
