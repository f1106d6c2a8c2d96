/*
 * Holds the profile while the edit page binds to it. The CommunityToolkit source generator turns
 * each lower-case field into a public property that raises PropertyChanged when it is set. Where
 * ProfileEditFields holds an integer id, this model holds the picked item itself. Moving data
 * between this model and the two DTOs therefore means mapping each id to its item and back.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.ObjectModel;

namespace DorneVik.Models
{
    /// <summary>
    /// The member's own profile while it is edited: choices are the lookup items the pickers
    /// show, doshams their names.
    /// </summary>
    public partial class ProfileDetailsEditModel : ObservableObject
    {
        [ObservableProperty] string memberId;
        [ObservableProperty] int paidMembershipId;
        [ObservableProperty] string phoneNumber;
        [ObservableProperty] string facebookURL;
        /// <summary>
        /// The generated property is Firstname with a lower-case n, unlike FirstName on the DTOs,
        /// so bindings and mappings must use that spelling.
        /// </summary>
        [ObservableProperty] string firstname;
        [ObservableProperty] string lastName;
        [ObservableProperty] string email;
        /// <summary>
        /// A Height item here stands for HeightId in the DTOs.
        /// </summary>
        [ObservableProperty] Height height;
        [ObservableProperty] string gothram;
        [ObservableProperty] string futureGoals;
        [ObservableProperty] string familyFrom;
        [ObservableProperty] string aboutMe;
        [ObservableProperty] DateTime dateOfBirth;
        /// <summary>
        /// A plain List: adding to it or removing from it raises no change notice, and only
        /// assigning a new list does.
        /// </summary>
        [ObservableProperty] List<string> doshams;
        /// <summary>
        /// Photos added to or removed from this collection show at once; the DTOs carry them as a
        /// List of PhotoDto or PhotoBase64Dto.
        /// </summary>
        [ObservableProperty] ObservableCollection<PhotoDto> photos;
        [ObservableProperty] int noOfBrothersMarried;
        [ObservableProperty] int noOfBrothers;
        [ObservableProperty] int noOfSistersMarried;
        [ObservableProperty] int noOfSisters;
        [ObservableProperty] MaritalStatus maritalStatus;
        [ObservableProperty] Education education;
        [ObservableProperty] Occupation occupation;
        /// <summary>
        /// A Country item stands for the DTOs' JobLocationId.
        /// </summary>
        [ObservableProperty] Country jobLocation;
        [ObservableProperty] string occupationDetails;
        [ObservableProperty] AnnualIncome annualIncome;
        [ObservableProperty] FamilyStatus familyStatus;
        [ObservableProperty] Religion religion;
        [ObservableProperty] Caste caste;
        [ObservableProperty] SubCaste subcaste;
        [ObservableProperty] bool openToMarryAnyCaste;
        /// <summary>
        /// Smoke and drink use the same HealthChoices item type, so both pickers can share one list
        /// of choices.
        /// </summary>
        [ObservableProperty] HealthChoices smokeChoice;
        [ObservableProperty] HealthChoices drinkChoice;
        [ObservableProperty] CookingChoices cookingChoice;
        [ObservableProperty] EatingChoices eatingChoice;
        [ObservableProperty] MoneyChoices moneyChoice;
        [ObservableProperty] string familyCurrentLocation;
        [ObservableProperty] string educationDetails;
        [ObservableProperty] string fatherOccupation;
        [ObservableProperty] string motherOccupation;
        [ObservableProperty] string hobbies;
        [ObservableProperty] string linkedInURL;
        [ObservableProperty] ProfileFor profileCreatedFor;
    }
}
