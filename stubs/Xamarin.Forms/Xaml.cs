// Stand-in for Xamarin.Forms' XAML loader (not served by any registry here): builds a page from its
// XAML at run time, sets the attributes the stand-in has a property for, hooks the events to the
// page's methods, keeps ListView's ItemTemplate and passes over layout, fonts and colours.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Xamarin.Forms.Xaml
{
    public enum XamlCompilationOptions
    {
        Compile = 2
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly | AttributeTargets.Module)]
    public sealed class XamlCompilationAttribute : Attribute
    {
        /// <summary>
        /// The option passed in is dropped here, whereas Xamarin.Forms keeps it in the attribute's
        /// XamlCompilationOptions property.
        /// </summary>
        public XamlCompilationAttribute(XamlCompilationOptions xamlCompilationOptions)
        {
        }
    }

    public static class Extensions
    {
        static readonly XNamespace xX = "http://schemas.microsoft.com/winfx/2009/xaml";

        public static TXaml LoadFromXaml<TXaml>(this TXaml view, string xaml)
        {
            var raiz = XDocument.Parse(xaml).Root;
            Preenche(view as Element, raiz, view);
            return view;
        }

        private static Element Cria(XElement xml, object pagina)
        {
            // An element whose name is not a Xamarin.Forms type becomes a plain View in this stub,
            // where Xamarin.Forms fails the load.
            var tipo = typeof(Element).Assembly.GetType("Xamarin.Forms." + xml.Name.LocalName) ?? typeof(View);
            var elemento = (Element)Activator.CreateInstance(tipo);
            Preenche(elemento, xml, pagina);
            return elemento;
        }

        private static void Preenche(Element elemento, XElement xml, object pagina)
        {
            // Attached properties such as Grid.Row are passed over here, unlike Xamarin.Forms,
            // which sets them.
            foreach (XAttribute atributo in xml.Attributes())
            {
                string sNome = atributo.Name.LocalName;
                if (atributo.Name == xX + "Name")
                {
                    elemento.StyleId = atributo.Value;
                }
                else if (atributo.Name.Namespace == XNamespace.None && !sNome.Contains("."))
                {
                    DefineAtributo(elemento, sNome, atributo.Value, pagina);
                }
            }

            foreach (XElement filho in xml.Elements())
            {
                string[] aNome = filho.Name.LocalName.Split('.');
                if (aNome.Length == 1)
                {
                    elemento.LogicalChildren.Add(Cria(filho, pagina));
                }
                else if (aNome[1] == "Content")
                {
                    Preenche(elemento, filho, pagina);
                }
                else if (aNome[1] == "ItemTemplate")
                {
                    XElement conteudo = filho.Elements().First().Elements().First();
                    ((ListView)elemento).ItemTemplate = new DataTemplate(() => Cria(conteudo, pagina));
                }
                else if (elemento.GetType().GetProperty(aNome[1])?.GetValue(elemento) is IList lista)
                {
                    foreach (XElement item in filho.Elements())
                    {
                        lista.Add(Cria(item, pagina));
                    }
                }
            }
        }

        private static void DefineAtributo(Element elemento, string sNome, string sValor, object pagina)
        {
            EventInfo evento = elemento.GetType().GetEvent(sNome);
            if (evento != null)
            {
                MethodInfo metodo = pagina.GetType().GetMethod(sValor, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                evento.AddEventHandler(elemento, Delegate.CreateDelegate(evento.EventHandlerType, pagina, metodo));
                return;
            }

            PropertyInfo propriedade = elemento.GetType().GetProperty(sNome);
            if (propriedade == null || !propriedade.CanWrite)
            {
                return;
            }

            Match ligacao = Regex.Match(sValor, @"^\{Binding\s+([^,}\s]+)(?:,\s*StringFormat='([^']*)')?\}$");
            if (ligacao.Success)
            {
                // {Binding .} makes no binding here; in Xamarin.Forms it binds the property to the
                // binding context itself.
                if (ligacao.Groups[1].Value != ".")
                {
                    var binding = new Binding { Path = ligacao.Groups[1].Value, StringFormat = ligacao.Groups[2].Success ? ligacao.Groups[2].Value : null };
                    elemento.Ligacoes.Add(new System.Collections.Generic.KeyValuePair<PropertyInfo, Binding>(propriedade, binding));
                }
            }
            else if (Converte(sValor, propriedade.PropertyType) is object valor)
            {
                propriedade.SetValue(elemento, valor);
            }
        }

        // A XAML text as a value of the property's type; null where the stand-in does not model it.
        internal static object Converte(string sValor, Type tipo)
        {
            try
            {
                if (tipo == typeof(string) || tipo == typeof(object))
                {
                    return sValor;
                }
                if (tipo.IsEnum || typeof(IConvertible).IsAssignableFrom(tipo))
                {
                    return tipo.IsEnum ? Enum.Parse(tipo, sValor) : Convert.ChangeType(sValor, tipo, CultureInfo.InvariantCulture);
                }

                MethodInfo implicito = tipo.GetMethod("op_Implicit", new[] { typeof(string) });
                return implicito != null ? implicito.Invoke(null, new object[] { sValor })
                    : tipo.GetProperty(sValor, BindingFlags.Public | BindingFlags.Static)?.GetValue(null);
            }
            catch (FormatException)
            {
                return null;
            }
        }
    }
}

namespace Xamarin.Forms
{
    public static class NameScopeExtensions
    {
        public static T FindByName<T>(this Element element, string name)
        {
            return (T)(object)Procura(element, name);
        }

        private static Element Procura(Element element, string name)
        {
            return element.StyleId == name ? element
                : element.LogicalChildren.Select(filho => Procura(filho, name)).FirstOrDefault(achado => achado != null);
        }
    }
}
