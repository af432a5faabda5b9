/*
 * Implements the analytics contract on Android by sending both convenience overloads through the
 * dictionary overload, which receives null whenever no parameters are given.
 */
using Obviria.Maui.Services;

namespace Obviria.Maui.Droid.Services;

public class FirebaseAnalytics2 : IFirebaseAnalytics
{
    public void SendEvent(string eventId)
    {
        SendEvent(eventId, null);
    }

    /// <summary>
    /// An empty or null paramName yields null rather than an empty dictionary, e.g. ("open", "",
    /// "x") reaches the dictionary overload with null.
    /// </summary>
    public void SendEvent(string eventId, string paramName, string param)
    {
        Dictionary<string, string>? parameters = new Dictionary<string, string>();
        if (!string.IsNullOrEmpty(paramName))
        { 
            parameters.Add(paramName, param);
        }

        if (parameters.Count == 0)
            parameters = null;

        SendEvent(eventId, parameters);
    }

    public void SendEvent(string eventId, IDictionary<string, string>? parameters)
    {
    }
}
