// Stand-in of the Galralin framework: menus, their contributors and the permission filter.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Options;

namespace Ixtetor.Galralin.UI.Navigation;

public interface IMenuContributor
{
    Task ConfigureMenuAsync(MenuConfigurationContext context);
}

public static class StandardMenus
{
    public const string Main = "Main";
}

public class GalralinNavigationOptions
{
    public List<IMenuContributor> MenuContributors { get; } = new();
}

public class MenuConfigurationContext(ApplicationMenu menu, IServiceProvider serviceProvider)
{
    public ApplicationMenu Menu => menu;

    public IStringLocalizer GetLocalizer<TResource>() =>
        serviceProvider.GetRequiredService<IStringLocalizerFactory>().Create(typeof(TResource));
}

public class ApplicationMenu(string name)
{
    public string Name => name;

    public List<ApplicationMenuItem> Items { get; } = new();
}

public class ApplicationMenuItem(string name, string displayName, string url = null, string icon = null,
    int order = 1000, string requiredPermissionName = null)
{
    public string Name => name;
    public string DisplayName => displayName;
    public string Url => url;
    public string Icon => icon;
    public int Order => order;
    public string RequiredPermissionName => requiredPermissionName;
    public List<ApplicationMenuItem> Items { get; } = new();

    public ApplicationMenuItem AddItem(ApplicationMenuItem menuItem)
    {
        Items.Add(menuItem);
        return this;
    }
}

public static class GalralinCollectionExtensions
{
    public static void AddIfNotContains<T>(this ICollection<T> source, T item)
    {
        if (!source.Contains(item))
        {
            source.Add(item);
        }
    }
}

// Runs the contributors, then drops the items whose permission the user is not granted and the
// groups left with no items and no URL.
public class MenuManager(IServiceProvider serviceProvider, IAuthorizationService authorizationService, IOptions<GalralinNavigationOptions> options)
{
    public async Task<ApplicationMenu> GetAsync(string name, ClaimsPrincipal user)
    {
        var menu = new ApplicationMenu(name);
        foreach (var contributor in options.Value.MenuContributors)
        {
            await contributor.ConfigureMenuAsync(new MenuConfigurationContext(menu, serviceProvider)).ConfigureAwait(false);
        }
        await FilterAsync(menu.Items, user).ConfigureAwait(false);
        return menu;
    }

    private async Task FilterAsync(List<ApplicationMenuItem> items, ClaimsPrincipal user)
    {
        foreach (var item in items.ToList())
        {
            await FilterAsync(item.Items, user).ConfigureAwait(false);
            if (item.RequiredPermissionName != null && !(await authorizationService.AuthorizeAsync(user, item.RequiredPermissionName).ConfigureAwait(false)).Succeeded
                || item.Items.Count == 0 && item.Url == null)
            {
                items.Remove(item);
            }
        }
        items.Sort((left, right) => left.Order.CompareTo(right.Order));
    }
}
