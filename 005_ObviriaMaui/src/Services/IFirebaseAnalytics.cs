/*
 * Contract for sending a named analytics event with no, one or several string parameters.
 */
namespace Obviria.Maui.Services;

public interface IFirebaseAnalytics
{
    void SendEvent(String eventId);
    void SendEvent(String eventId, string paramName, string value);
    void SendEvent(String eventId, IDictionary<string, string>? parameters);
}
