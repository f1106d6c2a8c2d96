/*
 * Gives derived services RestSharp options whose TLS callback accepts a server certificate only
 * when the platform reports no policy errors and ValidateCertificate approves its issuer. Both
 * members are protected, so only subclasses use them.
 */
using System;
using System.Linq;
using System.Text.Json;
using System.Net.Http.Json;
using Newtonsoft.Json;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using RestSharp;
using DorneVik.Models;
using DorneVik.Interfaces;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace DorneVik.Service
{
    public abstract class BaseService
    {
        protected RestClientOptions CreateRestClientOptions(string baseUrl)
        {
            var options = new RestClientOptions(baseUrl);

            options.RemoteCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) =>
            {
                return sslPolicyErrors == SslPolicyErrors.None && ValidateCertificate(certificate);
            };
            return options;
        }

        protected bool ValidateCertificate(X509Certificate? certificate)
        {
            // The issuer is matched by substring: the first marker after lowercasing, so any
            // letter case passes, and the second exactly as written. A null certificate or an
            // empty issuer fails.
            return certificate is not null && (!string.IsNullOrEmpty(certificate.Issuer) && (certificate.Issuer.ToLower().Contains("vendorsoft") || certificate.Issuer.Contains("VENDORHOST-0001")));
        }
    }
}
