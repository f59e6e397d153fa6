// Replacement for the restaurant's TelmeTro server: `dotnet run [data file [port]]`, data from dados.txt beside it and port 211 by default.
using System;
using System.IO;
using System.Threading;

namespace ServidorTelmeTro
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string sDados = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "dados.txt");
            int iPorta = args.Length > 1 ? int.Parse(args[1]) : 211;
            using (var servidor = new Servidor(sDados))
            {
                servidor.Inicia(iPorta);
                Console.WriteLine($"Servidor TelmeTro em 127.0.0.1:{iPorta}, dados de {sDados}");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
