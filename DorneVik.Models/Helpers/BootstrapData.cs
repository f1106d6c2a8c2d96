/*
 * Holds the session values of this device in static properties that any code can read;
 * CustomerService, for one, takes the Authorization token from Token. UpdateBootstrapValuesAsync
 * copies them in from SecureStorage, so it has to run after login or registration has written the
 * keys, or the properties stay stale. ClearBootstrapValues empties storage and properties
 * together.
 */
using Microsoft.Maui.Storage;

namespace DorneVik.Models.Helpers
{
    /// <summary>
    /// The session values of the member on this device, read from SecureStorage under the keys
    /// the app writes after registration and login.
    /// </summary>
    public static class BootstrapData
    {
        public static string MemberId { get; set; }
        public static string Token { get; set; }
        public static string TokenExpiryDate { get; set; }
        public static string Status { get; set; }
        public static string FirstName { get; set; }
        public static string LastName { get; set; }
        public static string ReligionId { get; set; }
        public static string GenderId { get; set; }

        public static async Task UpdateBootstrapValuesAsync()
        {
            // The reads are awaited one after another, and a key that was never written leaves its
            // property null.
            Token = await SecureStorage.Default.GetAsync("oauth_token");
            TokenExpiryDate = await SecureStorage.Default.GetAsync("TokenExp");
            Status = await SecureStorage.Default.GetAsync("status");
            FirstName = await SecureStorage.Default.GetAsync("FN");
            LastName = await SecureStorage.Default.GetAsync("LN");
            MemberId = await SecureStorage.Default.GetAsync("ID");
            ReligionId = await SecureStorage.Default.GetAsync("ReligionID");
            GenderId = await SecureStorage.Default.GetAsync("GenderID");
        }

        public static void ClearBootstrapValues()
        {
            // RemoveAll deletes every SecureStorage entry of the app, not only the eight keys read
            // above.
            SecureStorage.Default.RemoveAll();
            // Once Token is null, GetProfileStatus sends no Authorization header, and Send sends
            // the header with an empty value.
            MemberId = Token = TokenExpiryDate = Status = FirstName = LastName = ReligionId = GenderId = null;
        }
    }
}
