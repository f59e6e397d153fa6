/*
 * Keeps the app's server settings in a local SQLite file as a single Config row with Id 1.
 * VerificaExists creates the table when needed and returns that row or built-in defaults.
 * InsereDadosConfig replaces whatever is stored, and every database error is swallowed.
 */
using SQLite;
using System;
using System.Linq;

namespace TelmeTro.BancoDados
{
    public class ClassSQLite
    {
        /// <summary>
        /// Each instance opens its own connection to the same file. sLocalBanco is static, so it is
        /// set before this instance field is initialised.
        /// </summary>
        readonly SQLiteConnection sQLiteConnection = new SQLiteConnection(sLocalBanco);

        static readonly string sLocalBanco = $"{Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)}/Banco_TelmeTro.db3";

        public void InsereDadosConfig(string pIpServidor, string pPorta, bool pMesaUnica, int pNumeroMesa)
        {
            Config config = new Config()
            {
                Id = 1,
                IpServidor = pIpServidor,
                PortaServidor = pPorta,
                MesaUnica = pMesaUnica,
                NumeroMesa = pNumeroMesa
            };

            try
            {
                // Clearing the table first leaves exactly one row, so Get<Config>(1) in
                // VerificaExists finds the saved settings.
                sQLiteConnection.DeleteAll<Config>();
                sQLiteConnection.InsertOrReplace(config);
            }
            catch (Exception)
            {
            }
        }

        public void CriarTabelas()
        {
            try
            {
                sQLiteConnection.CreateTable<Config>();
            }
            catch (Exception)
            {
            }
        }

        public Config VerificaExists()
        {
            // Creating the table here lets a fresh install read settings without a separate setup
            // call.
            CriarTabelas();

            try
            {
                if (sQLiteConnection.Table<Config>().Count() > 0)
                {
                    // If rows exist but none has Id 1, Get throws, and the catch falls through to
                    // the defaults.
                    return sQLiteConnection.Get<Config>(1);
                }
            }
            catch (Exception)
            {
            }

            // These defaults are used when nothing is stored or reading fails, so callers never
            // receive null.
            return new Config { Id = 1, IpServidor = "10.1.1.1", PortaServidor = "211", MesaUnica = false, NumeroMesa = 0 };
        }

        [Table("Config")]
        public class Config
        {
            [PrimaryKey, AutoIncrement, Column("Id")]
            public int Id { get; set; }

            [Column("IpServidor")]
            public string IpServidor { get; set; }
            
            [Column("PortaServidor")]
            public string PortaServidor { get; set; }

            [Column("MesaUnica")]
            public bool MesaUnica { get; set; }
            
            [Column("NumeroMesa")]
            public int NumeroMesa { get; set; }
        }
    }
}
