using TelmeTro.BancoDados;
using System.Collections.Generic;

namespace TelmeTro.Classes
{
    class ItensMesaComanda
    {
        /// <summary>
        /// Static, so it is shared by every instance. It must be set before reading the list. When
        /// it is null or empty, the result is null.
        /// </summary>
        public static string CodMesaComanda { get; set; }
        public string Cancelado { get; set; }
        public string CodPro { get; set; }
        public string Quantidade { get; set; }
        public string Valor { get; set; }
        public string Descricao { get; set; }
        public string NomeVendedor { get; set; }
        public decimal Total { get; set; }
        public string ContaOrigem { get; set; }
        public string Codigo { get; set; }
        public string Ordem { get; set; }

        public List<ItensMesaComanda> GetItensMesaComanda()
        {
            if (!string.IsNullOrEmpty(CodMesaComanda))
            {
                ClassSQLite dadosBanco = new ClassSQLite();

                string[] lista = SendSocket.Send($"{(int)TiposRequisicoes.Requisicoes.GetItensMesa}|{CodMesaComanda}", dadosBanco.VerificaExists().IpServidor, out _).Split('|');

                // An error reply is detected only by "Erro :" in the first piece. It returns null,
                // not an empty list.
                if (lista[0].Contains("Erro :"))
                {
                    return null;
                }

                List<ItensMesaComanda> itensMesaComanda = new List<ItensMesaComanda>();

                // The last piece is skipped because of the trailing '|'. Each record needs at
                // least 10 ';' fields, or indexing throws.
                for (int i = 0; i < (lista.Length - 1); i++)
                {
                    string[] dados = lista[i].Split(';');
                    
                    Cancelado = dados[0];
                    CodPro = dados[1];
                    Quantidade = dados[2];
                    Valor = dados[3];
                    Descricao = dados[4];
                    NomeVendedor = dados[5];
                    // decimal.Parse uses the current culture, so under pt-BR "12,50" parses as
                    // 12.5, and a value it cannot parse throws.
                    Total = decimal.Parse(dados[6]);
                    ContaOrigem = dados[7];
                    Codigo = dados[8];
                    Ordem = dados[9];

                    // Quantidade and Valor become display text, for example "Quantidade : 3" and,
                    // under pt-BR, "R$ : 12,50". Only Total stays numeric for calculations.
                    itensMesaComanda.Add(new ItensMesaComanda
                    {
                        Cancelado = Cancelado,
                        CodPro = CodPro,
                        Quantidade = $"Quantidade : {Quantidade}",
                        Valor = $"R$ : {decimal.Parse(Valor).ToString("N2")}",
                        Descricao = Descricao,
                        NomeVendedor = NomeVendedor,
                        Total = Total,
                        ContaOrigem = ContaOrigem,
                        Codigo = Codigo,
                        Ordem = Ordem
                    });
                }

                return itensMesaComanda;
            }
            return null;
        }

        /// <summary>
        /// Every read queries the server again.
        /// </summary>
        public static List<ItensMesaComanda> SListaItensMesaComanda
        {
            get
            {
                ItensMesaComanda itensMesaComanda = new ItensMesaComanda();

                return itensMesaComanda.GetItensMesaComanda();
            }
        }
    }
}
