/*
 * Loads one member's profile for editing and saves it back. GetProfileDetails fetches the profile
 * through ICustomerService and keeps the raw result in loadedDetails. It then swaps each stored id
 * for the matching entry in StaticDataCache, so the editable model holds objects rather than ids.
 * SaveChanges goes the other way: it turns the model back into ids and sends an
 * UpdateProfileDetailsDto. LoadingDataFromServer is the busy flag for both. A successful load must
 * come before a save, since SaveChanges reads ProfileDetailsModel and loadedDetails from its first
 * lines.
 */
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.ObjectModel;
using JsonSerializer = System.Text.Json.JsonSerializer;
using DorneVik.Interfaces;
using DorneVik.Models;
using DorneVik.Helpers;
using DorneVik.Models.Helpers;
using System.Linq;
using static Microsoft.Maui.ApplicationModel.Permissions;

namespace DorneVik.ViewModels
{
    public partial class EditProfileViewModel : ObservableObject
    {
        /// <summary>
        /// Generated MemberId property for the member being edited; every load overwrites it, from
        /// bootstrap data or secure storage.
        /// </summary>
        [ObservableProperty]
        private string memberId;

        /// <summary>
        /// True while a load or save runs; GetProfileDetails returns at once while it is set, so a
        /// save in progress also blocks a load.
        /// </summary>
        [ObservableProperty]
        private bool loadingDataFromServer;

        /// <summary>
        /// Editable copy of the profile; stays null until a load returns a profile, and its
        /// MemberId is what the load guard compares against.
        /// </summary>
        [ObservableProperty]
        private ProfileDetailsEditModel profileDetailsModel;

        /// <summary>
        /// This and the next three lookup sets are copied from StaticDataCache in Initialize.
        /// </summary>
        [ObservableProperty]
        private RegBasicBusinessData regBusinessData;

        [ObservableProperty]
        private RegEducationOccInfo regEduOccData;

        [ObservableProperty]
        private RegHabbitsBusinessData regHabbitsBusinessData;

        [ObservableProperty]
        private RegReligionBusinessData religionBusinessData;

        /// <summary>
        /// Generated BusinessDataService property; SaveChanges uses it to turn dosham names back
        /// into ids.
        /// </summary>
        [ObservableProperty]
        IBusinessDataService businessDataService;

        private ICustomerService CustomerService { get; set; }

        /// <summary>
        /// The profile as loaded: a choice whose id is missing from the cached lists is saved with
        /// its loaded id.
        /// </summary>
        private ProfileDetailsDto loadedDetails;
        /// <summary>
        /// Both services are stored as given; the business data service goes through its generated
        /// property, so a change notification is raised.
        /// </summary>
        public EditProfileViewModel(ICustomerService customerService, IBusinessDataService businessDataService)
        {
            CustomerService = customerService;
            BusinessDataService = businessDataService;
        }

