namespace Obviria.BusinessObjects
{
    /// <summary>
    /// A webcam station, as the back-end's IWebcamStationProvider lists them; no member is read in this repository.
    /// </summary>
    public class WebcamStation
    {
    }
}
