// Stand-in for the MR.Gestures library (not served). There is no touch screen here: a host program
// delivers gestures through this interface, which every gesture view of the stand-in implements.
namespace MR.Gestures
{
    public interface IGestureView
    {
        void RaiseDown(DownUpEventArgs e);
        void RaiseUp(DownUpEventArgs e);
        void RaiseTapped(TapEventArgs e);
        void RaisePanning(PanEventArgs e);
        void RaisePanned(PanEventArgs e);
    }
}
