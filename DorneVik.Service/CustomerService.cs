/*
 * Gives each customer endpoint of the backend its own method. Each method builds a RestSharp
 * request from a resource name plus query parameters or a JSON body, then hands it to Send
 * together with a base URL from Constants. Send makes a new RestClient for each call and adds the
 * session token from BootstrapData unless told not to. It turns a transport error, a non-success
 * status or any exception into default(T), so callers see failure as null, false or 0 instead of
 * an exception. GetProfileStatus is the only blocking call and does this work itself.
 */
using RestSharp;
using DorneVik.Interfaces;
using DorneVik.Models;
using DorneVik.Models.Helpers;
using Newtonsoft.Json;
using static DorneVik.Service.Constants;

namespace DorneVik.Service
{
    public class CustomerService : BaseService, ICustomerService
    {
        /// <summary>
        /// Resource names, appended to the base URL that each call passes to Send.
        /// </summary>
        const string AddNewProfileConst = "AddNewProfileData";
        const string CheckIfProfileExistsConst = "CheckIfProfileExists";
        const string RecommendedMatchesConst = "recommendedMatches";
        const string ProfileDetailsConst = "profileDetails";
        const string ProfileFullDetailsConst = "profileFullDetails";
        const string ProfileStatusConst = "profileStatus";
        const string EditProfileDetailsConst = "editProfileDetails";
        const string SaveProfileDetailsConst = "saveProfileDetails";
        const string ShortlistConst = "shortlist";
        const string ShortlistedConst = "shortlisted";
        const string ShortlistedByConst = "shortlistedBy";

        public async Task<ProfileResponseDto> AddNewProfileData(ProfileInfoDto profileInfoDto)
        {
            // The body is serialized by Newtonsoft before it reaches AddJsonBody, so Newtonsoft's
            // rules decide how the JSON looks. authorize is false because registration happens
            // before any token is stored.
            var restRequest = new RestRequest(AddNewProfileConst).AddJsonBody(JsonConvert.SerializeObject(profileInfoDto));
            return await Send<ProfileResponseDto>(RegistrationServiceAPIURL, restRequest, Method.Post, false);
        }

        public async Task<bool> CheckIfProfileExists(string phoneNo, int countryId)
        {
            var restRequest = new RestRequest(CheckIfProfileExistsConst).AddParameter("phoneNo", phoneNo).AddParameter("countryId", countryId);
            // Inside this class the name CheckIfProfileExists means this method and hides the URL
            // imported by using static, so the Constants prefix is needed to reach the URL.
            return await Send<bool>(Constants.CheckIfProfileExists, restRequest, Method.Get, false);
        }

        public async Task<MatchesDto> GetRecommendedMatches(string profileId, int setNo, int setSize)
        {
            // setNo picks the page and setSize its length; MatchesDto.MaxMatches reports the total
            // the search has, for paging.
            var restRequest = new RestRequest(RecommendedMatchesConst).AddParameter("profileId", profileId).AddParameter("setNo", setNo).AddParameter("setSize", setSize);
            var matches = await Send<MatchesDto>(RecommededMatchesAPIURL, restRequest, Method.Get);
            // Send returns null on failure, and a reply may also have no list, so both cases skip
            // the loop and are returned as they are.
            if (matches?.Matches != null)
            {
                foreach (var item in matches.Matches)
                {
                    // LastSeen is worked out on the device when the page is fetched, so it is not
                    // refreshed while the list stays on screen.
                    item.LastSeen = Helpers.Helpers.CalculateLastSeen(item.LastSeenDateTime);
                }
            }
            return matches;
        }

        public async Task<ProfileDetailsModel> GetProfileDetails(string profileId)
        {
            return await Send<ProfileDetailsModel>(ProfileDetailsAPIURL, new RestRequest(ProfileDetailsConst).AddParameter("profileId", profileId), Method.Get);
        }

        public async Task<ProfileDetailsModel> GetProfileFullDetails(string memberId)
        {
            // Same base URL as GetProfileDetails, but a different resource, and it takes a member
            // id where that call takes a profile id.
            return await Send<ProfileDetailsModel>(ProfileDetailsAPIURL, new RestRequest(ProfileFullDetailsConst).AddParameter("memberId", memberId), Method.Get);
        }

        public async Task<ProfileDetailsDto> GetEditProfileDetails(string profileId)
        {
            return await Send<ProfileDetailsDto>(EditProfileDetailsAPIURL, new RestRequest(EditProfileDetailsConst).AddParameter("profileId", profileId), Method.Get);
        }

        public async Task<bool> SaveProfileDetails(UpdateProfileDetailsDto profileDatailsDto)
        {
            var restRequest = new RestRequest(SaveProfileDetailsConst).AddJsonBody(JsonConvert.SerializeObject(profileDatailsDto));
            // false means either that the server refused the save or that the call failed; the two
            // cannot be told apart here.
            return await Send<bool>(EditProfileDetailsAPIURL, restRequest, Method.Post);
        }

        public async Task<List<MarketingImagesDto>> GetMarketingImages()
        {
            return await Send<List<MarketingImagesDto>>(CustomersURL, new RestRequest("marketingImages"), Method.Get);
        }

        public async Task<DashboardDto> GetDashboardData()
        {
            return await Send<DashboardDto>(CustomersURL, new RestRequest("dashboard"), Method.Get);
        }

