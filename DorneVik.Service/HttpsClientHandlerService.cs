using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
#if ANDROID
using Xamarin.Android.Net;
#endif

namespace DorneVik.Service
{
    public class HttpsClientHandlerService
    {
#if ANDROID
        public HttpMessageHandler GetPlatformMessageHandler()
        {
            return new AndroidMessageHandler
            {
                ServerCertificateCustomValidationCallback = (message, cert, chain, errors) =>
                {
                    if (cert != null && cert.Issuer.Equals("CN=localhost") && message.RequestUri is { IsLoopback: true })
                        return true;

                    return errors == SslPolicyErrors.None;
                }
            };
        }
#endif
    }
}
