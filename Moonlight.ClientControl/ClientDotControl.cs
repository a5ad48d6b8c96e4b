using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Moonlight.ClientControl
{
    /// <summary>
    /// A dot on the screen's right edge: the mouse wheel over it changes the dim and a right click
    /// exits, the only ways to do so since the window has no border and no taskbar button.
    /// </summary>
    public class ClientDotControl : FrameworkElement
    {
        private const double Diameter = 16;
        private IDotControlable _controlable;

        public ClientDotControl()
        {
            Width = Diameter;
            Height = Diameter;
            // Halfway down the right edge it covers no common window control.
            HorizontalAlignment = HorizontalAlignment.Right;
            VerticalAlignment = VerticalAlignment.Center;
        }

        public void SetControlable(IDotControlable controlable)
        {
            _controlable = controlable;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // Drawn over the mask, the dot's opaque pixels cover the hole, so it gets the mouse.
            drawingContext.DrawEllipse(Brushes.LightGray, null, new Point(Diameter / 2, Diameter / 2), Diameter / 2, Diameter / 2);
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            // Wheel away from the user darkens, by 0.1 a notch.
            double change = 0.1 * e.Delta / Mouse.MouseWheelDeltaForOneLine;
            _controlable.MaskOpacity = Math.Clamp(_controlable.MaskOpacity + change, 0, 1);
            e.Handled = true;
        }

        protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
        {
            _controlable.Exit();
            e.Handled = true;
        }
    }
}
