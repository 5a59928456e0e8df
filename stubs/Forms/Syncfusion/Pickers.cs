// Stand-in for Syncfusion.SfPicker.XForms' namespace Syncfusion.XForms.Pickers: the app imports it and uses nothing from it.
namespace Syncfusion.XForms.Pickers
{
    static class Imported { }
}
