// Stand-in for the ADRi service, run alone: dotnet Adri.dll --seed beneficiaires.json --cert
// certificat.pfx [--password motdepasse] [--port 8443]. It prints its address, then serves until
// stopped. Point the app at it with the ADRI_URL setting.
using System.Security.Cryptography.X509Certificates;

namespace Adri;

public static class Program
{
    public static async Task Main(string[] args)
    {
        string Arg(string name) => args.SkipWhile(a => a != name).Skip(1).FirstOrDefault();
        var seed = Arg("--seed") ?? throw new ArgumentException("--seed beneficiaires.json est requis");
        var cert = Arg("--cert") ?? throw new ArgumentException("--cert certificat.pfx est requis");
        var certificate = X509CertificateLoader.LoadPkcs12FromFile(cert, Arg("--password"));
        await using var server = await AdriServer.StartAsync(AdriServer.ReadSeed(seed), certificate, int.Parse(Arg("--port") ?? "0"));
        Console.WriteLine(server.Url);
        await Task.Delay(Timeout.Infinite);
    }
}
