/*
 * Backs a profile search screen that either looks up one profile by member ID or pages through
 * matches for a chosen caste within the user's religion. Initialize fills the caste list, from a
 * static cache when present or else from the business data service. SearchForMatches resets
 * earlier results, then takes the ID path when an ID is typed or fetches the first caste page
 * otherwise. ThresholdReachedCommandHandler asks for later pages as the list scrolls. The paging
 * state in setNo, maxMatches and loadingRecMatches is shared by these paths and reset by
 * OnSelectedCasteChanged, and changes to the collection and to bound properties are mostly posted
 * to the main thread.
 */
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.ObjectModel;
using DorneVik.Helpers;
using DorneVik.Interfaces;
using DorneVik.Models;
using DorneVik.Models.Helpers;

namespace DorneVik.ViewModels;

public partial class SearchViewmodel : ObservableObject
{
    private ISearchProfilesService SearchProfilesService { get; set; }
    [ObservableProperty]
    private IBusinessDataService businessDataService;
    [ObservableProperty]
    private ICustomerService customerService;
    [ObservableProperty]
    private ObservableCollection<Caste> castesToShow;
    [ObservableProperty]
    private string memberId;
    [ObservableProperty]
    private Caste selectedCaste;
    /// <summary>
    /// Lets only one caste page request run at a time. It is not observable, so the view follows
    /// LoadingDataFromServer instead.
    /// </summary>
    private bool loadingRecMatches;
    [ObservableProperty]
    private bool loadingDataFromServer;
    /// <summary>
    /// Total matches the server reported for the current caste. The value -1 means no page has
    /// arrived yet, so the next request goes ahead whatever the result count.
    /// </summary>
    private int maxMatches = -1;
    /// <summary>
    /// Picking a caste starts a new caste search, so the member ID, paging counters and earlier
    /// results are reset. The ID search clearing the caste keeps its own result.
    /// </summary>
    partial void OnSelectedCasteChanged(Caste value)
    {
        if (value == null) return;
        MemberId = string.Empty;
        setNo = 0;
        maxMatches = -1;
        SearchedProfiles.Clear();
        SearchResultsCount = SearchedProfiles.Count();
    }
    /// <summary>
    /// Religion of the signed-in profile, parsed in Initialize and sent with every caste search.
    /// </summary>
    private int profileReligion;
    const int SetSize = 10;
    /// <summary>
    /// Zero-based index of the last caste page loaded; the server is asked for setNo + 1.
    /// </summary>
    private int setNo;
    [ObservableProperty]
    private ObservableCollection<ProfileMinDetailsModel> searchedProfiles;
    [ObservableProperty]
    private bool searchResultsVisible;
    [ObservableProperty]
    private int searchResultsCount;
    public SearchViewmodel(ISearchProfilesService searchProfilesService, IBusinessDataService businessDataService, ICustomerService custService)
    {
        SearchProfilesService = searchProfilesService;
        BusinessDataService = businessDataService;
        CustomerService = custService;
        SearchedProfiles = new ObservableCollection<ProfileMinDetailsModel>();
        // A ShowPicture message from ProfileDetailsViewModel carries a member ID, and the matching
        // result then shows its picture.
        MessagingCenter.Subscribe<ProfileDetailsViewModel, string>(this, "ShowPicture", (sender, memberId) =>
        {
            ShowPicInRecommendedMatches(memberId);
        });
    }

    private void ShowPicInRecommendedMatches(string memberId)
    {
        // Compares member IDs without regard to case. Only the first match is changed, and when
        // nothing matches the list is left as it is.
        var profile = SearchedProfiles.FirstOrDefault(r => r.MemberId.ToLower() == memberId.ToLower());
        if (profile != null)
        {
            profile.ShowProfilePic = true;
        }
    }

