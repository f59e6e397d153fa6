// Replacement for the app's update host (https://updates.example/teste/), which can't be had here: makes a
// self-signed certificate for updates.example, writes it beside itself as updates.example.pem (the phone's
// SSL_CERT_FILE), and serves the files of arquivos/ beside it over HTTPS on 127.0.0.1 port 443.
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.FileProviders;

namespace ServidorAtualizacao
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            X509Certificate2 certificado = CriaCertificado("updates.example");
            File.WriteAllText(Path.Combine(AppContext.BaseDirectory, "updates.example.pem"), certificado.ExportCertificatePem());

            var builder = WebApplication.CreateBuilder(args);
            builder.WebHost.ConfigureKestrel(kestrel => kestrel.Listen(IPAddress.Loopback, 443, escuta => escuta.UseHttps(certificado)));

            var app = builder.Build();
            app.UseStaticFiles(new StaticFileOptions
            {
                FileProvider = new PhysicalFileProvider(Path.Combine(AppContext.BaseDirectory, "arquivos")),
                ServeUnknownFileTypes = true
            });
            app.Run();
        }

        // Its own trust anchor: a CA certificate for the name, signed by its own key.
        private static X509Certificate2 CriaCertificado(string sNome)
        {
            using (RSA rsa = RSA.Create(2048))
            {
                var pedido = new CertificateRequest("CN=" + sNome, rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                var nomes = new SubjectAlternativeNameBuilder();
                nomes.AddDnsName(sNome);
                pedido.CertificateExtensions.Add(nomes.Build());
                pedido.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
                return pedido.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1));
            }
        }
    }
}
