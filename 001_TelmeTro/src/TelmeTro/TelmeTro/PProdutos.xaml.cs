/*
 * A page lists the products of one group, filters them by name, opens an add-item page for a
 * chosen product and shows a product's image in an overlay. The constructor loads the list and
 * stores the group, iCodMesaComanda, the seller code and the AdicionarItemComandaMesa object in
 * fields that the handlers below reuse. The search button, the pull-to-refresh and the Ok button
 * all call Pesquisa. Tapping the overlay undoes what BtnVerImg_Clicked turned on, so the list
 * takes input again.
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
    public partial class PProdutos : ContentPage
    {
        /// <summary>
        /// While true, ItemSelected events are ignored, so a second selection cannot open a second
        /// page.
        /// </summary>
        bool bItemSelecionado = false;
        public PProdutos(string pGrupo,int pCodMesaComanda,AdicionarItemComandaMesa adicionarItemComandaMesa,string pCodVendedor)
        {
            InitializeComponent();

            // With a null or empty group, no list is loaded and the fields keep their defaults,
            // but the search handler is still attached.
            if (!string.IsNullOrEmpty(pGrupo))
            {
                adPedido = adicionarItemComandaMesa;
                Produtos produtos = new Produtos();
                ListProdutosNovo = produtos.GetListaProdutos(pGrupo); 
                sGrupo = pGrupo;
                ListProdutos.ItemsSource = ListProdutosNovo;
                sCodVendedor = pCodVendedor;
                iCodMesaComanda = pCodMesaComanda;
            }

            SearchOk.SearchButtonPressed += SearchOk_SearchButtonPressed; 

        }

        int iCodMesaComanda = 0;

        private void SearchOk_SearchButtonPressed(object sender, EventArgs e)
        {

            ListProdutos.IsRefreshing = true; 
            Pesquisa();
            ListProdutos.IsRefreshing = false; 

        }

        private void ListProdutos_Refreshing(object sender, EventArgs e)
        {

            ListProdutos.IsRefreshing = true; 
            Pesquisa();
            ListProdutos.IsRefreshing = false; 

        }

        List<Produtos> ListProdutosNovo = new List<Produtos>(); 

        private async void ListProdutos_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (!bItemSelecionado)
            { 

                Produtos produtos = e.SelectedItem as Produtos;


                if (produtos != null)
                {
                    bItemSelecionado = true;
                    // Changing the selection raises ItemSelected again. The flag set just above
                    // makes that nested call skip the push.
                    ListProdutos.SelectedItem = false; 
                    // Convert.ToInt32 throws a FormatException if sCodVendedor is not numeric, for
                    // example "" when the constructor got no group.
                    await Navigation.PushModalAsync(new PAdicionaProduto(produtos, iCodMesaComanda, Convert.ToInt32(sCodVendedor), 1, 0, adPedido));
                }

                bItemSelecionado = false; 

            }


        }

        AdicionarItemComandaMesa adPedido;
        string sCodVendedor = ""; 
        string sGrupo; 

        private void BtnVoltar_Clicked(object sender, EventArgs e)
        {
            
            Navigation.PopModalAsync();

        }

        private void BtnOkBusca_Clicked(object sender, EventArgs e)
        {

            Pesquisa();


        }

        private void Pesquisa()
        {

            Produtos produtos = new Produtos();
            // With empty text, the group is read again through Produtos. Otherwise the list loaded
            // in the constructor is filtered with a case-insensitive substring match, so "COCA"
            // matches "Coca Cola 2L".
            ListProdutos.ItemsSource = string.IsNullOrEmpty(SearchOk.Text) ? produtos.GetListaProdutos(sGrupo) : ListProdutosNovo.Where(x => x.Nome.ToLower().Contains(SearchOk.Text.ToLower()));

        }

        private async void BtnVerImg_Clicked(object sender, EventArgs e)
        {

            // The button's BindingContext is the item of the row it belongs to.
            Produtos produtos = (sender as ImageButton).BindingContext as Produtos;

            if (produtos != null)
            {

                actAguarda.IsVisible = true;
                actAguarda.IsRunning = true;
                actAguarda.IsEnabled = true;


                string sCodProd = produtos.Cod.ToString();
                ImgProd.BackgroundColor = Color.FromHex("#F2FFFF"); 

                StreamImageSource streamImageSource = produtos.GetImagemProd(sCodProd);
                
                if (null != streamImageSource && null != streamImageSource.Stream)
                {

                    ImgProd.Source = streamImageSource;

                    await Task.Delay(500);

                    frmImg.IsVisible = true;
                    ImgProd.IsVisible = true;
                    absLay.IsVisible = true;
                    lblMensagem.IsVisible = true;
                    ImgProd.InputTransparent = false; 
                    // While the overlay is shown, the list ignores touches, so taps reach the
                    // overlay.
                    ListProdutos.InputTransparent = true; 


                }
                else
                {

                    await DisplayAlert("Aviso !", "Nenhuma imagem encontrada no cadastro !", "Ok");

                }

                // The spinner is hidden whether or not an image was found.
                actAguarda.IsVisible = false;
                actAguarda.IsRunning = false;
                actAguarda.IsEnabled = false;
            }


        }

        /// <summary>
        /// Closes the image overlay and gives input back to the list.
        /// </summary>
        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            ImgProd.IsVisible = false;
            ImgProd.InputTransparent = true; 
            frmImg.IsVisible = false;
            absLay.IsVisible = false;
            lblMensagem.IsVisible = false;
            ListProdutos.InputTransparent = false; 

         }

        
    }
}
