// Stand-in for Syncfusion.SfListView.XForms (namespace Syncfusion.ListView.XForms): SfListView with rows made as real
// views from ItemTemplate (the item as BindingContext, found with RowOf), the header, selection kept in SelectedItems.
// As in Syncfusion, ItemTapped and SelectionChanged come from the user (SendTapped), not from code changing the selection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.ListView.XForms
{
    /// <summary>
    /// Setting ItemsSource unhooks the old collection's change events, hooks the new one's, clears
    /// the selection and all rows, then rebuilds them; a later collection change rebuilds while
    /// reusing each row whose item is still there (matched by Equals) and unselects items that
    /// left, and a new ItemTemplate drops all rows first. SendTapped does nothing while disabled or
    /// for an item without a row; after ItemTapped, Multiple toggles the item, Single replaces a
    /// selection that lacks it, and None changes nothing.
    /// </summary>
    public enum SelectionMode { None, Single, Multiple }

    public class ItemTappedEventArgs : EventArgs
    {
        public object ItemData { get; internal set; }
    }

    public class ItemSelectionChangedEventArgs : EventArgs
    {
        public IList<object> AddedItems { get; internal set; }
        public IList<object> RemovedItems { get; internal set; }
    }

    public class SfListView : View
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfListView), null,
            BindingMode.OneWay, (b, o, n) => ((SfListView)b).SourceChanged((IEnumerable)o, (IEnumerable)n));

        readonly List<(object Item, View Row)> rows = new List<(object, View)>();
        DataTemplate itemTemplate, headerTemplate;
        View header;

        public IEnumerable ItemsSource { get { return (IEnumerable)GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }
        public ObservableCollection<object> SelectedItems { get; } = new ObservableCollection<object>();
        public SelectionMode SelectionMode { get; set; } = SelectionMode.Single;
        public Color SelectionBackgroundColor { get; set; }
        public double ItemSize { get; set; }
        public Thickness ItemSpacing { get; set; }
        public double FooterSize { get; set; }

        public DataTemplate ItemTemplate
        {
            get { return itemTemplate; }
            set { itemTemplate = value; Clear(); RefreshView(); }
        }

        public DataTemplate HeaderTemplate
        {
            get { return headerTemplate; }
            set { headerTemplate = value; ReplaceLogicalChild(header, header = value?.CreateContent() as View); }
        }

        public object SelectedItem
        {
            get { return SelectedItems.FirstOrDefault(); }
            set { SelectedItems.Clear(); if (value != null) SelectedItems.Add(value); }
        }

        public event EventHandler<ItemTappedEventArgs> ItemTapped;
        public event EventHandler<ItemSelectionChangedEventArgs> SelectionChanged;

        public void SelectAll()
        {
            foreach (var item in Items().Except(SelectedItems.ToList()))
                SelectedItems.Add(item);
        }

        // Brings the rows in line with ItemsSource: a row per item (kept while the item stays), the others dropped.
        public void RefreshView()
        {
            var items = Items();
            var kept = rows.ToList();
            rows.Clear();
            foreach (var item in itemTemplate == null ? new List<object>() : items)
            {
                int index = kept.FindIndex(r => Equals(r.Item, item));
                if (index >= 0)
                {
                    rows.Add(kept[index]);
                    kept.RemoveAt(index);
                    continue;
                }
                var row = (View)itemTemplate.CreateContent();
                row.BindingContext = item;
                AddLogicalChild(row);
                rows.Add((item, row));
            }
            foreach (var gone in kept)
                RemoveLogicalChild(gone.Row);
            foreach (var item in SelectedItems.Except(items).ToList())
                SelectedItems.Remove(item);
        }

        // The row view made for an item (null when the item is not in the list).
        public View RowOf(object item) => rows.FirstOrDefault(r => Equals(r.Item, item)).Row;

        // User entry point: a tap on an item's row: ItemTapped, then the selection changes as the mode says, with SelectionChanged.
        public void SendTapped(object item)
        {
            Device.RunOnMainThread(() =>
            {
                if (!IsEnabled || RowOf(item) == null)
                    return;
                ItemTapped?.Invoke(this, new ItemTappedEventArgs { ItemData = item });
                var added = new List<object>();
                var removed = new List<object>();
                if (SelectionMode == SelectionMode.Multiple)
                    (SelectedItems.Contains(item) ? removed : added).Add(item);
                else if (SelectionMode == SelectionMode.Single && !SelectedItems.Contains(item))
                {
                    removed.AddRange(SelectedItems);
                    added.Add(item);
                }
                if (added.Count + removed.Count == 0)
                    return;
                foreach (var old in removed)
                    SelectedItems.Remove(old);
                foreach (var now in added)
                    SelectedItems.Add(now);
                SelectionChanged?.Invoke(this, new ItemSelectionChangedEventArgs { AddedItems = added, RemovedItems = removed });
            });
        }

        List<object> Items() => ItemsSource?.Cast<object>().ToList() ?? new List<object>();

        // A new source starts with no selection; an observable one is followed.
        void SourceChanged(IEnumerable old, IEnumerable now)
        {
            if (old is INotifyCollectionChanged oldNotifier)
                oldNotifier.CollectionChanged -= OnCollectionChanged;
            if (now is INotifyCollectionChanged notifier)
                notifier.CollectionChanged += OnCollectionChanged;
            SelectedItems.Clear();
            Clear();
            RefreshView();
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => RefreshView();

        void Clear()
        {
            foreach (var row in rows)
                RemoveLogicalChild(row.Row);
            rows.Clear();
        }
    }
}
