/*
 * Adds the batching module to the main menu as a top-level group item with one child link to the
 * entity batch list. The link is shown only to users who hold its permission. Menus other than the
 * main menu are left unchanged. ConfigureMainMenuAsync does nothing, so all of the items come from
 * AddModuleMenu.
 */
using System.Threading.Tasks;
using Ixtetor.Galralin.Batching.Localization;
using Ixtetor.Galralin.Batching.Web.Menus;
using Ixtetor.Galralin.UI.Navigation;

namespace Ixtetor.Galralin.Batching.Web.Menus
{
    public class BatchingMenuContributor : IMenuContributor
    {
        public async Task ConfigureMenuAsync(MenuConfigurationContext context)
        {
            // The name check keeps the batching entries out of any other menu this contributor is
            // asked to configure.
            if (context.Menu.Name == StandardMenus.Main)
            {
                await ConfigureMainMenuAsync(context).ConfigureAwait(false);
                // The group item has to exist before AddMenuItemEntityBatches can attach a child
                // to it, so both steps run in this method.
                await AddModuleMenu(context).ConfigureAwait(false);
            }
        }

        private Task AddModuleMenu(MenuConfigurationContext context)
        {
            var parentMenu = AddModuleMenuItem(context);
            AddMenuItemEntityBatches(context, parentMenu);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Builds the group item from GroupName and the localized Menu:Batching text. Order 1000
        /// sets where the group sorts among the main-menu items. The method returns the item that
        /// it created so that child links can be added to it.
        /// </summary>
        private static ApplicationMenuItem AddModuleMenuItem(MenuConfigurationContext context)
        {
            var galralinBatchingMenu = new ApplicationMenuItem(
                    GalralinBatchingMenus.GroupName,
                    context.GetLocalizer<GalralinBatchingResource>()["Menu:Batching"],
                    icon: "fa fa-wind",
                    order: 1000
               );
            context.Menu.Items.AddIfNotContains(galralinBatchingMenu);
            return galralinBatchingMenu;
        }

        private Task ConfigureMainMenuAsync(MenuConfigurationContext context)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// The child link points at the entity batch Index page. requiredPermissionName hides the
        /// link from users who lack GalralinBatching.EntityBatches.
        /// </summary>
        private static void AddMenuItemEntityBatches(MenuConfigurationContext context, ApplicationMenuItem parentMenu)
        {
            parentMenu.AddItem(
                        new ApplicationMenuItem(
                            GalralinBatchingMenus.EntityBatches,
                            context.GetLocalizer<GalralinBatchingResource>()["Menu:EntityBatches"],
                            url: "/Batching/EntityBatches",
                            icon: "fa fa-layer-group",
                            requiredPermissionName: "GalralinBatching.EntityBatches"
                        ));
        }
    }
}
