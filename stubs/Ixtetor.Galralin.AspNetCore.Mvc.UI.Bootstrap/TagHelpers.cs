// Stand-in of the Galralin framework: the bootstrap tag helpers that the pages use.
using System.Text.Encodings.Web;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc.TagHelpers;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Microsoft.AspNetCore.Razor.TagHelpers;

namespace Ixtetor.Galralin.AspNetCore.Mvc.UI.Bootstrap.TagHelpers
{
    // A div with the bootstrap classes that the subclass gives, beside its own.
    public abstract class GalralinDivTagHelper(string cssClass = null) : TagHelper
    {
        protected virtual string CssClass => cssClass;

        public override void Process(TagHelperContext context, TagHelperOutput output)
        {
            output.TagName = "div";
            output.TagMode = TagMode.StartTagAndEndTag;
            AddClasses(output, CssClass);
        }

        public static void AddClasses(TagHelperOutput output, string classes)
        {
            foreach (var cssClass in classes.Split(' '))
            {
                output.AddClass(cssClass, HtmlEncoder.Default);
            }
        }
    }
}

namespace Ixtetor.Galralin.AspNetCore.Mvc.UI.Bootstrap.TagHelpers.Card
{
    [HtmlTargetElement("galralin-card")]
    public class GalralinCardTagHelper() : GalralinDivTagHelper("card");

    [HtmlTargetElement("galralin-card-header")]
    public class GalralinCardHeaderTagHelper() : GalralinDivTagHelper("card-header");

    [HtmlTargetElement("galralin-card-body")]
    public class GalralinCardBodyTagHelper() : GalralinDivTagHelper("card-body");
}

namespace Ixtetor.Galralin.AspNetCore.Mvc.UI.Bootstrap.TagHelpers.Grid
{
    public enum ColumnSize
    {
        Undefined,
        Is4,
        _12
    }

    // h-align: Start, Center, End, Between or Around; v-align: Start, Center or End.
    [HtmlTargetElement("galralin-row")]
    public class GalralinRowTagHelper : GalralinDivTagHelper
    {
        public string HAlign { get; set; }

        public string VAlign { get; set; }

        protected override string CssClass => "row"
            + (HAlign == null ? "" : " justify-content-" + HAlign.ToLowerInvariant())
            + (VAlign == null ? "" : " align-items-" + VAlign.ToLowerInvariant());
    }

    [HtmlTargetElement("galralin-column")]
    public class GalralinColumnTagHelper : GalralinDivTagHelper
    {
        public ColumnSize Size { get; set; }

        protected override string CssClass => Size == ColumnSize.Undefined ? "col" : "col-" + Size.ToString().Trim('_', 'I', 's');
    }
}

namespace Ixtetor.Galralin.AspNetCore.Mvc.UI.Bootstrap.TagHelpers.Button
{
    [HtmlTargetElement("galralin-button", TagStructure = TagStructure.WithoutEndTag)]
    public class GalralinButtonTagHelper : TagHelper
    {
        public string ButtonType { get; set; } = "Primary";

        public string Icon { get; set; }

        // Only the default size is used here.
        public string Size { get; set; }

        public string Type { get; set; } = "Button";

        public string Text { get; set; }

        public override void Process(TagHelperContext context, TagHelperOutput output)
        {
            output.TagName = "button";
            output.TagMode = TagMode.StartTagAndEndTag;
            output.Attributes.SetAttribute("type", Type.ToLowerInvariant());
            GalralinDivTagHelper.AddClasses(output, $"btn btn-{ButtonType.ToLowerInvariant()}");
            output.Content.AppendHtml(Icon == null ? "" : $"<i class=\"fa fa-{HtmlEncoder.Default.Encode(Icon)}\"></i> ").Append(Text);
        }
    }
}

namespace Ixtetor.Galralin.AspNetCore.Mvc.UI.Bootstrap.TagHelpers.Form
{
    // The label, input and validation message of a property; a hidden input for a [HiddenInput] one.
    // The attributes of the property on its container's runtime type apply.
    [HtmlTargetElement("galralin-input", TagStructure = TagStructure.WithoutEndTag)]
    public class GalralinInputTagHelper(IHtmlGenerator generator, IModelMetadataProvider metadataProvider) : TagHelper
    {
        [HtmlAttributeName("asp-for")]
        public ModelExpression AspFor { get; set; }

        [ViewContext, HtmlAttributeNotBound]
        public ViewContext ViewContext { get; set; }

        public override void Process(TagHelperContext context, TagHelperOutput output)
        {
            var (explorer, name) = (AspFor.ModelExplorer, AspFor.Name);
            var container = name.Contains('.') ? ViewContext.ViewData.Eval(name[..name.LastIndexOf('.')]) : null;
            if (container != null && container.GetType() != explorer.Metadata.ContainerType)
            {
                explorer = metadataProvider.GetModelExplorerForType(container.GetType(), container).GetExplorerForProperty(explorer.Metadata.PropertyName);
            }
            output.TagName = null;
            if (explorer.Metadata.TemplateHint == "HiddenInput")
            {
                output.Content.SetHtmlContent(generator.GenerateHidden(ViewContext, explorer, name, explorer.Model, false, null));
                return;
            }
            output.Content.AppendHtml("<div class=\"mb-3\">")
                .AppendHtml(generator.GenerateLabel(ViewContext, explorer, name, null, new { @class = "form-label" }))
                .AppendHtml(generator.GenerateTextBox(ViewContext, explorer, name, explorer.Model, null, new { @class = "form-control" }))
                .AppendHtml(generator.GenerateValidationMessage(ViewContext, explorer, name, null, null, new { @class = "text-danger" }))
                .AppendHtml("</div>");
        }
    }
}
