/*
 * Calls the membership API for three things: placing an order, reading the member's details and
 * listing the paid options. Each call builds its own RestClient from the BaseService options for
 * MembershipURL and disposes it in finally. Each call returns the deserialized result, or null
 * when the request fails. Order and details requests carry BootstrapData.Token as the
 * Authorization header, so that data must be filled before these run.
 */
using RestSharp;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DorneVik.Interfaces;
using DorneVik.Models;
using DorneVik.Models.Helpers;
using Newtonsoft;
using Newtonsoft.Json;


namespace DorneVik.Service
{
    public class MembershipService : BaseService, IMembershipService
    {

        public async Task<string> AddOrder(NewOrderDto newOrderDto)
        {
            var restOptions = this.CreateRestClientOptions(Constants.MembershipURL);          

            var restClient = new RestClient(restOptions, null, null, false);
            // The request is created with Method.Get, but ExecutePostAsync below sends it as a
            // POST carrying newOrderDto as the body.
            var restRequest = new RestRequest("AddOrder", Method.Get).AddBody(newOrderDto);
            restRequest.AddHeader("Authorization", BootstrapData.Token);

            string orderId = null;
            try
            {

                RestResponse restResponse = await restClient.ExecutePostAsync(restRequest);

                // ErrorException covers transport or client-side failures, and IsSuccessful covers
                // non-success status codes. Both return null, as does any exception, so the caller
                // cannot tell these cases apart.
                if (restResponse.ErrorException != null)
                {
                    return orderId;
                }

                if (!restResponse.IsSuccessful)
                {
                    return orderId;
                }
                                       

                // The body is read as a JSON string value, so a response of "\"123\"" gives the
                // order id "123".
                orderId = JsonConvert.DeserializeObject<string>(restResponse.Content);
            }
            catch (Exception ex)
            {
                return orderId;
            }
            finally
            {
                restClient.Dispose();
            }

            return orderId;
        }


        public async Task<MembershipDetailsDto> GetMembershipDetails()
        {
            var restOptions = this.CreateRestClientOptions(Constants.MembershipURL);

            var restClient = new RestClient(restOptions, null, null, false);
            // On a GET, RestSharp puts the memberId taken from BootstrapData into the query
            // string.
            var restRequest = new RestRequest("MembershipDetails", Method.Get).AddParameter("memberId", BootstrapData.MemberId);
            restRequest.AddHeader("Authorization", BootstrapData.Token);

            MembershipDetailsDto membershipDetailsDto = null;
            try
            {

                RestResponse restResponse = await restClient.ExecuteGetAsync(restRequest);

                if (restResponse.ErrorException != null)
                {
                    return membershipDetailsDto;
                }

                if (!restResponse.IsSuccessful)
                {
                    return membershipDetailsDto;
                }

               

                membershipDetailsDto = JsonConvert.DeserializeObject<MembershipDetailsDto>(restResponse.Content);
            }
            catch (Exception ex)
            {
                return membershipDetailsDto;
            }
            finally
            {
                restClient.Dispose();
            }

            return membershipDetailsDto;
        }


        public async Task<List<PaidMemberOptionsDto>> GetPaymentOptions()
        {

            var restClient = new RestClient(this.CreateRestClientOptions(Constants.MembershipURL), null, null, false);

            // This request carries no Authorization header, unlike the other two calls in this
            // class.
            var restRequest = new RestRequest("PaidMemberOptions", Method.Get);

            List<PaidMemberOptionsDto> paidMembershipOptions= null;
            try
            {
                // This is a blocking call. The method has no await, so it runs entirely on the
                // caller's thread and returns an already completed task.
                var restResponse = restClient.ExecuteGet(restRequest);

                if (restResponse.ErrorException != null)
                {
                    return paidMembershipOptions;
                }

                if (!restResponse.IsSuccessful)
                {
                    return paidMembershipOptions;
                }

                paidMembershipOptions = JsonConvert.DeserializeObject<List<PaidMemberOptionsDto>>(restResponse.Content);
            }
            catch (Exception ex)
            {
                return paidMembershipOptions;
            }
            finally
            {
                restClient.Dispose();
            }

            return paidMembershipOptions;
        }

        public MembershipService()
        {
        }
    }
}
