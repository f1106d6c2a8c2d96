using System;
using System.Collections.Generic;

namespace DorneVik.Models
{
    /// <summary>
    /// Mandatory profile info dto
    /// </summary>
    public class ProfileInfoDto
    {
        /// <summary>
        /// Gender of the user
        /// </summary>
        public int GenderId { get; set; }
        /// <summary>
        /// Profile for selected option
        /// </summary>
        public int ProfileForId { get; set; }
        /// <summary>
        /// First name
        /// </summary>
        public string FirstName { get; set; }
        /// <summary>
        /// Last name
        /// </summary>
        public string LastName { get; set; }
        /// <summary>
        /// LinkedIn profile 
        /// </summary>
        public string LinkedInProfile { get; set; }
        /// <summary>
        /// Facebook profile
        /// </summary>
        public string FacebookProfile { get; set; }
        /// <summary>
        /// Date of birth
        /// </summary>
        public DateTime DateOfBirth { get; set; }
        /// <summary>
        /// Country for phone number
        /// </summary>
        public int CountryId { get; set; }
        /// <summary>
        /// Phone number
        /// </summary>
        public string PhoneNumber { get; set; }
        /// <summary>
        /// Email
        /// </summary>
        public string Email { get; set; }
        /// <summary>
        /// Height
        /// </summary>
        public int HeightId { get; set; }
        /// <summary>
        /// Marital status
        /// </summary>
        public int MaritalStatusId { get; set; }
        /// <summary>
        /// Information about the profile
        /// </summary>
        public string AboutMe { get; set; }
        /// <summary>
        /// Educational qualifications
        /// </summary>
        public int EducationId { get; set; }
        /// <summary>
        /// Occupation
        /// </summary>
        public int OccupationId { get; set; }
        /// <summary>
        /// Occupation details
        /// </summary>
        public string OccupationDetails { get; set; }
        /// <summary>
        /// Education Details
        /// </summary>
        public string EducationDetails { get; set; }
        /// <summary>
        /// Job location
        /// </summary>
        public int JobLocation { get; set; }
        /// <summary>
        /// Future goals
        /// </summary>
        public string FutureGoals { get; set; }  
        /// <summary>
        /// Annual income
        /// </summary>
        public int AnnualIncomeId { get; set; }
        /// <summary>
        /// Number of brothers
        /// </summary>
        public int NoOfBrothers { get; set; }
        /// <summary>
        /// Brother marital status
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
        public int FamilyStatusId { get; set; }
        /// <summary>
        /// Father Occupation
        /// </summary>
        public string FatherOccupation { get; set; }
        /// <summary>
        /// Mother Occupation
        /// </summary>
        public string MotherOccupation { get; set; }
        /// <summary>
        /// Origin Place
        /// </summary>
        public string FamilyFrom { get; set; }
        /// <summary>
        /// Current Place
        /// </summary>
        public string FamilyCurrentLocation { get; set; }
        /// <summary>
        /// Smoke habit
        /// </summary>
        public int SmokeChoiceId { get; set; }
        /// <summary>
        /// Drink Habit
        /// </summary>
        public int DrinkChoiceId { get; set; }
        /// <summary>
        /// Cooking
        /// </summary>
        public int CookingChoiceId { get; set; }
        /// <summary>
        /// Eating choice
        /// </summary>
        public int EatingChoiceId { get; set; }
        /// <summary>
        /// Money
        /// </summary>
        public int MoneyChoiceId { get; set; }
        /// <summary>
        /// Hobbies
        /// </summary>
        public string Hobbies { get; set; }
        /// <summary>
        /// Religion
        /// </summary>
        public int ReligionIdId { get; set; }
        /// <summary>
        /// Caste
        /// </summary>
        public int CasteId { get; set; }
        /// <summary>
        /// Sub Caste
        /// </summary>
        public int SubcasteId { get; set; }
        /// <summary>
        /// Open to marry any caste
        /// </summary>
        public bool OpenToMarryAnyCaste { get; set; }
        /// <summary>
        /// Gothra
        /// </summary>
        public string Gothram { get; set; }
        /// <summary>
        /// Doshams
        /// </summary>
        public List<int> Doshams { get; set; }
    }
}
