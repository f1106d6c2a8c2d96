namespace DorneVik.Constants
{
    public static class Constants
    {
        /// <summary>
        /// Address used to start a membership payment; it uses plain http.
        /// </summary>
        public static string PGUrl = "http://www.dornevik.example/Membership/InitiatePayment";

        /// <summary>
        /// SecureStorage key of the member id of the last session.
        /// </summary>
        public static string LastMemberId = "ID";
    }
}
