// Stand-in for Syncfusion.SfPicker.XForms: SfPicker with its columns (ItemsSource, a collection of columns), SelectedItem
// (bindable, two-way: the collection of the values picked, one per column) and IsOpen (one console line when the dialog
// opens). The user picks with SendPick while it is open; its OK/Cancel are the buttons of the FooterView the app gives.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.SfPicker.XForms
{
    public enum PickerMode { Default, Dialog }

    public class SelectionChangedEventArgs : EventArgs
    {
        public object NewValue { get; internal set; }
        public object OldValue { get; internal set; }
    }

    public class SfPicker : View
    {
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SfPicker), null, BindingMode.TwoWay);

        View headerView, footerView;
        bool isOpen;

        public IEnumerable ItemsSource { get; set; }
        public object SelectedItem { get { return GetValue(SelectedItemProperty); } set { SetValue(SelectedItemProperty, value); } }
        public PickerMode PickerMode { get; set; }
        public double PickerHeight { get; set; }
        public double PickerWidth { get; set; }
        public double ColumnHeaderHeight { get; set; }
        public double FooterHeight { get; set; }
        public Color BorderColor { get; set; }
        public Color ColumnHeaderTextColor { get; set; }
        public Color ColumnHeaderBackgroundColor { get; set; }
        public Color SelectedItemTextColor { get; set; }
        public Color SelectionBackgroundColor { get; set; }
        public Color HeaderBackgroundColor { get; set; }
        public View HeaderView { get { return headerView; } set { ReplaceLogicalChild(headerView, value); headerView = value; } }
        public View FooterView { get { return footerView; } set { ReplaceLogicalChild(footerView, value); footerView = value; } }

        public bool IsOpen
        {
            get { return isOpen; }
            set
            {
                if (value && !isOpen)
                    Console.WriteLine("[picker] open " + string.Join(":", (SelectedItem as IEnumerable)?.Cast<object>() ?? Enumerable.Empty<object>()));
                isOpen = value;
            }
        }

        // User entry point: scrolls each column to a value (ignored while the picker is closed); SelectedItem becomes them.
        public void SendPick(params object[] values)
        {
            Device.RunOnMainThread(() =>
            {
                if (!isOpen)
                    return;
                var columns = ItemsSource.Cast<IEnumerable>().ToList();
                if (values.Length != columns.Count || values.Where((v, i) => !columns[i].Cast<object>().Contains(v)).Any())
                    throw new ArgumentException("Not a value of each column: " + string.Join(", ", values));
                SelectedItem = new ObservableCollection<object>(values);
            });
        }
    }
}
