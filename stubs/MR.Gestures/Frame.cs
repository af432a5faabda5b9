// Stand-in for the MR.Gestures library (not served): MAUI's Frame with the gesture events 005 handles.
// The events fire when a host program calls the Raise methods of IGestureView.
using System;

namespace MR.Gestures
{
    public class Frame : Microsoft.Maui.Controls.Frame, IGestureView
    {
        #region Events

        public event EventHandler<DownUpEventArgs> Down;
        public event EventHandler<DownUpEventArgs> Up;
        public event EventHandler<TapEventArgs> Tapped;
        public event EventHandler<PanEventArgs> Panning;
        public event EventHandler<PanEventArgs> Panned;

        #endregion

        #region IGestureView

        public void RaiseDown(DownUpEventArgs e) => Down?.Invoke(this, e);
        public void RaiseUp(DownUpEventArgs e) => Up?.Invoke(this, e);
        public void RaiseTapped(TapEventArgs e) => Tapped?.Invoke(this, e);
        public void RaisePanning(PanEventArgs e) => Panning?.Invoke(this, e);
        public void RaisePanned(PanEventArgs e) => Panned?.Invoke(this, e);

        #endregion
    }
}
