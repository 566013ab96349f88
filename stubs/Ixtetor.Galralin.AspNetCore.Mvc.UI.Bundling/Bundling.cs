// Stand-in of the Galralin framework: bundle contributors and the bundles that the pages name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Http;
using Ixtetor.Galralin.Modularity;

namespace Ixtetor.Galralin.Modularity
{
    [AttributeUsage(AttributeTargets.Class)]
    public class DependsOnAttribute(params Type[] dependedTypes) : Attribute
    {
        // The types and what they depend on, dependencies first, each type once.
        public static List<Type> Order(IEnumerable<Type> types, List<Type> ordered = null)
        {
            ordered ??= new();
            foreach (var type in types.Where(t => !ordered.Contains(t)))
            {
                Order(type.GetCustomAttribute<DependsOnAttribute>()?.DependedTypes ?? [], ordered);
                ordered.Add(type);
            }
            return ordered;
        }

        public Type[] DependedTypes => dependedTypes;
    }
}

namespace Ixtetor.Galralin.AspNetCore.Mvc.UI.Bundling
{
    public abstract class BundleContributor
    {
        public abstract void ConfigureBundle(BundleConfigurationContext context);
    }

    public class BundleConfigurationContext
    {
        public List<string> Files { get; } = new();
    }

    public class BundleConfiguration : List<Type>
    {
        public void AddContributors(params Type[] contributorTypes) => AddRange(contributorTypes);
    }

    public class BundleConfigurationCollection : Dictionary<string, BundleConfiguration>
    {
        public void Configure(string bundleName, Action<BundleConfiguration> configureAction)
        {
            if (!TryGetValue(bundleName, out var bundle))
            {
                this[bundleName] = bundle = new();
            }
            configureAction(bundle);
        }
    }

    public class GalralinBundlingOptions
    {
        public BundleConfigurationCollection ScriptBundles { get; } = new();
    }

    public static class BundleFiles
    {
        // The files of the contributors, then the other files, less those this request has written.
        public static List<string> Get(HttpContext httpContext, IEnumerable<Type> contributorTypes, IEnumerable<string> files = null)
        {
            var context = new BundleConfigurationContext();
            DependsOnAttribute.Order(contributorTypes).ForEach(t => ((BundleContributor)Activator.CreateInstance(t)!).ConfigureBundle(context));
            var written = (HashSet<string>)(httpContext.Items[typeof(BundleFiles)] ??= new HashSet<string>());
            return context.Files.Concat(files ?? []).Where(written.Add).ToList();
        }

        public static IHtmlContent Tags(bool script, IEnumerable<string> files) => new HtmlString(string.Concat(files.Select(file =>
            script ? $"<script src=\"{file}\"></script>\n" : $"<link rel=\"stylesheet\" href=\"{file}\" />\n")));
    }
}

namespace Ixtetor.Galralin.AspNetCore.Mvc.UI.Packages.JQuery
{
    public class JQueryScriptContributor : Bundling.BundleContributor
    {
        public override void ConfigureBundle(Bundling.BundleConfigurationContext context) => context.Files.Add("/libs/jquery/dist/jquery.min.js");
    }
}

namespace Ixtetor.Galralin.AspNetCore.Mvc.UI.Packages.Uppy
{
    public class UppyScriptContributor : Bundling.BundleContributor
    {
        public override void ConfigureBundle(Bundling.BundleConfigurationContext context) => context.Files.Add("/libs/uppy/dist/uppy.min.js");
    }
}
