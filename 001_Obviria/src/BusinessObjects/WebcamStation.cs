namespace Obviria.BusinessObjects
{
    /// <summary>
    /// A webcam station, as the back-end's IWebcamStationProvider lists them.
    /// </summary>
    public class WebcamStation
    {
    }
}
