// Stand-in for the Windows Phone SDK's XAML markup compiler: for each .xaml with x:Class it emits
// the partial class's InitializeComponent (Application.LoadComponent + FindName) and a field per x:Name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.Diagnostics;
using Microsoft.CodeAnalysis.Text;

namespace XamlCompiler
{
    [Generator(LanguageNames.CSharp)]
    public sealed class XamlGenerator : IIncrementalGenerator
    {
        private const string XamlNamespace = "http://schemas.microsoft.com/winfx/2006/xaml";
        private const string FallbackType = "global::System.Windows.DependencyObject";

        private static readonly string[] PresentationNamespaces =
        {
            "http://schemas.microsoft.com/winfx/2006/xaml/presentation",
            "http://schemas.microsoft.com/client/2007",
        };

        private static readonly string[] PresentationClrNamespaces =
        {
            "System.Windows.Controls",
            "System.Windows.Controls.Primitives",
            "System.Windows.Shapes",
            "System.Windows.Media",
            "System.Windows.Media.Animation",
            "System.Windows.Media.Imaging",
            "System.Windows.Documents",
            "System.Windows",
            "System.Windows.Data",
            "System.Windows.Navigation",
            "Microsoft.Phone.Controls",
            "Microsoft.Phone.Shell",
        };

        // Contents of these have their own name scope and get no fields.
        private static readonly string[] TemplateElements = { "DataTemplate", "ControlTemplate", "ItemsPanelTemplate" };
        private static readonly string[] TemplateProperties = { ".Template", ".ItemTemplate", ".ContentTemplate", ".ItemsPanel" };

        private static readonly DiagnosticDescriptor ParseError = new DiagnosticDescriptor(
            "XC001",
            "XAML file could not be parsed",
            "Could not parse XAML file '{0}': {1}",
            "XamlCompiler",
            DiagnosticSeverity.Warning,
            isEnabledByDefault: true);

        public void Initialize(IncrementalGeneratorInitializationContext context)
        {
            var files = context.AdditionalTextsProvider
                .Where(file => file.Path.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase))
                .Combine(context.AnalyzerConfigOptionsProvider)
                .Select((pair, cancellationToken) => (
                    Path: pair.Left.Path,
                    XamlPath: GetXamlPath(pair.Left, pair.Right),
                    Text: pair.Left.GetText(cancellationToken)?.ToString() ?? string.Empty));

            context.RegisterSourceOutput(
                files.Combine(context.CompilationProvider),
                (spc, pair) => Generate(spc, pair.Left.Path, pair.Left.XamlPath, pair.Left.Text, pair.Right));
        }

        private static string GetXamlPath(AdditionalText file, AnalyzerConfigOptionsProvider options)
        {
            string xamlPath;
            if (!options.GetOptions(file).TryGetValue("build_metadata.AdditionalFiles.XamlPath", out xamlPath)
                || string.IsNullOrWhiteSpace(xamlPath))
            {
                xamlPath = Path.GetFileName(file.Path);
            }
            return xamlPath.Replace('\\', '/').TrimStart('/');
        }

