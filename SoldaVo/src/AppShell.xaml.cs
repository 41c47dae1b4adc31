/*
 * Sets up the app's Shell navigation and rebuilds the flyout's action menu items each time the
 * shopping cart item appears. Whether each item is present depends on ConfigMB.IsAdminMode, read
 * again on every rebuild, so a change of admin mode shows up the next time the cart item appears.
 * The lock, settings and close handlers repeat the admin check themselves: when it fails they
 * close the flyout and show an alert instead of acting. Navigation pushes registered routes
 * relative to the current page, and the clear action also deletes all document positions from the
 * database.
 */
using SoldaVo.Languages;
using SoldaVo.Models;
using SoldaVo.ViewModels;
using SoldaVo.Views;
using System;
using Xamarin.Forms;

namespace SoldaVo
{
    public partial class AppShell : Shell
    {
        bool CheckIsExist;
        public AppShell()
        {
            InitializeComponent();
            BindingContext = new AppShellViewModel();
            // This first title carries no admin suffix; the Appearing handler later appends "
            // (Admin)" when admin mode is on.
            MenuMyShoppingCart.Title = LanguageResources.menuMyShoppingCart;
            // The route names registered here must match the strings the click handlers pass to
            // GoToAsync, such as "SettingsPage" and "InCradlePage".
            Routing.RegisterRoute(nameof(ItemDetailPage), typeof(ItemDetailPage));
            Routing.RegisterRoute(nameof(NewItemPage), typeof(NewItemPage));
            Routing.RegisterRoute(nameof(DocPositionsPage), typeof(DocPositionsPage));
            Routing.RegisterRoute(nameof(AboutJSPage), typeof(AboutJSPage));
            Routing.RegisterRoute(nameof(SettingsPage), typeof(SettingsPage));
            Routing.RegisterRoute(nameof(UnCradlePage), typeof(UnCradlePage));
            Routing.RegisterRoute(nameof(InCradlePage), typeof(InCradlePage));
            // Because this subscribes to Appearing rather than running once, the menu items are
            // re-evaluated against the current admin mode on every appearance.
            MenuMyShoppingCart.Appearing += MenuMyShoppingCart_Appearing;
        }

        /// <summary>
        /// Adds, replaces or removes one flyout item, using the AutomationId as its key. The item
        /// belongs in the menu when onlyForAdmin is false, or when admin mode is on.
        /// </summary>
        void MenuItemShowHide(MenuItem mi, string itemName, bool onlyForAdmin)
        {
            bool IsAdmin = ConfigMB.IsAdminMode;
            var d = Shell.Current.Items;
            mi.AutomationId = itemName;
            ShellItem item = null;
            // The loop does not stop at the first match, so if several items share the key, the
            // last one is the one replaced or removed.
            foreach (var a in d)
            {
                if (mi.AutomationId == a.AutomationId)
                {
                    item = a;
                }
            }

            if (item == null)
            {
                if ((IsAdmin && onlyForAdmin)||(!onlyForAdmin))
                {
                    Shell.Current.Items.Add(mi);
                }
            }
            else
            {
                // For example, with onlyForAdmin true and admin mode off, an existing "MenuLock"
                // item is removed and nothing is added.
                if (!IsAdmin && onlyForAdmin)
                {
                    Shell.Current.Items.Remove(item);
                }
                else
                {
                    // The old item is removed and the new one appended, so the new handler and
                    // text are used and replaced items end up in the order of the calls in the
                    // Appearing handler.
                    Shell.Current.Items.Remove(item);
                    Shell.Current.Items.Add(mi);
                }
            }
        }

        void MenuMyShoppingCart_Appearing(object sender, EventArgs e)
        {
            var adminLabel = (ConfigMB.IsAdminMode) ? " (Admin)" : "";
            MenuMyShoppingCart.Title = LanguageResources.menuMyShoppingCart + adminLabel;
            MenuItem menu = new MenuItem();
            menu.Clicked += MenuItemClearAll_Clicked;
            menu.Text = LanguageResources.menuClear;
            menu.IconImageSource = "img_delete_v48";
            // The parameter is negated: when par_ShowClearShoppingInMenu is true, onlyForAdmin is
            // false and every user sees the item; when it is false, only admins see it.
            MenuItemShowHide(menu, "MenuClearAll", !Parameters.par_ShowClearShoppingInMenu);
            menu = new MenuItem();
            menu.Clicked += MenuItemUnCradle_Clicked;
            menu.Text = LanguageResources.menuLock;
            menu.IconImageSource = "img_lock";
            MenuItemShowHide(menu, "MenuLock", true);
            menu = new MenuItem();
            menu.Clicked += MenuItemSettings_Clicked;
            menu.Text = LanguageResources.menuSettings;
            menu.IconImageSource = "img_settings";
            MenuItemShowHide(menu, "MenuSettings", true);
            menu = new MenuItem();
            menu.Clicked += MenuItemAbout_Clicked;
            menu.Text = LanguageResources.menuAbout;
            menu.IconImageSource = "tab_about";
            MenuItemShowHide(menu, "MenuAbout",false);
            menu = new MenuItem();
            menu.Clicked += MenuItemClose_Clicked;
            menu.Text = LanguageResources.menuClose;
            menu.IconImageSource = "img_close_v5";
            MenuItemShowHide(menu, "MenuClose", true);
        }

