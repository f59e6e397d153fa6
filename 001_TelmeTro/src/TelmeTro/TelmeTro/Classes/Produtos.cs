/*
 * Loads the products of a group from the server and fetches their images, sending each request
 * through SendSocket to the IP stored by ClassSQLite. GetListaProdutos first asks whether images
 * are enabled and stamps that flag on every product. GetImagemProd checks in a separate request
 * that an image exists before downloading it, so one image costs two connections plus two settings
 * reads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TelmeTro.BancoDados;
using Xamarin.Forms;

namespace TelmeTro.Classes
{
    public class Produtos
    {
        public int Cod { get; set; }
        public string Nome { get; set; }
        public decimal Valor { get; set; }
        public bool UsaImagem { get; set; } = false;

        public List<Produtos> GetListaProdutos(string pGrupo)
        {
            // recupera o ip do servidor
            ClassSQLite dadosBanco = new ClassSQLite();

            bool bUsaImagem = UsaImagemProd();
            
            string[] lista = SendSocket.Send($"{(int)TiposRequisicoes.Requisicoes.GetListaProdutos}|{pGrupo}",
                                             dadosBanco.VerificaExists().IpServidor,
                                             out _).Split('|');

            List<Produtos> produtos = new List<Produtos>();

            // The reply is "code;name;value|..." ending in '|', so the final empty part is
            // skipped. Convert.ToDecimal parses the value using the current culture.
            for (int i = 0; i < (lista.Length - 1); i++)
            {
                string[] dados = lista[i].Split(';');

                // Assigning to this instance leaves it holding the last product read.
                Cod = Convert.ToInt32(dados[0]);
                Nome = dados[1];
                Valor = Convert.ToDecimal(dados[2]);

                produtos.Add(new Produtos { Cod = Cod, Nome = Nome, Valor = Valor, UsaImagem = bUsaImagem });
            }

            return produtos;
        }

        public StreamImageSource GetImagemProd(string pCodPro)
        {
            // recupera o ip do servidor
            ClassSQLite dadosBanco = new ClassSQLite();

            // Every path except a non-empty download returns null, so callers must handle null.
            if (this.ExistImagem(pCodPro))
            {
                try
                { 
                    // A receive size above 10000 makes SendSocket return the raw buffer in bImg.
                    // That buffer is 3,000,000 bytes, zero-filled after the received data.
                    SendSocket.Send($"{(int)TiposRequisicoes.Requisicoes.GetImagemProd}|{pCodPro}", dadosBanco.VerificaExists().IpServidor, out byte[] bImg, 3000000);
                    
                    if (bImg != null)
                    {
                        if (bImg.Length > 0)
                        {
                            // The factory creates a new MemoryStream over the same bytes each time
                            // the image source opens a stream.
                            return (StreamImageSource)ImageSource.FromStream(() =>
                            {
                                return new MemoryStream(bImg);
                            }
                            );
                        }
                        else
                        {
                            return null;
                        }
                    }
                    else
                    {
                        return null;
                    }
                }
                catch (Exception)
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }
        private bool ExistImagem(string pCodPro)
        {
            // recupera o ip do servidor
            ClassSQLite dadosBanco = new ClassSQLite();

            // The server answers "S" when the product has an image. Any other reply, including an
            // error text, counts as no image.
            return SendSocket.Send($"{(int)TiposRequisicoes.Requisicoes.GetExistImagem}|{pCodPro}",
                                   dadosBanco.VerificaExists().IpServidor,
                                   out _) == "S";
        }

        public bool UsaImagemProd()
        {
            // recupera o ip do servidor
            ClassSQLite dadosBanco = new ClassSQLite();

            bool bUsaImagem = false;

            // The flag is a server setting requested by name, and only the exact reply "S" enables
            // images.
            if (SendSocket.Send($"{(int)TiposRequisicoes.Requisicoes.Configuracao}|UsaImagemProd",
                                dadosBanco.VerificaExists().IpServidor, out _) == "S")
            {
                bUsaImagem = true;
            }

            return bUsaImagem;
        }
    }
}
