// Stand-in for Xamarin.Forms' pages, application, modal navigation, dialogs and Device (not served
// by any registry here): only what the app's files use. The host (the phone stand-in) shows the
// pages and answers the dialogs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public class Page : VisualElement
    {
        public string Title { get; set; }
        public event EventHandler Appearing;

        public INavigation Navigation
        {
            get { return Application.Current.Navegacao; }
        }

        public void SendAppearing()
        {
            Appearing?.Invoke(this, EventArgs.Empty);
        }

        public bool SendBackButtonPressed()
        {
            return OnBackButtonPressed();
        }

        protected virtual bool OnBackButtonPressed()
        {
            return false;
        }

        public Task DisplayAlert(string title, string message, string cancel)
        {
            return Dialogo.Abre(title, message, cancel, new string[0], false);
        }

        public Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons)
        {
            return Dialogo.Abre(title, null, cancel, buttons.Concat(new[] { destruction }).Where(b => b != null).ToArray(), false);
        }

        public Task<string> DisplayPromptAsync(string title, string message, string accept = "OK", string cancel = "Cancel", string placeholder = null)
        {
            // The placeholder argument is ignored in this stub, unlike Xamarin.Forms, which shows
            // it as the hint in the prompt's empty entry.
            return Dialogo.Abre(title, message, cancel, new[] { accept }, true);
        }
    }

    public class ContentPage : Page { }

    public interface INavigation
    {
        IReadOnlyList<Page> ModalStack { get; }
        Task PushModalAsync(Page page);
        Task<Page> PopModalAsync();
    }

    internal class Navegacao : INavigation
    {
        private readonly List<Page> pilha = new List<Page>();

        public IReadOnlyList<Page> ModalStack
        {
            get { return pilha; }
        }

        public Task PushModalAsync(Page page)
        {
            pilha.Add(page);
            page.SendAppearing();
            return Task.CompletedTask;
        }

        public Task<Page> PopModalAsync()
        {
            Page pagina = pilha.LastOrDefault();
            if (pagina != null)
            {
                pilha.RemoveAt(pilha.Count - 1);
                (pilha.LastOrDefault() ?? Application.Current.MainPage).SendAppearing();
            }

            return Task.FromResult(pagina);
        }
    }

    public class Application : Element
    {
        internal readonly Navegacao Navegacao = new Navegacao();

        public Application()
        {
            Current = this;
            Device.Contexto = SynchronizationContext.Current;
        }

        public static Application Current { get; private set; }
        public Page MainPage { get; set; }

        // The dialogs open on the screen, the oldest first, until the person answers them.
        public List<Dialogo> Dialogos { get; } = new List<Dialogo>();

        protected virtual void OnStart()
        {
        }

        protected virtual void OnSleep()
        {
        }

        protected virtual void OnResume()
        {
        }
    }

    // An alert, action sheet or prompt waiting for the person's answer.
    public class Dialogo
    {
        private readonly TaskCompletionSource<string> resposta = new TaskCompletionSource<string>();

        public string Titulo { get; private set; }
        public string Mensagem { get; private set; }
        public string Cancelar { get; private set; }
        public string[] Botoes { get; private set; }
        public bool Prompt { get; private set; }

        internal static Task<string> Abre(string sTitulo, string sMensagem, string sCancelar, string[] aBotoes, bool bPrompt)
        {
            var dialogo = new Dialogo { Titulo = sTitulo, Mensagem = sMensagem, Cancelar = sCancelar, Botoes = aBotoes, Prompt = bPrompt };
            Application.Current.Dialogos.Add(dialogo);
            return dialogo.resposta.Task;
        }

        // A prompt takes the typed text (its Cancel button gives null); the others take one of their buttons.
        public bool Responde(string sResposta)
        {
            if (!Prompt && sResposta != Cancelar && !Botoes.Contains(sResposta))
            {
                return false;
            }

            Application.Current.Dialogos.Remove(this);
            resposta.SetResult(Prompt && sResposta == Cancelar ? null : sResposta);
            return true;
        }
    }

    public static class Device
    {
        internal static SynchronizationContext Contexto;

        /// <summary>
        /// With no SynchronizationContext captured when the Application was built, this stub runs
        /// the action at once on the calling thread, unlike Xamarin.Forms, which queues it to run
        /// later on the UI thread.
        /// </summary>
        public static void BeginInvokeOnMainThread(Action action)
        {
            if (Contexto == null)
            {
                action();
            }
            else
            {
                Contexto.Post(a => ((Action)a)(), action);
            }
        }
    }
}
