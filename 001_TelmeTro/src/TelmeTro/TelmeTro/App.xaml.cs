using System;
using System.Collections.Generic;
using TelmeTro.BancoDados;
using TelmeTro.Classes;
using Xamarin.Forms;

namespace TelmeTro
{
    public partial class App : Application
    {
        /// <summary>
        /// Picks the first page from the locally stored configuration: the single-table start page
        /// when MesaUnica is set, otherwise the login page.
        /// </summary>
        public App()
        {
            InitializeComponent();

            ClassSQLite bDExistente = new ClassSQLite();
            if (bDExistente.VerificaExists().MesaUnica)
            {
                MainPage = new PPageInicialMesaUnica();
            }
            else
            {
                MainPage = new PLogin();
            }
        }

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }

    class MesasComandas

    {
        private string tipo;

        public string Descricao { get; set; }
        public string Junta { get; set; }
        public string Status { get; set; }
        public string Tipo { set { tipo = value; } }





        /// <summary>
        /// Requests the table list from the server address stored in the local database and splits
        /// the reply into '|' records of "description;junta;status" fields. Returns null when the
        /// first record carries a connection error text.
        /// </summary>
        public List<MesasComandas> GetMesasComandas()
        {
          
            ClassSQLite bDExistente = new ClassSQLite();

            string[] lResposta;


            lResposta = SendSocket.Send(TiposRequisicoes.Requisicoes.GetListaDeMesas.ToString(), bDExistente.VerificaExists().IpServidor, out byte[] lRetorno, 4096).Split('|');

            if (lResposta[0].Contains("Erro :")) //Retorno de erro de conexão
            {
                return null;
            }

            List<MesasComandas> mesasComandas = new List<MesasComandas>();

            // Asks the server for the mode once per call, before parsing, so every record gets the
            // same Tipo.
            string mesaOuComanda = MesaOuComanda();

            // The final '|' segment is never parsed: for "1;0;0|2;N;1|" the empty tail is skipped
            // and two records result.
            for (int i = 0; i < lResposta.Length - 1; i++)
            {
                string[] dados = lResposta[i].Split(';');
                // Writes into this instance's own properties, so the caller's object ends up
                // holding the last record; each record needs at least three ';' fields.
                Descricao = dados[0]; Junta = dados[1]; Status = dados[2];

                Dictionary<string, string> statusComanda = new Dictionary<string, string>()
                {
                     { "0" , "3"},

                    { "1" , "4"},

                    { "2" , "5"},

                 };

                // In comanda mode, status codes 0, 1 and 2 shift to 3, 4 and 5 (so "1" becomes
                // "4"); any other code passes through unchanged.
                if (mesaOuComanda == "Comanda" && statusComanda.ContainsKey(Status))
                {
                    Status = statusComanda[Status];
                }

                mesasComandas.Add(new MesasComandas
                {
                    Descricao = Descricao,
                    Junta = Junta,
                    Status = Status,
                    Tipo = mesaOuComanda
                });
            }

            return mesasComandas;

        }

        /// <summary>
        /// Returns the server's raw reply, which GetMesasComandas compares with "Comanda".
        /// </summary>
        public static string MesaOuComanda()
        {
            ClassSQLite bDExistente = new ClassSQLite();

            return SendSocket.Send(TiposRequisicoes.Requisicoes.Configuracao.ToString() + "|MesaOuComanda", bDExistente.VerificaExists().IpServidor, out byte[] lRetorno, 4096);

        }

        /// <summary>
        /// Each read builds a new instance and queries the server again, and it can return null.
        /// </summary>
        public static List<MesasComandas> SListaDeMesas
        {
            get
            {
                MesasComandas os = new MesasComandas();
                return os.GetMesasComandas();

            }
        }
    }
}
