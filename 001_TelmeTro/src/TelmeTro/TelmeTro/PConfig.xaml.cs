/*
 * Shows a settings page that opens behind a time-derived password and saves the server address,
 * port and single-table options through ClassSQLite. The constructor reads any stored config and
 * starts the password prompt without awaiting it. A wrong password closes the page, and a correct
 * one fills the fields. Saving checks the fields, stores them, then opens either the single-table
 * start page or the login page.
 */
using TelmeTro.BancoDados;
using System;
using static TelmeTro.BancoDados.ClassSQLite;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelmeTro
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PConfig : ContentPage
    {
        readonly ClassSQLite sQLite = new ClassSQLite();
        public PConfig()
        {
            InitializeComponent();
            EntNumeroMesa.Keyboard = Keyboard.Numeric;
            var config = sQLite.VerificaExists();
            ConfigSenha(config);
        }
        private async void ConfigSenha(Config config)
        {
            string senha = await DisplayPromptAsync("Senha Configuração", "Digite a senha", "Ok", "Cancelar");

            // The expected password is the current day, month, two-digit year and 24-hour hour,
            // two digits each, followed by "c", so it changes every hour; a cancelled prompt never
            // matches.
            if (senha == DateTime.Now.ToString("ddMMyyHH") + "c")
            {
                if (config!=null)
                {
                    EntIp.Text = config.IpServidor;
                    EntPorta.Text = config.PortaServidor;
                    EntNumeroMesa.Text = config.NumeroMesa.ToString();
                    // The table number can be edited only in single-table mode, the same rule the
                    // checkbox handler applies.
                    EntNumeroMesa.IsEnabled = config.MesaUnica;
                    ChkMesaUnica.IsChecked = config.MesaUnica;
                }
            }
            else
            {
                await DisplayAlert("Aviso !", "Senha Inválida !", "Ok");
                await Navigation.PopModalAsync();
            }

        }

        private async void BtnSalvar_Clicked(object sender, EventArgs e)
        {
            string ip = EntIp.Text;
            string porta = EntPorta.Text;
            bool mesaUnica = ChkMesaUnica.IsChecked;
            string mesa = EntNumeroMesa.Text;

            if (string.IsNullOrEmpty(ip) || string.IsNullOrEmpty(porta))
            {
                await DisplayAlert("Aviso !", "Ip ou Porta, inválidos.", "Ok");
                return;
            }
            if (mesaUnica && string.IsNullOrEmpty(mesa))
            {
                await DisplayAlert("Aviso !", "Ao selecionar opção Mesa Única é obrigatório preenchimento do número da mesa.", "Ok");
                return;
            }

            // An empty or non-numeric table number leaves numeroMesa at 0, and that 0 is saved
            // when single-table mode is off.
            int.TryParse(mesa, out int numeroMesa);
            sQLite.InsereDadosConfig(ip, porta, mesaUnica, numeroMesa);

            if (mesaUnica)
            {
                await Navigation.PushModalAsync(new PPageInicialMesaUnica());
            }
            else
            {
                await Navigation.PushModalAsync(new PLogin());
            }
        }

        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        private void ChkMesaUnica_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            EntNumeroMesa.IsEnabled = e.Value;
        }
    }
}
