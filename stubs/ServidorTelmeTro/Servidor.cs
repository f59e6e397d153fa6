// Replacement for the restaurant's TelmeTro server, which can't be had here: listens on 127.0.0.1,
// port 211 or the one given, answers one request per connection from its data file and the orders sent to it, and
// closes the connection. Money and quantities are answered the pt-BR way ("12,50").
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using static TelmeTro.Classes.TiposRequisicoes;

namespace ServidorTelmeTro
{
    public class Item
    {
        public int Mesa;
        public string Cancelado = "0";
        public int Produto;
        public decimal Quantidade;
        public string Vendedor;
        public string Observacao = "";
        public string MesaEntrega = "";
        public int Codigo;
        public int Ordem;
    }

    public class Servidor : IDisposable
    {
        static readonly CultureInfo ptBR = new CultureInfo("pt-BR");

        readonly Dictionary<string, string> dConfiguracao = new Dictionary<string, string>();
        readonly Dictionary<string, string[]> dVendedores = new Dictionary<string, string[]>();
        readonly SortedDictionary<int, string[]> dMesas = new SortedDictionary<int, string[]>();
        readonly List<string[]> lGrupos = new List<string[]>();
        readonly Dictionary<int, string[]> dProdutos = new Dictionary<int, string[]>();
        readonly string sPasta;
        int iUltimoPedido;
        TcpListener listener;

        public List<Item> Itens { get; } = new List<Item>();

        public Servidor(string pCaminhoDados)
        {
            sPasta = Path.GetDirectoryName(Path.GetFullPath(pCaminhoDados));
            foreach (string sLinha in File.ReadAllLines(pCaminhoDados).Where(l => l.Trim().Length > 0 && !l.StartsWith("#")))
            {
                string[] c = sLinha.Split(';');
                switch (c[0])
                {
                    case "Configuracao": dConfiguracao[c[1]] = c[2]; break;
                    case "Vendedor": dVendedores[c[1]] = c; break;
                    case "Mesa": dMesas[int.Parse(c[1])] = c; break;
                    case "Grupo": lGrupos.Add(c); break;
                    case "Produto": dProdutos[int.Parse(c[1])] = c; break;
                    case "Item":
                        AdicionaItem(new Item { Mesa = int.Parse(c[1]), Cancelado = c[2], Produto = int.Parse(c[3]), Quantidade = decimal.Parse(c[4], ptBR), Vendedor = c[5] });
                        break;
                }
            }
        }

        public void Inicia(int pPorta = 211)
        {
            listener = new TcpListener(IPAddress.Loopback, pPorta);
            listener.Start();
            new Thread(Atende) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            listener?.Stop();
        }

        private void Atende()
        {
            while (true)
            {
                Socket socket;
                try
                {
                    socket = listener.AcceptSocket();
                }
                catch (Exception)
                {
                    return;
                }

                using (socket)
                {
                    // The app sends the request in one piece and waits for the answer with its socket open.
                    var requisicao = new MemoryStream();
                    var buffer = new byte[65536];
                    do
                    {
                        int iLidos = socket.Receive(buffer);
                        requisicao.Write(buffer, 0, iLidos);
                    }
                    while (socket.Poll(20000, SelectMode.SelectRead) && socket.Available > 0);

                    string sRequisicao = Encoding.UTF8.GetString(requisicao.ToArray());
                    lock (Itens)
                    {
                        socket.Send(Responde(sRequisicao));
                    }
                    socket.Shutdown(SocketShutdown.Both);
                }
            }
        }

