/*
 * Login page that, when it appears, checks a remote text file for a newer version, can download
 * and open that file, and then asks the configured server over a socket for the list of entries
 * shown in the user picker. Server address comes from the record returned by
 * ClassSQLite.VerificaExists; when there is none, the PConfig page is pushed instead. Logging in
 * sends a pipe-separated message and, on a reply containing "Sucesso", opens PComandasMesas with
 * the id taken from the selected entry.
 */
namespace TelmeTro
{
    using System;
    using System.Net;
    using System.IO;
    using System.Threading.Tasks;
    using static TelmeTro.Classes.TiposRequisicoes;
    using Xamarin.Essentials;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using TelmeTro.BancoDados;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PLogin : ContentPage
    {
        /// <summary>
        /// Set before the awaited login work and cleared after it, so a second tap during those
        /// awaits does nothing.
        /// </summary>
        bool bBotaoLoginClicado = false;

        public PLogin()
        {
            try
            {
                InitializeComponent();
                // Stays disabled until CarregaVendedoresAsync has added at least one entry.
                PkUsuario.IsEnabled = false;
                LbVersao.Text = "Versão : " + VersionTracking.CurrentVersion;
            }
            catch (Exception ex)
            {
                // Construction errors are only written to the console; the page is still shown.
                Console.WriteLine(ex.Message);
            }
        }

        private async Task CarregaVendedoresAsync()
        {
            ClassSQLite cSQLite = new ClassSQLite();
            ClassSQLite.Config cfg = cSQLite.VerificaExists();

            PkUsuario.Items.Clear();

            if (cfg != null)
            {
                // The blocking socket call runs on a pool thread so the UI is not held while
                // waiting; the reply is split on '|'.
                string[] sUsuarios = await Task.Run(() =>
                {
                    string sListaRequest = Requisicoes.GetListaVendedores.ToString();

                    return SendSocket.Send(sListaRequest, cfg.IpServidor, out _, 4096).Split('|');
                });

                if (sUsuarios != null)
                {
                    // A first field longer than 10 characters whose characters at positions 7 and
                    // 8 parse as an integer is read as a status code; 10 shows a failure, any
                    // other code leaves status and list untouched. Otherwise the reply is taken as
                    // the list.
                    if (sUsuarios.Length > 0)
                        if (sUsuarios[0].Length > 10 && int.TryParse(sUsuarios[0].Substring(7, 2), out int result))
                        {
                            if (result == 10)
                            {
                                LbStatus.Text = "Falha na comunicação";
                                LbStatus.TextColor = Color.Red;
                            }

                        }
                        else
                        {
                            LbStatus.Text = "Comunicação feita com Sucesso !";
                            LbStatus.TextColor = Color.ForestGreen;

                            PkUsuario.Items.Clear();
                            // The last split element is skipped, e.g. "1-A|2-B|" splits into three
                            // parts and only "1-A" and "2-B" are added.
                            for (int i = 0; i < sUsuarios.Length - 1; i++)
                            {
                                PkUsuario.Items.Add(sUsuarios[i]);
                            }
                            PkUsuario.IsEnabled = true;
                            EntSenha.IsEnabled = true;
                        }
                    else
                    {
                        LbStatus.Text = "Falha na comunicação";
                        LbStatus.TextColor = Color.Red;
                    }
                }
            }
            else
                await Navigation.PushModalAsync(new PConfig());

            // Final state wins over earlier settings: with no config, or on failure, the picker
            // ends disabled.
            PkUsuario.IsEnabled = PkUsuario.Items.Count > 0;
        }

        private async void BtnConfig_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushModalAsync(new PConfig());
        }

        private async void BtnLogin_Clicked(object sender, EventArgs e)
        {
            ClassSQLite cSQLite = new ClassSQLite();
            ClassSQLite.Config cfg = cSQLite.VerificaExists();

            if (!this.bBotaoLoginClicado)
            {
                this.bBotaoLoginClicado = true;
                BtnLogin.IsEnabled = false;

                if (cfg != null)
                {
                    if (PkUsuario.SelectedIndex == -1)
                    {
                        await DisplayAlert("Aviso !", "Preencha o Usuario", "Ok");
                    }
                    else
                    {
                        // The id is the text before the first '-', e.g. "12-Name" gives "12".
                        string idusuario = PkUsuario.Items[PkUsuario.SelectedIndex].Split('-')[0];
                        // Unlike the list load, this send runs on the UI thread; a null password
                        // concatenates as empty text.
                        string[] sRetorno = SendSocket.Send("Login|" + PkUsuario.Items[PkUsuario.SelectedIndex] + "|" + EntSenha.Text + "|" + idusuario + "|1", cfg.IpServidor, out _, 4096).Split('|');

                        // Only the first field of the reply decides success; on failure that field
                        // is shown as the message.
                        if (sRetorno[0].Contains("Sucesso"))
                        {
                            await Navigation.PushModalAsync(new PComandasMesas(idusuario));
                        }
                        else
                        {
                            await DisplayAlert("Aviso !", sRetorno[0], "Ok");
                        }
                    }
                }
                // Reached on every path that finishes without an exception, including a missing
                // config, so the button is usable again.
                BtnLogin.IsEnabled = true;
                this.bBotaoLoginClicado = false;
            }
        }

