/*
 * View model for a registration step that collects religion, caste, sub-caste, gothram and dosham
 * details. Initialize fills RegBusinessData.ReligionBusinessData from a static cache or from the
 * service, and the dosham handlers read their lists from it. Choosing a religion resets the caste
 * and sub-caste choices, and choosing a caste decides whether a sub-caste list is shown. Three
 * radio-style flags set HasDosham, and six checkbox-style flags add or remove entries in
 * SelectedDoshams through SetDosham.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using DorneVik.Helpers;
using DorneVik.Interfaces;
using DorneVik.Models;

namespace DorneVik.ViewModels;
public partial class RegReligionViewModel : ObservableObject
{
    [ObservableProperty] private List<Caste>? castesList;
    [ObservableProperty] private List<SubCaste>? subCastesList;
    /// <summary>
    /// Shared registration object; the dosham change handlers look up their entries in its
    /// ReligionBusinessData.
    /// </summary>
    [ObservableProperty] private RegistrationBusinessData regBusinessData;
    /// <summary>
    /// True only while the service call in Initialize is in flight.
    /// </summary>
    [ObservableProperty] private bool loadingDataFromServer;
    [ObservableProperty] private IBusinessDataService businessDataService;

    [ObservableProperty] private Religion? selectedReligion;
    [ObservableProperty] private Caste? selectedCaste;
    [ObservableProperty] private bool showSubCastes;
    [ObservableProperty] private SubCaste? selectedSubCaste;
    [ObservableProperty] private string enteredSubCaste = string.Empty;
    [ObservableProperty] private bool openToMarryAnyCaste;
    [ObservableProperty] private string gothram = string.Empty;
    [ObservableProperty] private DoshamChoices hasDosham;
    /// <summary>
    /// Turning one of these three flags on sets HasDosham; turning it off leaves HasDosham
    /// unchanged.
    /// </summary>
    [ObservableProperty] private bool doshamYes;
    [ObservableProperty] private bool doshamNo;
    [ObservableProperty] private bool doshamDontKnow;
    [ObservableProperty] private List<Dosham>? selectedDoshams;
    [ObservableProperty] private bool kujaDosham;
    [ObservableProperty] private bool nagaDosham;
    [ObservableProperty] private bool sarpaDosham;
    [ObservableProperty] private bool rahuDosham;
    [ObservableProperty] private bool ketuDosham;
    [ObservableProperty] private bool kalathraDosham;

    public RegReligionViewModel(IBusinessDataService businessDataService, RegistrationBusinessData regBusinessData)
    {
        RegBusinessData = regBusinessData;
        BusinessDataService = businessDataService;
    }

    /// <summary>
    /// Adds the dosham when the flag is on and removes it when off. For example, turning Kuja then
    /// Naga on gives the entries with ids 1 and 2, and turning Kuja off then leaves only id 2.
    /// </summary>
    void SetDosham(bool value, Dosham dosham)
    {
        if (value)
        {
            // The list is created only on the first add.
            if (SelectedDoshams == null) SelectedDoshams = new List<Dosham>();
            SelectedDoshams.Add(dosham);
        }
        else
        {
            if (SelectedDoshams.Contains(dosham)) SelectedDoshams.Remove(dosham);
        }
    }

    public async Task Initialize()
    {
        // Loads only when the data is not already set, so calls after a successful load change
        // nothing.
        if (RegBusinessData.ReligionBusinessData == null)
        {
            // The static cache is preferred over a server call, and this method does not write to
            // it.
            if (StaticDataCache.RegReligionBusinessData != null)
            {
                RegBusinessData.ReligionBusinessData = StaticDataCache.RegReligionBusinessData;
            }
            else
            {
                LoadingDataFromServer = true;
                // The finally block clears the loading flag even if the service throws; the
                // exception still reaches the caller.
                try
                {
                    RegBusinessData.ReligionBusinessData = await BusinessDataService.GetReligionBusinessData();
                }
                finally
                {
                    LoadingDataFromServer = false;
                }
            }
        }
    }
    /// <summary>
    /// Clears the choices that depend on the religion. If a caste was selected, clearing it runs
    /// OnSelectedCasteChanged, which hides the sub-castes.
    /// </summary>
    partial void OnSelectedReligionChanged(Religion? value)
    {
        SelectedCaste = null;
        SelectedSubCaste = null;
        EnteredSubCaste = string.Empty;
        CastesList = SelectedReligion.Castes;
        SubCastesList = null;
    }
    partial void OnSelectedCasteChanged(Caste? value)
    {
        SelectedSubCaste = null;
        EnteredSubCaste = string.Empty;
        // The sub-caste list is shown only when the caste has at least one sub-caste. When it is
        // hidden, SubCastesList keeps its previous value.
        if (value == null || value.SubCastes == null || value.SubCastes.Count == 0)
        {
            ShowSubCastes = false;
        }
        else
        {
            SubCastesList = value.SubCastes;
            ShowSubCastes = true;
        }
    }
    partial void OnDoshamYesChanged(bool value)
    {
        // Matches by DoshamChoicesId 1; FirstOrDefault gives null if no choice has that id.
        if (value == true) HasDosham = RegBusinessData.ReligionBusinessData.DoshamChoices.FirstOrDefault(c => c.DoshamChoicesId == 1);
    }
    partial void OnDoshamNoChanged(bool value)
    {
        if (value == true) HasDosham = RegBusinessData.ReligionBusinessData.DoshamChoices.FirstOrDefault(c => c.DoshamChoicesId == 2);
    }
    partial void OnDoshamDontKnowChanged(bool value)
    {
        if (value == true) HasDosham = RegBusinessData.ReligionBusinessData.DoshamChoices.FirstOrDefault(c => c.DoshamChoicesId == 3);
    }
    partial void OnKujaDoshamChanged(bool value)
    {
        // Each of the six handlers passes the Dosham with a fixed id: Kuja 1, Naga 2, Sarpa 3,
        // Rahu 4, Ketu 5, Kalathra 6.
        SetDosham(value, RegBusinessData.ReligionBusinessData.Doshams.FirstOrDefault(d => d.DoshamId == 1));
    }
    partial void OnNagaDoshamChanged(bool value)
    {
        SetDosham(value, RegBusinessData.ReligionBusinessData.Doshams.FirstOrDefault(d => d.DoshamId == 2));
    }
    partial void OnSarpaDoshamChanged(bool value)
    {
        SetDosham(value, RegBusinessData.ReligionBusinessData.Doshams.FirstOrDefault(d => d.DoshamId == 3));
    }
    partial void OnRahuDoshamChanged(bool value)
    {
        SetDosham(value, RegBusinessData.ReligionBusinessData.Doshams.FirstOrDefault(d => d.DoshamId == 4));
    }
    partial void OnKetuDoshamChanged(bool value)
    {
        SetDosham(value, RegBusinessData.ReligionBusinessData.Doshams.FirstOrDefault(d => d.DoshamId == 5));
    }
    partial void OnKalathraDoshamChanged(bool value)
    {
        SetDosham(value, RegBusinessData.ReligionBusinessData.Doshams.FirstOrDefault(d => d.DoshamId == 6));
    }
}