        public async Task<bool> SubmitQuery(string subject, string message)
        {
            // The anonymous object's property names, Subject and Message, become the JSON keys.
            var restRequest = new RestRequest("submitQuery").AddJsonBody(JsonConvert.SerializeObject(new { Subject = subject, Message = message }));
            return await Send<bool>(CustomersURL, restRequest, Method.Post);
        }

        public async Task<bool> UploadPictures(List<PhotoDto> photos)
        {
            return await Send<bool>(CustomersURL, new RestRequest("uploadPictures").AddJsonBody(JsonConvert.SerializeObject(photos)), Method.Post);
        }

        public async Task<bool> UploadVerificationId(VerificationIDDto photos)
        {
            return await Send<bool>(CustomersURL, new RestRequest("uploadVerificationId").AddJsonBody(JsonConvert.SerializeObject(photos)), Method.Post);
        }

        public async Task<bool> CreateTicket(TicketRequestDto request)
        {
            // Overwrites whatever the caller set, and it changes the caller's own object.
            request.TicketRaisedDateTime = DateTime.UtcNow;
            return await Send<bool>(CustomersURL, new RestRequest("createTicket").AddJsonBody(JsonConvert.SerializeObject(request)), Method.Post);
        }

        /// <summary>
        /// Synchronous, as the start asks for it; any failure reads as NotAuthorized.
        /// </summary>
        public ProfileStatusEnum GetProfileStatus(string memberId)
        {
            // Its own client instead of Send, because this call must block.
            var restClient = new RestClient(this.CreateRestClientOptions(ProfileStatusAPIURL));
            var restRequest = new RestRequest(ProfileStatusConst).AddParameter("memberId", memberId);
            // Unlike Send, this leaves the header out entirely when no token is stored.
            if (!string.IsNullOrEmpty(BootstrapData.Token))
            {
                restRequest.AddHeader("Authorization", BootstrapData.Token);
            }
            try
            {
                // ExecuteGet blocks the calling thread until the reply or an error arrives.
                var restResponse = restClient.ExecuteGet(restRequest);
                if (restResponse.ErrorException != null || !restResponse.IsSuccessful)
                {
                    return ProfileStatusEnum.NotAuthorized;
                }
                // A body such as 4 becomes ProfileStatusEnum.Approved.
                return JsonConvert.DeserializeObject<ProfileStatusEnum>(restResponse.Content);
            }
            catch (Exception)
            {
                return ProfileStatusEnum.NotAuthorized;
            }
            finally
            {
                restClient.Dispose();
            }
        }

        public async Task<bool> ShortListmatch(string shortListedProfId, bool shortListStatus)
        {
            // The parameters are set as query string on purpose, since RestSharp would otherwise
            // put them in the body of a POST.
            var restRequest = new RestRequest(ShortlistConst).AddParameter("profileId", shortListedProfId, ParameterType.QueryString).AddParameter("shortListStatus", shortListStatus, ParameterType.QueryString);
            return await Send<bool>(ShortlistURL, restRequest, Method.Post);
        }

        public async Task<List<ShortListedMatchModel>> GetAllShortListedMatches()
        {
            return await Send<List<ShortListedMatchModel>>(ShortlistURL, new RestRequest(ShortlistedConst), Method.Get);
        }

        public async Task<List<ShortListedMatchModel>> GetAllShortListedByMatches()
        {
            return await Send<List<ShortListedMatchModel>>(ShortlistURL, new RestRequest(ShortlistedByConst), Method.Get);
        }

        public async Task<List<ViewedMatchesModel>> GetViewedMatches()
        {
            return await Send<List<ViewedMatchesModel>>(CustomersURL, new RestRequest("viewedMatches"), Method.Get);
        }

        public async Task<int> GetGender()
        {
            // Reads BootstrapData.MemberId, so UpdateBootstrapValuesAsync must have run first.
            return await Send<int>(CustomersURL, new RestRequest("gender").AddParameter("memberId", BootstrapData.MemberId), Method.Get);
        }

        /// <summary>
        /// Sends the request, with the session token unless it is a call made before login, and
        /// reads the answer; a failed call gives the type's default (null, false or 0).
        /// </summary>
        async Task<T> Send<T>(string url, RestRequest restRequest, Method method, bool authorize = true)
        {
            // A new client for each call, disposed in the finally block below; no client is shared
            // between calls.
            var restClient = new RestClient(this.CreateRestClientOptions(url));
            // The method is set here, so callers build requests without choosing one.
            restRequest.Method = method;
            if (authorize)
            {
                // With no token, the header is still sent, with an empty value.
                restRequest.AddHeader("Authorization", BootstrapData.Token ?? string.Empty);
            }

            T result = default;
            try
            {
                RestResponse restResponse = await restClient.ExecuteAsync(restRequest);

                // A network failure or timeout shows up here as ErrorException and gives default.
                if (restResponse.ErrorException != null)
                {
                    return result;
                }

                // A 4xx or 5xx status also gives default, without reading the body.
                if (!restResponse.IsSuccessful)
                {
                    return result;
                }

                // A null Content makes DeserializeObject throw, and that lands in the catch; JSON
                // that does not fit T lands there as well.
                result = JsonConvert.DeserializeObject<T>(restResponse.Content);
            }
            catch (Exception)
            {
                return default;
            }
            finally
            {
                // Runs on every path, including the early returns above.
                restClient.Dispose();
            }

            return result;
        }
    }
}
