// Stand-in for XFShapeView: ShapeView, a content view drawn as a box or a circle (nothing is drawn here: it keeps the
// shape, its colours, border and corner radius).
using Xamarin.Forms;

namespace XFShapeView
{
    public enum ShapeType { Box, Circle }

    public class ShapeView : ContentView
    {
        public ShapeType ShapeType { get; set; }
        public Color Color { get; set; }
        public Color BorderColor { get; set; }
        public float BorderWidth { get; set; }
        public float CornerRadius { get; set; }
    }
}
