/*
 * Builds a profile summary sentence from registration view-model data, computes ages, and picks
 * the startup Shell route from the bootstrap member id, status and token expiry. SetInitialScreen
 * and GoToLoginScreen both read BootstrapData and share TokenExpired. The first routes every case,
 * while the second acts only when a token exists and clears the bootstrap values when it has
 * expired. Navigation calls are not awaited, so both methods return before the route change
 * finishes.
 */
using System;
using System.Text;
using Microsoft.Maui.Controls;
using DorneVik.Models;
using DorneVik.Models.Helpers;
using DorneVik.ViewModels;

namespace DorneVik.Helpers
{
    public static class RegistrationHelper
    {
        /// <summary>
        /// Each selected item and family detail must be non-null, because Name and ToLower are
        /// dereferenced directly, so any missing choice throws NullReferenceException.
        /// </summary>
        public static string GetAboutMe(RegistrationViewModel regViewModel)
        {
            StringBuilder aboutMe = new StringBuilder();
            aboutMe.Append($"I am  {regViewModel.RegBasicDetailsVM.Height.Name} tall and {regViewModel.RegBasicDetailsVM.MaritalStatus.Name.ToLower()}. ");
            // A count of zero or below is written as "No", so zero brothers gives "have No
            // brothers", while 2 gives "have 2 brothers".
            string brothers = regViewModel.RegFamilyDetailsVM.NoOfBrothers > 0 ? regViewModel.RegFamilyDetailsVM.NoOfBrothers.ToString() : "No";
            string sisters = regViewModel.RegFamilyDetailsVM.NoOfSisters > 0 ? regViewModel.RegFamilyDetailsVM.NoOfSisters.ToString() : "No";
            aboutMe.Append($"I am from {regViewModel.RegFamilyDetailsVM.FamilyStatus.Name.ToLower()} family and have {brothers} brothers and {sisters} sisters. ");
            aboutMe.Append($"Family originally from {regViewModel.RegFamilyDetailsVM.FamilyFrom} and currently staying in {regViewModel.RegFamilyDetailsVM.FamilyCurrentLocation}. ");
            aboutMe.Append($"Studied {regViewModel.RegEducationOccInfo.SelectedEducation.Name} and working as {regViewModel.RegEducationOccInfo.SelectedOccupation.Name}.");
            return aboutMe.ToString();
        }

        /// <summary>
        /// Returns false only when the status parses but matches none of the listed profile states,
        /// and that case still routes to MainPage. A missing id or status returns true, and so does
        /// an expired or absent expiry date, which routes to LoginPage. int.Parse throws if the
        /// status is non-numeric.
        /// </summary>
        public static bool SetInitialScreen()
        {
            if ((string.IsNullOrEmpty(BootstrapData.MemberId) || string.IsNullOrEmpty(BootstrapData.Status)))
            {
                Shell.Current.GoToAsync($"//MainPage");
            }
            else if (TokenExpired())
            {
                Shell.Current.GoToAsync($"//LoginPage");
            }
            else if (int.Parse(BootstrapData.Status) == (int)ProfileStatusEnum.Registered)
            {
                Shell.Current.GoToAsync($"//RegPhotosPage");
            }
            else if (int.Parse(BootstrapData.Status) == (int)ProfileStatusEnum.PhotosUploaded)
            {
                Shell.Current.GoToAsync($"//RegVerificationDocPage");
            }
            else if (int.Parse(BootstrapData.Status) == (int)ProfileStatusEnum.IdUploaded || int.Parse(BootstrapData.Status) == (int)ProfileStatusEnum.Approved)
            {
                Shell.Current.GoToAsync($"//LoggedInPage");
            }
            else
            {
                Shell.Current.GoToAsync($"//MainPage");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Does nothing without a token. If the expiry date is past or missing, it clears the
        /// bootstrap values instead of navigating. Approved or any unlisted status leaves the
        /// current page unchanged.
        /// </summary>
        public static void GoToLoginScreen()
        {
            if (string.IsNullOrEmpty(BootstrapData.Token))
            {
                return;
            }
            if (TokenExpired())
            {
                BootstrapData.ClearBootstrapValues();
                return;
            }
            if (int.Parse(BootstrapData.Status) == (int)ProfileStatusEnum.Registered)
            {
                Shell.Current.GoToAsync($"//RegPhotosPage");
            }
            else if (int.Parse(BootstrapData.Status) == (int)ProfileStatusEnum.PhotosUploaded)
            {
                Shell.Current.GoToAsync($"//RegVerificationDocPage");
            }
            else if (int.Parse(BootstrapData.Status) == (int)ProfileStatusEnum.IdUploaded)
            {
                Shell.Current.GoToAsync($"//LoggedInPage");
            }
        }

        public static int CalculateAge(DateTime dateOfBirth)
        {
            int age = 0;
            // The age starts as the plain difference in years. It drops by one when this year's
            // birthday is still ahead: born in June and checked in March twenty-four years on, it
            // gives 24, then 23.
            age = DateTime.Now.Year - dateOfBirth.Year;
            if (DateTime.Now.Date < dateOfBirth.Date.AddYears(age))
                age--;
            return age;
        }

        /// <summary>
        /// A missing or empty expiry date counts as expired. Only the date part of now is compared,
        /// so a token whose expiry is today is still valid. Convert.ToDateTime throws if the string
        /// cannot be parsed.
        /// </summary>
        private static bool TokenExpired()
        {
            if (!string.IsNullOrEmpty(BootstrapData.TokenExpiryDate))
            {
                if (Convert.ToDateTime(BootstrapData.TokenExpiryDate) < DateTime.Now.Date)
                {
                    return true;
                }
                return false;
            }
            return true;
        }
    }
}