        private async Task GetProfileDetails()
        {
            // Skips the fetch when busy or when the model already belongs to this member, compared
            // without case: model "ab12" against MemberId "AB12" gives 0, so nothing loads. A null
            // model id is compared as "". MemberId here is the value before the next lines
            // reassign it.
            if (this.LoadingDataFromServer || (this.ProfileDetailsModel != null && (string.Compare(this.ProfileDetailsModel.MemberId ?? "", this.MemberId, ignoreCase: true) == 0)))
            {
                return;
            }
            try
            {
                this.LoadingDataFromServer = true;
                // Secure storage is only read when BootstrapData has no member id.
                this.MemberId = BootstrapData.MemberId ?? (await SecureStorage.GetAsync(Constants.Constants.LastMemberId));
                var result = await CustomerService.GetEditProfileDetails(this.MemberId);
                // A null result leaves both the previous model and loadedDetails as they were.
                if (result != null)
                {
                    loadedDetails = result;
                    var details = new ProfileDetailsEditModel();
                    details.MemberId = result.MemberId;
                    details.PaidMembershipId = result.PaidMembershipId;
                    details.PhoneNumber = result.PhoneNumber;
                    details.FacebookURL = result.FacebookURL;
                    details.Firstname = result.FirstName;
                    details.LastName = result.LastName;
                    details.Email = result.Email;
                    // FirstOrDefault gives null when the id is not in the cached list; SaveChanges
                    // then falls back to the id kept in loadedDetails.
                    details.Height = StaticDataCache.RegBasicBusinessData.Height.FirstOrDefault(h => h.HeightId == result.HeightId);
                    details.Gothram = result.Gothram;
                    details.FutureGoals = result.FutureGoals;
                    details.FamilyFrom = result.FamilyFrom;
                    details.AboutMe = result.AboutMe;
                    details.DateOfBirth = result.DateOfBirth;

                    details.Doshams = new List<string>();
                    foreach (int i in result.Doshams)
                    {
                        // An id with no matching dosham adds a null name rather than being
                        // dropped, so the list length always equals result.Doshams.
                        details.Doshams.Add(StaticDataCache.RegReligionBusinessData.Doshams.FirstOrDefault(h => h.DoshamId == i)?.Name);
                    }

                    details.Photos = new ObservableCollection<PhotoDto>();
                    // Copies each photo's bytes into a new PhotoDto, iterating over a list
                    // snapshot of the result's photos.
                    foreach (var photobase64 in result.Photos.ToList())
                    {
                        details.Photos.Add(new PhotoDto { ImageBytes = photobase64.ImageBytes });
                    }

                    details.NoOfBrothersMarried = result.NoOfBrothersMarried;
                    details.NoOfBrothers = result.NoOfBrothers;
                    details.NoOfSistersMarried = result.NoOfSistersMarried;
                    details.NoOfSisters = result.NoOfSisters;
                    details.MaritalStatus = StaticDataCache.RegBasicBusinessData.MaritalStatuses.FirstOrDefault(m => m.MaritalStatusId == result.MaritalStatusId);
                    details.Education = StaticDataCache.RegEducationOccInfo.Educations.FirstOrDefault(m => m.EducationId == result.EducationId);
                    details.Occupation = StaticDataCache.RegEducationOccInfo.Occupations.FirstOrDefault(m => m.OccupationId == result.OccupationId);
                    details.JobLocation = StaticDataCache.RegBasicBusinessData.Countries.FirstOrDefault(c => c.CountryId == result.JobLocationId);
                    details.OccupationDetails = result.OccupationDetails;
                    details.AnnualIncome = StaticDataCache.RegEducationOccInfo.AnnualIncomes.FirstOrDefault(i => i.AnnualIncomeId == result.AnnualIncomeId);
                    details.FamilyStatus = StaticDataCache.RegBasicBusinessData.FamilyStatuses.FirstOrDefault(f => f.FamilyStatusId == result.FamilyStatusId);
                    details.Religion = StaticDataCache.RegReligionBusinessData.Religions.FirstOrDefault(r => r.ReligionId == result.ReligionId);
                    // Caste is searched only within the chosen religion, and subcaste only within
                    // that caste, so this order matters: an unmatched religion leaves caste and
                    // subcaste null too.
                    details.Caste = details.Religion?.Castes?.FirstOrDefault(c => c.CasteId == result.CasteId);
                    details.Subcaste = details.Caste?.SubCastes?.FirstOrDefault(sc => sc.SubCasteId == result.SubcasteId);
                    details.OpenToMarryAnyCaste = result.OpenToMarryAnyCaste;
                    // Smoke and drink choices both resolve against the same HealthChoices list.
                    details.SmokeChoice = StaticDataCache.RegHabbitsBusinessData.HealthChoices.FirstOrDefault(hc => hc.HealthChoicesId == result.SmokeChoiceId);
                    details.DrinkChoice = StaticDataCache.RegHabbitsBusinessData.HealthChoices.FirstOrDefault(hc => hc.HealthChoicesId == result.DrinkChoiceId);
                    details.CookingChoice = StaticDataCache.RegHabbitsBusinessData.CookingOptions.FirstOrDefault(hc => hc.CookingChoicesId == result.CookingChoiceId);
                    details.EatingChoice = StaticDataCache.RegHabbitsBusinessData.EatingChoices.FirstOrDefault(hc => hc.EatingChoicesId == result.EatingChoiceId);
                    details.MoneyChoice = StaticDataCache.RegHabbitsBusinessData.MoneyChoices.FirstOrDefault(hc => hc.MoneyChoicesId == result.MoneyChoiceId);
                    details.FamilyCurrentLocation = result.FamilyCurrentLocation;
                    details.EducationDetails = result.EducationDetails;
                    details.FatherOccupation = result.FatherOccupation;
                    details.MotherOccupation = result.MotherOccupation;
                    details.Hobbies = result.Hobbies;
                    details.LinkedInURL = result.LinkedInURL;
                    details.ProfileCreatedFor = StaticDataCache.RegBasicBusinessData.ProfileFor.FirstOrDefault(pf => pf.ProfileForId == result.ProfileCreatedForId);
                    // The model is assigned only after it is fully built, so bound views get one
                    // change notification with a complete profile.
                    this.ProfileDetailsModel = details;
                }
            }
            catch (Exception)
            {
                // Any failure during fetch or mapping shows this toast and keeps the earlier
                // model; the finally block still clears the busy flag.
                await Toast.Make("Error while loading your profile. Try again.").Show();
            }
            finally
            {
                this.LoadingDataFromServer = false;
            }
        }

