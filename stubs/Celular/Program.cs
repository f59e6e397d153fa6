// Stand-in for the phone: starts the app, prints its screen, and takes one command a line (README.md).
using System;

namespace Celular
{
    public static class Program
    {
        public static void Main()
        {
            var celular = new Celular();
            Console.WriteLine(celular.Tela);
            string sLinha;
            while ((sLinha = Console.ReadLine()) != null)
            {
                if (Console.IsInputRedirected)
                {
                    Console.WriteLine("> " + sLinha);
                }
                Console.WriteLine(celular.Executa(sLinha));
            }
        }
    }
}