    public async Task SearchForMatches()
    {
        // The clear and the count update are queued to the main thread, but the counters reset at
        // once, so a caste request that follows sees maxMatches as -1.
        if (searchedProfiles != null && searchedProfiles.Any())
        {
            MainThread.BeginInvokeOnMainThread(() => SearchedProfiles.Clear());
            setNo = 0;
            maxMatches = -1;
            MainThread.BeginInvokeOnMainThread(() => SearchResultsCount = SearchedProfiles.Count());
        }
        MainThread.BeginInvokeOnMainThread(() => SearchResultsVisible = false);
        // Trimming makes a whitespace-only ID count as empty, so the caste path is taken.
        MemberId = MemberId?.Trim();
        if (!string.IsNullOrEmpty(MemberId))
        {
            // The ID is upper-cased and converted to the numeric form the service lookup takes.
            var memberIdNumber = MemberIdEncoderDecoder.StringToMemberid(MemberId.ToUpper());
            try
            {

                MainThread.BeginInvokeOnMainThread(() => LoadingDataFromServer = true);
                var profile = await SearchProfilesService.GetProfileBasedOnId(memberIdNumber);
                if (profile != null)
                {
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        // The picture shows when the profile was viewed before or when the user's
                        // gender ID equals the Female value.
                        profile.ShowProfilePic = (profile.ProfileViewedBefore || int.Parse(BootstrapData.GenderId) == (int)Generators.enGender.Female);
                        SearchedProfiles.Add(profile);
                        SearchResultsVisible = true;
                        SelectedCaste = null!;
                        SearchResultsCount = SearchedProfiles.Count();
                    });
                }
            }
            catch (Exception ex)
            {
                MainThread.BeginInvokeOnMainThread(() => SearchResultsVisible = false);
            }
            finally
            {
                MainThread.BeginInvokeOnMainThread(() => LoadingDataFromServer = false);
            }
        }
        else
        {
            // With no ID, a search runs only when a caste with a positive ID is picked, starting
            // at page 0, which is sent as page 1.
            if (SelectedCaste != null && SelectedCaste.CasteId > 0)
            {
                await GetMatchesBasedOnCaste(0, SetSize);
            }
        }
    }


    /// <summary>
    /// The setNo parameter hides the field; the request is for page setNo + 1, so the first page is
    /// asked for with 0. The field takes the parameter once that page has arrived.
    /// </summary>
    private async Task GetMatchesBasedOnCaste(int setNo, int setSize)
    {
        if (loadingRecMatches) return;
        try
        {
            // Paging stops while an ID is typed or once the held results reach maxMatches. For
            // example, with maxMatches 25, holding 20 allows one more page, while holding 30
            // allows none.
            if (!loadingRecMatches && string.IsNullOrEmpty(MemberId) &&
                (maxMatches == -1 || (searchedProfiles.Count() < maxMatches)))
            {
                loadingRecMatches = true;
                MainThread.BeginInvokeOnMainThread(() => LoadingDataFromServer = true);
                var latestMatches = await SearchProfilesService.GetSearchedMatches(profileReligion, SelectedCaste.CasteId, setNo + 1, setSize);
                // A null response leaves setNo and maxMatches unchanged, and finally still clears
                // both loading flags.
                if (latestMatches == null)
                {
                    return;
                }
                // An empty non-null page still records its index and the server's total.
                this.setNo = setNo;
                maxMatches = latestMatches.MaxMatches;
                if (latestMatches != null && latestMatches.Matches != null && latestMatches.Matches.Count() > 0)
                {
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        foreach (var profile in latestMatches.Matches)
                        {
                            profile.ShowProfilePic = (profile.ProfileViewedBefore || int.Parse(BootstrapData.GenderId) == (int)Generators.enGender.Female);
                            SearchedProfiles.Add(profile);
                        }
                        SearchResultsCount = SearchedProfiles.Count();
                        SearchResultsVisible = true;
                    });
                }
            }
        }
        catch (Exception ex)
        {
            
        }
        finally
        {
            // Cleared in finally so that a failed or null response doesn't block later scroll
            // requests.
            loadingRecMatches = false;
            MainThread.BeginInvokeOnMainThread(() => LoadingDataFromServer = false);
        }

    }

    public async Task ThresholdReachedCommandHandler()
    {
        try
        {
            // Only a caste search pages further; a single ID result never triggers more requests.
            if (SelectedCaste != null && string.IsNullOrEmpty(MemberId))
            {
                // After the first page (0 → page 1) the next scroll passes 1 and asks for page 2;
                // a scroll skipped while a page loads, or a failed page, leaves setNo as it was.
                await GetMatchesBasedOnCaste(setNo + 1, SetSize);
            }

        }
        catch (Exception ex)
        {
            
        }
    }

    public async Task Initialize()
    {
        try
        {
            // If the religion ID fails to parse, control goes to the catch, which shows an error
            // toast.
            profileReligion = int.Parse(BootstrapData.ReligionId);
            // When cached data exists, the castes come from it with no server call or loading
            // indicator.
            if (StaticDataCache.RegReligionBusinessData != null)
            {
                var religion = StaticDataCache.RegReligionBusinessData.Religions.FirstOrDefault(r => r.ReligionId == profileReligion);
                CastesToShow = new ObservableCollection<Caste>(religion.Castes);
            }
            else
            {
                MainThread.BeginInvokeOnMainThread(() => LoadingDataFromServer = true);
                var castes = await BusinessDataService.GetCastesBasedOnReligion(profileReligion);
                // A null or empty caste list leaves CastesToShow as it was.
                if (castes != null && castes.Count > 0)
                {
                    MainThread.BeginInvokeOnMainThread(() => CastesToShow = new ObservableCollection<Caste>(castes));
                }                
                MainThread.BeginInvokeOnMainThread(() => LoadingDataFromServer = false);
            }
        }
        catch(Exception ex)
        {
            MainThread.BeginInvokeOnMainThread(() => LoadingDataFromServer = false);
            // Any failure during initialization clears the loading flag and then shows a short
            // toast.
            var cancellationTokenSource = new CancellationTokenSource();
            string text = "Error while opening search screen. Try again.";
            ToastDuration duration = ToastDuration.Short;
            double fontSize = 14;
            var toast = Toast.Make(text, duration, fontSize);
            await toast.Show(cancellationTokenSource.Token);
        }

    }
}
