// Stand-in for Syncfusion.SfRangeSlider.XForms: SfRangeSlider keeps RangeStart/RangeEnd and raises RangeChanging (float
// values) whenever the range changes, whether code sets it or the user moves a thumb (SendRange).
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Syncfusion.SfRangeSlider.XForms
{
    public enum SnapsTo { None, StepValues, Ticks }

    public enum ToolTipPlacement { BottomRight, TopLeft, BothSides }

    public enum TickPlacement { BottomRight }

    public enum Orientation { Horizontal }

    public class Items
    {
        public string Label { get; set; }
        public double Value { get; set; }
    }

    public class RangeEventArgs : EventArgs
    {
        public float Start { get; internal set; }
        public float End { get; internal set; }
    }

    public delegate void RangeEventHandler(object sender, RangeEventArgs e);

    public class SfRangeSlider : View
    {
        double start, end = 100;

        public double Minimum { get; set; }
        public double Maximum { get; set; } = 100;
        public double StepFrequency { get; set; } = 1;
        public double TickFrequency { get; set; } = 1;
        public SnapsTo SnapsTo { get; set; }
        public bool ShowValueLabel { get; set; }
        public bool ShowRange { get; set; }
        public bool ShowCustomLabel { get; set; }
        public ObservableCollection<Items> CustomLabels { get; set; }
        public ToolTipPlacement ToolTipPlacement { get; set; }
        public TickPlacement TickPlacement { get; set; }
        public Color ToolTipTextColor { get; set; }
        public Orientation Orientation { get; set; }

        public double RangeStart { get { return start; } set { Change(value, end); } }
        public double RangeEnd { get { return end; } set { Change(start, value); } }

        public event RangeEventHandler RangeChanging;

        // User entry point: the thumbs moved to start and end (kept within Minimum..Maximum, snapped as SnapsTo says).
        public void SendRange(double start, double end)
        {
            Device.RunOnMainThread(() =>
            {
                if (IsEnabled)
                    Change(Snap(Math.Min(start, end)), Snap(Math.Max(start, end)));
            });
        }

        double Snap(double value)
        {
            double step = SnapsTo == SnapsTo.StepValues ? StepFrequency : SnapsTo == SnapsTo.Ticks ? TickFrequency : 0;
            if (step > 0)
                value = Minimum + Math.Round((value - Minimum) / step) * step;
            return Math.Max(Minimum, Math.Min(Maximum, value));
        }

        void Change(double newStart, double newEnd)
        {
            if (newStart == start && newEnd == end)
                return;
            start = newStart;
            end = newEnd;
            RangeChanging?.Invoke(this, new RangeEventArgs { Start = (float)start, End = (float)end });
        }
    }
}
