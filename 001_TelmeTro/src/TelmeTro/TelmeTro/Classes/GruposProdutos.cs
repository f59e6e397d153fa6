/*
 * Fetches the product groups from the server as '|'-separated "code;name" records and turns each
 * into a GruposProdutos object. SListaDeGrupos makes a fresh request on every read.
 */
using TelmeTro.BancoDados;
using System;
using System.Collections.Generic;

namespace TelmeTro.Classes
{
    class GruposProdutos
    {
        public string CodLab { get; set; }
        public string NomeLab { get; set; }

        public List<GruposProdutos> GetGruposProdutos()
        {
            // recupera o ip do servidor
            ClassSQLite dadosBanco = new ClassSQLite();

            string[] lista = SendSocket.Send($"{(int)TiposRequisicoes.Requisicoes.GetListaGrupos}", dadosBanco.VerificaExists().IpServidor, out _).Split('|');

            List<GruposProdutos> gruposProdutos = new List<GruposProdutos>();

            // The last element is skipped because the reply ends with '|'. For "1;A|2;B|" the
            // split gives three parts and two groups.
            for (int i = 0; i < (lista.Length - 1); i++)
            {
                string[] dados = lista[i].Split(';');

                // This instance's own properties are overwritten on each pass and end up holding
                // the last group.
                CodLab = dados[0];
                NomeLab = dados[1];

                gruposProdutos.Add(new GruposProdutos { CodLab = CodLab, NomeLab = NomeLab });
            }

            return gruposProdutos;
        }

        public static List<GruposProdutos> SListaDeGrupos
        {
            get
            {
                GruposProdutos gruposProdutos = new GruposProdutos();

                return gruposProdutos.GetGruposProdutos();
            }
        }
    }
}
