// Replacement for the restaurant's TelmeTro server: `dotnet run [data file]`, data from dados.txt beside it by default.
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
            using (var servidor = new Servidor(sDados))
            {
                servidor.Inicia();
                Console.WriteLine($"Servidor TelmeTro em 127.0.0.1:211, dados de {sDados}");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
