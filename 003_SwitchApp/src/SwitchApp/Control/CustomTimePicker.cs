using System.Collections.ObjectModel;
using System.Linq;
using Syncfusion.SfPicker.XForms;

namespace SwitchApp.Control
{
    /// <summary>
    /// Time picker: an hours column "00".."23" and a minutes column "00".."59";
    /// SelectedItem is the collection of the two strings picked
    /// </summary>
    public class CustomTimePicker : SfPicker
    {
        public CustomTimePicker()
        {
            // Two nested columns. The "00" format zero-pads, so hour 7 shows as "07". This gives
            // 24 hour entries and 60 minute entries.
            ItemsSource = new ObservableCollection<object>
            {
                new ObservableCollection<object>(Enumerable.Range(0, 24).Select(hour => hour.ToString("00"))),
                new ObservableCollection<object>(Enumerable.Range(0, 60).Select(minute => minute.ToString("00")))
            };
        }
    }
}