        public bool UpdateProfileDetails()
        {
            return true;
        }

        /// <summary>
        /// Returns whatever SaveProfileDetails reports, or false on any exception. With no loaded
        /// profile, ProfileDetailsModel is null, the next lines throw, and the result is false.
        /// </summary>
        public async Task<bool> SaveChanges()
        {
            try
            {
                LoadingDataFromServer = true;
                var profileDatailsDto = new UpdateProfileDetailsDto();
                profileDatailsDto.MemberId = this.ProfileDetailsModel.MemberId;
                profileDatailsDto.PaidMembershipId = this.ProfileDetailsModel.PaidMembershipId;
                profileDatailsDto.PhoneNumber = this.ProfileDetailsModel.PhoneNumber;
                profileDatailsDto.FacebookURL = this.ProfileDetailsModel.FacebookURL;
                profileDatailsDto.FirstName = this.ProfileDetailsModel.Firstname;
                profileDatailsDto.LastName = this.ProfileDetailsModel.LastName;
                profileDatailsDto.Email = this.ProfileDetailsModel.Email;
                // Each lookup field falls back to the loaded id when the model holds null: Height
                // null with loaded HeightId 7 sends 7. This needs loadedDetails to be set.
                profileDatailsDto.HeightId = this.ProfileDetailsModel.Height?.HeightId ?? loadedDetails.HeightId;
                profileDatailsDto.Gothram = this.ProfileDetailsModel.Gothram;
                profileDatailsDto.FutureGoals = this.ProfileDetailsModel.FutureGoals;
                profileDatailsDto.FamilyFrom = this.ProfileDetailsModel.FamilyFrom;
                profileDatailsDto.AboutMe = this.ProfileDetailsModel.AboutMe;
                profileDatailsDto.DateOfBirth = this.ProfileDetailsModel.DateOfBirth;
                profileDatailsDto.Doshams = new List<int>();
                // Names are resolved one at a time, awaiting each call, so the ids keep the same
                // order as the names.
                foreach (var dosham in ProfileDetailsModel.Doshams)
                {
                    profileDatailsDto.Doshams.Add(await BusinessDataService.GetDoshamIdByName(dosham));
                }

                profileDatailsDto.Photos = new List<PhotoBase64Dto>();
                foreach (var photo in this.ProfileDetailsModel.Photos.ToList())
                {
                    // Photos are sent as Base64 strings built from each photo's bytes, over a
                    // snapshot so later collection changes do not affect the loop.
                    profileDatailsDto.Photos.Add(new PhotoBase64Dto { ImageBytes = Convert.ToBase64String(photo.ImageBytes) });
                }

                profileDatailsDto.NoOfBrothersMarried = this.ProfileDetailsModel.NoOfBrothersMarried;
                profileDatailsDto.NoOfBrothers = this.ProfileDetailsModel.NoOfBrothers;
                profileDatailsDto.NoOfSistersMarried = this.ProfileDetailsModel.NoOfSistersMarried;
                profileDatailsDto.NoOfSisters = this.ProfileDetailsModel.NoOfSisters;
                profileDatailsDto.MaritalStatusId = this.ProfileDetailsModel.MaritalStatus?.MaritalStatusId ?? loadedDetails.MaritalStatusId;
                profileDatailsDto.EducationId = this.ProfileDetailsModel.Education?.EducationId ?? loadedDetails.EducationId;
                profileDatailsDto.OccupationId = this.ProfileDetailsModel.Occupation?.OccupationId ?? loadedDetails.OccupationId;
                profileDatailsDto.JobLocationId = this.ProfileDetailsModel.JobLocation?.CountryId ?? loadedDetails.JobLocationId;
                profileDatailsDto.OccupationDetails = this.ProfileDetailsModel.OccupationDetails;
                profileDatailsDto.AnnualIncomeId = this.ProfileDetailsModel.AnnualIncome?.AnnualIncomeId ?? loadedDetails.AnnualIncomeId;
                profileDatailsDto.FamilyStatusId = this.ProfileDetailsModel.FamilyStatus?.FamilyStatusId ?? loadedDetails.FamilyStatusId;
                profileDatailsDto.ReligionId = this.ProfileDetailsModel.Religion?.ReligionId ?? loadedDetails.ReligionId;
                profileDatailsDto.CasteId = this.ProfileDetailsModel.Caste?.CasteId ?? loadedDetails.CasteId;
                // A choice missing from the cached lists keeps its loaded id; an absent subcaste
                // keeps the DTO's default.
                if (ProfileDetailsModel.Subcaste != null)
                {
                    profileDatailsDto.SubcasteId = this.ProfileDetailsModel.Subcaste.SubCasteId;
                }
                profileDatailsDto.OpenToMarryAnyCaste = this.ProfileDetailsModel.OpenToMarryAnyCaste;
                profileDatailsDto.SmokeChoiceId = this.ProfileDetailsModel.SmokeChoice?.HealthChoicesId ?? loadedDetails.SmokeChoiceId;
                profileDatailsDto.DrinkChoiceId = this.ProfileDetailsModel.DrinkChoice?.HealthChoicesId ?? loadedDetails.DrinkChoiceId;
                profileDatailsDto.CookingChoiceId = this.ProfileDetailsModel.CookingChoice?.CookingChoicesId ?? loadedDetails.CookingChoiceId;
                profileDatailsDto.EatingChoiceId = this.ProfileDetailsModel.EatingChoice?.EatingChoicesId ?? loadedDetails.EatingChoiceId;
                profileDatailsDto.MoneyChoiceId = this.ProfileDetailsModel.MoneyChoice?.MoneyChoicesId ?? loadedDetails.MoneyChoiceId;
                profileDatailsDto.FamilyCurrentLocation = this.ProfileDetailsModel.FamilyCurrentLocation;
                profileDatailsDto.EducationDetails = this.ProfileDetailsModel.EducationDetails;
                profileDatailsDto.FatherOccupation = this.ProfileDetailsModel.FatherOccupation;
                profileDatailsDto.MotherOccupation = this.ProfileDetailsModel.MotherOccupation;
                profileDatailsDto.Hobbies = this.ProfileDetailsModel.Hobbies;
                profileDatailsDto.LinkedInURL = this.ProfileDetailsModel.LinkedInURL;
                profileDatailsDto.ProfileCreatedForId = this.ProfileDetailsModel.ProfileCreatedFor?.ProfileForId ?? loadedDetails.ProfileCreatedForId;

                // The verification image is always sent with an empty string.
                profileDatailsDto.VerificationId = new PhotoBase64Dto() { ImageBytes = String.Empty };
                return await CustomerService.SaveProfileDetails(profileDatailsDto);
            }
            catch (Exception)
            { 
               return false;
            }
            finally
            {
                // Runs on every path, including the early returns out of the try.
                LoadingDataFromServer = false;
            }
        }

        public async void Initialize()
        {
            // Not awaited: GetProfileDetails runs until its first await that does not finish at
            // once, so the four assignments below can happen before the profile arrives. Its own
            // lookups read StaticDataCache directly, so this order does not affect them.
            GetProfileDetails();
            RegBusinessData = StaticDataCache.RegBasicBusinessData;
            RegEduOccData = StaticDataCache.RegEducationOccInfo;
            RegHabbitsBusinessData = StaticDataCache.RegHabbitsBusinessData;
            ReligionBusinessData = StaticDataCache.RegReligionBusinessData;
        }
    }
}
