// Stand-in for Xamarin.Forms' elements (not served by any registry here): only the types and
// members that the app's .cs and .xaml files use. Nothing draws: the phone stand-in prints them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Xamarin.Forms
{
    public class BindableObject
    {
        private object bindingContext;

        public object BindingContext
        {
            get { return bindingContext; }
            set { bindingContext = value; OnBindingContextChanged(); }
        }

        protected virtual void OnBindingContextChanged()
        {
        }
    }

    public class Element : BindableObject
    {
        // Each {Binding} of the XAML: the property it sets and the binding.
        internal readonly List<KeyValuePair<PropertyInfo, Binding>> Ligacoes = new List<KeyValuePair<PropertyInfo, Binding>>();

        public string StyleId { get; set; }
        public List<Element> LogicalChildren { get; } = new List<Element>();

        protected override void OnBindingContextChanged()
        {
            foreach (var ligacao in Ligacoes)
            {
                // Bindings are evaluated only when BindingContext is set, so later changes that
                // the source object reports through INotifyPropertyChanged never reach the view,
                // unlike Xamarin.Forms, which listens for them.
                ligacao.Key.SetValue(this, ligacao.Value.Avalia(BindingContext, ligacao.Key.PropertyType));
            }

            foreach (Element filho in LogicalChildren)
            {
                // Every child is given the parent's context, even one whose BindingContext was set
                // on its own, which Xamarin.Forms would leave in place.
                filho.BindingContext = BindingContext;
            }
        }
    }

    public class VisualElement : Element
    {
        public bool IsVisible { get; set; } = true;
        public bool IsEnabled { get; set; } = true;
        public bool InputTransparent { get; set; }
        public Color BackgroundColor { get; set; }

        public bool Focus()
        {
            // No focus moves in this stub: the result is only IsVisible && IsEnabled, while
            // Xamarin.Forms asks the platform for focus.
            return IsVisible && IsEnabled;
        }
    }

    public class View : VisualElement
    {
        public List<TapGestureRecognizer> GestureRecognizers { get; } = new List<TapGestureRecognizer>();
    }

    public class StackLayout : View { }
    public class Grid : View { }
    public class AbsoluteLayout : View { }
    public class Frame : View { }

    public class Label : View
    {
        public string Text { get; set; }
        public Color TextColor { get; set; }
    }

    public class Button : View
    {
        public string Text { get; set; }
        public event EventHandler Clicked;

        public void SendClicked()
        {
            Clicked?.Invoke(this, EventArgs.Empty);
        }
    }

    public class Image : View
    {
        public ImageSource Source { get; set; }
    }

    public class ImageButton : Image
    {
        public event EventHandler Clicked;

        public void SendClicked()
        {
            Clicked?.Invoke(this, EventArgs.Empty);
        }
    }

    public class InputView : View
    {
        private string text;

        public string Placeholder { get; set; }
        public Keyboard Keyboard { get; set; }
        public event EventHandler<TextChangedEventArgs> TextChanged;

        public string Text
        {
            get { return text; }
            set
            {
                if (text != value)
                {
                    text = value;
                    TextChanged?.Invoke(this, new TextChangedEventArgs());
                }
            }
        }
    }

    public class Entry : InputView
    {
        public bool IsPassword { get; set; }
    }

    public class Editor : InputView { }

    public class SearchBar : InputView
    {
        public event EventHandler SearchButtonPressed;

        public void OnSearchButtonPressed()
        {
            SearchButtonPressed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class Picker : View
    {
        private int selectedIndex = -1;

        public Picker()
        {
            // When the items change, an index past the end becomes -1 in this stub, while
            // Xamarin.Forms clamps it to the last item.
            Items.CollectionChanged += (s, e) => SelectedIndex = SelectedIndex < Items.Count ? SelectedIndex : -1;
        }

        public string Title { get; set; }
        public ObservableCollection<string> Items { get; } = new ObservableCollection<string>();
        public event EventHandler SelectedIndexChanged;

        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                // Any value is stored and raises the event in this stub, even one outside -1 to
                // Items.Count - 1, while Xamarin.Forms coerces SelectedIndex into that range.
                if (selectedIndex != value)
                {
                    selectedIndex = value;
                    SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }
    }

    public class CheckBox : View
    {
        private bool isChecked;

        public event EventHandler<CheckedChangedEventArgs> CheckedChanged;

        public bool IsChecked
        {
            get { return isChecked; }
            set
            {
                if (isChecked != value)
                {
                    isChecked = value;
                    CheckedChanged?.Invoke(this, new CheckedChangedEventArgs(value));
                }
            }
        }
    }

    public class ActivityIndicator : View
    {
        public bool IsRunning { get; set; }
    }

    public class ProgressBar : View
    {
        public double Progress { get; set; }
    }

    public class ListView : View
    {
        private IEnumerable itemsSource;
        private object selectedItem;

        public DataTemplate ItemTemplate { get; set; }
        public bool IsPullToRefreshEnabled { get; set; }
        public bool IsRefreshing { get; set; }
        public List<object> Itens { get; private set; } = new List<object>();
        public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;
        public event EventHandler Refreshing;

        public IEnumerable ItemsSource
        {
            get { return itemsSource; }
            set
            {
                bool bSelecionadoNaLista = Itens.Contains(selectedItem);
                itemsSource = value;
                // The items are copied when the source is set, so later adds or removes in an
                // observable collection don't show, unlike Xamarin.Forms, which follows
                // INotifyCollectionChanged.
                Itens = value?.Cast<object>().ToList() ?? new List<object>();
                // A selected row that the new source doesn't hold is no longer selected.
                if (bSelecionadoNaLista && !Itens.Contains(selectedItem))
                {
                    SelectedItem = null;
                }
            }
        }

        // The rows, each built from ItemTemplate with its item as BindingContext.
        public IEnumerable<Element> Linhas
        {
            get
            {
                return Itens.Select(item =>
                {
                    var linha = (Element)ItemTemplate.CreateContent();
                    linha.BindingContext = item;
                    return linha;
                });
            }
        }

        public object SelectedItem
        {
            get { return selectedItem; }
            set
            {
                if (!Equals(selectedItem, value))
                {
                    selectedItem = value;
                    ItemSelected?.Invoke(this, new SelectedItemChangedEventArgs(value, Itens.IndexOf(value)));
                }
            }
        }

        public void BeginRefresh()
        {
            IsRefreshing = true;
            Refreshing?.Invoke(this, EventArgs.Empty);
        }

        public void EndRefresh()
        {
            IsRefreshing = false;
        }
    }

    public class TapGestureRecognizer : Element
    {
        public event EventHandler Tapped;

        public void SendTapped(View sender)
        {
            Tapped?.Invoke(sender, EventArgs.Empty);
        }
    }

    public class DataTemplate
    {
        private readonly Func<object> loadTemplate;

        public DataTemplate(Func<object> loadTemplate)
        {
            this.loadTemplate = loadTemplate;
        }

        public object CreateContent()
        {
            return loadTemplate();
        }
    }

    public class Binding
    {
        public string Path { get; set; }
        public string StringFormat { get; set; }

        internal object Avalia(object contexto, Type tipo)
        {
            // Only a single property name works as Path: a dotted path such as A.B finds no
            // property and gives null, while Xamarin.Forms walks each step of it.
            object valor = contexto?.GetType().GetProperty(Path)?.GetValue(contexto);
            if (StringFormat != null)
            {
                valor = string.Format(CultureInfo.CurrentCulture, StringFormat, valor);
            }

            return valor == null || tipo.IsInstanceOfType(valor) ? valor : Xaml.Extensions.Converte(valor.ToString(), tipo);
        }
    }

    public class TextChangedEventArgs : EventArgs
    {
    }

    public class CheckedChangedEventArgs : EventArgs
    {
        public CheckedChangedEventArgs(bool value)
        {
            Value = value;
        }

        public bool Value { get; }
    }

    public class SelectedItemChangedEventArgs : EventArgs
    {
        public SelectedItemChangedEventArgs(object selectedItem, int selectedItemIndex)
        {
            SelectedItem = selectedItem;
            SelectedItemIndex = selectedItemIndex;
        }

        public object SelectedItem { get; }
        public int SelectedItemIndex { get; }
    }

    public struct Color
    {
        public Color(string sNome)
        {
            Nome = sNome;
        }

        public string Nome { get; }
        public static Color Red { get; } = new Color("Red");
        public static Color ForestGreen { get; } = new Color("ForestGreen");

        public static Color FromHex(string hex)
        {
            // The hex string is kept as the name and is not parsed into color values, as
            // Xamarin.Forms would parse it.
            return new Color(hex);
        }
    }

    public class Keyboard
    {
        public static Keyboard Numeric { get; } = new Keyboard();
    }

    public abstract class ImageSource
    {
        public static ImageSource FromStream(Func<Stream> stream)
        {
            return new StreamImageSource { Stream = stream };
        }

        public static implicit operator ImageSource(string file)
        {
            // Every string becomes a file source in this stub, while Xamarin.Forms makes a URI
            // source for an absolute non-file URI such as an http address.
            return new FileImageSource { File = file };
        }
    }

    public class FileImageSource : ImageSource
    {
        public string File { get; set; }
    }

    public class StreamImageSource : ImageSource
    {
        public Func<Stream> Stream { get; set; }
    }
}
