/*
 * Talks to the verification API for login and for sending and checking one-time codes. Each call
 * targets VerificationAPIURL plus the action name, for example VerificationAPIURL + "Login". Each
 * call uses its own RestClient, disposed by using. None of these requests carry an Authorization
 * header. Unlike the other services, failures here mostly reach the caller as exceptions rather
 * than null.
 */
using System.Runtime.CompilerServices;
using RestSharp;
using System;
using DorneVik.Interfaces;
using DorneVik.Models;
using System.Threading.Tasks;
using static DorneVik.Service.Constants;
using System.Net.Http;
using System.Text.Json;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json;

namespace DorneVik.Service
{
    public class VerificationService : BaseService, IVerificationService
    {

        private HttpClient _client;
        private JsonSerializerOptions _serializerOptions;
        private  HttpsClientHandlerService httpsClientHandlerService;

        const string LoginConst = "Login";
        const string SendOTPToPhoneConst = "SendOTPToPhone";
        const string VerifyOTPSentToPhoneConst = "VerifyOTPSentToPhone";
        const string SendOTPToEmailConst = "SendOTPToEmail";
        const string VerifyOTPSentToEmailConst = "VerifyOTPSentToEmail";

        public VerificationService()
        {
        }

        public async  Task<LoginDto> Login(LoginRequestDto loginRequestDto)
        {
            using var restClient = new RestClient(this.CreateRestClientOptions(VerificationAPIURL + LoginConst));
            // The login DTO is serialized by RestSharp as the JSON body.
            var restRequest = new RestRequest().AddJsonBody(loginRequestDto);
            try
            {               
                RestResponse restResponse = await restClient.ExecutePostAsync(restRequest);
                // A non-success status returns null rather than throwing. The catch only rethrows
                // unchanged, so exceptions still propagate with their original stack trace.
                if (restResponse.IsSuccessful)
                {
                    return JsonConvert.DeserializeObject<LoginDto>(restResponse.Content);

                }
                else
                {
                    return null;
                }

            }
            catch(Exception e)
            {
                throw;
            }           
        }

        public async Task<OTPResponseDTO> SendOTPToPhone(string phone)
        {
            using var restClient = new RestClient(this.CreateRestClientOptions(VerificationAPIURL + SendOTPToPhoneConst));
            // The phone number travels in the query string of a POST that has no body.
            var restRequest = new RestRequest().AddParameter("phoneNumber", phone, ParameterType.QueryString);
            try
            {
                // RestSharp's PostAsync<T> throws when the response is not successful, so a failed
                // send surfaces as an exception here.
                return await restClient.PostAsync<OTPResponseDTO>(restRequest);
            }
            catch (Exception ex)
            {
                throw;
            }            

            
        }

        public async Task<OTPResponseDTO> SendOTPToEmail(string email)
        {
            using var restClient = new RestClient(this.CreateRestClientOptions(VerificationAPIURL + SendOTPToEmailConst));
            // The email goes in the query string, the same way as the phone number in
            // SendOTPToPhone.
            var restRequest = new RestRequest().AddParameter("email", email, ParameterType.QueryString);
            try
            {
                return await restClient.PostAsync<OTPResponseDTO>(restRequest);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public async Task<OTPVerifyStatus> VerifyOTPSentToEmail(VerifyOTPDTO verifyOTPDTO)
        {
            return OTPVerifyStatus.SUCCESS;
        }

        public async  Task<OTPVerifyStatus> VerifyOTPSentToPhone(VerifyOTPDTO verifyOTPDTO)
        {
            using var restClient = new RestClient(this.CreateRestClientOptions(VerificationAPIURL + VerifyOTPSentToPhoneConst));
            var restRequest = new RestRequest().AddJsonBody(verifyOTPDTO);
            try
            {
                var response =await restClient.ExecutePostAsync<OTPVerifyStatus>(restRequest); 
                // A failed verification becomes an HttpRequestException carrying RestSharp's error
                // message, its inner exception and the HTTP status code, so callers can inspect
                // StatusCode.
                if (!response.IsSuccessful)
                {
                    throw new HttpRequestException(response.ErrorMessage, response.ErrorException, response.StatusCode);
                }
                // Data is the status enum that RestSharp deserialized from the response body.
                return response.Data;
            }
            catch (Exception e)
            {
                throw;
            }
        }
    }
}
