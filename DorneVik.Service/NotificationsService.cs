/*
 * Registers a device id with the notifications endpoint by POSTing the DeviceIdDto, serialized to
 * JSON. The client accepts the server's certificate only under its own check. Any failure is
 * swallowed, so callers never learn whether registration worked.
 */
using RestSharp;
using DorneVik.Interfaces;
using DorneVik.Models;
using System;
using System.Threading.Tasks;
using DorneVik.Service.Helpers;
using static DorneVik.Service.Constants;
using Newtonsoft.Json;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;

namespace DorneVik.Service
{
    public class NotificationsService : BaseService, INotificationService
    {
        public async Task AddDeviceId(DeviceIdDto deviceId)
        {
            var restClientOptions = new RestClientOptions(NotificationsURL + "addDeviceId")
            {
                RemoteCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) =>
                {
                    // The server is accepted only when the platform reports no SSL policy errors
                    // and ValidateCertificate also approves the certificate.
                    return sslPolicyErrors == SslPolicyErrors.None && ValidateCertificate(certificate);
                }
            };

            using var restClient = new RestClient(restClientOptions);

            var serialisedDeviceId = JsonConvert.SerializeObject(deviceId);
            var restRequest = new RestRequest().AddJsonBody(serialisedDeviceId);
            try
            {
                // The response is not inspected.
                await restClient.ExecutePostAsync(restRequest);
            }
            catch (Exception)
            {
            }
        }
    }
}
