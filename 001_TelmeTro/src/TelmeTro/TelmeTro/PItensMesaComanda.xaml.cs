/*
 * Shows the items of one table or tab order from the static list in Classes.ItensMesaComanda, with
 * a footer total that counts only non-cancelled items. Leaving the page, by the Voltar button or
 * the hardware back button, goes through VerificaSenha, which may ask the server for a
 * confirmation password before closing the modal. The add button opens PConsultaGrupos modally,
 * and when that page sets PagAnterior and this page reappears, the list is cleared and a refresh
 * is started.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelmeTro
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PItensMesaComanda : ContentPage
    {
        private readonly int iCodMesaComanda;
        /// <summary>
        /// Blocks repeated taps from stacking several PConsultaGrupos pages; it is reset only after
        /// the push has completed.
        /// </summary>
        private bool bBotaoMaisClicado = false;
        /// <summary>
        /// Static, so it is shared by every instance of this page and keeps its value after the
        /// page closes.
        /// </summary>
        public static string PagAnterior { get; set; }
        private string sCodVendedor = "";

        public PItensMesaComanda(int pCodMesaComanda, string pCodVendedor)
        {
            InitializeComponent();
            try
            {
                iCodMesaComanda = pCodMesaComanda;
                // Shown zero-padded to six digits, so 42 becomes "000042".
                lbCodMesa.Text = $"Mesa em atendimento : {pCodMesaComanda.ToString().PadLeft(6, '0')}";
                sCodVendedor = pCodVendedor;
                AtualizaDados();
            }
            catch (Exception er)
            {
                // The error is stored rather than shown here; ContentPage_Appearing reads it and
                // closes the page.
                Classes.Erros.SetErro(er.Message);
            }
        }

        private void AtualizaDados()
        {
            // The footer is made visible first so that a list that was empty before and now has
            // items shows its total again.
            stRodape.IsVisible = true;
            lbTotalRodape.IsVisible = true;
            var dados = Classes.ItensMesaComanda.SListaItensMesaComanda;
            if (dados == null)
            {
                Classes.Erros.SetErro("Erro ao consultar Itens da mesa.");
                return;
            }
            LListItensMesaComanda.ItemsSource = dados;
            // Only items with Cancelado equal to "0" are summed: totals 10 and 5 with the second
            // cancelled give 10 shown with two decimals.
            var valorTotal = dados.Where(item => item.Cancelado == "0").Select(item => item.Total).Sum();
            lbTotalRodape.Text = $"Total R$ : {valorTotal.ToString("N2")}";
            // With no items, the total of 0 is computed but the footer is hidden.
            if (dados.Count() <= 0)
            {
                stRodape.IsVisible = false;
                lbTotalRodape.IsVisible = false;
            }
        }

        private void LList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            LListItensMesaComanda.SelectedItem = false;
        }

        private void BtnVoltar_Clicked(object sender, System.EventArgs e)
        {
            VerificaSenha();
        }

        private async void VerificaSenha()
        {
            BancoDados.ClassSQLite myBanco = new BancoDados.ClassSQLite();
            BancoDados.ClassSQLite.Config oConfig = myBanco.VerificaExists();
            // Any reply other than exactly "S", including null, closes the page with no prompt.
            if (SendSocket.Send("Configuracao|UsaSenhaConf", oConfig.IpServidor, out _, 4096) == "S")
            {
                var sSenhaConf = SendSocket.Send("Configuracao|SenhaConfirmacao", oConfig.IpServidor, out _, 4096) ?? "";
                // When a password is required but the server returns an empty value, nothing
                // happens and the page stays open.
                if (!string.IsNullOrEmpty(sSenhaConf))
                {
                    // Cancel yields null, which never equals the non-empty password, so it is
                    // reported as an invalid password.
                    string sRetornoCaixaTexto = await DisplayPromptAsync("Confirmação : ", "Senha confirmação para voltar a lista de Mesas/Comandas.", "Ok", "Cancelar", placeholder: "");
                    if (sSenhaConf == sRetornoCaixaTexto)
                    {
                        await Navigation.PopModalAsync();
                    }
                    else
                    {
                        await DisplayAlert("Aviso !", "Senha inválida", "Ok");
                    }
                }
            }
            else
            {
                await Navigation.PopModalAsync();
            }

        }

        private void LListItensMesaComanda_Refreshing(object sender, System.EventArgs e)
        {
            // AtualizaDados runs synchronously, so the indicator is switched off straight after.
            LListItensMesaComanda.IsRefreshing = true;
            AtualizaDados();
            LListItensMesaComanda.IsRefreshing = false;
        }

        private async void BtnMais_Clicked(object sender, System.EventArgs e)
        {
            Classes.AdicionarItemComandaMesa adPedido = new Classes.AdicionarItemComandaMesa();

            if (!bBotaoMaisClicado)
            {
                bBotaoMaisClicado = true;
                BtnMais.IsEnabled = false;
                await Navigation.PushModalAsync(new PConsultaGrupos(iCodMesaComanda, adPedido, sCodVendedor));
                BtnMais.IsEnabled = true;
                bBotaoMaisClicado = false;
            }
        }

        private async void ContentPage_Appearing(object sender, EventArgs e)
        {
            // An error stored during construction shows an alert and closes this page.
            if (Classes.Erros.GetErro().Length > 0)
            {
                await DisplayAlert("Aviso !", "Erro ao consultar itens.", "Ok");
                await Navigation.PopModalAsync();
            }

            if (PagAnterior == "ConsultaGrupos")
            {
                LListItensMesaComanda.ItemsSource = null;
                LListItensMesaComanda.BeginRefresh();
                await System.Threading.Tasks.Task.Delay(500);
                LListItensMesaComanda.EndRefresh();
            }
        }

        protected override bool OnBackButtonPressed()
        {
            VerificaSenha();
            // Returning true suppresses the default back navigation, leaving VerificaSenha to
            // decide whether to close.
            return true;
        }
    }
}
