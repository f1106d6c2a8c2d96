/*
 * Turns a timestamp into a short "time since" text for display. It reports only the largest whole
 * unit that is not zero, checking days, then hours, then minutes, then seconds.
 */
using RestSharp;
using System;

namespace DorneVik.Service.Helpers
{
    public static class Helpers
    {       

        public static string CalculateLastSeen(DateTime lastSeenDateTime)
        {

            try
            {
                DateTime now = DateTime.UtcNow;
                int days = now.Subtract(lastSeenDateTime).Days;
                if (days > 0)
                {
                    return $"{days} days";
                }

                // Hours is what remains after whole days, from 0 to 23. A gap of 1 day 5 hours has
                // already returned "1 days" above. A 90-minute gap returns "1 hours".
                int hours = now.Subtract(lastSeenDateTime).Hours;
                if (hours > 0)
                {
                    return $"{hours} hours";
                }

                int minutes = now.Subtract(lastSeenDateTime).Minutes;
                if (minutes > 0)
                {
                    return $"{minutes} minutes";
                }

                int seconds = now.Subtract(lastSeenDateTime).Seconds;
                return $"{seconds} seconds";
            }
            catch (Exception ex)
            {

                // Any exception gives an empty string instead of a time text.
                return string.Empty;
            }

        }
        

      

    }
}
