/*
 * Shows a pending order's items for review, lets the user delete items, and sends the order. The
 * constructor shows a copy of the items in adItem.Lista. Deleting an item and pulling to refresh
 * both rebind the list to adItem.Lista itself. Because adItem is the object the caller passed in,
 * removals change the caller's list. Confirming sends through adItem.EnviaPedido, shows the
 * returned code, then closes the modal page.
 */
using TelmeTro.Classes;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelmeTro
{	
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PConferenciaPedido : ContentPage
	{
        private int iCodMesa;
        private AdicionarItemComandaMesa adItem;

		public PConferenciaPedido (int pCodMesaComanda, AdicionarItemComandaMesa adPedido)
		{
            iCodMesa = pCodMesaComanda;
            adItem = adPedido;

            // The first view shows new objects copied field by field, in the same order as
            // adItem.Lista. That order keeps a selected index valid against the shared list.
            List<AdicionarItemComandaMesa> consLista = new List<AdicionarItemComandaMesa>();

            foreach(AdicionarItemComandaMesa item in adItem.Lista)
            {
                consLista.Add(new AdicionarItemComandaMesa() {
                    NomePro = item.NomePro,
                    Quantidade = item.Quantidade,
                    CodProduto = item.CodProduto,
                    CodMesa = item.CodMesa,
                    DataHora = item.DataHora,
                    NumPedido = item.NumPedido,
                    CodEmp = item.CodEmp,
                    CodGarcom = item.CodGarcom,
                    Observacao = item.Observacao
                });
            }

            InitializeComponent();

            ListaConferencia.ItemsSource = consLista;
        }

        void BtnVoltar_Clicked(System.Object sender, System.EventArgs e)
        {
            Navigation.PopModalAsync();
        }

        void ListaConferencia_Refreshing(System.Object sender, System.EventArgs e)
        {
            ListaConferencia.IsRefreshing = true;

            // Switches the list view from the copy to the shared list.
            ListaConferencia.ItemsSource = adItem.Lista;

            ListaConferencia.IsRefreshing = false;
        }

        async void ListaConferencia_ItemSelected(System.Object sender, Xamarin.Forms.SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null)
            {
                return;
            }

            if (adItem.Lista.Count  > 0)
            {
                var retorno = await DisplayActionSheet("Deseja excluir esse item ?", "Cancelar", null, "Sim", "Não");

                if (retorno == "Sim")
                {
                    // SelectedItemIndex is the row's position in the list being shown, and that
                    // position matches adItem.Lista.
                    adItem.Lista.RemoveAt(e.SelectedItemIndex);

                    // Reassigning the same list reference would not redraw the rows, so
                    // ItemsSource is cleared first to force a rebuild without the removed row.
                    ListaConferencia.ItemsSource = null;

                    ListaConferencia.BeginRefresh();

                    ListaConferencia.ItemsSource = adItem.Lista;

                    ListaConferencia.EndRefresh();
                }
            }
            else
                await DisplayAlert("Aviso !", "Algo errado ao executar função.", "Ok");
        }

        async void BtnConfirmarPedido_Clicked(System.Object sender, System.EventArgs e)
        {
            if (adItem.Lista.Count > 0)
            {
                // When iCodMesa is zero or negative, nothing happens and no message is shown.
                if (iCodMesa > 0)
                {
                    var retorno = await DisplayActionSheet("Pergunta ?", "Cancelar", null, "Enviar pedido", "Não enviar");

                    if (retorno == "Enviar pedido")
                    {
                        string sCodRetirada = "";

                        if (MesasComandas.MesaOuComanda() == "Comanda")
                        {
                            // If the user cancels or enters nothing, sCodRetirada stays empty, and
                            // the error alert below is shown.
                            string strResult = await DisplayPromptAsync("Mesa para entrega do pedido.", "Mesa : ", "Ok", "Cancelar");

                            if (!string.IsNullOrEmpty(strResult))
                            {
                                sCodRetirada = adItem.EnviaPedido(strResult);
                            }
                        }
                        else
                        {
                            sCodRetirada = adItem.EnviaPedido("");
                        }

                        if (!string.IsNullOrEmpty(sCodRetirada))
                        {
                            // The code is padded to four digits with leading zeros, so a returned
                            // "7" is shown as "0007".
                            await DisplayAlert("Sucesso !", "Codigo para retirada : " + sCodRetirada.PadLeft(4, '0') + "\n\nPedido enviado com sucesso !", "Ok");
                        }
                        else
                            await DisplayAlert("Erro !", "Algo errado no envio do pedido.", "Ok");

                        // The page closes after both success and failure.
                        await Navigation.PopModalAsync();
                    }
                }
            }
            else
                await DisplayAlert("Aviso !", "Nenhum item adicionado.", "Ok");
        }
    }
}
