/*
 * Declares awaitable lookups for registration reference data. Four methods return grouped form
 * data for the basic, religion, education and occupation, and habits steps. Most of the rest turn
 * one or more ids into a single record, and a few return lists such as castes or countries. Each
 * method stands alone, with no shared state or required call order.
 */
using System.Collections.Generic;
using DorneVik.Models;
using System.Threading.Tasks;

namespace DorneVik.Interfaces
{
  public  interface IBusinessDataService
    {

        
        Task<RegBasicBusinessData> GetBasicRegistrationData();
        Task<RegReligionBusinessData> GetReligionBusinessData();
        Task<RegEducationOccInfo> GetEducationOccData();
        Task<RegHabbitsBusinessData> GetHabbitsBusinessData();
        Task<List<Caste>> GetCastesBasedOnReligion(int profileReligion);
        Task<List<ProfileStatus>> GetProfileStatuses();
        /// <summary>
        /// Takes the religion id alongside the caste id, matching GetCastesBasedOnReligion, which
        /// lists castes per religion.
        /// </summary>
        Task<Caste> GetCaste(int religionId, int casteId);
        Task<Education> GetEducation(int educationId);
        Task<Height> GetHeight(int heightId);
        Task<AnnualIncome> GetIncome(int incomeId);
        Task<MaritalStatus> GetMaritalStatus(int maritalId);
        Task<ProfileFor> GetProfileCreatedFor(int profileForId);
        Task<Occupation> GetOccupation(int occId);
        /// <summary>
        /// All three ids are passed together to pick one sub-caste.
        /// </summary>
        Task<SubCaste> GetSubCaste(int religionId,int casteId, int subCasteId);
        Task<Country> GetJobLocation(int jobLocation);
        Task<FamilyStatus> GetFamilyStatus(int familyStatusId);

        Task<HealthChoices> GetHealthChoice(int smokeChoiceId);
        Task<CookingChoices> GetCookingChoice(int choiceId);
        Task<EatingChoices> GetEatingChoice(int choiceId);
        Task<MoneyChoices> GetMoneyChoice(int moneyChoiceId);
        Task<Religion> GetReligion(int religionId);
        /// <summary>
        /// Dosham is the only value here resolved both ways: from id to name here, and from name
        /// back to id below.
        /// </summary>
        Task<string> GetDoshamName(int doshamId);
        Task<int> GetDoshamIdByName(string doshamName);
        Task<List<Country>> GetCountries();
        Task<List<Country>> GetAllCountries();
        
    }
}
