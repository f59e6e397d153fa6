/*
 * Lists the entries of the shared MesasComandas.SListaDeMesas, filters them by a numeric search,
 * and opens a modal items page for the chosen entry. When the page appears it loads the list,
 * retrying up to five times after a recorded error. The search button and the OK button both run
 * Pesquisa. Selection stores the entry's Descricao in ItensMesaComanda.CodMesaComanda, then either
 * warns about status "2" or "5" or opens PItensMesaComanda with the seller code given to the
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelmeTro.Classes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelmeTro
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PComandasMesas : ContentPage
    {
        /// <summary>
        /// Blocks re-entry into List_ItemSelected while an alert or navigation is awaited; it is
        /// cleared on every path out.
        /// </summary>
        bool bItemSelecionado = false;
        string sCodVendedor = "";
        public PComandasMesas(string pCodVendedor)
        {
            InitializeComponent();
            SearchOk.Keyboard = Keyboard.Numeric;
            SearchOk.SearchButtonPressed += SearchOk_SearchButtonPressed;
            sCodVendedor = pCodVendedor;
        }

        private void SearchOk_SearchButtonPressed(object sender, System.EventArgs e)
        {
            Pesquisa();
        }

        private void Pesquisa()
        {
            // Empty text shows the whole list. Otherwise the input is left-padded with zeros to
            // six characters, so "12" matches descriptions starting with "000012"; longer input is
            // used unchanged.
            lList.ItemsSource = (string.IsNullOrEmpty(SearchOk.Text) ?
              MesasComandas.SListaDeMesas
              : from x in MesasComandas.SListaDeMesas
                where x.Descricao.StartsWith(SearchOk.Text.PadLeft(6,'0'))
                select x);
        }

        private async void List_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (!bItemSelecionado)
            {
                bItemSelecionado = true;

                MesasComandas vItemSelecionado = e.SelectedItem as MesasComandas;

                if (vItemSelecionado != null)
                {
                    // verifica status da mesa
                    ItensMesaComanda.CodMesaComanda = vItemSelecionado.Descricao;
                    if (vItemSelecionado.Status == "2" || vItemSelecionado.Status == "5")
                    {
                        await DisplayAlert("Aviso !", "Mesa / Comanda com Status erro porfavor verifique.", "Ok");
                        bItemSelecionado = false;
                        // Clearing the selection raises ItemSelected again, but the flag is still
                        // set and the item is not a MesasComandas, so that call does nothing.
                        lList.SelectedItem = false;
                        return;
                    }
                    else
                    {
                        lList.SelectedItem = false;
                        await Task.Delay(500);
                        // Convert.ToInt32 throws if Descricao is not numeric.
                        await Navigation.PushModalAsync(new PItensMesaComanda(Convert.ToInt32(vItemSelecionado.Descricao), sCodVendedor));
                    }
                }

                bItemSelecionado = false;
            }
        }

        private void List_Refreshing(object sender, System.EventArgs e)
        {
            lList.IsRefreshing = true;
            // Refreshing drops any active search filter by restoring the full list.
            lList.ItemsSource = MesasComandas.SListaDeMesas;
            lList.IsRefreshing = false;
        }

        private void BtnOkBusca_Clicked(object sender, System.EventArgs e)
        {
            Pesquisa();
        }

        private async void ContentPage_Appearing(object sender, System.EventArgs e)
        {
            List<MesasComandas> vListaDeMesasComandas = await Task.Run(() => MesasComandas.SListaDeMesas);

            if (vListaDeMesasComandas == null)
            {
                Erros.SetErro("Erro ao consultar Mesas / Comandas");
            }

            // The retry runs when any error is recorded, including one set elsewhere. It stops at
            // the first non-null result; if all five reads return null, the list gets null.
            if(Erros.GetErro().Length > 0)
            {
                // Tenta 5 vezes caso ocorra erro na inicialização
                for (int i = 0; i < 5; i++)
                {
                    vListaDeMesasComandas = await Task.Run(() => MesasComandas.SListaDeMesas);
                    if (vListaDeMesasComandas != null)
                    {
                        break;
                    }
                }
            }

            await Task.Delay(400);
            lList.ItemsSource = vListaDeMesasComandas;
        }
    }
}
