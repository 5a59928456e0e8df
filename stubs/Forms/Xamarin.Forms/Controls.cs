// Stand-in for Xamarin.Forms: the controls (Label, Button, Image, Entry, DatePicker, ListView), gestures, DataTemplate,
// ToolbarItem. The "user" entry points (SendClicked, SendTapped, SendPan, setting Entry.Text, DatePicker.Date,
// ListView.SelectedItem) run on the main thread, the caller waiting for them.
using System;
using System.Collections;

namespace Xamarin.Forms
{
    public class Label : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(Label));
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(Label));
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(Label), 14.0);
        public static readonly BindableProperty FontAttributesProperty = BindableProperty.Create(nameof(FontAttributes), typeof(FontAttributes), typeof(Label));
        public static readonly BindableProperty FontFamilyProperty = BindableProperty.Create(nameof(FontFamily), typeof(string), typeof(Label));
        public static readonly BindableProperty HorizontalTextAlignmentProperty = BindableProperty.Create(nameof(HorizontalTextAlignment), typeof(TextAlignment), typeof(Label));
        public static readonly BindableProperty VerticalTextAlignmentProperty = BindableProperty.Create(nameof(VerticalTextAlignment), typeof(TextAlignment), typeof(Label));

        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }
        public Color TextColor { get { return (Color)GetValue(TextColorProperty); } set { SetValue(TextColorProperty, value); } }
        public double FontSize { get { return (double)GetValue(FontSizeProperty); } set { SetValue(FontSizeProperty, value); } }
        public FontAttributes FontAttributes { get { return (FontAttributes)GetValue(FontAttributesProperty); } set { SetValue(FontAttributesProperty, value); } }
        public string FontFamily { get { return (string)GetValue(FontFamilyProperty); } set { SetValue(FontFamilyProperty, value); } }
        public TextAlignment HorizontalTextAlignment { get { return (TextAlignment)GetValue(HorizontalTextAlignmentProperty); } set { SetValue(HorizontalTextAlignmentProperty, value); } }
        public TextAlignment VerticalTextAlignment { get { return (TextAlignment)GetValue(VerticalTextAlignmentProperty); } set { SetValue(VerticalTextAlignmentProperty, value); } }
        /// <summary>
        /// Only the Font's size is copied here, and its family and attributes are dropped;
        /// Xamarin.Forms copies them into FontFamily and FontAttributes as well.
        /// </summary>
        public Font Font { set { FontSize = value.Size(typeof(Label)); } }
    }

    public class Button : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(Button));
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(Button));
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(Button), 14.0);
        public static readonly BindableProperty FontAttributesProperty = BindableProperty.Create(nameof(FontAttributes), typeof(FontAttributes), typeof(Button));
        public static readonly BindableProperty FontFamilyProperty = BindableProperty.Create(nameof(FontFamily), typeof(string), typeof(Button));

        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }
        public Color TextColor { get { return (Color)GetValue(TextColorProperty); } set { SetValue(TextColorProperty, value); } }
        public double FontSize { get { return (double)GetValue(FontSizeProperty); } set { SetValue(FontSizeProperty, value); } }
        public FontAttributes FontAttributes { get { return (FontAttributes)GetValue(FontAttributesProperty); } set { SetValue(FontAttributesProperty, value); } }
        public string FontFamily { get { return (string)GetValue(FontFamilyProperty); } set { SetValue(FontFamilyProperty, value); } }
        /// <summary>
        /// As on Label, only the size is kept here; Xamarin.Forms also copies the Font's family and
        /// attributes.
        /// </summary>
        public Font Font { set { FontSize = value.Size(typeof(Button)); } }

        public event EventHandler Clicked;

        // User entry point: a tap on the button (ignored while it is disabled).
        public void SendClicked()
        {
            Device.RunOnMainThread(() =>
            {
                if (IsEnabled)
                    Clicked?.Invoke(this, EventArgs.Empty);
            });
        }
    }

    public class ImageSource
    {
        public static ImageSource FromFile(string file) => new FileImageSource { File = file };

        /// <summary>
        /// Every non-null string becomes a file source here; Xamarin.Forms turns an absolute URI
        /// whose scheme is not file into a UriImageSource instead.
        /// </summary>
        public static implicit operator ImageSource(string file) => file == null ? null : FromFile(file);
    }

    public sealed class FileImageSource : ImageSource
    {
        public string File { get; set; }

        public override string ToString() => File;
    }

    public class Image : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(Image));

        public ImageSource Source { get { return (ImageSource)GetValue(SourceProperty); } set { SetValue(SourceProperty, value); } }
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(string oldTextValue, string newTextValue)
        {
            OldTextValue = oldTextValue;
            NewTextValue = newTextValue;
        }

        public string OldTextValue { get; }
        public string NewTextValue { get; }
    }

    public class Entry : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(Entry), null, BindingMode.TwoWay,
            (b, o, n) => ((Entry)b).TextChanged?.Invoke(b, new TextChangedEventArgs((string)o, (string)n)));

        // User entry point when set by a caller: raises TextChanged.
        public string Text { get { return (string)GetValue(TextProperty); } set { Device.RunOnMainThread(() => SetValue(TextProperty, value)); } }

        public string Placeholder { get; set; }

        public event EventHandler<TextChangedEventArgs> TextChanged;
    }

    public class DateChangedEventArgs : EventArgs
    {
        public DateChangedEventArgs(DateTime oldDate, DateTime newDate)
        {
            OldDate = oldDate;
            NewDate = newDate;
        }

        public DateTime OldDate { get; }
        public DateTime NewDate { get; }
    }

    public class DatePicker : View
    {
        /// <summary>
        /// DateTime.Today is read once, when this field is set, so every picker starts on that same
        /// day even when it is made on a later one; Xamarin.Forms reads it for each picker. Dates
        /// are also kept with their time of day and no range check, where Xamarin.Forms drops the
        /// time and clamps the date between MinimumDate and MaximumDate.
        /// </summary>
        public static readonly BindableProperty DateProperty = BindableProperty.Create(nameof(Date), typeof(DateTime), typeof(DatePicker), DateTime.Today, BindingMode.TwoWay,
            (b, o, n) => ((DatePicker)b).DateSelected?.Invoke(b, new DateChangedEventArgs((DateTime)o, (DateTime)n)));

        // User entry point when set by a caller: raises DateSelected.
        public DateTime Date { get { return (DateTime)GetValue(DateProperty); } set { Device.RunOnMainThread(() => SetValue(DateProperty, value)); } }

        public event EventHandler<DateChangedEventArgs> DateSelected;
    }

    /// <summary>
    /// Only Default is defined here; Xamarin.Forms also has None.
    /// </summary>
    public enum SeparatorVisibility { Default }

    public class SelectedItemChangedEventArgs : EventArgs
    {
        public SelectedItemChangedEventArgs(object selectedItem)
        {
            SelectedItem = selectedItem;
        }

        public object SelectedItem { get; }
    }

    public class ListView : View
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(ListView));
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(ListView), null, BindingMode.OneWayToSource,
            (b, o, n) => ((ListView)b).ItemSelected?.Invoke(b, new SelectedItemChangedEventArgs(n)));

        public IEnumerable ItemsSource { get { return (IEnumerable)GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }

        // User entry point when set by a caller: raises ItemSelected.
        public object SelectedItem { get { return GetValue(SelectedItemProperty); } set { Device.RunOnMainThread(() => SetValue(SelectedItemProperty, value)); } }

        public SeparatorVisibility SeparatorVisibility { get; set; }
        public Color SeparatorColor { get; set; }

        // Nothing is drawn: the rows' template is kept, no cell is made.
        public DataTemplate ItemTemplate { get; set; }

        public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;
    }

    public interface IGestureRecognizer { }

    public class GestureRecognizer : Element, IGestureRecognizer { }

    public sealed class TapGestureRecognizer : GestureRecognizer
    {
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(TapGestureRecognizer));

        public object CommandParameter { get { return GetValue(CommandParameterProperty); } set { SetValue(CommandParameterProperty, value); } }

        public event EventHandler Tapped;

        // User entry point: a tap on the view that carries this recognizer (ignored while the view is disabled).
        public void SendTapped(View view)
        {
            Device.RunOnMainThread(() =>
            {
                if (view.IsEnabled)
                    Tapped?.Invoke(view, EventArgs.Empty);
            });
        }
    }

    public enum GestureStatus { Started, Running, Completed, Canceled }

    public class PanUpdatedEventArgs : EventArgs
    {
        public PanUpdatedEventArgs(GestureStatus type, double totalX, double totalY)
        {
            StatusType = type;
            TotalX = totalX;
            TotalY = totalY;
        }

        public GestureStatus StatusType { get; }
        public double TotalX { get; }
        public double TotalY { get; }
    }

    public sealed class PanGestureRecognizer : GestureRecognizer
    {
        public event EventHandler<PanUpdatedEventArgs> PanUpdated;

        // User entry point: one update of a pan (drag) on the view that carries this recognizer.
        public void SendPan(View view, GestureStatus statusType, double totalX, double totalY)
        {
            Device.RunOnMainThread(() => PanUpdated?.Invoke(view, new PanUpdatedEventArgs(statusType, totalX, totalY)));
        }
    }

    public class TextCell : Element
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(TextCell));

        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }
        public Color TextColor { get; set; }
    }

    public class DataTemplate
    {
        readonly Func<object> loadTemplate;

        public DataTemplate(Func<object> loadTemplate)
        {
            this.loadTemplate = loadTemplate;
        }

        public object CreateContent() => loadTemplate();
    }

    public enum ToolbarItemOrder { Primary }

    public class ToolbarItem
    {
        readonly Action activated;

        /// <summary>
        /// The order and priority arguments are dropped, and there are no Order or Priority
        /// properties; Xamarin.Forms keeps both, and its default order is ToolbarItemOrder.Default,
        /// a value this enum lacks.
        /// </summary>
        public ToolbarItem(string name, string icon, Action activated, ToolbarItemOrder order = ToolbarItemOrder.Primary, int priority = 0)
        {
            Text = name;
            Icon = icon;
            this.activated = activated;
        }

        public string Text { get; }
        public string Icon { get; }

        // User entry point: a tap on the toolbar item.
        public void SendClicked() => Device.RunOnMainThread(activated);
    }
}
