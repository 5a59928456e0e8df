using Syncfusion.SfRangeSlider.XForms;

namespace SwitchApp.Control
{
    /// <summary>
    /// The range slider of the schedule pages; its callers set everything they need on SfRangeSlider
    /// </summary>
    public class RangeSliderCustomRender : SfRangeSlider
    {
    }
}
