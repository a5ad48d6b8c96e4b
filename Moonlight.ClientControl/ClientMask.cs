using System.Windows;
using System.Windows.Media;

namespace Moonlight.ClientControl
{
    /// <summary>
    /// Dims the whole window but for a small hole, the virtual mouse hole, that is kept under the
    /// cursor.
    /// </summary>
    public class ClientMask : FrameworkElement
    {
        // Windows passes clicks through the fully transparent pixels of a layered window, so the
        // hole lets them reach the window beneath. It starts off screen until the mouse moves.
        private readonly EllipseGeometry _hole = new EllipseGeometry(new Point(-100, -100), 3, 3);
        private readonly SolidColorBrush _brush = new SolidColorBrush(Colors.Black) { Opacity = 0.5 };

        public double MaskOpacity
        {
            get
            {
                return _brush.Opacity;
            }
            set
            {
                // The brush is not frozen, so the change repaints the mask at once.
                _brush.Opacity = value;
            }
        }

        public EllipseGeometry GetVirtualMouseHoleObject()
        {
            // The geometry is not frozen either: moving its center moves the hole.
            return _hole;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            Geometry mask = new RectangleGeometry(new Rect(RenderSize));
            drawingContext.DrawGeometry(_brush, null, new CombinedGeometry(GeometryCombineMode.Exclude, mask, _hole));
        }
    }
}
