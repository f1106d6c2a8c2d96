/*
 * Coordinates a multi-step registration. It owns one RegistrationBusinessData object and hands it,
 * with the business data service, to each step view model, so they share lookup data.
 * GetProfileInfo gathers the values entered in every step into one ProfileInfoDto. SaveBasicData
 * sends that DTO through the customer service and, on success, stores the returned token and
 * profile details in SecureStorage. The step view models must exist before a save, which the
 * constructor ensures.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using DorneVik.Interfaces;
using DorneVik.Models;
using DorneVik.Models.Helpers;

namespace DorneVik.ViewModels
{
    public partial class RegistrationViewModel : ObservableObject
    {
        [ObservableProperty] RegBasicDetailsViewModel regBasicDetailsVM;
        [ObservableProperty] RegFamilyDetailsViewModel regFamilyDetailsVM;
        [ObservableProperty] RegReligionViewModel regReligionDetailsVM;
        [ObservableProperty] RegEducationOccViewModel regEducationOccInfo;
        [ObservableProperty] RegAboutMeViewModel regAboutMeViewModel;
        [ObservableProperty] RegHobbiesViewModel regHobbiesViewModel;
        [ObservableProperty] RegOtpVerificationViewModel regOtpVerificationViewModel;
        [ObservableProperty] RegistrationBusinessData regBusinessData;
        [ObservableProperty] bool loadingDataFromServer;

        private bool SavingBasicDetails;
        
        public IBusinessDataService BusinessDataService { get; }
        public IVerificationService VerificationService { get; }

        private ICustomerService CustomerService { get; set; }

        public RegistrationViewModel(IBusinessDataService businessDataService,
            IVerificationService verificationService,
            ICustomerService customerService)
        {
            BusinessDataService = businessDataService;
            RegBusinessData = new RegistrationBusinessData();
            VerificationService = verificationService;
            CustomerService = customerService;

            // Initialize contains no await, so it finishes before the constructor returns even
            // though its task is not awaited.
            Initialize();
        }

        private async Task Initialize()
        {
           RegBasicDetailsVM = new RegBasicDetailsViewModel(BusinessDataService,RegBusinessData);
           // These two lines assign the generated backing fields directly, so no property-change
           // notification is raised for them, unlike the other steps.
           regFamilyDetailsVM = new RegFamilyDetailsViewModel(BusinessDataService, RegBusinessData);
           regReligionDetailsVM = new RegReligionViewModel(BusinessDataService, RegBusinessData);
           RegEducationOccInfo = new RegEducationOccViewModel(BusinessDataService, RegBusinessData);
            // The About Me and OTP steps receive this instance, which gives them a reference back
            // to the parent.
            this.RegAboutMeViewModel = new RegAboutMeViewModel(BusinessDataService, RegBusinessData, this);
            this.RegHobbiesViewModel = new RegHobbiesViewModel(BusinessDataService, RegBusinessData);
            this.RegOtpVerificationViewModel = new RegOtpVerificationViewModel(this, VerificationService,  CustomerService);
        }

        /// <summary>
        /// Reads selections from every step. Each selected object except the subcaste is
        /// dereferenced directly, so each must be set. A missing date of birth throws, and a null
        /// subcaste becomes 0.
        /// </summary>
        private ProfileInfoDto GetProfileInfo()
        {
            ProfileInfoDto profileInfo = new ProfileInfoDto()
            {
                GenderId = RegBasicDetailsVM.SelectedGender.GenderId,
                ProfileForId = RegBasicDetailsVM.ProfileFor.ProfileForId,
                CountryId = this.RegOtpVerificationViewModel.PhoneCode.CountryId,
                PhoneNumber = this.RegOtpVerificationViewModel.PhoneNumber,
                Email = this.RegOtpVerificationViewModel.Email,
                FirstName = RegBasicDetailsVM.FirstName,
                LastName = RegBasicDetailsVM.LastName,
                DateOfBirth = RegBasicDetailsVM.SelectedDOB.HasValue ? RegBasicDetailsVM.SelectedDOB.Value : throw (new Exception("Invalid date of birth")),
                HeightId = RegBasicDetailsVM.Height.HeightId,
                MaritalStatusId = RegBasicDetailsVM.MaritalStatus.MaritalStatusId,

                AboutMe = this.RegAboutMeViewModel.AboutMe,

                EducationId = RegEducationOccInfo.SelectedEducation.EducationId,
                OccupationId = RegEducationOccInfo.SelectedOccupation.OccupationId,
                EducationDetails = RegEducationOccInfo.EducationDetails,
                JobLocation = RegEducationOccInfo.JobLocation.CountryId,
                FutureGoals = RegEducationOccInfo.FutureGoals,
                AnnualIncomeId = RegEducationOccInfo.SelectedAnnualIncome.AnnualIncomeId,
                LinkedInProfile = RegEducationOccInfo.LinkedInProfile,
                OccupationDetails = RegEducationOccInfo.OccupationDetails,

                FacebookProfile = this.RegHobbiesViewModel.FacebookProfile,
                NoOfBrothers = RegFamilyDetailsVM.NoOfBrothers,
                NoOfBrothersMarried = RegFamilyDetailsVM.BrothersMarried,
                NoOfSisters = RegFamilyDetailsVM.NoOfSisters,
                NoOfSistersMarried = RegFamilyDetailsVM.SistersMarried,
                FamilyStatusId = RegFamilyDetailsVM.FamilyStatus.FamilyStatusId,
                FatherOccupation = RegFamilyDetailsVM.FatherOccupation,
                MotherOccupation = RegFamilyDetailsVM.MotherOccupation,
                FamilyFrom = RegFamilyDetailsVM.FamilyFrom,
                FamilyCurrentLocation = RegFamilyDetailsVM.FamilyCurrentLocation,

                SmokeChoiceId = this.RegHobbiesViewModel.Smoke.HealthChoicesId,
                DrinkChoiceId = this.RegHobbiesViewModel.Drink.HealthChoicesId,
                CookingChoiceId = this.RegHobbiesViewModel.Cooking.CookingChoicesId,
                EatingChoiceId = this.RegHobbiesViewModel.Eating.EatingChoicesId,
                MoneyChoiceId = this.RegHobbiesViewModel.Spending.MoneyChoicesId,
                Hobbies = this.RegHobbiesViewModel.Hobbies,

                ReligionIdId = RegReligionDetailsVM.SelectedReligion.ReligionId,
                CasteId = RegReligionDetailsVM.SelectedCaste.CasteId,
                SubcasteId = (RegReligionDetailsVM.SelectedSubCaste != null) ? RegReligionDetailsVM.SelectedSubCaste.SubCasteId : 0,
                OpenToMarryAnyCaste = RegReligionDetailsVM.OpenToMarryAnyCaste,
                Gothram = RegReligionDetailsVM.Gothram,
            };

            // Doshams is a non-null list in both branches: it holds the selected dosham ids, or is
            // empty when nothing is selected.
            if (RegReligionDetailsVM.SelectedDoshams != null && RegReligionDetailsVM.SelectedDoshams != null)
            {
                profileInfo.Doshams = new List<int>();
                profileInfo.Doshams.AddRange(RegReligionDetailsVM.SelectedDoshams.Select(d => d.DoshamId));
            }
            else
                profileInfo.Doshams = new List<int>();

            return profileInfo;
        }

        /// <summary>
        /// Returns true only when the service reports ErrorId -1. Any other ErrorId returns false.
        /// Any exception, including the date-of-birth check in GetProfileInfo or a failing
        /// SecureStorage write, is caught and also yields false.
        /// </summary>
        internal async Task<bool> SaveBasicData()
        {
            try
            {
                var saveData = GetProfileInfo();
                
                var addProfileResult = await CustomerService.AddNewProfileData(saveData);
                if (addProfileResult.ErrorId == -1)
                {
                    await SecureStorage.Default.SetAsync("oauth_token", addProfileResult.Token);
                    // Only the date part of the expiry is kept, written with the current culture's
                    // default DateTime format. For example, an expiry at 14:30 on some day is
                    // stored as that day at midnight.
                    await SecureStorage.Default.SetAsync("TokenExp", Convert.ToDateTime(addProfileResult.TokenExpiryDateTime).Date.ToString());

                    // ProfileStatus is stored as its integer value in text, because SecureStorage
                    // holds strings only.
                    await SecureStorage.Default.SetAsync("status", ((int)addProfileResult.ProfileStatus).ToString());
                    await SecureStorage.Default.SetAsync("FN", addProfileResult.FirstName);
                    await SecureStorage.Default.SetAsync("LN", addProfileResult.LastName);
                    await SecureStorage.Default.SetAsync("ID", addProfileResult.ProfileId);
                    await SecureStorage.Default.SetAsync("ReligionID", addProfileResult.ReligionId.ToString());
                    await SecureStorage.Default.SetAsync("GenderID", addProfileResult.GenderId.ToString());

                    // Runs after every SecureStorage value has been written, so the bootstrap
                    // refresh happens only once the stored values are set.
                    BootstrapData.UpdateBootstrapValuesAsync();
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;

            }

        }
    }
}
