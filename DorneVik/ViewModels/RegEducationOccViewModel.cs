/*
 * Backs the education and occupation step of registration by holding editable fields and a shared
 * RegistrationBusinessData object. Initialize fills that object's RegEducationOccInfo once, from
 * StaticDataCache when it is present or from the data service otherwise. Choosing a job location
 * whose CountryId is -1 triggers a fetch of all countries into the shared country list.
 * LoadingDataFromServer is raised around each server call.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DorneVik.Constants;
using DorneVik.Helpers;
using DorneVik.Interfaces;
using DorneVik.Models;

namespace DorneVik.ViewModels;

public partial class RegEducationOccViewModel : ObservableObject
{    
    #region Properties

    [ObservableProperty] RegistrationBusinessData regBusinessData;

    [ObservableProperty] bool loadingDataFromServer;
    [ObservableProperty] Education selectedEducation;
    [ObservableProperty] Occupation selectedOccupation;
    
    [ObservableProperty] Country jobLocation;
    
    [ObservableProperty] AnnualIncome selectedAnnualIncome;

    public IBusinessDataService BusinessDataService { get; }

    [ObservableProperty]
    string linkedInProfile = string.Empty;

    [ObservableProperty]
    string educationDetails = string.Empty;

    [ObservableProperty]
    string occupationDetails = string.Empty;

    [ObservableProperty]
    string futureGoals = string.Empty;

    #endregion

    #region Constructors
    public RegEducationOccViewModel(IBusinessDataService businessDataService , RegistrationBusinessData regBusinessData )
    {
        BusinessDataService = businessDataService;
        RegBusinessData = regBusinessData;
    }

    #endregion

    /// <summary>
    /// Any exception from the fetch or the copy is swallowed, so the previous country list stays in
    /// place.
    /// </summary>
    private async Task LoadAllCountries()
    {
        try
        {
            LoadingDataFromServer = true;
            var countries = await BusinessDataService.GetAllCountries();
            try
            {
                // A null or empty result leaves the existing Countries list untouched rather than
                // clearing it.
                if (countries != null && countries.Any())
                {
                    RegBusinessData.BasicBusinessData.Countries = countries.ToList();
                }
            }
            catch (Exception)
            {
            }
        }
        catch (Exception)
        {
        }
        finally
        {
            // The reset is posted to the main thread and not awaited, so the flag may still read
            // true briefly after this method returns.
            _ = MainThread.InvokeOnMainThreadAsync(() => LoadingDataFromServer = false);
        }
    }

    public async Task Initialize()
    {
        // Only runs when the info is missing, so repeated calls after the first successful load do
        // nothing.
        if (RegBusinessData.RegEducationOccInfo is null)
        {
            if(StaticDataCache.RegEducationOccInfo != null)
            {
                // Reuses the cached instance and returns before touching LoadingDataFromServer.
                RegBusinessData.RegEducationOccInfo = StaticDataCache.RegEducationOccInfo;
                return;
            }

            LoadingDataFromServer = true;
            try
            {
                RegBusinessData.RegEducationOccInfo = await BusinessDataService.GetEducationOccData();
            }
            finally
            {
                // Runs even when the service throws, so the flag clears while the exception still
                // reaches the caller.
                LoadingDataFromServer = false;
            }
        }        
    }

    async partial void OnJobLocationChanged(Country value)
    {
        // Any other id, or a null selection, causes no fetch.
        if(value?.CountryId == -1)
        {
            await LoadAllCountries();
        }
    }
}
