/*
 * Shows one product's code, name and unit price in a modal page, lets the user enter a quantity
 * and an observation, and passes a new item to the AdicionarItemComandaMesa instance given by the
 * caller. The constructor stores the product and order values in fields. The Adicionar handler
 * reads those fields back together with the parsed quantity, calls AdicionarItem, then closes the
 * modal. Each quantity edit recalculates the total label.
 */
using TelmeTro.Classes;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelmeTro
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PAdicionaProduto : ContentPage
    {
        int iCodMesaComanda, iCodGarcom, iCodEmp, iNumPedido, iCodProduto;
        decimal dVlrUnitario;
        string sNomeProd;

        AdicionarItemComandaMesa adPedido;

        public PAdicionaProduto(Produtos produtos, int pCodMesaComanda, int pCodGarcom,int pCodEmp, int pNumPedido, AdicionarItemComandaMesa adicionarItemComandaMesa)
        {
            InitializeComponent();

            if (produtos != null)
            {
                iCodProduto = produtos.Cod;
                iCodMesaComanda = pCodMesaComanda;
                iCodGarcom = pCodGarcom;
                // A zero company code or order number becomes 1, so pNumPedido 0 gives iNumPedido
                // 1.
                iCodEmp = pCodEmp == 0 ? 1 : pCodEmp;
                iNumPedido = pNumPedido == 0 ? 1 : pNumPedido;
                dVlrUnitario = produtos.Valor;
                sNomeProd = produtos.Nome;
                adPedido = adicionarItemComandaMesa;

                // Pads the code to six digits, so code 42 shows as "000042".
                lbCodProduto.Text = "Codigo : " + iCodProduto.ToString().PadLeft(6, '0');
                lbNomeProd.Text = "Descrição : " + produtos.Nome;
                lbValor.Text = "Valor Unitário R$ : " + dVlrUnitario.ToString("N2");
                EntQtd.Text = "1";
            }
        }

        private void BtnVoltar_Clicked(object sender, EventArgs e)
        {
            Navigation.PopModalAsync();
        }

        private void BtnAdicionar_Clicked(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(EntQtd.Text))
            {
                // Dots are turned into commas, so parsing relies on the current culture using a
                // comma as the decimal separator. Text that is not empty but does not parse shows
                // no alert.
                if (decimal.TryParse(EntQtd.Text.Replace('.', ','), out decimal dQtd))
                {
                    try
                    {
                        var aitem = new AdicionarItemComandaMesa()
                        {
                            NomePro = sNomeProd,
                            DataHora = DateTime.Now,
                            CodMesa = iCodMesaComanda,
                            CodProduto = iCodProduto,
                            CodGarcom = iCodGarcom,
                            Quantidade = dQtd,
                            CodEmp = iCodEmp,
                            Observacao = edtObs.Text,
                            NumPedido = iNumPedido
                        };
                        // The item goes to the instance the caller passed in, not to a new one.
                        adPedido.AdicionarItem(aitem);

                        DisplayAlert("Aviso !", "Adicionado com sucesso !", "Ok");
                        Navigation.PopModalAsync();
                    }
                    catch (Exception ex)
                    {
                        DisplayAlert("Aviso !", ex.ToString(), "Ok");
                    }
                }
            }
            else
            {
                DisplayAlert("Aviso !", "Quantidade inválida !", "Ok");
            }
        }

        private void Button_Clicked(object sender, EventArgs e)
        {
            // A button labelled "Limpar" clears the observation. Any other button appends its
            // label and a space, so pressing "A" then "B" gives "A B ".
            if(((Button)sender).Text == "Limpar")
            {
                edtObs.Text = string.Empty;
            }
            else
            {
                edtObs.Text += ((Button)sender).Text + " ";
            }
        }

        private void EntQtd_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (decimal.TryParse(EntQtd.Text.Replace('.', ','), out decimal dQTD))
            {
                // The total only updates up to 1000; above that it keeps the last value. For
                // example, a unit price of 2,50 and a quantity of 4 shows 10,00.
                if (dQTD <= 1000)
                {
                    lbValorTotal.Text = "Valor Total R$ : " + (dVlrUnitario * dQTD).ToString("N2");
                }
            }
            else
            {
                // Text that cannot be parsed, including empty text, clears the entry and resets
                // the total to zero.
                EntQtd.Text = string.Empty;
                lbValorTotal.Text = "Valor Total R$ : 0,00";
            }
        }
    }
}