        void MenuMyShoppingCart_Disappearing(object sender, EventArgs e)
        {}

        void Current_Navigated(object sender, ShellNavigatedEventArgs e)
        {
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
        }

        async void OnMenuItemClicked(object sender, EventArgs e)
        {
            // The leading "//" makes this an absolute route, which replaces the navigation stack
            // with LoginPage instead of pushing onto it.
            await Shell.Current.GoToAsync("//LoginPage");
        }

        async void MenuItemUnCradle_Clicked(object sender, EventArgs e)
        {
            if (!ConfigMB.IsAdminMode)
            {
                Shell.Current.FlyoutIsPresented = false;
                await DisplayAlert(LanguageResources.txtAppName, LanguageResources.msgOnlyForAdmin, LanguageResources.btnOK);
                return;
            }
            // Leaving admin mode before navigating means the next menu rebuild hides the
            // admin-only items.
            ConfigMB.IsAdminMode = false;
            await Shell.Current.GoToAsync("InCradlePage");
            Shell.Current.FlyoutIsPresented = false;


        }

        async void MenuItemClearAll_Clicked(object sender, EventArgs e)
        {
            var result = await DisplayAlert(LanguageResources.txtAppName, LanguageResources.msgClearAll, LanguageResources.btnYes, LanguageResources.btnNo);
            if (result)
            {
                // After deleting, the code pushes DocPositionsPage and immediately pops it with
                // "..".
                await App.Database.DeleteAllDocPositionsAsync();
                await Shell.Current.GoToAsync("DocPositionsPage");
                await Shell.Current.GoToAsync("..");
            }
            // The flyout closes whether or not the user confirmed.
            Shell.Current.FlyoutIsPresented = false;
        }

        bool Check()
        {
            return ConfigMB.IsAdminMode;
        }

        async void MenuItemClose_Clicked(object sender, EventArgs e)
        {
            if (!ConfigMB.IsAdminMode)
            {
                Shell.Current.FlyoutIsPresented = false;
                await DisplayAlert(LanguageResources.txtAppName, LanguageResources.msgOnlyForAdmin, LanguageResources.btnOK);
                return;
            }
            // The exit confirmation is only asked after the admin check has passed.
            var result = await DisplayAlert(LanguageResources.txtAppName, LanguageResources.msgExit, LanguageResources.btnYes, LanguageResources.btnNo);
            if (result)
            {
                // The app's process has no main window to close on a phone, so it is ended.
                var appProcess = System.Diagnostics.Process.GetCurrentProcess();
                appProcess.Kill();
            }
            else
            {
                Shell.Current.FlyoutIsPresented = false;
            }
        }

        async System.Threading.Tasks.Task<bool> LogOn()
        {
            bool ret = false;


            // This accepts at most 4 characters from a numeric keyboard; the cancel button gives
            // null.
            var tmp = await DisplayPromptAsync(LanguageResources.txtAppName, "", LanguageResources.btnOK, LanguageResources.btnCancel, "", 4, Keyboard.Numeric, "");
            // Any non-empty entry counts as success, whatever its digits; an empty entry or a
            // cancel returns false.
            if (!string.IsNullOrEmpty(tmp))
            {
                ret = true;
            }

            return ret;
        }

        async void MenuItemAbout_Clicked(object sender, EventArgs e)
        {
            // There is no admin check here, which matches the About item being added with
            // onlyForAdmin false.
            await Shell.Current.GoToAsync("AboutJSPage");
            Shell.Current.FlyoutIsPresented = false;
        }

        /// <summary>
        /// This only shows the alert and returns nothing, and being async void, callers cannot
        /// await it or learn the outcome.
        /// </summary>
        async void IsAdminValidation()
        {
            if (!ConfigMB.IsAdminMode)
            {
               await DisplayAlert(LanguageResources.txtAppName, LanguageResources.msgOnlyForAdmin, LanguageResources.btnOK);
            }
        }

        async void MenuItemSettings_Clicked(object sender, EventArgs e)
        {
            if (!ConfigMB.IsAdminMode)
            {
                Shell.Current.FlyoutIsPresented = false;
                await DisplayAlert(LanguageResources.txtAppName, LanguageResources.msgOnlyForAdmin, LanguageResources.btnOK);
                return;
            }

            await Shell.Current.GoToAsync("SettingsPage");
            Shell.Current.FlyoutIsPresented = false;

        }

        /// <summary>
        /// Rebuilds the title with the same rule as the Appearing handler, so the admin suffix also
        /// follows property changes on the cart item.
        /// </summary>
        void MenuMyShoppingCart_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var adminLabel = (ConfigMB.IsAdminMode) ? " (Admin)" : "";
            MenuMyShoppingCart.Title = LanguageResources.menuMyShoppingCart + adminLabel;

        }

        void MenuSettings_PropertyChanging(object sender, PropertyChangingEventArgs e)
        {}
        void MenuMyShoppingCart_BindingContextChanged(object sender, EventArgs e)
        {
            
        }

        void MenuSettings_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            
        }

        void TestMenu_BindingContextChanged(object sender, EventArgs e)
        {
            
        }
    }
}
