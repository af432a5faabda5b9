using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace MELNERIO.Mobile.Business
{
    /// <summary>
    /// Sends the contact form to the server as JSON {name, email, title, message}.
    /// </summary>
    public static class MessagePosterViaWebApi
    {
        /// <summary>
        /// True when the server accepted the message.
        /// </summary>
        public static async Task<bool> PostToMelnerioSupportAsync(string name, string email, string title, string message)
        {
            try
            {
                using (var client = new HttpClient() { Timeout = TimeSpan.FromSeconds(15) })
                using (var response = await client.PostAsJsonAsync(MELNERIOUrls.GetContactSupportUri(), new { Name = name, Email = email, Title = title, Message = message }))
                    return response.IsSuccessStatusCode;
            }
            catch (Exception ex)
            {
                MobileLogger.LogError("MessagePosterViaWebApi.PostToMelnerioSupportAsync " + ex.Message);
                return false;
            }
        }
    }
}
