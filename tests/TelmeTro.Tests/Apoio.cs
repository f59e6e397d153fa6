/*
 * Helpers shared by every test. A module initializer points XDG_DATA_HOME at a temporary folder
 * for this process before any test runs, so the app's SQLite settings file is created there.
 * Servidor writes a patched copy of the shipped data and starts the server replacement on it.
 * Telefone writes the settings before it builds the phone, so the phone reads them when it starts.
 * Parallel runs are turned off for the assembly because all tests share one settings file and one
 * server port.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using ServidorTelmeTro;
using TelmeTro.BancoDados;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TelmeTro.Tests
{
    public static class Apoio
    {
        // The app's settings file (LocalApplicationData follows XDG_DATA_HOME) stays away from the user's own.
        [ModuleInitializer]
        public static void Inicializa()
        {
            string sPasta = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), $"telmetro-testes-{Environment.ProcessId}")).FullName;
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", sPasta);
        }

        // The server replacement on 127.0.0.1:211 with its shipped data, each "Configuracao;<name>;<value>" given replacing its line.
        public static Servidor Servidor(params string[] aConfiguracoes)
        {
            // The copy goes to its own file, so dados.txt stays the same for the next test.
            string sDados = Path.Combine(AppContext.BaseDirectory, "dados-teste.txt");
            // A line is replaced when it starts with the argument up to and including its last
            // ';'. For example, "Configuracao;UsaSenhaConf;S" gives the prefix
            // "Configuracao;UsaSenhaConf;", so the shipped line for that setting becomes the given
            // one.
            File.WriteAllLines(sDados, File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "dados.txt"))
                .Select(l => aConfiguracoes.FirstOrDefault(c => l.StartsWith(c.Substring(0, c.LastIndexOf(';') + 1))) ?? l));
            var servidor = new Servidor(sDados);
            servidor.Inicia();
            return servidor;
        }

        // The phone with the app's settings pointed at this machine, as the README's sqlite3 line does.
        public static Celular.Celular Telefone(bool bMesaUnica = false, int iNumeroMesa = 0)
        {
            var sqlite = new ClassSQLite();
            sqlite.CriarTabelas();
            sqlite.InsereDadosConfig("127.0.0.1", "211", bMesaUnica, iNumeroMesa);
            // Reading the address back confirms the insert reached the database before the phone
            // starts and reads it.
            Assert.Equal("127.0.0.1", sqlite.VerificaExists().IpServidor);
            return new Celular.Celular();
        }

        /// <summary>
        /// Runs the commands in order and returns only the last screen. With no commands it returns
        /// null.
        /// </summary>
        public static string Executa(this Celular.Celular celular, params string[] aComandos)
        {
            string sTela = null;
            foreach (string sComando in aComandos)
            {
                sTela = celular.Executa(sComando);
            }
            return sTela;
        }

        public static string EntraNaMesa(this Celular.Celular celular, int iLinha)
        {
            return celular.Executa("pick PkUsuario 1", "type EntSenha 123", "tap BtnLogin", $"select lList {iLinha}");
        }

        public static string SenhaTecnico()
        {
            // The technician password is the current day, month, two-digit year and 24-hour hour,
            // followed by "c".
            return DateTime.Now.ToString("ddMMyyHH") + "c";
        }
    }
}
