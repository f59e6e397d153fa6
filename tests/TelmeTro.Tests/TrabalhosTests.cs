using System.IO;
using System.Linq;
using TelmeTro.BancoDados;
using Xunit;

namespace TelmeTro.Tests
{
    // One test a job, through the phone stand-in and the server replacement.
    public class TrabalhosTests
    {
        [Fact]
        public void InicioAbreLoginOuMesaUnica()
        {
            using (Apoio.Servidor())
            {
                // Both phones use the same server. Telefone(true, 12) rewrites the settings, so
                // the second phone starts on the single-table page.
                Assert.StartsWith("== PLogin", Apoio.Telefone().Tela);
                Assert.StartsWith("== PPageInicialMesaUnica", Apoio.Telefone(true, 12).Tela);
            }
        }

        [Fact]
        public void ConfiguracaoSalvaEOProximoInicioLe()
        {
            using (var servidor = Apoio.Servidor())
            {
                var celular = Apoio.Telefone();
                string sTela = celular.Executa("tap ...", Apoio.SenhaTecnico(), "type EntPorta 212", "check ChkMesaUnica", "type EntNumeroMesa 12", "tap BtnSalvar");

                Assert.StartsWith("== PPageInicialMesaUnica", sTela);
                ClassSQLite.Config config = new ClassSQLite().VerificaExists();
                Assert.Equal(("127.0.0.1", "212", true, 12), (config.IpServidor, config.PortaServidor, config.MesaUnica, config.NumeroMesa));

                // The server on the saved port is the one that answers.
                servidor.Dispose();
                servidor.Inicia(212);
                // A new phone reads the saved settings when it starts, so it can only reach the
                // server restarted on 212. PICANHA is the item table 12 holds, as
                // MesaUnicaIniciaNaSuaMesa shows.
                celular = new Celular.Celular();
                Assert.StartsWith("== PPageInicialMesaUnica", celular.Tela);
                Assert.Contains("PICANHA", celular.Executa("tap BtnIniciarAtend"));
            }
        }

        [Fact]
        public void LoginCarregaVendedoresSemProcurarAtualizacaoSemInternet()
        {
            using (Apoio.Servidor())
            {
                var celular = Apoio.Telefone();
                // A manual refresh loads waiters 1-JOAO and 2-MARIA with no dialog and no progress
                // bar on screen.
                string sTela = celular.Executa("tap RefreshDados");

                Assert.Contains("Label LbStatus: Comunicação feita com Sucesso !", sTela);
                Assert.Contains("   1) 1-JOAO\n   2) 2-MARIA\n", sTela);
                Assert.DoesNotContain(">>", sTela);
                Assert.DoesNotContain("ProgressBar", sTela);

                // With internet but no update host, the login page still loads the waiters.
                sTela = celular.Executa("network internet", "tap ...", "errada", "Ok");
                // The network goes back to local before the checks. sTela is the login screen
                // taken while internet was on, after the wrong technician password was answered
                // with Ok.
                celular.Executa("network local");
                Assert.DoesNotContain("!!", sTela);
                Assert.Contains("   1) 1-JOAO\n   2) 2-MARIA\n", sTela);
            }
        }

        [Fact]
        public void LoginAbreAListaDeMesas()
        {
            using (Apoio.Servidor())
            {
                // Waiter 2 logs in with password 456.
                string sTela = Apoio.Telefone().Executa("pick PkUsuario 2", "type EntSenha 456", "tap BtnLogin");

                Assert.StartsWith("== PComandasMesas", sTela);
            }
        }

        [Fact]
        public void MesasComStatusPesquisaEAbre()
        {
            using (Apoio.Servidor())
            {
                var celular = Apoio.Telefone();
                string sTela = celular.Executa("pick PkUsuario 1", "type EntSenha 123", "tap BtnLogin");
                // The first column is the table's status and the second the number padded to six
                // digits. Row 3, with status 2, is the one RegrasTests finds in error.
                Assert.Contains("  1) 1 | 000001\n  2) 0 | 000002\n  3) 2 | 000003\n  4) 0 | 000012\n", sTela);

                // Searching 12 keeps only 000012. "pull lList" brings back the full list, so row 4
                // is 000012 again.
                sTela = celular.Executa("type SearchOk 12", "search SearchOk");
                Assert.Contains("  1) 0 | 000012\n", sTela);
                Assert.DoesNotContain("000001", sTela);

                sTela = celular.Executa("pull lList", "select lList 4");
                Assert.Contains("Mesa em atendimento : 000012", sTela);
            }
        }

        [Fact]
        public void ItensDaMesaComTotalEVolta()
        {
            using (Apoio.Servidor())
            {
                var celular = Apoio.Telefone();
                // Table 2 holds two cans at 5,00, so the line total and the footer are both 10,00.
                string sTela = celular.EntraNaMesa(2);
                Assert.Contains("  1) REFRIGERANTE LATA | Quantidade : 2 | R$ : 5,00 | Total : R$ 10,00\n", sTela);
                Assert.Contains("Label lbTotalRodape: Total R$ : 10,00", sTela);

                // A refresh, then Voltar goes back to the list without a password, since
                // UsaSenhaConf keeps its shipped value here.
                Assert.StartsWith("== PComandasMesas", celular.Executa("pull LListItensMesaComanda", "tap BtnVoltar"));
            }
        }

