// Stand-in for Xamarin.Forms: gesture recognizers (tap, pinch).
using System;
using System.ComponentModel;

namespace Xamarin.Forms
{
    public interface IGestureRecognizer : INotifyPropertyChanged { }

    public class GestureRecognizer : Element, IGestureRecognizer { }

    public class TapGestureRecognizer : GestureRecognizer
    {
        public event EventHandler Tapped;

        public void SendTapped(View sender)
        {
            // Raises only Tapped with empty EventArgs; Xamarin.Forms also runs Command and passes
            // TappedEventArgs.
            Tapped?.Invoke(sender, EventArgs.Empty);
        }
    }

    public enum GestureStatus { Started, Running, Completed }

    public struct Point
    {
        public double X { get; set; }
        public double Y { get; set; }
    }

    public class PinchGestureUpdatedEventArgs : EventArgs
    {
        public GestureStatus Status { get; }
        public double Scale { get; }
        public Point ScaleOrigin { get; }
    }

    public class PinchGestureRecognizer : GestureRecognizer
    {
        public event EventHandler<PinchGestureUpdatedEventArgs> PinchUpdated;
    }
}