        public byte[] Responde(string sRequisicao)
        {
            string[] aCampos = sRequisicao.Split('|');
            if (!Enum.TryParse(sRequisicao.Split('|', '#')[0], out Requisicoes tipo))
            {
                return Texto("Requisição desconhecida");
            }

            switch (tipo)
            {
                case Requisicoes.GetListaVendedores:
                    return Texto(string.Concat(dVendedores.Values.Select(v => $"{v[1]}-{v[2]}|")));
                case Requisicoes.Login:
                    return Texto(dVendedores.TryGetValue(aCampos[3], out string[] vendedor) && vendedor[3] == aCampos[2]
                        ? "Login efetuado com Sucesso" : "Senha inválida !");
                case Requisicoes.GetListaDeMesas:
                    return Texto(string.Concat(dMesas.Values.Select(m =>
                        $"{int.Parse(m[1]):000000};{m[2]};{(m[3] == "S" ? "2" : Itens.Any(i => i.Mesa == int.Parse(m[1])) ? "0" : "1")}|")));
                case Requisicoes.Configuracao:
                    return Texto(dConfiguracao.TryGetValue(aCampos[1], out string sValor) ? sValor : "");
                case Requisicoes.GetListaGrupos:
                    return Texto(string.Concat(lGrupos.Select(g => $"{g[1]};{g[2]}|")));
                case Requisicoes.GetListaProdutos:
                    return Texto(string.Concat(dProdutos.Values.Where(p => p[2] == aCampos[1]).Select(p => $"{p[1]};{p[3]};{Preco(p).ToString("0.00", ptBR)}|")));
                case Requisicoes.GetExistImagem:
                    return Texto(File.Exists(Imagem(aCampos[1])) ? "S" : "N");
                case Requisicoes.GetImagemProd:
                    return File.Exists(Imagem(aCampos[1])) ? File.ReadAllBytes(Imagem(aCampos[1])) : new byte[0];
                case Requisicoes.GetItensMesa:
                    return Texto(string.Concat(Itens.Where(i => i.Mesa == int.Parse(aCampos[1])).Select(LinhaItem)));
                case Requisicoes.InsertVariosItensMesa:
                    iUltimoPedido++;
                    foreach (string[] c in sRequisicao.Split('#').Skip(1).Select(s => s.Split('|')))
                    {
                        AdicionaItem(new Item
                        {
                            Mesa = int.Parse(c[0]), Produto = int.Parse(c[1]), Vendedor = c[2],
                            Quantidade = decimal.Parse(c[3], CultureInfo.InvariantCulture), Observacao = c[5], MesaEntrega = c[8], Ordem = iUltimoPedido
                        });
                        Console.WriteLine($"Pedido {iUltimoPedido}: mesa {c[0]}, produto {c[1]}, quantidade {c[3]}, obs. '{c[5]}', entrega '{c[8]}'");
                    }
                    return Texto(iUltimoPedido.ToString());
                default:
                    return Texto("Requisição não atendida");
            }
        }

        private void AdicionaItem(Item item)
        {
            item.Codigo = Itens.Count + 1;
            Itens.Add(item);
        }

        // <cancelled>;<product>;<quantity>;<unit price>;<description>;<waiter>;<total>;<account of origin>;<item code>;<order>|
        private string LinhaItem(Item i)
        {
            string[] produto = dProdutos[i.Produto];
            string sVendedor = dVendedores.TryGetValue(i.Vendedor, out string[] v) ? v[2] : i.Vendedor;
            return string.Join(";", i.Cancelado, i.Produto, i.Quantidade.ToString("0.###", ptBR), Preco(produto).ToString("0.00", ptBR), produto[3],
                sVendedor, (i.Quantidade * Preco(produto)).ToString("0.00", ptBR), i.Mesa.ToString("000000"), i.Codigo, i.Ordem) + "|";
        }

        private static decimal Preco(string[] produto)
        {
            return decimal.Parse(produto[4], ptBR);
        }

        private string Imagem(string sProduto)
        {
            return dProdutos.TryGetValue(int.Parse(sProduto), out string[] p) && p.Length > 5 ? Path.Combine(sPasta, p[5]) : "";
        }

        private static byte[] Texto(string sTexto)
        {
            return Encoding.UTF8.GetBytes(sTexto);
        }
    }
}
