// Stand-in for the phone (the Android head and its platform): one UI thread under pt-BR, `new App()`,
// the top page shown as text, a person's taps and typing taken as typed commands, dialogs answered.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using TelmeTro;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Celular
{
    public class Celular
    {
        readonly ContextoUI ui;
        App app;
        string sAviso = "";

        public Celular()
        {
            var ptBR = new CultureInfo("pt-BR");
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = ptBR;
            // With the Create option the local application data folder is made if it is missing,
            // while on the phone the app's own folder already exists.
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
            ui = new ContextoUI(ptBR);
            ui.Send(_ =>
            {
                Platform.Init(typeof(App).Assembly);
                app = new App();
                app.MainPage.SendAppearing();
            }, null);
            ui.AguardaOcioso(() => app.Dialogos.Count);
        }

        public string Tela
        {
            get
            {
                string sTela = null;
                ui.Send(_ => sTela = Desenha(), null);
                return sTela;
            }
        }

        // Runs one command of a person, waits until the app is idle and gives the screen.
        public string Executa(string sLinha)
        {
            ui.Send(_ => Comando(sLinha), null);
            ui.AguardaOcioso(() => app.Dialogos.Count);
            return Tela;
        }

        private Page Topo
        {
            get { return app.MainPage.Navigation.ModalStack.LastOrDefault() ?? app.MainPage; }
        }

        private void Comando(string sLinha)
        {
            if (app.Dialogos.Count > 0)
            {
                sAviso = app.Dialogos[0].Responde(sLinha) ? "" : "?? responda com um dos botões do diálogo\n";
                return;
            }

            string[] p = sLinha.Split(new[] { ' ' }, 3);
            string sNome = p.Length > 1 ? p[1] : "";
            IEnumerable<Element> candidatos = Visiveis(Topo);
            if (p[0] == "tap" && p.Length > 2 && int.TryParse(p[2], out int iLinha))
            {
                candidatos = candidatos.OfType<ListView>().Where(l => !l.InputTransparent && l.Itens.Count >= iLinha)
                    .SelectMany(l => Visiveis(l.Linhas.ElementAt(iLinha - 1)));
            }
            else if (p[0] == "tap" && p.Length > 2)
            {
                sNome = p[1] + " " + p[2];
            }

            Element elemento = candidatos.FirstOrDefault(e => e.StyleId == sNome || (e as Button)?.Text == sNome);
            sAviso = "";
            if (p[0] == "back")
            {
                if (!Topo.SendBackButtonPressed())
                {
                    Topo.Navigation.PopModalAsync();
                }
            }
            else if (p[0] == "network")
            {
                Connectivity.NetworkAccess = sNome == "internet" ? NetworkAccess.Internet : NetworkAccess.Local;
            }
            else if (elemento == null || !((VisualElement)elemento).IsEnabled || ((VisualElement)elemento).InputTransparent)
            {
                sAviso = $"?? '{sNome}' não está na tela, ou não responde\n";
            }
            else if (p[0] == "tap")
            {
                Toca(elemento);
            }
            else
            {
                ExecutaNoElemento(p[0], elemento, p.Length > 2 ? p[2] : "");
            }
        }

        private void ExecutaNoElemento(string sVerbo, Element elemento, string sValor)
        {
            switch (sVerbo)
            {
                // The whole text is set at once and TextChanged fires once, while typing on the
                // phone changes the text, and raises the event, at each keystroke.
                case "type": ((InputView)elemento).Text = sValor; break;
                case "search": ((SearchBar)elemento).OnSearchButtonPressed(); break;
                case "pick": ((Picker)elemento).SelectedIndex = int.Parse(sValor) - 1; break;
                case "check": ((CheckBox)elemento).IsChecked = !((CheckBox)elemento).IsChecked; break;
                case "select": ((ListView)elemento).SelectedItem = ((ListView)elemento).Itens[int.Parse(sValor) - 1]; break;
                case "pull": if (((ListView)elemento).IsPullToRefreshEnabled) ((ListView)elemento).BeginRefresh(); break;
                default: sAviso = $"?? comando desconhecido: {sVerbo}\n"; break;
            }
        }

        private void Toca(Element elemento)
        {
            if (elemento is Button botao)
            {
                botao.SendClicked();
            }
            else if (elemento is ImageButton botaoImagem)
            {
                botaoImagem.SendClicked();
            }
            else
            {
                ((View)elemento)?.GestureRecognizers.ForEach(g => g.SendTapped((View)elemento));
            }
        }

        private static IEnumerable<Element> Visiveis(Element elemento)
        {
            if (elemento is VisualElement v && !v.IsVisible)
            {
                return Enumerable.Empty<Element>();
            }

            return new[] { elemento }.Concat(elemento.LogicalChildren.SelectMany(Visiveis));
        }

        private string Desenha()
        {
            var sb = new StringBuilder($"== {Topo.GetType().Name}\n");
            foreach (Element e in Visiveis(Topo))
            {
                string sTexto = Texto(e);
                if (sTexto != null)
                {
                    string sEstado = ((VisualElement)e).IsEnabled ? "" : " (desabilitado)";
                    sb.Append($"{e.GetType().Name}{(e.StyleId != null ? " " + e.StyleId : "")}: {sTexto}{sEstado}\n");
                }
                if (e is Picker picker)
                {
                    for (int i = 0; i < picker.Items.Count; i++)
                    {
                        sb.Append($"  {(i == picker.SelectedIndex ? "*" : " ")}{i + 1}) {picker.Items[i]}\n");
                    }
                }
                if (e is ListView lista)
                {
                    int iLinha = 0;
                    foreach (Element linha in lista.Linhas)
                    {
                        sb.Append($"  {++iLinha}) {string.Join(" | ", Visiveis(linha).Select(Texto).Where(t => t != null))}\n");
                    }
                }
            }

            foreach (Dialogo d in app.Dialogos)
            {
                string sBotoes = string.Join(" ", d.Botoes.Concat(new[] { d.Cancelar }).Select(b => $"[{b}]"));
                sb.Append($">> {d.Titulo} {d.Mensagem} {(d.Prompt ? "(digite o texto) " : "")}{sBotoes}\n");
            }

            sb.Append(sAviso + ui.Erros);
            ui.Erros = "";
            return sb.ToString();
        }

        private static string Texto(Element e)
        {
            switch (e)
            {
                case Label label: return label.Text ?? "";
                case Button botao: return $"[{botao.Text}]";
                case Entry entrada when entrada.IsPassword: return $"\"{new string('*', (entrada.Text ?? "").Length)}\" ({entrada.Placeholder})";
                case InputView entrada: return $"\"{entrada.Text}\" ({entrada.Placeholder})";
                case CheckBox caixa: return caixa.IsChecked ? "[x]" : "[ ]";
                case Picker picker: return picker.Title;
                case ActivityIndicator atividade: return atividade.IsRunning ? "aguarde..." : null;
                case ProgressBar progresso: return progresso.Progress.ToString("P0");
                case Image imagem when imagem.Source is StreamImageSource fluxo: return $"imagem de {fluxo.Stream().Length} bytes";
                case Image imagem: return (imagem.Source as FileImageSource)?.File ?? "";
                case ListView _: return "";
                default: return null;
            }
        }
    }
}
