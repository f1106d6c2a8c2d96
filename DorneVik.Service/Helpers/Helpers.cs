using RestSharp;
using System;

namespace DorneVik.Service.Helpers
{
    public static class Helpers
    {       

        public static string CalculateLastSeen(DateTime Dob)
        {

            try
            {
                DateTime now = DateTime.UtcNow;
                int days = now.Subtract(Dob).Days;
                if (days > 0)
                {
                    return $"{days} days";
                }

                int hours = now.Subtract(Dob).Hours;
                if (hours > 0)
                {
                    return $"{hours} hours";
                }

                int minutes = now.Subtract(Dob).Minutes;
                if (minutes > 0)
                {
                    return $"{minutes} minutes";
                }

                int seconds = now.Subtract(Dob).Seconds;
                return $"{seconds} seconds";
            }
            catch (Exception ex)
            {

                return string.Empty;
            }

        }
        

      

    }
}
