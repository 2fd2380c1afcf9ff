// Stand-in for the token SDK's tool cspOJSC.exe, which can't be had here; it is not that tool.
// cspOJSC.exe <pfxFile> <password> opens the PKCS#12 file with the password and prints what it
// read as one JSON object on stdout. When it can't, it prints {"error": "<message>"} on stderr
// and exits with 1.
using System;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json;

static class Program
{
    static int Main(string[] args)
    {
        try
        {
            var certificate = new X509Certificate2(args[0], args[1]);
            Console.WriteLine(JsonConvert.SerializeObject(new
            {
                subject = certificate.Subject,
                issuer = certificate.Issuer,
                serialNumber = certificate.SerialNumber,
                thumbprint = certificate.Thumbprint,
                validFrom = certificate.NotBefore,
                validTo = certificate.NotAfter,
                hasPrivateKey = certificate.HasPrivateKey
            }));
            return 0;
        }
        catch (Exception ex)
        {
            Console.Error.WriteLine(JsonConvert.SerializeObject(new { error = ex.Message }));
            return 1;
        }
    }
}