        [Fact]
        public void GruposProdutosEPesquisa()
        {
            using (Apoio.Servidor())
            {
                var celular = Apoio.Telefone();
                celular.EntraNaMesa(1);
                Assert.Contains("  1) BEBIDAS\n  2) PRATOS\n", celular.Executa("tap BtnMais", "pull ListGrupos"));

                // Lower-case "pic" still finds PICANHA in group 2. Clearing the search and pulling
                // the list brings FILE A PARMEGIANA back.
                string sTela = celular.Executa("select ListGrupos 2", "type SearchOk pic", "search SearchOk");
                Assert.Contains("  1) ImgVerProd.png | PICANHA | Valor : R$ 10,00\n", sTela);
                Assert.DoesNotContain("FILE A PARMEGIANA", sTela);
                Assert.Contains("FILE A PARMEGIANA", celular.Executa("type SearchOk", "pull ListProdutos"));
            }
        }

        [Fact]
        public void ImagemDoProduto()
        {
            using (Apoio.Servidor())
            {
                var celular = Apoio.Telefone();
                celular.EntraNaMesa(1);
                // Product 1's image is 3,000,000 bytes. Tapping stGeral closes it, and product 2
                // has no image.
                string sTela = celular.Executa("tap BtnMais", "select ListGrupos 1", "tap BtnVerImg 1");
                Assert.Contains("Image ImgProd: imagem de 3000000 bytes", sTela);
                Assert.Contains("Pressione na imagem para fechar.", sTela);

                Assert.DoesNotContain("ImgProd", celular.Executa("tap stGeral"));
                Assert.Contains(">> Aviso ! Nenhuma imagem encontrada no cadastro ! [Ok]", celular.Executa("tap BtnVerImg 2"));
            }
        }

        [Fact]
        public void AdicionaQuantidadeComPontoEEnviaDosGrupos()
        {
            using (var servidor = Apoio.Servidor())
            {
                var celular = Apoio.Telefone();
                celular.EntraNaMesa(1);
                // The quantity is typed with a point and accepted as 1.5, so 1.5 × 5,00 = 7,50.
                // Limpar clears the Limao note. "Gelo " is then appended after the typed
                // "sem|casca ".
                string sTela = celular.Executa("tap BtnMais", "select ListGrupos 1", "select ListProdutos 1", "type EntQtd 1.5", "tap Limao", "tap Limpar", "type edtObs sem|casca ", "tap Gelo");
                Assert.Contains("Valor Total R$ : 7,50", sTela);
                Assert.Contains("Editor edtObs: \"sem|casca Gelo \"", sTela);

                // The server down: the order is not sent, and stays to be sent again.
                servidor.Dispose();
                sTela = celular.Executa("tap BtnAdicionar", "Ok", "tap BtnVoltar", "tap BtnFinaliza", "Enviar Pedido");
                Assert.Contains(">> Erro ! Algo errado no envio do pedido. [Ok]", sTela);

                // After the restart, Finaliza sends the order that failed, as the first one, with
                // code 0001. The server receives "sem casca Gelo ", with the '|' sent as a space.
                // MesaEntrega is empty outside Comanda mode.
                servidor.Inicia();
                sTela = celular.Executa("Ok", "tap BtnFinaliza", "Enviar Pedido");
                Assert.Contains(">> Sucesso ! Codigo para retirada : 0001", sTela);
                var item = servidor.Itens.Last();
                Assert.Equal((1, 10, 1.5m, "sem casca Gelo ", ""), (item.Mesa, item.Produto, item.Quantidade, item.Observacao, item.MesaEntrega));

                sTela = celular.Executa("Ok");
                // Back on the items page, the sent line shows the quantity with a comma, 1,5.
                Assert.Contains("  1) REFRIGERANTE LATA | Quantidade : 1,5 | R$ : 5,00 | Total : R$ 7,50\n", sTela);
            }
        }

        [Fact]
        public void ConferenciaExcluiItemQueNaoEEnviado()
        {
            using (var servidor = Apoio.Servidor())
            {
                var celular = Apoio.Telefone();
                celular.EntraNaMesa(1);
                // SUCO DE LARANJA (product 2) and then REFRIGERANTE LATA (product 1) are added
                // with quantity 1 each, and Conferir lists them in that order.
                celular.Executa("tap BtnMais", "select ListGrupos 1", "select ListProdutos 2", "tap BtnAdicionar", "Ok", "select ListProdutos 1", "tap BtnAdicionar", "Ok");
                string sTela = celular.Executa("tap BtnVoltar", "tap BtnVoltar", "Conferir");
                Assert.Contains("  1) SUCO DE LARANJA |  | Quant. | 1\n  2) REFRIGERANTE LATA |  | Quant. | 1\n", sTela);

                // Answering Sim on row 1 drops SUCO with no further dialog. Only code 10,
                // REFRIGERANTE LATA, reaches the server for table 1.
                sTela = celular.Executa("select ListaConferencia 1", "Sim");
                Assert.DoesNotContain("SUCO", sTela);
                Assert.DoesNotContain(">>", sTela);

                Assert.Contains("Codigo para retirada : 0001", celular.Executa("tap BtnConfirmarPedido", "Enviar pedido"));
                Assert.Equal(new[] { 10 }, servidor.Itens.Where(i => i.Mesa == 1).Select(i => i.Produto));
            }
        }

        [Fact]
        public void MesaUnicaIniciaNaSuaMesa()
        {
            using (Apoio.Servidor())
            {
                // Single table 12 opens its items directly, with its one PICANHA line.
                string sTela = Apoio.Telefone(true, 12).Executa("tap BtnIniciarAtend");

                Assert.Contains("Mesa em atendimento : 000012", sTela);
                Assert.Contains("  1) PICANHA | Quantidade : 1 | R$ : 10,00 | Total : R$ 10,00\n", sTela);
            }
        }
    }
}
