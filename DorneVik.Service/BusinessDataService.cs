/*
 * Fetches registration lookup data over HTTPS from the StaticDataURL service and answers id-based
 * lookups from it. The four loaders in the last region each request one resource, deserialize its
 * JSON with Newtonsoft and store the object in a matching public property. Later calls return that
 * property without a request. The selector methods load their property on first use, then search
 * it with FirstOrDefault. They yield null, -1 or an empty string when the load fails or nothing
 * matches. Inside the loaders, transport errors, non-success status codes and exceptions thrown
 * during the request end in a null result instead of propagating.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using RestSharp;
using DorneVik.Models;
using DorneVik.Interfaces;
using System.Collections.ObjectModel;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace DorneVik.Service
{
    /// <summary>
    /// Inherits CreateRestClientOptions and ValidateCertificate from BaseService. The loaders use
    /// the helper, while the country and caste methods build the same certificate rule inline.
    /// </summary>
    public class BusinessDataService : BaseService, IBusinessDataService
    {
        #region CONSTRUCTORS
        HttpClient? _client;
        JsonSerializerOptions _serializerOptions;

        /// <summary>
        /// Cache filled by GetBasicRegistrationData and read by GetFamilyStatus, GetHeight,
        /// GetMaritalStatus, GetProfileCreatedFor and GetJobLocation. Setting it to null makes the
        /// next of these calls fetch again.
        /// </summary>
        public RegBasicBusinessData? RegistrationBasicInfo { get; set; }
        /// <summary>
        /// Cache filled by GetReligionBusinessData and read by the dosham, religion, caste and
        /// sub-caste selectors.
        /// </summary>
        public RegReligionBusinessData? RegReligionInfo { get; set; }
        /// <summary>
        /// Cache filled by GetHabbitsBusinessData and read by the health, cooking, eating and money
        /// choice selectors.
        /// </summary>
        public RegHabbitsBusinessData? RegHabbitsInfo { get; set; }
        /// <summary>
        /// Cache filled by GetEducationOccData and read by GetEducation, GetOccupation and
        /// GetIncome.
        /// </summary>
        public RegEducationOccInfo? RegEducationOccInfo { get; set; }

        /// <summary>
        /// Nothing in this class assigns it. When a caller has set it, GetProfileStatuses returns a
        /// copy of it without sending a request.
        /// </summary>
        public ObservableCollection<ProfileStatus> ProfileStatuses { get; set; }

        public BusinessDataService()
        {
            _client = new();
            _serializerOptions = new()
            {
                PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
                WriteIndented = true
            };
        }
        #endregion

        #region GENERIC MATRIMONY DATA

        /// <summary>
        /// Requests the allcountries resource and returns the deserialized list. It returns null
        /// when the call reports a transport error or a non-success status, or throws. The result
        /// is not stored, so each call sends a request.
        /// </summary>
        public async Task<List<Country>> GetAllCountries()
        {
            List<Country> countries = null;
            try
            {
                var options = new RestClientOptions(Constants.StaticDataURL);

                // Accepts the certificate only when TLS reports no policy errors and
                // ValidateCertificate approves the issuer, which is the same rule
                // CreateRestClientOptions builds.
                options.RemoteCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) =>
                {
                    return sslPolicyErrors == SslPolicyErrors.None && ValidateCertificate(certificate);
                };

                // using var disposes the client when the method exits, including on the early
                // returns below.
                using var client = new RestClient(options);

                var request = new RestRequest("allcountries", Method.Get);

                RestResponse response = await client.ExecuteAsync(request);

                // ErrorException and IsSuccessful together cover failed transport and non-success
                // status codes; either check returns the still-null list.
                if (response.ErrorException != null)
                {
                    return countries;
                }
                if (!response.IsSuccessful)
                {
                    return countries;
                }
                // Malformed JSON throws here and is caught below, so countries stays null and null
                // is returned.
                countries = JsonConvert.DeserializeObject<List<Country>>(response.Content);
            }
            catch (Exception ex)
            {
            }
            return countries;
        }

        /// <summary>
        /// Same flow as GetAllCountries against the countries resource; the two methods differ only
        /// in the relative path requested.
        /// </summary>
        public async Task<List<Country>> GetCountries()
        {
            List<Country> countries = null;
            try
            {
                var options = new RestClientOptions(Constants.StaticDataURL);

                options.RemoteCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) =>
                {
                    return sslPolicyErrors == SslPolicyErrors.None && ValidateCertificate(certificate);
                };

                using var client = new RestClient(options);

                var request = new RestRequest("countries", Method.Get);

                RestResponse response = await client.ExecuteAsync(request);

                if (response.ErrorException != null)
                {
                    return countries;
                }
                if (!response.IsSuccessful)
                {
                    return countries;
                }
                countries = JsonConvert.DeserializeObject<List<Country>>(response.Content);
            }
            catch (Exception ex)
            {
            }
            return countries;
        }

        /// <summary>
        /// Asks the getCastes resource for the castes of one religion. Because the result starts as
        /// an empty list, a failed call returns a list with zero items rather than null, unlike the
        /// country methods.
        /// </summary>
        public async Task<List<Caste>> GetCastesBasedOnReligion(int profileReligionId)
        {
            List<Caste> castes = new();

            RestClientOptions restClientOptions = new RestClientOptions(Constants.StaticDataURL);

            restClientOptions.RemoteCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) =>
            {
                return sslPolicyErrors == SslPolicyErrors.None && ValidateCertificate(certificate);
            };


            // The client is created outside the try and released in finally, which runs after each
            // return in the try or catch.
            RestClient client = new RestClient(restClientOptions);

            var request = new RestRequest("getCastes", Method.Get);
            // For a GET, RestSharp sends this as a query value, so profileReligionId 3 produces a
            // request ending in getCastes?religionId=3.
            request.AddParameter("religionId", profileReligionId);

            try
            {
                RestResponse response = await client.ExecuteGetAsync(request);

                if (response.ErrorException != null)
                {
                    return castes;
                }
                if (!response.IsSuccessful)
                {
                    return castes;
                }
                // A malformed body throws here, and the catch returns the empty list created at
                // the start.
                castes = JsonConvert.DeserializeObject<List<Caste>>(response.Content);

                return castes;
            }
            catch (Exception ex)
            {
                return castes;
            }
            finally
            {
                client.Dispose();
            }
        }
        #endregion

        #region STATIC DATA SELECTORS

        /// <summary>
        /// Loads the habits data on first use, then returns the entry whose HealthChoicesId equals
        /// choiceId. It returns null when loading fails or no entry matches.
        /// </summary>
        public async Task<HealthChoices> GetHealthChoice(int choiceId)
        {
            HealthChoices healthName = null;
            if (RegHabbitsInfo == null)
            {
                // The awaited loader stores its result in RegHabbitsInfo, which is why the
                // property is checked again below instead of using the return value.
                await GetHabbitsBusinessData();
            }

            if (RegHabbitsInfo != null)
            {
                healthName = RegHabbitsInfo.HealthChoices.FirstOrDefault(b => b.HealthChoicesId == choiceId);
            }

            return healthName;
        }

        /// <summary>
        /// Same lazy load and search as GetHealthChoice, over CookingOptions keyed by
        /// CookingChoicesId.
        /// </summary>
        public async Task<CookingChoices> GetCookingChoice(int choiceId)
        {
            CookingChoices choiceName = null;
            if (RegHabbitsInfo == null)
            {
                await GetHabbitsBusinessData();
            }

            if (RegHabbitsInfo != null)
            {
                choiceName = RegHabbitsInfo.CookingOptions.FirstOrDefault(b => b.CookingChoicesId == choiceId);
            }

            return choiceName;
        }

        /// <summary>
        /// Same pattern over EatingChoices keyed by EatingChoicesId.
        /// </summary>
        public async Task<EatingChoices> GetEatingChoice(int choiceId)
        {
            EatingChoices choiceName = null;
            if (RegHabbitsInfo == null)
            {
                await GetHabbitsBusinessData();
            }

            if (RegHabbitsInfo != null)
            {
                choiceName = RegHabbitsInfo.EatingChoices.FirstOrDefault(b => b.EatingChoicesId == choiceId);
            }

            return choiceName;
        }

        /// <summary>
        /// Returns a new List copied from ProfileStatuses when that collection is set, so adding to
        /// or removing from the result leaves the collection unchanged. Otherwise it requests the
        /// ProfileStatus resource and returns the deserialized list, or null when the request
        /// fails.
        /// </summary>
        public async Task<List<ProfileStatus>> GetProfileStatuses()
        {
            if (ProfileStatuses != null)
                return ProfileStatuses.ToList();

            List<ProfileStatus> profileStatuses = null;

            try
            {
                RestClientOptions options = CreateRestClientOptions(Constants.StaticDataURL);

                using var client = new RestClient(options);

                var request = new RestRequest("ProfileStatus", Method.Get);

                RestResponse response = await client.ExecuteAsync(request);

                if (response.ErrorException != null)
                {
                    return null;
                }
                if (!response.IsSuccessful)
                {
                    return null;
                }
                profileStatuses = JsonConvert.DeserializeObject<List<ProfileStatus>>(response.Content);
            }
            catch (Exception ex)
            {
            }
            return profileStatuses;
        }

        /// <summary>
        /// Same pattern over MoneyChoices keyed by MoneyChoicesId.
        /// </summary>
        public async Task<MoneyChoices> GetMoneyChoice(int moneyChoiceId)
        {
            MoneyChoices choiceName = null;
            if (RegHabbitsInfo == null)
            {
                await GetHabbitsBusinessData();
            }

            if (RegHabbitsInfo != null)
            {
                choiceName = RegHabbitsInfo.MoneyChoices.FirstOrDefault(b => b.MoneyChoicesId == moneyChoiceId);
            }

            return choiceName;
        }

        /// <summary>
        /// Looks up a family status in the basic registration data, loading that data first when
        /// RegistrationBasicInfo is null.
        /// </summary>
        public async Task<FamilyStatus> GetFamilyStatus(int familyStatusId)
        {
            FamilyStatus familyStatus = null;
            if (RegistrationBasicInfo == null)
            {
                await GetBasicRegistrationData();
            }

            if (RegistrationBasicInfo != null)
            {
                familyStatus = RegistrationBasicInfo.FamilyStatuses.FirstOrDefault(b => b.FamilyStatusId == familyStatusId);
            }

            return familyStatus;
        }

        /// <summary>
        /// Compares names after lowercasing both sides, so a stored "Abc" matches "aBC". It returns
        /// -1 when the data cannot be loaded or nothing matches. doshamName must not be null
        /// whenever Doshams has entries, because ToLower is called on it for each entry compared.
        /// </summary>
        public async Task<int> GetDoshamIdByName(string doshamName)
        {
            int id = -1;
            if (RegReligionInfo == null)
            {
                await GetReligionBusinessData();
            }

            if (RegReligionInfo != null)
            {
                var dosham = RegReligionInfo.Doshams.FirstOrDefault(r => r.Name.ToLower() == doshamName.ToLower());

                if (dosham != null)
                {
                    id = dosham.DoshamId;
                }
            }

            return id;
        }

        /// <summary>
        /// Reverse of GetDoshamIdByName: returns the Name for doshamId, or String.Empty when
        /// loading fails or the id is unknown, so callers test for empty rather than null.
        /// </summary>
        public async Task<string> GetDoshamName(int doshamId)
        {
            string name = String.Empty;
            if (RegReligionInfo == null)
            {
                await GetReligionBusinessData();
            }

            if (RegReligionInfo != null)
            {
                var dosham = RegReligionInfo.Doshams.FirstOrDefault(r => r.DoshamId == doshamId);

                if (dosham != null)
                {
                    name = dosham.Name;
                }
            }

            return name;
        }

        /// <summary>
        /// Returns the Religion with religionId, or null. A miss and a failed load look the same to
        /// the caller.
        /// </summary>
        public async Task<Religion> GetReligion(int religionId)
        {
            Religion religion = null;
            if (RegReligionInfo == null)
            {
                await GetReligionBusinessData();
            }

            if (RegReligionInfo != null)
            {
                var selectedReligion = RegReligionInfo.Religions.FirstOrDefault(r => r.ReligionId == religionId);

                if (selectedReligion != null)
                {
                    religion = selectedReligion;
                }
            }

            return religion;
        }

        /// <summary>
        /// Walks the nested religion data: first the religion, then its caste, then the sub-caste
        /// within that caste, and a miss at any level returns null. For example, GetSubCaste(2, 5,
        /// 9) searches only the sub-castes of caste 5 under religion 2, so a sub-caste 9 under
        /// another caste is not found.
        /// </summary>
        public async Task<SubCaste> GetSubCaste(int religionId, int casteId, int subCasteId)
        {
            SubCaste subCasteName = null;
            if (RegReligionInfo == null)
            {
                await GetReligionBusinessData();
            }

            if (RegReligionInfo != null)
            {
                var religion = RegReligionInfo.Religions.FirstOrDefault(r => r.ReligionId == religionId);

                if (religion != null)
                {
                    var caste = religion.Castes.FirstOrDefault(c => c.CasteId == casteId);

                    if (caste != null)
                    {
                        subCasteName = caste.SubCastes.FirstOrDefault(sb => sb.SubCasteId == subCasteId);
                    }
                }
            }

            return subCasteName;
        }

        /// <summary>
        /// The first two levels of the GetSubCaste walk. A casteId that exists only under a
        /// different religion returns null.
        /// </summary>
        public async Task<Caste> GetCaste(int religionId, int casteId)
        {
            Caste casteName = null;
            if (RegReligionInfo == null)
            {
                await GetReligionBusinessData();
            }

            if (RegReligionInfo != null)
            {
                var religion = RegReligionInfo.Religions.FirstOrDefault(r => r.ReligionId == religionId);

                if (religion != null)
                {
                    casteName = religion.Castes.FirstOrDefault(c => c.CasteId == casteId);
                }
            }

            return casteName;
        }

    /// <summary>
    /// Finds the Height entry by HeightId in the Height list of the basic registration data,
    /// loading that data on demand.
    /// </summary>
    public async Task<Height> GetHeight(int heightId)
    {
        Height heightName = null;
        if (RegistrationBasicInfo == null)
        {
            await GetBasicRegistrationData();
        }

        if (RegistrationBasicInfo != null)
        {
            heightName = RegistrationBasicInfo.Height.FirstOrDefault(b => b.HeightId == heightId);
        }

        return heightName;
    }

        /// <summary>
        /// Marital status by MaritalStatusId from the basic registration data, loaded on demand.
        /// </summary>
        public async Task<MaritalStatus> GetMaritalStatus(int maritalId)
        {
            DorneVik.Models.MaritalStatus name = null;
            if (RegistrationBasicInfo == null)
            {
                await GetBasicRegistrationData();
            }

            if (RegistrationBasicInfo != null)
            {
                name = RegistrationBasicInfo.MaritalStatuses.FirstOrDefault(b => b.MaritalStatusId == maritalId);
            }

            return name;
        }

        /// <summary>
        /// ProfileFor entry by ProfileForId from the same basic registration data.
        /// </summary>
        public async Task<ProfileFor> GetProfileCreatedFor(int profileForId)
        {
            DorneVik.Models.ProfileFor name = null;
            if (RegistrationBasicInfo == null)
            {
                await GetBasicRegistrationData();
            }

            if (RegistrationBasicInfo != null)
            {
                name = RegistrationBasicInfo.ProfileFor.FirstOrDefault(b => b.ProfileForId == profileForId);
            }

            return name;
        }

        /// <summary>
        /// Resolves the id against the Countries list of the basic registration data, so
        /// jobLocationId is a CountryId. It does not call the country methods above.
        /// </summary>
        public async Task<DorneVik.Models.Country> GetJobLocation(int jobLocationId)
        {
            DorneVik.Models.Country name = null;
            if (RegistrationBasicInfo == null)
            {
                await GetBasicRegistrationData();
            }

            if (RegistrationBasicInfo != null)
            {
                name = RegistrationBasicInfo.Countries.FirstOrDefault(b => b.CountryId == jobLocationId);
            }

            return name;
        }

        /// <summary>
        /// Education by EducationId from the education and occupation data, which
        /// GetEducationOccData loads on first use.
        /// </summary>
        public async Task<Education> GetEducation(int educationId)
        {
            DorneVik.Models.Education edu = null;
            if (RegEducationOccInfo == null)
            {
                await GetEducationOccData();
            }

            if (RegEducationOccInfo != null)
            {
                edu = RegEducationOccInfo.Educations.FirstOrDefault(b => b.EducationId == educationId);
            }

            return edu;
        }

        /// <summary>
        /// Occupation by OccupationId from the same education and occupation data.
        /// </summary>
        public async Task<DorneVik.Models.Occupation> GetOccupation(int occId)
        {
            DorneVik.Models.Occupation name = null;
            if (RegEducationOccInfo == null)
            {
                await GetEducationOccData();
            }

            if (RegEducationOccInfo != null)
            {
                name = RegEducationOccInfo.Occupations.FirstOrDefault(b => b.OccupationId == occId);
            }

            return name;
        }

        /// <summary>
        /// Annual income band by AnnualIncomeId from the same education and occupation data.
        /// </summary>
        public async Task<DorneVik.Models.AnnualIncome> GetIncome(int incomeId)
        {
            AnnualIncome name = null;
            if (RegEducationOccInfo == null)
            {
                await GetEducationOccData();
            }

            if (RegEducationOccInfo != null)
            {
                name = RegEducationOccInfo.AnnualIncomes.FirstOrDefault(b => b.AnnualIncomeId == incomeId);
            }

            return name;
        }
        #endregion

        #region STATIC DATA - MATRIMONY

        /// <summary>
        /// Returns the cached religion data when present; otherwise requests religionData, stores
        /// the deserialized object in RegReligionInfo and returns it. A transport or status failure
        /// returns null without touching the cache, and an exception stores null, so either way the
        /// next call tries again.
        /// </summary>
        public async Task<RegReligionBusinessData> GetReligionBusinessData()
        {
            // Two callers that both find the cache null each send a request, and the one that
            // finishes last leaves its result in RegReligionInfo.
            if (RegReligionInfo != null)
                return RegReligionInfo;

            RegReligionBusinessData relBusinessData = null;

            try
            {
                RestClientOptions options = CreateRestClientOptions(Constants.StaticDataURL);

                using var client = new RestClient(options);

                var request = new RestRequest("religionData", Method.Get);

                RestResponse response = await client.ExecuteAsync(request);

                if (response.ErrorException != null)
                {
                    return null;
                }
                if (!response.IsSuccessful)
                {
                    return null;
                }
                // A malformed body throws here; the catch falls through, and null is stored below.
                relBusinessData = JsonConvert.DeserializeObject<RegReligionBusinessData>(response.Content);
            }
            catch (Exception ex)
            {
            }

            // Storing the result here lets the selectors, which re-check RegReligionInfo after
            // awaiting this method, see the data.
            RegReligionInfo = relBusinessData;

            return relBusinessData;
        }

        /// <summary>
        /// Same cache-or-fetch flow for the habbits resource, backing the four choice selectors.
        /// </summary>
        public async Task<RegHabbitsBusinessData> GetHabbitsBusinessData()
        {
            if (RegHabbitsInfo != null)
                return RegHabbitsInfo;

            RegHabbitsBusinessData regHabbitsInfo = null;

            try
            {
                RestClientOptions options = CreateRestClientOptions(Constants.StaticDataURL);

                using var client = new RestClient(options);

                var request = new RestRequest("habbits", Method.Get);

                RestResponse response = await client.ExecuteAsync(request);

                if (response.ErrorException != null)
                {
                    return null;
                }
                if (!response.IsSuccessful)
                {
                    return null;
                }
                regHabbitsInfo = JsonConvert.DeserializeObject<RegHabbitsBusinessData>(response.Content);
            }
            catch (Exception ex)
            {
            }

            RegHabbitsInfo = regHabbitsInfo;

            return regHabbitsInfo;
        }

        /// <summary>
        /// Same flow for basicData. Its early returns yield the still-null local, which is the same
        /// as returning null.
        /// </summary>
        public async Task<RegBasicBusinessData> GetBasicRegistrationData()
        {
            if (RegistrationBasicInfo != null)
                return RegistrationBasicInfo;

            RegBasicBusinessData basicBusinessData = null;

            try
            {
                RestClientOptions options = CreateRestClientOptions(Constants.StaticDataURL);

                using var client = new RestClient(options);

                var request = new RestRequest("basicData", Method.Get);

                RestResponse response = await client.ExecuteAsync(request);

                if (response.ErrorException != null)
                {
                    return basicBusinessData;
                }
                if (!response.IsSuccessful)
                {
                    return basicBusinessData;
                }
                basicBusinessData = JsonConvert.DeserializeObject<RegBasicBusinessData>(response.Content);
            }
            catch (Exception ex)
            {
            }

            RegistrationBasicInfo = basicBusinessData;

            return basicBusinessData;
        }

        /// <summary>
        /// Same flow for the educationOcc resource, backing GetEducation, GetOccupation and
        /// GetIncome.
        /// </summary>
        public async Task<RegEducationOccInfo> GetEducationOccData()
        {
            if (RegEducationOccInfo != null)
                return RegEducationOccInfo;

            RegEducationOccInfo eduOccBusinessData = null;

            try
            {
                RestClientOptions options = CreateRestClientOptions(Constants.StaticDataURL);

                using var client = new RestClient(options);

                var request = new RestRequest("educationOcc", Method.Get);

                RestResponse response = await client.ExecuteAsync(request);

                if (response.ErrorException != null)
                {
                    return eduOccBusinessData;
                }
                if (!response.IsSuccessful)
                {
                    return eduOccBusinessData;
                }
                eduOccBusinessData = JsonConvert.DeserializeObject<RegEducationOccInfo>(response.Content);
            }
            catch (Exception ex)
            {
            }

            RegEducationOccInfo = eduOccBusinessData;

            return eduOccBusinessData;
        }
        #endregion
    }
}
