using System;
using System.IO;
using System.Linq;
using TelmeTro.BancoDados;
using Xunit;

namespace TelmeTro.Tests
{
    // The rules, branches and error paths that the jobs rest on.
    public class RegrasTests
    {
        [Fact]
        public void ConfiguracaoGuardada_PadraoSemNadaDepoisAUltimaGravada()
        {
            File.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Banco_TelmeTro.db3"));
            var sqlite = new ClassSQLite();
            ClassSQLite.Config config = sqlite.VerificaExists();
            Assert.Equal(("10.1.1.1", "211", false, 0), (config.IpServidor, config.PortaServidor, config.MesaUnica, config.NumeroMesa));

            sqlite.InsereDadosConfig("127.0.0.1", "211", true, 5);
            config = new ClassSQLite().VerificaExists();
            Assert.Equal(("127.0.0.1", "211", true, 5), (config.IpServidor, config.PortaServidor, config.MesaUnica, config.NumeroMesa));

            sqlite.InsereDadosConfig("127.0.0.2", "300", false, 0);
            config = new ClassSQLite().VerificaExists();
            Assert.Equal(("127.0.0.2", "300", false, 0), (config.IpServidor, config.PortaServidor, config.MesaUnica, config.NumeroMesa));
        }

        [Fact]
        public void Configuracao_RecusaSenhaErradaEnderecoVazioEMesaUnicaSemNumero()
        {
            using (Apoio.Servidor())
            {
                var celular = Apoio.Telefone();
                // "tap ..." opens the technician password prompt. A wrong answer gives the alert,
                // and Ok leaves the phone on the login page.
                Assert.Contains(">> Aviso ! Senha Inválida ! [Ok]", celular.Executa("tap ...", "errada"));
                Assert.StartsWith("== PLogin", celular.Executa("Ok"));

                // "type EntIp" with no text clears the address, so saving is refused.
                string sTela = celular.Executa("tap ...", Apoio.SenhaTecnico(), "type EntIp", "tap BtnSalvar");
                Assert.Contains(">> Aviso ! Ip ou Porta, inválidos. [Ok]", sTela);

                // Single table is ticked but the table number is empty, so the save is refused.
                // MesaUnica still reads false, which shows nothing was written.
                sTela = celular.Executa("Ok", "type EntIp 127.0.0.1", "check ChkMesaUnica", "type EntNumeroMesa", "tap BtnSalvar");
                Assert.Contains("obrigatório preenchimento do número da mesa.", sTela);
                Assert.False(new ClassSQLite().VerificaExists().MesaUnica);
            }
        }

        [Fact]
        public void Login_ServidorForaDoArSemUsuarioESenhaErrada()
        {
            // This phone starts before any server is up, so login shows the communication failure
            // and the waiter picker is disabled.
            var celular = Apoio.Telefone();
            string sTela = celular.Tela;
            Assert.Contains("Label LbStatus: Falha na comunicação", sTela);
            Assert.Contains("Picker PkUsuario: Selecione um Usuário. (desabilitado)", sTela);

            using (Apoio.Servidor())
            {
                // RefreshDados loads the waiters once the server is up. Logging in with no waiter
                // chosen then gives the alert.
                Assert.Contains(">> Aviso ! Preencha o Usuario [Ok]", celular.Executa("tap RefreshDados", "tap BtnLogin"));
                // Waiter 1's password is 123 in the other tests, so 999 must be refused.
                Assert.Contains(">> Aviso ! Senha inválida ! [Ok]", celular.Executa("Ok", "pick PkUsuario 1", "type EntSenha 999", "tap BtnLogin"));
            }
        }

        [Fact]
        public void Mesas_RecusaMesaComStatusErro()
        {
            using (Apoio.Servidor())
            {
                var celular = Apoio.Telefone();
                // Row 3, shown with status 2 in the table list, is the table in error status. Ok
                // returns to the list.
                Assert.Contains(">> Aviso ! Mesa / Comanda com Status erro porfavor verifique. [Ok]", celular.EntraNaMesa(3));
                Assert.StartsWith("== PComandasMesas", celular.Executa("Ok"));
            }
        }

        [Fact]
        public void ItensDaMesa_SenhaDeConfirmacaoAoSair()
        {
            // With UsaSenhaConf set to S, leaving the items page asks for a password. 1234 is
            // refused and Ok stays on the page. The hardware back button asks again, and 4321 goes
            // back to the list.
            using (Apoio.Servidor("Configuracao;UsaSenhaConf;S"))
            {
                var celular = Apoio.Telefone();
                celular.EntraNaMesa(2);
                Assert.Contains(">> Confirmação :  Senha confirmação", celular.Executa("tap BtnVoltar"));
                Assert.Contains(">> Aviso ! Senha inválida [Ok]", celular.Executa("1234"));
                Assert.StartsWith("== PItensMesaComanda", celular.Executa("Ok"));
                Assert.StartsWith("== PComandasMesas", celular.Executa("back", "4321"));
            }
        }

        [Fact]
        public void Comanda_PedeAMesaDeEntregaQueChegaAoServidor()
        {
            // In Comanda mode the list shows other first-column values. Finishing an order asks
            // for the delivery table. The answer 7 comes back in the code message and is recorded
            // by the server as MesaEntrega.
            using (var servidor = Apoio.Servidor("Configuracao;MesaOuComanda;Comanda"))
            {
                var celular = Apoio.Telefone();
                Assert.Contains("  1) 4 | 000001\n  2) 3 | 000002\n  3) 5 | 000003\n", celular.Executa("pick PkUsuario 1", "type EntSenha 123", "tap BtnLogin"));

                celular.Executa("select lList 1", "tap BtnMais", "select ListGrupos 1", "select ListProdutos 1", "tap BtnAdicionar", "Ok");
                Assert.Contains(">> Mesa para entrega do pedido. Mesa :", celular.Executa("tap BtnVoltar", "tap BtnFinaliza", "Enviar Pedido"));
                Assert.Contains("Codigo para retirada : 0001", celular.Executa("7"));
                Assert.Equal("7", servidor.Itens.Last().MesaEntrega);
            }
        }

        [Fact]
        public void AdicionaProduto_RecusaQuantidadeVaziaOuInvalida()
        {
            using (var servidor = Apoio.Servidor())
            {
                var celular = Apoio.Telefone();
                celular.EntraNaMesa(1);
                // Typing "abc" leaves the quantity entry empty and the total at 0,00.
                string sTela = celular.Executa("tap BtnMais", "select ListGrupos 1", "select ListProdutos 1", "type EntQtd abc");
                Assert.Contains("Entry EntQtd: \"\"", sTela);
                Assert.Contains("Valor Total R$ : 0,00", sTela);

                Assert.Contains(">> Aviso ! Quantidade inválida ! [Ok]", celular.Executa("tap BtnAdicionar"));
                // The refused add leaves nothing to send, so after backing out twice no Finalizar
                // is shown.
                Assert.DoesNotContain("Finalizar", celular.Executa("Ok", "tap BtnVoltar", "tap BtnVoltar"));
            }
        }

        [Fact]
        public void Produtos_SemImagensNaoMostraOBotao()
        {
            // With UsaImagemProd set to N, product lines lose the "ImgVerProd.png |" part that
            // GruposProdutosEPesquisa expects.
            using (Apoio.Servidor("Configuracao;UsaImagemProd;N"))
            {
                var celular = Apoio.Telefone();
                celular.EntraNaMesa(1);
                Assert.Contains("  1) REFRIGERANTE LATA | Valor : R$ 5,00\n", celular.Executa("tap BtnMais", "select ListGrupos 1"));
            }
        }
    }
}