        private static void Generate(SourceProductionContext context, string path, string xamlPath, string text, Compilation compilation)
        {
            XElement root;
            try
            {
                root = XDocument.Parse(text).Root;
            }
            catch (XmlException e)
            {
                var position = new LinePosition(Math.Max(e.LineNumber - 1, 0), Math.Max(e.LinePosition - 1, 0));
                var location = Location.Create(path, default(TextSpan), new LinePositionSpan(position, position));
                context.ReportDiagnostic(Diagnostic.Create(ParseError, location, xamlPath, e.Message));
                return;
            }

            string fullClassName = (string)root?.Attribute(XName.Get("Class", XamlNamespace));
            if (string.IsNullOrWhiteSpace(fullClassName))
            {
                return;
            }
            fullClassName = fullClassName.Trim();

            var names = new List<KeyValuePair<string, XName>>();
            CollectNames(root, names, new HashSet<string>());
            var fields = names.Select(name => new KeyValuePair<string, string>(name.Key, ResolveType(name.Value, compilation))).ToList();

            int lastDot = fullClassName.LastIndexOf('.');
            string ns = lastDot < 0 ? null : fullClassName.Substring(0, lastDot);
            string className = fullClassName.Substring(lastDot + 1);
            string indent = ns == null ? string.Empty : "    ";
            string uri = "/" + compilation.AssemblyName + ";component/" + xamlPath;

            var source = new StringBuilder();
            source.AppendLine("// <auto-generated/>");
            if (ns != null)
            {
                source.AppendLine("namespace " + ns);
                source.AppendLine("{");
            }
            source.AppendLine(indent + "partial class " + className);
            source.AppendLine(indent + "{");
            foreach (var field in fields)
            {
                source.AppendLine(indent + "    internal " + field.Value + " " + field.Key + ";");
            }
            source.AppendLine(indent + "    private bool _contentLoaded;");
            source.AppendLine(indent + "    public void InitializeComponent()");
            source.AppendLine(indent + "    {");
            source.AppendLine(indent + "        if (_contentLoaded) return;");
            source.AppendLine(indent + "        _contentLoaded = true;");
            source.AppendLine(indent + "        global::System.Windows.Application.LoadComponent(this, new global::System.Uri("
                + SymbolDisplay.FormatLiteral(uri, true) + ", global::System.UriKind.Relative));");
            foreach (var field in fields)
            {
                source.AppendLine(indent + "        this." + field.Key + " = (" + field.Value
                    + ")this.FindName(" + SymbolDisplay.FormatLiteral(field.Key, true) + ");");
            }
            source.AppendLine(indent + "    }");
            source.AppendLine(indent + "}");
            if (ns != null)
            {
                source.AppendLine("}");
            }

            context.AddSource(fullClassName + ".g.cs", SourceText.From(source.ToString(), Encoding.UTF8));
        }

        private static void CollectNames(XElement parent, List<KeyValuePair<string, XName>> names, HashSet<string> seen)
        {
            foreach (var child in parent.Elements())
            {
                string localName = child.Name.LocalName;
                if (localName.Contains("."))
                {
                    // Property element: not an object, but its contents may be.
                    if (!TemplateProperties.Any(suffix => localName.EndsWith(suffix, StringComparison.Ordinal)))
                    {
                        CollectNames(child, names, seen);
                    }
                    continue;
                }
                if (TemplateElements.Contains(localName))
                {
                    continue;
                }

                string name = (string)child.Attribute(XName.Get("Name", XamlNamespace)) ?? (string)child.Attribute("Name");
                if (!string.IsNullOrWhiteSpace(name) && seen.Add(name.Trim()))
                {
                    names.Add(new KeyValuePair<string, XName>(name.Trim(), child.Name));
                }
                CollectNames(child, names, seen);
            }
        }

        private static string ResolveType(XName elementName, Compilation compilation)
        {
            string ns = elementName.NamespaceName;
            IEnumerable<string> candidates = Enumerable.Empty<string>();
            if (ns.StartsWith("clr-namespace:", StringComparison.Ordinal))
            {
                string clrNamespace = ns.Substring("clr-namespace:".Length).Split(';')[0].Trim();
                candidates = new[] { clrNamespace + "." + elementName.LocalName };
            }
            else if (PresentationNamespaces.Contains(ns))
            {
                candidates = PresentationClrNamespaces.Select(clrNamespace => clrNamespace + "." + elementName.LocalName);
            }

            foreach (string candidate in candidates)
            {
                var type = compilation.GetTypeByMetadataName(candidate);
                if (type != null)
                {
                    return type.ToDisplayString(SymbolDisplayFormat.FullyQualifiedFormat);
                }
            }
            return FallbackType;
        }
    }
}
