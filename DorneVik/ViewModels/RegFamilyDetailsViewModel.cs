/*
 * Backs the family details step of registration with bindable family fields and a shared
 * RegistrationBusinessData object. Initialize makes sure that object has BasicBusinessData, taking
 * it from StaticDataCache when present or from the data service otherwise, with
 * LoadingDataFromServer set during the fetch.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using DorneVik.Helpers;
using DorneVik.Interfaces;
using DorneVik.Models;

namespace DorneVik.ViewModels;

public partial class RegFamilyDetailsViewModel : ObservableObject
{
    #region Properties
    [ObservableProperty] RegistrationBusinessData regBusinessData;
    [ObservableProperty] bool loadingDataFromServer;
    [ObservableProperty] IBusinessDataService businessDataService;

    #region Family Info
    [ObservableProperty]
    FamilyStatus familyStatus;

    [ObservableProperty]
    int noOfBrothers;

    [ObservableProperty]
    int brothersMarried;

    [ObservableProperty]
    int noOfSisters;

    [ObservableProperty]
    int sistersMarried;

    [ObservableProperty]
    string fatherOccupation;

    [ObservableProperty]
    string motherOccupation;

    [ObservableProperty]
    string familyFrom;

    [ObservableProperty]
    string familyCurrentLocation;

    #endregion
    #endregion

    #region Constructors

    public RegFamilyDetailsViewModel( IBusinessDataService businessDataService , RegistrationBusinessData regBusinessData )
    {
        RegBusinessData = regBusinessData;
        BusinessDataService = businessDataService;
    }

    #endregion

    public async Task Initialize()
    {
        // Skipped entirely when basic data is already attached, for example by an earlier step
        // sharing the same object.
        if(RegBusinessData.BasicBusinessData == null)
        {
            if (StaticDataCache.RegBasicBusinessData != null)
            {
                // Cached data is reused without a server call and without changing the loading
                // flag.
                RegBusinessData.BasicBusinessData = StaticDataCache.RegBasicBusinessData;
                return;
            }

            LoadingDataFromServer = true;
            try
            {
                RegBusinessData.BasicBusinessData = await BusinessDataService.GetBasicRegistrationData();
            }
            finally
            {
                // Cleared in finally so a failed fetch still ends loading, while the exception
                // propagates to the caller.
                LoadingDataFromServer = false;
            }
        }        
    }
}
