// Stand-in for Messier16.Forms.Controls: Checkbox, whose Checked is bound two-way. A caller setting Checked is the user
// ticking it (ignored while the box is disabled).
using Xamarin.Forms;

namespace Messier16.Forms.Controls
{
    public class Checkbox : View
    {
        public static readonly BindableProperty CheckedProperty = BindableProperty.Create(nameof(Checked), typeof(bool), typeof(Checkbox), false, BindingMode.TwoWay);

        public bool Checked
        {
            get { return (bool)GetValue(CheckedProperty); }
            // Posted to the main thread and dropped while disabled, whereas Messier16's setter
            // stores the value at once.
            set { Device.RunOnMainThread(() => { if (IsEnabled) SetValue(CheckedProperty, value); }); }
        }
    }
}
