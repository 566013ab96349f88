// Stand-in of the Galralin framework: the bundling tag helpers, writing plain script and link tags.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Microsoft.AspNetCore.Razor.TagHelpers;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;

namespace Ixtetor.Galralin.AspNetCore.Mvc.UI.Bundling.TagHelpers;

// A bundle writes its configured contributors' files and the files inside it; a file outside a
// bundle writes itself.
public abstract class GalralinBundlingTagHelper(bool script, bool bundle) : TagHelper
{
    [ViewContext, HtmlAttributeNotBound]
    public ViewContext ViewContext { get; set; }

    public string Name { get; set; }

    public string Src { get; set; }

    public override async Task ProcessAsync(TagHelperContext context, TagHelperOutput output)
    {
        output.TagName = null;
        var files = new List<string> { Src };
        IEnumerable<Type> contributors = [];
        if (bundle)
        {
            files.Clear();
            context.Items[typeof(GalralinBundlingTagHelper)] = files;
            await output.GetChildContentAsync().ConfigureAwait(false);
            var bundles = ViewContext.HttpContext.RequestServices.GetRequiredService<IOptions<GalralinBundlingOptions>>().Value.ScriptBundles;
            contributors = script && bundles.TryGetValue(Name, out var configuration) ? configuration : [];
        }
        else if (context.Items.TryGetValue(typeof(GalralinBundlingTagHelper), out var bundleFiles))
        {
            ((List<string>)bundleFiles).Add(Src);
            output.SuppressOutput();
            return;
        }
        output.Content.SetHtmlContent(BundleFiles.Tags(script, BundleFiles.Get(ViewContext.HttpContext, contributors, files)));
    }
}

[HtmlTargetElement("galralin-script-bundle")]
public class GalralinScriptBundleTagHelper() : GalralinBundlingTagHelper(true, true);

[HtmlTargetElement("galralin-style-bundle")]
public class GalralinStyleBundleTagHelper() : GalralinBundlingTagHelper(false, true);

[HtmlTargetElement("galralin-script", TagStructure = TagStructure.WithoutEndTag)]
public class GalralinScriptTagHelper() : GalralinBundlingTagHelper(true, false);

[HtmlTargetElement("galralin-style", TagStructure = TagStructure.WithoutEndTag)]
public class GalralinStyleTagHelper() : GalralinBundlingTagHelper(false, false);
