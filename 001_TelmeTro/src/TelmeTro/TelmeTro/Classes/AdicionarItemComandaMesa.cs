/*
 * Collects order items for a table and sends them to the server as one text request through
 * SendSocket. Each instance serves both as an item record and as a container holding a list of
 * other instances. Items are added with AdicionarItem, and EnviaPedido then builds the message
 * using the server IP read from ClassSQLite. The list is cleared only when a usable reply comes
 * back.
 */
using System;
using System.Collections.Generic;

using TelmeTro.BancoDados;

namespace TelmeTro.Classes
{
    public class AdicionarItemComandaMesa
    {
        private List<AdicionarItemComandaMesa> listaItens = new List<AdicionarItemComandaMesa>();

        public int CodMesa { get; set; }
        public int CodProduto { get; set; }
        public string NomePro { get; set; }
        public int CodGarcom { get; set; }
        public decimal Quantidade { get; set; }
        public int CodEmp { get; set; }
        public string Observacao { get; set; }
        public int NumPedido { get; set; }
        public DateTime DataHora { get; set; }

        /// <summary>
        /// Returns the live list, so changes made by the caller affect what EnviaPedido sends.
        /// </summary>
        public List<AdicionarItemComandaMesa> Lista { get { return listaItens; } }

        public void LimparLista()
        {
            listaItens.Clear();
        }

        public void AdicionarItem(AdicionarItemComandaMesa item)
        {
            listaItens.Add(item);
        }

        public string EnviaPedido(string pNumMesaEntrega = "")
        {
            string retorno = "";
            // The message starts with the numeric request code and '#'. Each item then adds one
            // '|'-separated record ending in '#'.
            string strParamenvia = $"{(int)TiposRequisicoes.Requisicoes.InsertVariosItensMesa}#";
            
            // With an empty list nothing is sent and an empty string is returned.
            if(listaItens.Count > 0)
            {
                // recupera o ip do servidor
                ClassSQLite dadosBanco = new ClassSQLite();
                string ip = dadosBanco.VerificaExists().IpServidor;

                for (int i = 0; i < listaItens.Count; i++)
                {
                    // '|' and '#' delimit fields and records, so they are replaced with spaces in
                    // the free-text note to stop the record from splitting.
                    var observacao = (listaItens[i].Observacao ?? "").Replace('|', ' ').Replace('#', ' ');
                    // For table 3, product 10, waiter 2, quantity 1,5, company 1, no note, order 7
                    // and no delivery table, the record is 3|10|2|1.5|1||7|<date-time>|#, with a
                    // comma decimal separator turned into a dot.
                    strParamenvia = strParamenvia + (listaItens[i].CodMesa.ToString() + "|" +
                                                    listaItens[i].CodProduto.ToString() + "|" +
                                                    listaItens[i].CodGarcom.ToString() + "|" +
                                                    listaItens[i].Quantidade.ToString().Replace(",", ".") + "|" +
                                                    listaItens[i].CodEmp.ToString() + "|" +
                                                    observacao + "|" +
                                                    listaItens[i].NumPedido.ToString() + "|" +
                                                    listaItens[i].DataHora.ToString() + "|" +
                                                    pNumMesaEntrega + "#");
                }
                
                try
                {
                    int iTotByte = 0;
                    if (!string.IsNullOrWhiteSpace(strParamenvia))
                    {
                        // The request's UTF-8 size becomes the receive buffer size, so at most
                        // that many reply bytes are read.
                        iTotByte = System.Text.Encoding.UTF8.GetByteCount(strParamenvia);
                    }
                    else
                    {
                        iTotByte = 4096;
                    }

                    // The final '#' is trimmed so the server gets no empty trailing record.
                    retorno = SendSocket.Send(strParamenvia.TrimEnd('#'), ip, out _, iTotByte);
                    // SendSocket reports socket errors as text starting with "Erro :", and these
                    // become an empty result like any other failure.
                    if (retorno.Contains("Erro :"))
                    {
                        retorno = "";
                    }
                }
                catch (Exception)
                {
                    retorno = "";
                }
                if (!string.IsNullOrEmpty(retorno))
                {
                    // Clearing only after a non-empty reply keeps the items in place for a retry
                    // when sending failed.
                    LimparLista();
                }
            }
            return retorno;
        }
    }
}
