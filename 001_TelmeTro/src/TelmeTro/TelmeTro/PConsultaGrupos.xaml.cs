/*
 * Displays the product groups from the shared GruposProdutos.SListaDeGrupos list and opens a modal
 * PProdutos page for the chosen group, passing along the table or tab code, the order accumulator
 * and the seller code. The back button, the hardware back button and the finish button all go
 * through VerificaConferencia. If the order holds items, it asks whether to review or send them.
 * If it holds none, it closes the page. The order object is shared with the product and review
 * pages, so items added there decide whether the finish button shows when this page reappears.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TelmeTro.Classes;

namespace TelmeTro
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PConsultaGrupos : ContentPage
    {
        string sCodVendedor = "";
        private int iCodMesaComanda;
        /// <summary>
        /// Guards against re-entrant selection while the modal push is being awaited, so repeated
        /// taps do not stack several product pages.
        /// </summary>
        private bool bItemSelecionado;
        /// <summary>
        /// Order accumulator handed in by the caller and passed on to PProdutos and
        /// PConferenciaPedido; its Lista count drives both the closing prompt and the finish
        /// button.
        /// </summary>
        private AdicionarItemComandaMesa adPedido;
        private PConferenciaPedido pConferenciaPedido;

        public PConsultaGrupos(int pCodMesaComanda, AdicionarItemComandaMesa adicionarItemComandaMesa, string pCodVendedor)
        {
            InitializeComponent();

            adPedido = adicionarItemComandaMesa;
            iCodMesaComanda = pCodMesaComanda;
            sCodVendedor = pCodVendedor;

            ListGrupos.ItemsSource = GruposProdutos.SListaDeGrupos;
        }

        private void ListGrupos_Refreshing(object sender, EventArgs e)
        {
            // Refresh only reassigns the same static list, so it shows whatever that list holds
            // now, without fetching anything.
            ListGrupos.IsRefreshing = true;

            //Minhas configurações da lista.
            ListGrupos.ItemsSource = GruposProdutos.SListaDeGrupos;

            ListGrupos.IsRefreshing = false;
        }

        private async void ListGrupos_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if(!bItemSelecionado)
            {
                bItemSelecionado = true;

                var Selecionado = e.SelectedItem as GruposProdutos;

                if ((Selecionado != null) && (!string.IsNullOrEmpty(Selecionado.CodLab)))
                {
                    ListGrupos.SelectedItem = false;

                    await Navigation.PushModalAsync(new PProdutos(Selecionado.CodLab, iCodMesaComanda, adPedido, sCodVendedor));
                }

                // Cleared once the push await completes, re-enabling selection even when the
                // selected item was null or had no CodLab.
                bItemSelecionado = false;
            }
        }

        private void BtnVoltar_Clicked(object sender, EventArgs e)
        {
            VerificaConferencia();
        }

        private async void VerificaConferencia()
        {
            //SE TIVER ITENS NA LISTA PERGUNTO SE VAI CONFERIR
            if (adPedido.Lista.Count > 0)
            {
                string sResp = await DisplayActionSheet("Deseja fazer a conferência antes do envio ? ", "Cancelar", null, new string[] { "Conferir", "Enviar Pedido" });

                // Set before checking the answer, so it is recorded even when the user cancels.
                PItensMesaComanda.PagAnterior = "ConsultaGrupos";
                if (sResp == "Conferir")
                {
                    pConferenciaPedido = new PConferenciaPedido(iCodMesaComanda, adPedido);
                    await Navigation.PushModalAsync(pConferenciaPedido);
                }
                else if (sResp == "Enviar Pedido")
                {
                    actAtv.IsVisible = true;
                    actAtv.IsRunning = true;

                    string sCodRetirada = "";
                    if (MesasComandas.MesaOuComanda() == "Comanda")
                    {
                        // If the prompt is cancelled or left blank, sCodRetirada stays empty, the
                        // error alert is shown and the page stays open.
                        string sMesaNome = await DisplayPromptAsync("Mesa para entrega do pedido.", "Mesa : ", "Ok", "Cancelar");

                        if (!string.IsNullOrEmpty(sMesaNome))
                        {
                            sCodRetirada = adPedido.EnviaPedido(sMesaNome);
                        }
                    }
                    else
                    {
                        sCodRetirada = adPedido.EnviaPedido("");
                    }

                    if (!string.IsNullOrEmpty(sCodRetirada))
                    {
                        // PadLeft widens short codes to four digits, e.g. "7" becomes "0007";
                        // codes of four or more characters are unchanged.
                        await DisplayAlert("Sucesso !", "Codigo para retirada : " + sCodRetirada.PadLeft(4, '0') + "\n\nPedido enviado com sucesso !", "Ok");
                    }
                    else
                    {
                        await DisplayAlert("Erro !", "Algo errado no envio do pedido.", "Ok");
                    }

                    actAtv.IsVisible = false;
                    actAtv.IsRunning = false;

                    // The page closes only after a successful send; on failure it stays open with
                    // the order intact.
                    if (!string.IsNullOrEmpty(sCodRetirada))
                    {
                        await Navigation.PopModalAsync();
                    }
                }
                else
                {
                    // Reached when the sheet is dismissed or "Cancelar" is chosen, since neither
                    // matches the two options.
                    await DisplayAlert("Aviso !", "Selecione uma resposta sim ou não.", "Ok");
                }
            }
            else
            {
                //SE NÃO TIVER ITENS NO PEDIDO FECHO A PAGINA
                await Navigation.PopModalAsync();
            }
        }

        /// <summary>
        /// Returning true blocks the default back navigation; any closing is left to
        /// VerificaConferencia, which runs without being awaited.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            VerificaConferencia();

            return true;
        }

        private void BtnFinaliza_Clicked(object sender, EventArgs e)
        {
            VerificaConferencia();
        }

        private void ContentPage_Appearing(object sender, EventArgs e)
        {
            // Rechecked on every appearance, so the button shows up after returning from a product
            // page that added items.
            BtnFinaliza.IsVisible = adPedido.Lista.Count > 0;
        }
    }
}
