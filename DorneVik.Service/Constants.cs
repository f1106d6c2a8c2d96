/*
 * Holds the service base addresses as mutable internal static fields. When an environment variable
 * is set, type initialization repoints all of them at another host.
 */
using System.Reflection;

namespace DorneVik.Service
{
    static class Constants
    {
        /// <summary>
        /// DORNEVIK_API_HOST (for example http://127.0.0.1:5080), when set, replaces the scheme and
        /// host of every address below.
        /// </summary>
        static Constants()
        {
            // Read once, on first use of Constants. C# runs the field initializers below before
            // this body, so each field already holds its default address here.
            var host = Environment.GetEnvironmentVariable("DORNEVIK_API_HOST");
            if (string.IsNullOrEmpty(host)) return;
            foreach (var field in typeof(Constants).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
                field.SetValue(null, host.TrimEnd('/') + new Uri((string)field.GetValue(null)).PathAndQuery);
        }

        /// <summary>
        /// Base address for every request in BusinessDataService, with resources such as basicData
        /// appended to it.
        /// </summary>
        internal static string StaticDataURL = "https://data.vendorsoft.example/api/BusinessData/";
        
        internal static string NotificationsURL = "https://notifications.vendorsoft.example/Notifications/";
        internal static string VerificationAPIURL = "https://customerapi.vendorsoft.example/api/Verification/";


    internal static string SearchDataURL = "https://customerapi.vendorsoft.example/api/BusinessData/";
    internal static string RegistrationServiceAPIURL = "https://customerapi.vendorsoft.example/api/Registration/";
    internal static string RecommededMatchesAPIURL = "https://customerapi.vendorsoft.example/api/customers/";
        internal static string ProfileDetailsAPIURL = "https://customerapi.vendorsoft.example/api/v2.0/customersv2/";
    internal static string ProfileStatusAPIURL = "https://customerapi.vendorsoft.example/api/customers/";
        internal static string CheckIfProfileExists = "https://customerapi.vendorsoft.example/api/Registration/";

        internal static string CustomersURL = "https://customerapi.vendorsoft.example/api/customers/";
        internal static string MembershipURL = "https://customerapi.vendorsoft.example/api/membership/";
        internal static string ShortlistURL = "https://customerapi.vendorsoft.example/api/customers/";
        
    internal static string EditProfileDetailsAPIURL = "https://customerapi.vendorsoft.example/api/customers/";
        
    }
}
