/*
 * Holds the hobbies and lifestyle part of a registration form: free-text fields plus smoke, drink,
 * cooking, eating and spending choices. It shares one RegistrationBusinessData with the other
 * registration steps. Initialize fills that shared object's habits lookup data, first from a
 * static cache and otherwise from the business data service.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using DorneVik.Interfaces;
using DorneVik.Models;
using DorneVik.Models.Helpers;

namespace DorneVik.ViewModels
{
    public partial class RegHobbiesViewModel : ObservableObject
    {
        [ObservableProperty] string facebookProfile = string.Empty;
        [ObservableProperty] string hobbies = string.Empty;
        [ObservableProperty] RegistrationBusinessData regBusinessData;
        [ObservableProperty] bool loadingDataFromServer;
        [ObservableProperty] IBusinessDataService businessDataService;
        [ObservableProperty] HealthChoices smoke;
        [ObservableProperty] HealthChoices drink;
        [ObservableProperty] CookingChoices cooking;
        [ObservableProperty] EatingChoices eating;
        [ObservableProperty] MoneyChoices spending;

        /// <summary>
        /// Receives the service and the shared business data object from the caller, so every step
        /// built with the same object sees the habits data loaded here.
        /// </summary>
        public RegHobbiesViewModel(IBusinessDataService businessDataService,
            RegistrationBusinessData regBusinessData)
        {
            BusinessDataService = businessDataService;
            RegBusinessData = regBusinessData;
        }

        public async Task Initialize()
        {
            // Nothing is loaded if another path already filled the shared object, so repeated
            // calls cost nothing.
            if (RegBusinessData.RegHabbitsBusinessData == null)
            {
                // A cached copy is used when present and the server is not contacted.
                if (Helpers.StaticDataCache.RegHabbitsBusinessData != null)
                    RegBusinessData.RegHabbitsBusinessData = Helpers.StaticDataCache.RegHabbitsBusinessData;
                else
                {
                    // The flag is reset in a finally block, even when the fetch throws.
                    LoadingDataFromServer = true;
                    try
                    {
                        // If the fetch throws, the exception reaches the caller and the shared
                        // data stays null.
                        RegBusinessData.RegHabbitsBusinessData = await BusinessDataService.GetHabbitsBusinessData();
                    }
                    finally
                    {
                        LoadingDataFromServer = false;
                    }
                }
            }
        }
    }
}