        private async void ContentPage_Appearing(object sender, EventArgs e)
        {
            try
            {
                // Network errors from the update check are ignored so the list still loads; other
                // exceptions end the handler.
                await VerificaUpdate();
            }
            catch (WebException)
            {
            }
            await Task.Delay(1000);
            Device.BeginInvokeOnMainThread(async () =>
            {
                await CarregaVendedoresAsync();
                actCargaVendedor.IsRunning = false;
                actCargaVendedor.IsEnabled = false;
                actCargaVendedor.IsVisible = false;
            });
        }

        private async Task VerificaUpdate()
        {
            string vVersaoCorrente = VersionTracking.CurrentVersion;

            if (Connected())
            {
                string sUrldownload = await GetUrlUpdate("https://updates.example/teste/update.txt");

                // The reply must be exactly 23 characters; characters 16 to 18 are parsed as the
                // available version and compared numerically, e.g. current 1.4 against 1.5 offers
                // the update. The same reply is then used as the file name.
                if (sUrldownload.Length == 23 && double.TryParse(vVersaoCorrente, out double fVersaoCorrente) &&
                    double.TryParse(sUrldownload.Substring(16, 3), out double fVersaoInternet) &&
                    fVersaoCorrente < fVersaoInternet && !String.IsNullOrWhiteSpace(sUrldownload))
                {
                    if (await DisplayActionSheet("Atualização disponível, deseja atualizar agora ?", "Cancelar", null, "Sim", "Não") == "Sim")
                    {
                        pBar.IsVisible = true;
                        pBar.IsEnabled = true;
                        // The download must finish before InstallUpdate opens the file from the
                        // cache.
                        await DownloadUpdate("https://updates.example/teste/" + sUrldownload);
                        await InstallUpdate(sUrldownload);
                        pBar.IsVisible = false;
                        pBar.IsEnabled = false;
                    }

                }
            }
        }

        private bool Connected()
        {
            return Connectivity.NetworkAccess == NetworkAccess.Internet;
        }

        private async Task<string> GetUrlUpdate(String pUrlDownload = "https://updates.example/teste/update.txt")
        {
            using (WebClient wClient = new WebClient())
            {
                return await wClient.DownloadStringTaskAsync(pUrlDownload);
            }
        }

        private async Task DownloadUpdate(String pLinkDownload)
        {
            using (var webClient = new WebClient())
            {
                // Percentages 0 to 100 are scaled for the progress bar, e.g. 45 becomes 0.45.
                webClient.DownloadProgressChanged += (s, e) => pBar.Progress = e.ProgressPercentage / 100.00;

                // The cache name is the last segment of the link, which is what InstallUpdate
                // rebuilds from the bare file name.
                string sNomeArquivoCache = Path.Combine(Xamarin.Essentials.FileSystem.CacheDirectory, Path.GetFileName(pLinkDownload));

                await webClient.DownloadFileTaskAsync(new Uri(pLinkDownload), sNomeArquivoCache);
            }
        }

        private async Task InstallUpdate(String pNomeArq)
        {
            string sNomeArquivoCache = Path.Combine(Xamarin.Essentials.FileSystem.CacheDirectory, pNomeArq);

            // Hands the downloaded file to the platform to open.
            await Xamarin.Essentials.Launcher.OpenAsync(new OpenFileRequest()
            {
                File = new ReadOnlyFile(sNomeArquivoCache)
            });
        }

        private void PkUsuario_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Selecting an entry enables the password field and moves focus there.
            EntSenha.IsEnabled = true;
            EntSenha.Focus();
        }

        private void RefreshDados_Clicked(object sender, EventArgs e)
        {
            // Shows the activity indicator, then reloads the list on the main thread and hides it
            // once loading ends.
            actCargaVendedor.IsRunning = true;
            actCargaVendedor.IsEnabled = true;
            actCargaVendedor.IsVisible = true;
            Device.BeginInvokeOnMainThread(async () =>
            {
                await CarregaVendedoresAsync();
                actCargaVendedor.IsRunning = false;
                actCargaVendedor.IsEnabled = false;
                actCargaVendedor.IsVisible = false;
            });
        }
    }
}
