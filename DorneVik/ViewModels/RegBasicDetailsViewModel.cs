/*
 * View model for the basic-details step of registration. It holds the user's entries as observable
 * properties and loads the basic lookup data into the shared RegistrationBusinessData, from
 * StaticDataCache or from the service. The two gender flags drive both the BrideOrGroom label and
 * SelectedGender, which is taken from the loaded Genders list. Initialize should finish before
 * gender changes take effect, because the change handlers do nothing while BasicBusinessData is
 * null.
 */
namespace DorneVik.ViewModels
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using CommunityToolkit.Mvvm.ComponentModel;
    using DorneVik.Helpers;
    using DorneVik.Interfaces;
    using DorneVik.Models;

    public partial class RegBasicDetailsViewModel : ObservableObject
    {
        /// <summary>
        /// Comes from the constructor; Initialize fills its BasicBusinessData, which the gender
        /// handlers read.
        /// </summary>
        [ObservableProperty]
        private RegistrationBusinessData regBusinessData;
        [ObservableProperty]
        private bool loadingDataFromServer;
        [ObservableProperty]
        private IBusinessDataService businessDataService;
        /// <summary>
        /// Both gender flags also raise a change notice for BrideOrGroom, since its getter is
        /// computed from them.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(BrideOrGroom))]
        private bool genderMale = false;
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(BrideOrGroom))]
        private bool genderFemale = false;
        [ObservableProperty]
        private ProfileFor profileFor;
        [ObservableProperty]
        private Country country;
        [ObservableProperty]
        private State state;
        [ObservableProperty]
        private string firstName = string.Empty;
        [ObservableProperty]
        private string lastName = string.Empty;
        [ObservableProperty]
        private DateTime? selectedDOB;
        [ObservableProperty]
        private Height height;
        /// <summary>
        /// The getter never reads this field; the shown label always comes from the gender flags.
        /// </summary>
        private string brideOrGroom = "Bride/Groom";
        [ObservableProperty]
        private bool isEnabled;
        [ObservableProperty]
        private MaritalStatus maritalStatus;

        public RegBasicDetailsViewModel(IBusinessDataService businessDataService, RegistrationBusinessData regBusinessData)
        {
            this.RegBusinessData = regBusinessData;
            this.BusinessDataService = businessDataService;
        }

        public Gender SelectedGender { get; set; }

        public string BrideOrGroom
        {
            get
            {
                // Female wins when both flags are set: female true gives "Bride", female false
                // with male true gives "Groom", and both false gives "Bride/Groom".
                return this.GenderFemale ? "Bride" : this.GenderMale ? "Groom" : "Bride/Groom";
            }

            set
            {
                this.SetProperty(ref this.brideOrGroom, value);
            }
        }
        /// <summary>
        /// Does nothing when data is already loaded, reuses the cache when it has data, and
        /// otherwise fetches from the service.
        /// </summary>
        public async Task Initialize()
        {
            if (RegBusinessData.BasicBusinessData == null)
            {
                if (StaticDataCache.RegBasicBusinessData != null)
                {
                    this.RegBusinessData.BasicBusinessData = StaticDataCache.RegBasicBusinessData;
                    IsEnabled = true;
                }
                else
                {
                    try
                    {
                        // Input is disabled during the fetch, and the finally block re-enables it.
                        // On a failed fetch BasicBusinessData stays null, so gender changes set
                        // nothing.
                        this.LoadingDataFromServer = true;
                        IsEnabled = false;
                        this.RegBusinessData.BasicBusinessData = await this.BusinessDataService.GetBasicRegistrationData();
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        this.LoadingDataFromServer = false;
                        IsEnabled = true;
                    }
                }
            }
        }
        partial void OnGenderMaleChanged(bool value)
        {
            if (this.RegBusinessData.BasicBusinessData == null)
            {
                return ;
            }

            if (this.RegBusinessData != null && this.RegBusinessData.BasicBusinessData != null)
            {
                // True selects the Male entry and false the Female one; FirstOrDefault yields null
                // when no Genders item has that id.
                this.SelectedGender = value ? this.RegBusinessData.BasicBusinessData.Genders.FirstOrDefault(g => g.GenderId == (int)Generators.enGender.Male) : this.RegBusinessData.BasicBusinessData.Genders.FirstOrDefault(g => g.GenderId == (int)Generators.enGender.Female);
            }
        }

        partial void OnGenderFemaleChanged(bool value)
        {
            if (this.RegBusinessData.BasicBusinessData == null)
            {
                return;
            }

            // This mirrors the male handler: true selects Female, and false selects Male even if
            // the male flag is also unset.
            this.SelectedGender = !value ? this.RegBusinessData.BasicBusinessData.Genders.FirstOrDefault(g => g.GenderId == (int)Generators.enGender.Male) : this.RegBusinessData.BasicBusinessData.Genders.FirstOrDefault(g => g.GenderId == (int)Generators.enGender.Female);
        }
    }
}
