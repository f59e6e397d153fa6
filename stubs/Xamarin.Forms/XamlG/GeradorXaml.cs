// Stand-in for Xamarin.Forms' XamlG build step: for each .xaml file it generates the partial class
// with a field for each x:Name (outside a DataTemplate) and InitializeComponent(), which builds the
// page from its XAML at run time through Xamarin.Forms.Xaml.Extensions.LoadFromXaml.
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Microsoft.CodeAnalysis;

namespace Xamarin.Forms.XamlG
{
    [Generator]
    public class GeradorXaml : IIncrementalGenerator
    {
        static readonly XNamespace xX = "http://schemas.microsoft.com/winfx/2009/xaml";

        public void Initialize(IncrementalGeneratorInitializationContext context)
        {
            var xamls = context.AdditionalTextsProvider
                .Where(t => t.Path.EndsWith(".xaml"))
                .Select((t, c) => t.GetText(c)?.ToString() ?? "");

            context.RegisterSourceOutput(xamls, (spc, sXaml) =>
            {
                XDocument doc = XDocument.Parse(sXaml);
                string sClasse = (string)doc.Root.Attribute(xX + "Class");
                if (sClasse == null)
                {
                    return;
                }

                int iPonto = sClasse.LastIndexOf('.');
                var sb = new StringBuilder();
                sb.AppendLine($"namespace {sClasse.Substring(0, iPonto)}");
                sb.AppendLine("{");
                sb.AppendLine($"    partial class {sClasse.Substring(iPonto + 1)}");
                sb.AppendLine("    {");

                var nomeados = doc.Root.DescendantsAndSelf()
                    .Where(e => e.Attribute(xX + "Name") != null && !e.Ancestors().Any(a => a.Name.LocalName == "DataTemplate"))
                    .ToList();

                foreach (var e in nomeados)
                {
                    // Field types all come from Xamarin.Forms here, whatever the element's xmlns;
                    // XamlG resolves them from it.
                    sb.AppendLine($"        private global::Xamarin.Forms.{e.Name.LocalName} {(string)e.Attribute(xX + "Name")};");
                }

                sb.AppendLine("        private void InitializeComponent()");
                sb.AppendLine("        {");
                // The XAML is embedded as a string here; Xamarin.Forms loads it by type from an
                // embedded resource.
                sb.AppendLine($"            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, @\"{sXaml.Replace("\"", "\"\"")}\");");

                foreach (var e in nomeados)
                {
                    string sNome = (string)e.Attribute(xX + "Name");
                    sb.AppendLine($"            {sNome} = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.{e.Name.LocalName}>(this, \"{sNome}\");");
                }

                sb.AppendLine("        }");
                sb.AppendLine("    }");
                sb.AppendLine("}");

                spc.AddSource(sClasse + ".xaml.g.cs", sb.ToString());
            });
        }
    }
}
