/*
 * Start screen for single-table mode: the settings button opens configuration modally, while
 * starting service reads the table number saved in SQLite, stores it as the shared current code,
 * and opens that table's item page.
 */
using System;
using TelmeTro.BancoDados;
using TelmeTro.Classes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelmeTro
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PPageInicialMesaUnica : ContentPage
    {
        public PPageInicialMesaUnica()
        {
            InitializeComponent();
        }

        private void BtnConfig_Clicked(object sender, EventArgs e)
        {
            Navigation.PushModalAsync(new PConfig());
        }

        private async void BtnIniciarAtend_Clicked(object sender, EventArgs e)
        {

            ClassSQLite sQLite = new ClassSQLite();
            var iNumeroMesa = sQLite.VerificaExists().NumeroMesa;

            // Set in the static CodMesaComanda before the push, so the value is already in place
            // when the item page is created.
            ItensMesaComanda.CodMesaComanda = iNumeroMesa.ToString();

            await Navigation.PushModalAsync(new PItensMesaComanda(iNumeroMesa,"01"));
        }
    }
}
