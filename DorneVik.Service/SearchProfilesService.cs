/*
 * Runs two profile searches. The first looks up one profile by member id on the profile status
 * API. The second fetches a page of matches by religion and caste on the customers API. Both
 * attach BootstrapData.Token as Authorization, dispose their client in finally, and return null on
 * a failed response or an exception. After deserialization, each returned profile gets its display
 * LastSeen text computed locally from LastSeenDateTime by Helpers.CalculateLastSeen.
 */
using System;
using RestSharp;
using DorneVik.Interfaces;
using DorneVik.Models;
using System.Threading.Tasks;
using DorneVik.Service.Helpers;
using static DorneVik.Service.Constants;
using Newtonsoft.Json;
using System.Linq;
using DorneVik.Models.Helpers;

namespace DorneVik.Service
{
    public class SearchProfilesService : BaseService, ISearchProfilesService
    {
        const string SearchByMemberid = "searchMember";
        const string SearchByCaste = "getProfilesByCaste";

        public SearchProfilesService(IBusinessDataService businessDataService, ICustomerService customerService)
        {
            BusinessDataService = businessDataService;
            CustomerService = customerService;
        }

        private IBusinessDataService BusinessDataService { get; set; }
        private ICustomerService CustomerService { get; set; }
        

        public async Task<ProfileMinDetailsModel> GetProfileBasedOnId(string memberId)
        {
            var restClientOptions = this.CreateRestClientOptions(ProfileStatusAPIURL);
            var restClient = new RestClient(restClientOptions);

            // SearchByMemberid is the resource path. On a GET, memberId goes in the query string.
            var restRequest = new RestRequest(SearchByMemberid).AddParameter("memberId", memberId);
            restRequest.AddHeader("Authorization", BootstrapData.Token);

            ProfileMinDetailsModel profile = null;
            try
            {
                var restResponse = await restClient.ExecuteGetAsync(restRequest);

               

                if (restResponse.ErrorException != null)
                {
                    return profile;
                }
                

                if (!restResponse.IsSuccessful)
                {
                    return profile;
                } 
                                    

                // LastSeen is derived on the client. A LastSeenDateTime three hours before now
                // becomes "3 hours".
                profile = JsonConvert.DeserializeObject<ProfileMinDetailsModel>(restResponse.Content);
                if (profile != null)
                {
                    profile.LastSeen = Helpers.Helpers.CalculateLastSeen(profile.LastSeenDateTime);
                }
            }
            catch (Exception ex)
            {
                return profile;
            }
            finally
            {
                restClient.Dispose();
            }

            return profile;
        }

        public async Task<MatchesDto> GetSearchedMatches(int religionId, int casteId, int setNo, int setSize)
        {
            var restClientOptions = this.CreateRestClientOptions(CustomersURL);
            var restClient = new RestClient(restClientOptions);

            // setNo and setSize are passed to the server unchanged as paging values. This code
            // does no range checks.
            var restRequest = new RestRequest(SearchByCaste).AddParameter("religionId", religionId).AddParameter("casteId", casteId).AddParameter("setNo", setNo).AddParameter("setSize", setSize);
            restRequest.AddHeader("Authorization", BootstrapData.Token);

            MatchesDto results = null;
            try
            {
                // The typed call fills Data through RestSharp's configured serializer rather than
                // JsonConvert, which GetProfileBasedOnId uses.
                RestResponse<MatchesDto> restResponse = await restClient.ExecuteGetAsync<MatchesDto>(restRequest);

                               

                if (restResponse.ErrorException != null)
                {
                    return results;
                }

                if (!restResponse.IsSuccessful)
                {
                    return results;
                }

                

                // If Data is null, reading results.Matches throws. The catch below turns that into
                // a null result.
                results = restResponse.Data;

               

                // A null or empty Matches list skips the loop, and the result is returned with
                // nothing filled in.
                if (results.Matches != null && results.Matches.Any())
                {
                    foreach (var item in results.Matches)
                    {
                        item.LastSeen = Helpers.Helpers.CalculateLastSeen(item.LastSeenDateTime);
                    }
                }
            }
            catch (Exception ex)
            {
                return null;
            }
            finally
            {
                restClient.Dispose();
            }

            return results;
        }

    }
}
