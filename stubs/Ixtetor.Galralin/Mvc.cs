// Stand-in of the Galralin framework: the MVC base classes and options that the module uses.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ApplicationParts;
using Microsoft.AspNetCore.Mvc.RazorPages;
using Microsoft.AspNetCore.Mvc.ViewComponents;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Ixtetor.Galralin.AspNetCore.Mvc.UI.Widgets;
using Ixtetor.Galralin.ObjectMapping;

namespace Ixtetor.Galralin
{
    // An error meant for the user: answered 400 with its message as text.
    public class UserFriendlyException(string message) : Exception(message);
}

namespace Ixtetor.Galralin.AspNetCore.Mvc
{
    public abstract class GalralinController : Controller
    {
        public Type ObjectMapperContext { get; set; }
    }

    public abstract class GalralinViewComponent : ViewComponent
    {
        // A widget's view is wrapped in a div with its name and refresh URL, and its scripts and
        // styles are noted for the layout.
        public new IViewComponentResult View<TModel>(string viewName, TModel model) => new WidgetResult(base.View(viewName, model), GetType());

        private class WidgetResult(ViewViewComponentResult view, Type componentType) : IViewComponentResult
        {
            public void Execute(ViewComponentContext context) => ExecuteAsync(context).GetAwaiter().GetResult();

            public async Task ExecuteAsync(ViewComponentContext context)
            {
                var widget = componentType.GetCustomAttribute<WidgetAttribute>();
                if (widget != null)
                {
                    WidgetAttribute.GetRendered(context.ViewContext.HttpContext).Add(widget);
                }
                var name = componentType.Name.Replace("ViewComponent", "");
                await context.Writer.WriteAsync(widget == null ? "" : $"<div class=\"galralin-widget\" data-widget-name=\"{name}\" data-refresh-url=\"{widget.RefreshUrl}\">").ConfigureAwait(false);
                await view.ExecuteAsync(context).ConfigureAwait(false);
                await context.Writer.WriteAsync(widget == null ? "" : "</div>").ConfigureAwait(false);
            }
        }
    }

    public class RemoteServiceAttribute(bool isEnabled = true) : Attribute
    {
        public bool IsEnabled => isEnabled;
    }

    public class GalralinAspNetCoreMvcOptions
    {
        public ConventionalControllerOptions ConventionalControllers { get; } = new();
    }

    public class ConventionalControllerOptions
    {
        // Action parameters of these types bind from the form, as every complex parameter does here.
        public List<Type> FormBodyBindingIgnoredTypes { get; } = new();
    }

    public static class GalralinMvcBuilderExtensions
    {
        public static IMvcBuilder AddApplicationPartIfNotExists(this IMvcBuilder mvcBuilder, Assembly assembly) =>
            mvcBuilder.PartManager.ApplicationParts.OfType<AssemblyPart>().Any(part => part.Assembly == assembly)
                ? mvcBuilder
                : mvcBuilder.AddApplicationPart(assembly);
    }

    // A policy that the application does not define is a permission: granted by a permission claim
    // of that name.
    internal class PermissionPolicyProvider(IOptions<AuthorizationOptions> options) : DefaultAuthorizationPolicyProvider(options)
    {
        public override async Task<AuthorizationPolicy> GetPolicyAsync(string policyName) =>
            await base.GetPolicyAsync(policyName).ConfigureAwait(false)
                ?? new AuthorizationPolicyBuilder().RequireClaim("permission", policyName).Build();
    }
}

namespace Ixtetor.Galralin.AspNetCore.Mvc.Localization
{
    // The data annotation messages of an assembly's types come from its resource.
    public class GalralinMvcDataAnnotationsLocalizationOptions
    {
        public Dictionary<Assembly, Type> AssemblyResources { get; } = new();

        public void AddAssemblyResource(Type resourceType, params Assembly[] assemblies)
        {
            foreach (var assembly in assemblies)
            {
                AssemblyResources[assembly] = resourceType;
            }
        }
    }
}

namespace Ixtetor.Galralin.AspNetCore.Mvc.UI.RazorPages
{
    public abstract class GalralinPageModel : PageModel
    {
        public Type LocalizationResourceType { get; set; }

        public Type ObjectMapperContext { get; set; }

        public IServiceProvider LazyServiceProvider => HttpContext.RequestServices;

        protected IObjectMapper ObjectMapper => LazyServiceProvider.GetRequiredKeyedService<IObjectMapper>(ObjectMapperContext);

        public virtual NoContentResult NoContent() => new();
    }
}

namespace Ixtetor.Galralin.AspNetCore.Mvc.UI.Widgets
{
    [AttributeUsage(AttributeTargets.Class)]
    public class WidgetAttribute : Attribute
    {
        public string RefreshUrl { get; set; }

        public Type[] ScriptTypes { get; set; } = [];

        public Type[] StyleTypes { get; set; } = [];

        // The widgets rendered so far in this request.
        public static List<WidgetAttribute> GetRendered(HttpContext httpContext) =>
            (List<WidgetAttribute>)(httpContext.Items[typeof(WidgetAttribute)] ??= new List<WidgetAttribute>());
    }
}

namespace Ixtetor.Galralin.AspNetCore.Mvc.UI.Layout
{
    public interface IPageLayout
    {
        ContentLayout Content { get; }
    }

    public class PageLayout : IPageLayout
    {
        public ContentLayout Content { get; } = new();
    }

    public class ContentLayout
    {
        public string Title { get; set; }

        public BreadCrumb BreadCrumb { get; } = new();

        // The menu item that the layout marks as current.
        public string MenuItemName { get; set; }
    }

    public class BreadCrumb
    {
        public List<(string Text, string Url, string Icon)> Items { get; } = new();

        public void Add(string text, string url = null, string icon = null) => Items.Add((text, url, icon));
    }
}
