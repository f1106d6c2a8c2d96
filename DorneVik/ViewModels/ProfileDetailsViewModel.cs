/*
 * Loads a profile by id through the customer service and derives three display flags from it:
 * whether this match is paid for, whether pictures may be shown, and whether the profile owner is
 * a paid member. ApplyQueryAttributes takes the id from navigation and starts GetProfileDetails.
 * GetFullDetails later refreshes the contact and detail fields on the model that is already
 * loaded. The gettingCustomerDetails flag stops a second summary load from starting while one is
 * running. LoadingDataFromServer, updated on the main thread, is what GetFullDetails checks before
 * starting. A phone number containing five asterisks marks the match as unpaid.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using DorneVik.Interfaces;
using DorneVik.Models;
using DorneVik.Models.Helpers;
using DorneVik.Service;

namespace DorneVik.ViewModels
{
    public partial class ProfileDetailsViewModel : ObservableObject
    {
        private ICustomerService CustomerService { get; set; }

        [ObservableProperty]
        string profileId;

        [ObservableProperty]
        bool notPaidForThisMatch = true;//This is default

        [ObservableProperty]
        bool loadingDataFromServer;

        /// <summary>
        /// Set to true just before the service call, and cleared in the finally blocks of both load
        /// methods.
        /// </summary>
        bool gettingCustomerDetails;
        IBusinessDataService BusinessDataService;

        [ObservableProperty]
        bool showPictures = true;

        [ObservableProperty]
        bool isPaidMember;

        [ObservableProperty]
        ProfileDetailsModel profileDetailsModel;

        public ProfileDetailsViewModel(ICustomerService customerService, IBusinessDataService businessDataService)
        {
            CustomerService = customerService;
            BusinessDataService = businessDataService;
        }

        /// <summary>
        /// While a profile load is running, the incoming profileId is dropped rather than queued.
        /// </summary>
        public async void ApplyQueryAttributes(IDictionary<string, object> query)
        {
            if (gettingCustomerDetails == true)
            {
                return;
            }

            ProfileId = query["profileId"].ToString();

            await GetProfileDetails();
        }


        async Task GetProfileDetails()
        {
            if (gettingCustomerDetails == true)
            {
                return;
            }

            //This code block handles either clicking same profile from another match set or clicking a diff profile from same set.
            if (ProfileDetailsModel != null) 
            {
                // Clears the previous profile and resets the flags to their defaults, so the old
                // profile's data and flags do not remain while the new one loads.
                ProfileDetailsModel = null;
                NotPaidForThisMatch = true;
                ShowPictures = true;
                IsPaidMember = false;
            }

            try
            {

                // Posted to the main thread, so this flag may become true only after the service
                // call has started. The gettingCustomerDetails flag, set synchronously below, is
                // what actually blocks re-entry.
                MainThread.BeginInvokeOnMainThread(() => { LoadingDataFromServer = true; });

                gettingCustomerDetails = true;

                var result = await CustomerService.GetProfileDetails(ProfileId);

                // A null result leaves the model null and the flags at their defaults; the finally
                // block still clears both loading flags.
                if (result == null)
                {
                    return;
                }

                ProfileDetailsModel = result;

                // Name is built from the first and last names returned, replacing any Name the
                // result carried.
                ProfileDetailsModel.Name = result.Firstname + " " + result.LastName;

                // A masked phone number, one containing five asterisks, means this match is not
                // paid for. A null PhoneNumber throws here and the catch absorbs it, leaving the
                // model set but the flags at their reset values.
                NotPaidForThisMatch = ProfileDetailsModel.PhoneNumber.Contains("*****");

                //For paid men and All gender view - 
                //This code block takes care of opening profile from the match set & refresh and go new people link
                ShowPictures = !NotPaidForThisMatch || int.Parse(BootstrapData.GenderId) == (int)Generators.enGender.Female;

                IsPaidMember = ProfileDetailsModel.PaidMembershipId > 0;
            }
            catch (Exception)
            {
            }
            finally
            {
                gettingCustomerDetails = false;
                MainThread.BeginInvokeOnMainThread(() => { LoadingDataFromServer = false; });
            }
        }

        /// <summary>
        /// Returns at once while LoadingDataFromServer is true. Unlike GetProfileDetails,
        /// exceptions reach the caller once the finally block has cleared the loading flags.
        /// </summary>
        public async Task GetFullDetails()
        {
            if (LoadingDataFromServer)
            {
                return;
            }

            try
            {
                MainThread.BeginInvokeOnMainThread(() => { LoadingDataFromServer = true; });

                var result = await CustomerService.GetProfileFullDetails(ProfileId);

                // Fields are copied only when the returned member id matches the loaded one,
                // compared case-insensitively. ProfileDetailsModel must already be loaded, or this
                // line throws.
                if (result != null && ProfileDetailsModel.MemberId.ToLower() == result.MemberId.ToLower())
                {
                    ProfileDetailsModel.MemberId = result.MemberId;
                    ProfileDetailsModel.Name = result.Firstname + " " + result.LastName;
                    ProfileDetailsModel.PhoneNumber = result.PhoneNumber;
                    ProfileDetailsModel.Firstname = result.Firstname;
                    ProfileDetailsModel.LastName = result.LastName;
                    ProfileDetailsModel.Email = result.Email;
                    ProfileDetailsModel.FutureGoals = result.FutureGoals;
                    ProfileDetailsModel.EducationDetails = result.EducationDetails;
                    ProfileDetailsModel.LinkedInURL = result.LinkedInURL;
                    ProfileDetailsModel.FacebookURL = result.FacebookURL;

                    NotPaidForThisMatch = ProfileDetailsModel.PhoneNumber.Contains("*****");
                    IsPaidMember = ProfileDetailsModel.PaidMembershipId > 0;
                    ShowPictures = !NotPaidForThisMatch || int.Parse(BootstrapData.GenderId) == (int)Generators.enGender.Female;

                    // Only a male viewer of a paid-for match sends ShowPicture with the member id
                    // through MessagingCenter; the female case is already covered by ShowPictures
                    // above.
                    if (int.Parse(BootstrapData.GenderId) == (int)Generators.enGender.Male
                            && NotPaidForThisMatch == false)
                    {
                        MessagingCenter.Send(this, "ShowPicture", ProfileDetailsModel.MemberId);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                gettingCustomerDetails = false;
                MainThread.BeginInvokeOnMainThread(() => { LoadingDataFromServer = false; });
            }
        }
    }
}
