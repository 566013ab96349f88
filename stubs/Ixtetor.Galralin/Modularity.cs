// Stand-in of the Galralin framework: modules, their three configuration passes and the application start.
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using AutoMapper.Internal;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Options;
using Ixtetor.Galralin.AspNetCore.Mvc;
using Ixtetor.Galralin.AspNetCore.Mvc.Localization;
using Ixtetor.Galralin.AspNetCore.Mvc.UI.Layout;
using Ixtetor.Galralin.AutoMapper;
using Ixtetor.Galralin.Json;
using Ixtetor.Galralin.Localization;
using Ixtetor.Galralin.UI.Navigation;
using Ixtetor.Galralin.VirtualFileSystem;

namespace Ixtetor.Galralin.Modularity;

public abstract class GalralinModule
{
    internal ServiceConfigurationContext Context { get; set; }

    public virtual void PreConfigureServices(ServiceConfigurationContext context) { }

    public virtual void ConfigureServices(ServiceConfigurationContext context) { }

    public virtual void PostConfigureServices(ServiceConfigurationContext context) { }

    // Runs on the object when the framework creates it, after every PreConfigureServices.
    protected void PreConfigure<TOptions>(Action<TOptions> configureAction) =>
        Context.PreConfigureActions.Add(options => { if (options is TOptions typed) configureAction(typed); });

    protected void Configure<TOptions>(Action<TOptions> configureAction) where TOptions : class =>
        Context.Services.Configure(configureAction);
}

public class ServiceConfigurationContext(IServiceCollection services)
{
    public IServiceCollection Services => services;

    internal List<Action<object>> PreConfigureActions { get; } = new();

    internal T PreConfigured<T>(T options)
    {
        PreConfigureActions.ForEach(action => action(options!));
        return options;
    }
}

public static class GalralinApplicationExtensions
{
    // Runs the passes of the module and of the modules it depends on, dependencies first, with
    // the framework's own services added after the first pass.
    public static IServiceCollection AddApplication<TModule>(this IServiceCollection services) where TModule : GalralinModule
    {
        var context = new ServiceConfigurationContext(services);
        var modules = DependsOnAttribute.Order([typeof(TModule)]).Select(type => (GalralinModule)Activator.CreateInstance(type)!).ToList();
        modules.ForEach(module => module.Context = context);
        modules.ForEach(module => module.PreConfigureServices(context));

        var dataAnnotations = context.PreConfigured(new GalralinMvcDataAnnotationsLocalizationOptions());
        services.AddSingleton<IStringLocalizerFactory, JsonStringLocalizerFactory>();
        services.AddSingleton<IAuthorizationPolicyProvider, PermissionPolicyProvider>();
        services.AddSingleton<IJsonSerializer, SystemTextJsonSerializer>();
        services.AddScoped<IPageLayout, PageLayout>();
        services.AddScoped<MenuManager>();
        context.PreConfigured(services.AddControllersWithViews().AddViewLocalization().AddDataAnnotationsLocalization(options =>
            options.DataAnnotationLocalizerProvider = (type, factory) => factory.Create(dataAnnotations.AssemblyResources.GetValueOrDefault(type.Assembly, type))));
        services.AddRazorPages();

        modules.ForEach(module => module.ConfigureServices(context));
        modules.ForEach(module => module.PostConfigureServices(context));
        return services;
    }

    // Checks the validated object maps, then sets up errors meant for the user, embedded files,
    // routing, authentication, authorization, pages and controllers.
    public static void InitializeApplication(this WebApplication app)
    {
        var services = app.Services;
        foreach (var assembly in services.GetRequiredService<IOptions<GalralinAutoMapperOptions>>().Value.ValidatedAssemblies)
        {
            foreach (var profile in assembly.GetTypes().Where(type => type.IsSubclassOf(typeof(Profile))))
            {
                ((IGlobalConfiguration)services.GetRequiredService<MapperConfiguration>()).AssertConfigurationIsValid(profile.FullName!);
            }
        }
        app.Use(async (httpContext, next) =>
        {
            try
            {
                await next(httpContext).ConfigureAwait(false);
            }
            catch (UserFriendlyException exception) when (!httpContext.Response.HasStarted)
            {
                httpContext.Response.StatusCode = StatusCodes.Status400BadRequest;
                httpContext.Response.ContentType = "text/plain; charset=utf-8";
                await httpContext.Response.WriteAsync(exception.Message).ConfigureAwait(false);
            }
        });
        app.UseStaticFiles(new StaticFileOptions
        {
            FileProvider = new CompositeFileProvider(services.GetRequiredService<IOptions<GalralinVirtualFileSystemOptions>>().Value.FileSets)
        });
        app.UseRouting();
        app.UseAuthentication();
        app.UseAuthorization();
        app.MapRazorPages();
        app.MapControllers();
    }
}
