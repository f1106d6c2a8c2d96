using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;

namespace DorneVik.Models
{
    // To store profile details
    public partial class ProfileDetailsModel : ObservableObject
    {
        /// <summary>
        /// Each [ObservableProperty] field gets a generated public property with a capitalised
        /// name, such as Name or CurrentPhoto, that raises change notification for binding. The
        /// plain auto-properties below raise none.
        /// </summary>
        [ObservableProperty]
        string name;
        [ObservableProperty]
        string firstname;
        [ObservableProperty]
        string lastName;
        [ObservableProperty]
        string phoneNumber;
        [ObservableProperty]
        string email;
        [ObservableProperty]
        PhotoDto currentPhoto;
        [ObservableProperty]
        string educationDetails;
        [ObservableProperty]
        string futureGoals;
        [ObservableProperty]
        string linkedInURL;
        [ObservableProperty]
        string facebookURL;
        [ObservableProperty]
        int paidMembershipId;

        /// <summary>
        /// Unique id to identify members
        /// </summary>
        public string MemberId { get; set; }
        public int ProfileId { get; set; }
        /// <summary>
        /// Profile is created for whom
        /// </summary>
        public string ProfileCreatedFor { get; set; }
        /// <summary>
        /// Date of birth
        /// </summary>
        public DateTime DateOfBirth { get; set; }
        /// <summary>
        /// Height for member
        /// </summary>
        public string Height { get; set; }
        /// <summary>
        /// Member marital status
        /// </summary>
        public string MaritalStatus { get; set; }
        /// <summary>
        /// Details about the member
        /// </summary>
        public string AboutMe { get; set; }
        /// <summary>
        /// Profile photos
        /// </summary>
        public ObservableCollection<PhotoDto> Photos { get; set; }
        /// <summary>
        /// Educational qualifications
        /// </summary>
        public string Education { get; set; }
        /// <summary>
        /// Currently employed in
        /// </summary>
        public string Occupation { get; set; }
        /// <summary>
        /// Is his/her id verified
        /// </summary>
        public bool IsIDVerified { get; set; }
        /// <summary>
        /// Current job location
        /// </summary>
        public string JobLocation { get; set; }
        /// <summary>
        /// Annual income
        /// </summary>
        public string AnnualIncome { get; set; }
        /// <summary>
        /// Number of brothers
        /// </summary>
        public int NoOfBrothers { get; set; }
        /// <summary>
        /// Number of brothers married
        /// </summary>
        public int NoOfBrothersMarried { get; set; }
        /// <summary>
        /// Number of sisters
        /// </summary>
        public int NoOfSisters { get; set; }
        /// <summary>
        /// Number of sisters married
        /// </summary>
        public int NoOfSistersMarried { get; set; }
        /// <summary>
        /// Family depends on
        /// </summary>
        public string FamilyStatus { get; set; }
        /// <summary>
        /// Father occupation
        /// </summary>
        public string FatherOccupation { get; set; }
        /// <summary>
        /// Mother occupation
        /// </summary>
        public string MotherOccupation { get; set; }
        /// <summary>
        /// Family from which place
        /// </summary>
        public string FamilyFrom { get; set; }
        /// <summary>
        /// At present family where they are living
        /// </summary>
        public string FamilyCurrentLocation { get; set; }
        /// <summary>
        /// Do you smoke
        /// </summary>
        public string SmokeChoice { get; set; }
        /// <summary>
        /// Do you drink alcohol
        /// </summary>
        public string DrinkChoice { get; set; }
        /// <summary>
        /// Cooking choice
        /// </summary>
        public string CookingChoice { get; set; }
        /// <summary>
        /// Eating choice
        /// </summary>
        public string EatingChoice { get; set; }
        /// <summary>
        /// Money choice
        /// </summary>
        public string MoneyChoice { get; set; }
        /// <summary>
        /// Hobbies of the member
        /// </summary>
        public string Hobbies { get; set; }
        /// <summary>
        /// Choice of religion
        /// </summary>
        public string Religion { get; set; }
        /// <summary>
        /// Caste
        /// </summary>
        public string Caste { get; set; }
        /// <summary>
        /// Subcaste
        /// </summary>
        public string Subcaste { get; set; }
        /// <summary>
        /// Are you open to marry any caste
        /// </summary>
        public bool OpenToMarryAnyCaste { get; set; }
        /// <summary>
        /// Gotram
        /// </summary>
        public string Gothram { get; set; }
        /// <summary>
        /// Doshams
        /// </summary>
        public List<string> Doshams { get; set; }

        /// <summary>
        /// Joins the doshams with commas and no spaces, so ["A","B"] gives "A,B". Throws if Doshams
        /// is null, and an empty list gives an empty string.
        /// </summary>
        public string AllDoshams
        {
            get
            {
                StringBuilder sb = new StringBuilder();

                foreach (string dosham in Doshams)
                {
                    // IndexOf finds the first match, so a repeated name that also ends the list
                    // gets a trailing comma. For ["A","B","A"] the result is "A,B,A,".
                    if (Doshams.IndexOf(dosham) != Doshams.Count - 1)
                    {
                        sb.Append(dosham + ",");
                    }
                    else
                    {
                        sb.Append(dosham);
                    }
                }

                return sb.ToString();
            }

        }

        public string ProfileStatus { get; set; }

        /// <summary>
        /// Recomputed on every read from the local clock and never raises change notification.
        /// Dividing by the mean year length and truncating gives whole years, so 9000 days is 24.6
        /// and becomes 24.
        /// </summary>
        public int Age
        {
            get
            {
                // With the default DateOfBirth of DateTime.MinValue this yields a very large age,
                // and a future date gives a negative or zero age.
                return (int)((DateTime.Now - DateOfBirth).TotalDays / 365.242199);
            }
        }

        /// <summary>
        /// Defaults to empty so bindings get text even when no value is set. The other string
        /// properties start as null.
        /// </summary>
        public string OccupationDetails { get; set; } = string.Empty;
    }
}
