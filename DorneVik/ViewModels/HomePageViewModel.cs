/*
 * Backs a home screen that shows recommended matches page by page, the user's shortlist, the
 * members who shortlisted the user, and the profiles the user has viewed. Initialize makes sure a
 * gender value is stored, then starts all four loads at once and waits for them. Recommended
 * matches arrive through ThresholdReachedCommandHandler, which keeps the page counter and the
 * server's total in private fields between calls. The shortlist and recommended loads each mark
 * recommended profiles as shortlisted, so the flags come out right whichever load finishes first.
 * Changes to bound collections and flags are posted to the main thread.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using DorneVik.Interfaces;
using DorneVik.Models;
using DorneVik.Models.Helpers;

namespace DorneVik.ViewModels
{
    public partial class HomePageViewModel : ObservableObject
    {

        /// <summary>
        /// Each [ObservableProperty] field generates a PascalCase property that raises change
        /// notifications. The code writes through those properties so bound views update.
        /// </summary>
        [ObservableProperty]
        ObservableCollection<ProfileMinDetailsModel> recommendedProfiles;
        [ObservableProperty]
        ObservableCollection<ShortListedMatchModel> shortListedProfiles;
        [ObservableProperty]
        ObservableCollection<ShortListedMatchModel> shortListedByProfiles;
        [ObservableProperty]
        ObservableCollection<ViewedMatchesModel> viewedMatchesProfiles;
        [ObservableProperty]
        int viewedMatchesCount;
        [ObservableProperty]
        ObservableCollection<ProfileMinDetailsModel> membersWhoSawProfile;
        [ObservableProperty]
        ObservableCollection<MarketingImagesDto> marketingImages;
        [ObservableProperty]
        DashboardDto dashboard;
        /// <summary>
        /// Set from the server's MaxMatches, so it holds the total number of recommended matches
        /// rather than how many have been loaded so far.
        /// </summary>
        [ObservableProperty]
        int profilesCount;
        [ObservableProperty]
        int shortListedMatchesCount;
        [ObservableProperty]
        int shortListedByMatchesCount;
        /// <summary>
        /// Busy indicator for the recommended pages. The in-flight guard for that loader is the
        /// private loadingRecMatches field, not this property.
        /// </summary>
        [ObservableProperty]
        bool loadingDataFromServer;
        /// <summary>
        /// This flag and the next two also act as guards that stop their loader from running again
        /// while a load is in progress.
        /// </summary>
        [ObservableProperty]
        bool loadingShortListDataFromServer;
        [ObservableProperty]
        bool loadingShortListByDataFromServer;
        [ObservableProperty]
        bool loadingProfilesViewedFromServer;
        public ICustomerService CustomerService { get; }
        public string MemberId { get; }

        /// <summary>
        /// Paging state: setNo counts the pages already received, and maxMatches stays -1 until the
        /// first page reports the total.
        /// </summary>
        int setSize = 5;
        int setNo = 0;
        int maxMatches = -1;
        bool loadingRecMatches = false;

        public HomePageViewModel(ICustomerService customerService)
        {
            CustomerService = customerService;
            MemberId = BootstrapData.MemberId;
            // ViewedMatchesProfiles is not created here; LoadProfilesViewedByUser assigns a new
            // collection once data arrives.
            RecommendedProfiles = new ObservableCollection<ProfileMinDetailsModel>();
            ShortListedProfiles = new ObservableCollection<ShortListedMatchModel>();
            ShortListedByProfiles = new ObservableCollection<ShortListedMatchModel>();
            // When profile details sends "ShowPicture" with a member id, the matching recommended
            // card reveals its picture.
            MessagingCenter.Subscribe<ProfileDetailsViewModel, string>(this, "ShowPicture", (sender, memberId) =>
            {
                ShowPicInRecommendedMatches(memberId);
            });
        }

        private void ShowPicInRecommendedMatches(string memberId)
        {
            // Member ids are compared without regard to case by lowering both sides. This
            // comparison is used the same way throughout the class.
            var profile = RecommendedProfiles.FirstOrDefault(r => r.MemberId.ToLower() == memberId.ToLower());
            if (profile != null)
            {
                profile.ShowProfilePic = true;
                // Marking the profile as viewed before keeps the picture shown under the
                // ShowProfilePic rule used when pages load.
                profile.ProfileViewedBefore = true;
            }
        }

        /// <summary>
        /// Loads the next page of recommended matches. It returns at once if a page is already in
        /// flight or if every match the server reported has been loaded.
        /// </summary>
        public async Task ThresholdReachedCommandHandler()
        {
            if (loadingRecMatches)
            {
                return;
            }
            try
            {
                
                // Example: if maxMatches is 12 and 10 profiles are loaded, page 3 is requested.
                // Once 12 are loaded, later calls do nothing.
                if (!loadingRecMatches && (maxMatches == -1 || RecommendedProfiles.Count() < maxMatches))
                {
                    loadingRecMatches = true;
                    LoadingDataFromServer = true;

                    // The next page is setNo + 1, so the first call fetches page 1; with setSize 5,
                    // page 3 covers the 11th to 15th match. setNo moves on only once the page
                    // arrives, so a failed call asks for the same page next time.
                    MatchesDto nextSetMatches = await CustomerService.GetRecommendedMatches(MemberId, setNo + 1, setSize);

                    // A null page leaves setNo and maxMatches unchanged. The finally block still
                    // clears the busy flags.
                    if (nextSetMatches == null)
                    {
                        return;
                    }
                    setNo++;
                    // The total is re-read on every page, so a change on the server is picked up
                    // on the next page.
                    maxMatches = nextSetMatches.MaxMatches;



                    // An empty page still advances setNo and updates maxMatches, but it adds
                    // nothing.
                    if (nextSetMatches != null && nextSetMatches.Matches != null && nextSetMatches.Matches.Count() > 0)
                        await MainThread.InvokeOnMainThreadAsync(() =>
                    {
                        try
                        {
                            foreach (var match in nextSetMatches.Matches)
                            {
                                // && binds tighter than ||, so the picture shows if the profile
                                // was viewed before, or if the stored gender is Female. A
                                // non-numeric GenderId makes int.Parse throw; the catch below then
                                // ends the loop, and the rest of the page is not added.
                                match.ShowProfilePic = match.ProfileViewedBefore || !string.IsNullOrEmpty(BootstrapData.GenderId) && int.Parse(BootstrapData.GenderId) == (int)Generators.enGender.Female;
                                // The server's flag is kept. A match already in the loaded
                                // shortlist is marked as well.
                                match.IsShortListed = match.IsShortListed || ShortListedProfiles.Any(s => s.MemberId.ToLower() == match.MemberId.ToLower());

                                RecommendedProfiles.Add(match);
                                ProfilesCount = nextSetMatches.MaxMatches;
                            }
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex.ToString());
                        }
                    }
                    );
                }
            }
            catch (Exception ex)
            {
                return;
            }
            finally
            {
                // This runs on the main thread after the early return as well, so the next
                // threshold call can proceed.
                await MainThread.InvokeOnMainThreadAsync(() =>
                {
                    loadingRecMatches = false;
                    LoadingDataFromServer = false;
                });
            }
        }

        /// <summary>
        /// Runs first-time loading. A missing or zero GenderId is fetched from the service before
        /// any loads start, because the recommended load reads it.
        /// </summary>
        public async Task Initialize()
        {

            try
            {
                int genderId = 0;
                if (!int.TryParse(BootstrapData.GenderId, out genderId) || genderId == 0)
                {
                    genderId = await CustomerService.GetGender();
                    if (genderId > 0)
                    { 
                        // The value is written to secure storage, and BootstrapData is then
                        // refreshed so that BootstrapData.GenderId reflects it. A result of zero
                        // or less is not stored.
                        await SecureStorage.Default.SetAsync(Generators.DataStoreKeys.GenderID.ToString(), genderId.ToString());
                        await BootstrapData.UpdateBootstrapValuesAsync();
                    }
                }
                // All four loads start before any of them is awaited, so they run at the same
                // time. Each loader handles its own exceptions.
                Task thresholdMatchesTask = ThresholdReachedCommandHandler();
                Task shortListedMatchesTask = LoadShortListedData();
                Task shortListedByMatchesTask = LoadShortListedByData();
                Task profilesViewedByUserTask = LoadProfilesViewedByUser();


                await Task.WhenAll(thresholdMatchesTask, shortListedMatchesTask, shortListedByMatchesTask, profilesViewedByUserTask);
            }
            catch (Exception ex)
            {
                return;
            }
        }

        /// <summary>
        /// Loads the user's shortlist once. It skips the call while a load is running or once the
        /// collection holds items, so an empty result lets a later call try again.
        /// </summary>
        async Task LoadShortListedData()
        {
            if (LoadingShortListDataFromServer)
            {
                return;
            }
            try
            {
                if (ShortListedProfiles != null && ShortListedProfiles.Count > 0)
                {
                    return;
                }

                // The busy flag is posted rather than set inline, so it takes effect on the main
                // thread's schedule.
                MainThread.BeginInvokeOnMainThread(() =>
                {

                    LoadingShortListDataFromServer = true;
                });

                List<ShortListedMatchModel> shortListedMatches = await CustomerService.GetAllShortListedMatches();

                if (shortListedMatches == null || !shortListedMatches.Any())
                {
                    return;
                }

                MainThread.BeginInvokeOnMainThread(() =>
                {
                    // The count comes from the server list, not from the collection after the
                    // items are added.
                    ShortListedMatchesCount = shortListedMatches.Count();
                    foreach (var profile in shortListedMatches)
                    {
                        ShortListedProfiles.Add(profile);
                    }
                    // Recommended profiles already loaded get marked as shortlisted. Profiles from
                    // pages loaded after this point are marked as they are added.
                    if (RecommendedProfiles != null && RecommendedProfiles.Any())
                    {
                        foreach (var sp in ShortListedProfiles)
                        {
                            var recmProfile = RecommendedProfiles.FirstOrDefault(rm => rm.MemberId.ToLower() == sp.MemberId.ToLower());
                            if (recmProfile != null)
                            {
                                recmProfile.IsShortListed = true;
                            }
                        }
                    }
                });



            }
            catch (Exception ex)
            {
                return;
            }
            finally
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    LoadingShortListDataFromServer = false;
                });
            }
        }

        /// <summary>
        /// Same pattern as LoadShortListedData, but for members who shortlisted the user. These
        /// entries are not cross-marked on recommended profiles.
        /// </summary>
        async Task LoadShortListedByData()
        {
            if (LoadingShortListByDataFromServer)
            {
                return;
            }
            try
            {
                if (ShortListedByProfiles != null && ShortListedByProfiles.Count > 0)
                {
                    return;
                }

                MainThread.BeginInvokeOnMainThread(() =>
                {

                    LoadingShortListByDataFromServer = true;
                });

                List<ShortListedMatchModel> shortListedMatches = await CustomerService.GetAllShortListedByMatches();

                if (shortListedMatches == null || !shortListedMatches.Any())
                {
                    return;
                }

                MainThread.BeginInvokeOnMainThread(() =>
                {
                    ShortListedByMatchesCount = shortListedMatches.Count();
                    foreach (var profile in shortListedMatches)
                    {
                        ShortListedByProfiles.Add(profile);
                    }
                });



            }
            catch (Exception ex)
            {
                return;
            }
            finally
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    LoadingShortListByDataFromServer = false;
                });
            }
        }

        /// <summary>
        /// Loads the profiles the user has viewed, once. The collection is null until then, so the
        /// null check covers the first call.
        /// </summary>
        async Task LoadProfilesViewedByUser()
        {
            if (LoadingProfilesViewedFromServer)
            {
                return;
            }
            try
            {
                if (ViewedMatchesProfiles != null && ViewedMatchesProfiles.Count > 0)
                {
                    return;
                }

                MainThread.BeginInvokeOnMainThread(() =>
                {
                    LoadingProfilesViewedFromServer = true;
                });

                List<ViewedMatchesModel> viewedMatches = await CustomerService.GetViewedMatches();

                if (viewedMatches == null || !viewedMatches.Any())
                {
                    return;
                }

                MainThread.BeginInvokeOnMainThread(() =>
                {
                    ViewedMatchesCount = viewedMatches.Count;
                    // The collection is replaced rather than filled item by item, so the generated
                    // property raises a single change notification.
                    ViewedMatchesProfiles = new(viewedMatches);
                });



            }
            catch (Exception ex)
            {
                return;
            }
            finally
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    LoadingProfilesViewedFromServer = false;
                });
            }
        }

        /// <summary>
        /// Toggles the shortlist state of a recommended profile, tells the service, and keeps the
        /// local shortlist and its count in step.
        /// </summary>
        internal void ShortListProfile(ProfileMinDetailsModel model)
        {

            // The lock makes each toggle and its list update finish before the next toggle starts.
            lock (this)
            {
                model.IsShortListed = !model.IsShortListed;
                // The call is not awaited, so the local lists change without waiting for the
                // service.
                CustomerService.ShortListmatch(model.MemberId, model.IsShortListed);
                // When a profile is un-shortlisted, its entry is removed by member id and the
                // count is recomputed from the collection.
                if (model.IsShortListed == false)
                {
                    var matchToRemove = ShortListedProfiles.FirstOrDefault(s => s.MemberId.ToLower() == model.MemberId.ToLower());
                    if (matchToRemove != null)
                    {
                        ShortListedProfiles.Remove(matchToRemove);
                    }
                    ShortListedMatchesCount = ShortListedProfiles.Count;
                    return;
                }

                // A shortlist entry is added only when the profile is among the recommended
                // matches. A new ShortListedMatchModel is built from the model's summary fields.
                var match = RecommendedProfiles.FirstOrDefault(rm => rm.MemberId.ToLower() == model.MemberId.ToLower());
                if (match != null)
                {

                    ShortListedMatchModel shortListedProfile = new ShortListedMatchModel()
                    {
                        MemberId = model.MemberId,
                        Age = model.Age,
                        AnnualIncome = model.AnnualIncome,
                        Caste = model.Caste,
                        Education = model.Education,
                        Height = model.Height,
                        MaritalStatus = model.MaritalStatus,
                        Occupation = model.Occupation,
                        SubCaste = model.SubCaste
                    };
                    ShortListedProfiles.Add(shortListedProfile);
                    ShortListedMatchesCount = ShortListedProfiles.Count;
                }
            }



        }
    }
}
