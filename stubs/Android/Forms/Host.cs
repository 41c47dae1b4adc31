// Stand-in for the Android device's screen and touch: the headless Xamarin.Forms platform keeps the app's
// pages in their platform state (IsPlatformEnabled, the Shell's page creation, dialogs waiting for an answer)
// and lets the host (the example, the tests) pump the main loop, read the screen and tap, type and answer.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public static class Host
    {
        const int QuietMs = 200;
        const int MaxMs = 15000;

        static Application _app;
        static Shell _shell;
        static readonly object Subscriber = new object();
        static readonly List<object> Dialogs = new List<object>(); // AlertArguments and PromptArguments, newest last

        internal static void Load(Application application)
        {
            Unload();
            _app = application;
            _app.DescendantAdded += OnDescendantAdded;
            _app.PropertyChanged += OnApplicationPropertyChanged;
            // Alerts and prompts are queued for the host to read and answer instead of being shown
            // as native Android dialogs, so the page's DisplayAlert or DisplayPromptAsync task
            // stays pending until Answer removes and completes it.
            MessagingCenter.Subscribe<Page, AlertArguments>(Subscriber, Page.AlertSignalName, (page, args) => Open(args));
            MessagingCenter.Subscribe<Page, PromptArguments>(Subscriber, Page.PromptSignalName, (page, args) => Open(args));
            ShowMainPage();
        }

        internal static void Unload()
        {
            if (_app == null)
                return;
            _app.DescendantAdded -= OnDescendantAdded;
            _app.PropertyChanged -= OnApplicationPropertyChanged;
            MessagingCenter.Unsubscribe<Page, AlertArguments>(Subscriber, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, PromptArguments>(Subscriber, Page.PromptSignalName);
            SetShell(null);
            lock (Dialogs)
                Dialogs.Clear();
            _app = null;
        }

        /// <summary>Runs the main loop's queued work until it is idle (waiting a little for work in flight).</summary>
        public static void Pump() => MainLoop.Instance.Run(QuietMs, MaxMs);

        /// <summary>Runs the action on the main loop, as Android runs lifecycle calls and input, then pumps.</summary>
        public static void Run(Action action)
        {
            MainLoop.Instance.Post(_ => action(), null);
            Pump();
        }

        /// <summary>The page on screen: the top of the Shell's navigation stack.</summary>
        public static Page CurrentPage => _app?.MainPage is Shell shell ? shell.CurrentPage : _app?.MainPage;

        /// <summary>Taps a list row by its number (from 1), a Button, ImageButton, Switch or ToolbarItem of the
        /// current page by x:Name (or ClassId), or a flyout entry by its text. False when there is none to tap.</summary>
        public static bool Tap(string name)
        {
            var tapped = false;
            Run(() => tapped = TapOnLoop(name));
            return tapped;
        }

        /// <summary>Types text, key by key, into an Entry of the current page (by x:Name or ClassId): the keyboard
        /// types into the focused entry, which may be a hidden one the page focuses (InCradlePage's PIN).</summary>
        public static bool Type(string name, string text)
        {
            var typed = false;
            Run(() =>
            {
                if (Descendants(CurrentPage).OfType<Entry>().FirstOrDefault(e => e.StyleId == name || e.ClassId == name) is Entry entry && entry.IsEnabled)
                {
                    // The entry is emptied first, whereas a real keyboard adds to the text already
                    // there. Keys past MaxLength are dropped, so MaxLength 4 and "123456" leave
                    // "1234".
                    entry.Text = "";
                    foreach (var key in text)
                        if (entry.MaxLength < 0 || entry.Text.Length < entry.MaxLength)
                            entry.Text += key;
                    typed = true;
                }
            });
            return typed;
        }

        /// <summary>The open dialog ("title: message [buttons]"), or null.</summary>
        public static string Dialog
        {
            get
            {
                lock (Dialogs)
                    if (Dialogs.Count > 0)
                        return Describe(Dialogs[Dialogs.Count - 1]);
                return global::Android.App.AlertDialog.HostOpen?.HostText;
            }
        }

        /// <summary>Answers the open dialog: an alert by its button's text or yes/no/ok/cancel, a prompt by the
        /// text to enter or cancel. False when no dialog is open or the answer fits none of its buttons.</summary>
        public static bool Answer(string text)
        {
            var answered = false;
            Run(() => answered = AnswerOnLoop(text));
            return answered;
        }

        /// <summary>The current screen as text: title, labels, list rows, buttons, toolbar, flyout, dialog.</summary>
        public static string Show()
        {
            var page = CurrentPage;
            var text = new StringBuilder();
            if (page == null)
                return "(no page)\n";
            var title = page.Title;
            if (string.IsNullOrEmpty(title) && _shell != null && page == ((IShellContentController)_shell.CurrentItem?.CurrentItem?.CurrentItem)?.Page)
                title = _shell.CurrentItem.CurrentItem.CurrentItem.Title;
            text.AppendLine($"== {title} ({page.GetType().Name}) ==");
            foreach (var item in page.ToolbarItems.Where(t => !string.IsNullOrEmpty(t.StyleId ?? t.Text)))
                text.AppendLine($"  [toolbar {item.StyleId}] {item.Text}{(item.IsEnabled ? "" : " (disabled)")}");
            ShowElement(page, text);
            if (_shell != null && FlyoutEnabled(page))
                text.AppendLine("  flyout: " + string.Join(" | ", FlyoutEntries().Select(FlyoutText)));
            var dialog = Dialog;
            if (dialog != null)
                text.AppendLine("[dialog] " + dialog);
            return text.ToString();
        }

        static void ShowElement(Element element, StringBuilder text)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            var name = element.StyleId ?? element.ClassId;
            switch (element)
            {
                case Label label when !string.IsNullOrEmpty(label.Text):
                    text.AppendLine($"  {(name == null ? "" : name + ": ")}{OneLine(label.Text)}");
                    return;
                case Button button:
                    text.AppendLine($"  [button {name}] {button.Text}{(button.IsEnabled ? "" : " (disabled)")}");
                    return;
                case ImageButton imageButton:
                    text.AppendLine($"  [button {name ?? (imageButton.Source as FileImageSource)?.File}]");
                    return;
                case Image image:
                    text.AppendLine($"  [image {name}] {(image.Source as FileImageSource)?.File ?? image.Source?.GetType().Name}");
                    return;
                case Entry entry:
                    text.AppendLine($"  [entry {name}] {(entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text)}");
                    return;
                case Switch toggle:
                    text.AppendLine($"  [switch {name}] {(toggle.IsToggled ? "on" : "off")}");
                    return;
                case ListView list:
                    var cells = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
                    for (var i = 0; i < cells.Count; i++)
                        text.AppendLine($"  {i + 1}. {string.Join(" | ", CellTexts(cells[i]))}");
                    return;
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
                ShowElement(child, text);
        }

        static IEnumerable<string> CellTexts(Cell cell)
        {
            switch (cell)
            {
                case TextCell textCell:
                    return new[] { textCell.Text, textCell.Detail }.Where(t => !string.IsNullOrEmpty(t));
                case ViewCell viewCell:
                    return Descendants(viewCell.View).OfType<Label>().Where(l => l.IsVisible && !string.IsNullOrEmpty(l.Text)).Select(l => OneLine(l.Text));
            }
            return Enumerable.Empty<string>();
        }

        static string OneLine(string text) => text.Trim().Replace("\r\n", " / ").Replace("\n", " / ");

        static bool TapOnLoop(string name)
        {
            var page = CurrentPage;
            if (page == null)
                return false;
            var list = Descendants(page).OfType<ListView>().FirstOrDefault(Visible);
            var cells = list == null ? null : ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            if (cells != null && int.TryParse(name, out var row) && row >= 1 && row <= cells.Count)
            {
                // Row 1 is index 0 of the templated cells. The tap goes straight to the ListView,
                // with no native row behind it.
                list.NotifyRowTapped(row - 1, cells[row - 1]);
                return true;
            }
            switch (Find(page, name))
            {
                case Button button when button.IsEnabled:
                    ((IButtonController)button).SendClicked();
                    return true;
                case ImageButton imageButton when imageButton.IsEnabled:
                    ((IButtonController)imageButton).SendClicked();
                    return true;
                case Switch toggle when toggle.IsEnabled:
                    // The toggle is flipped on the element itself, whereas Android's switch
                    // renderer sets IsToggled from the native control's checked change.
                    toggle.IsToggled = !toggle.IsToggled;
                    return true;
                case ToolbarItem item when item.IsEnabled:
                    ((IMenuItemController)item).Activate();
                    return true;
            }
            if (_shell == null || !FlyoutEnabled(page))
                return false;
            var entry = FlyoutEntries().FirstOrDefault(e => string.Equals(FlyoutText(e), name, StringComparison.OrdinalIgnoreCase));
            if (entry == null)
                return false;
            _shell.FlyoutIsPresented = true;
            ((IShellController)_shell).OnFlyoutItemSelected(entry);
            return true;
        }

        // A visible element of the page, or one of its toolbar items, by x:Name or ClassId.
        static Element Find(Page page, string name)
        {
            if (page == null)
                return null;
            var toolbarItem = page.ToolbarItems.FirstOrDefault(t => t.StyleId == name);
            if (toolbarItem != null)
                return toolbarItem;
            // An unnamed ImageButton goes by its picture's file name.
            return Descendants(page).FirstOrDefault(e => (e.StyleId == name || e.ClassId == name || (e is ImageButton b && b.StyleId == null && (b.Source as FileImageSource)?.File == name))
                && (!(e is VisualElement v) || Visible(v)));
        }

        static IEnumerable<Element> Descendants(Element element)
        {
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                yield return child;
                foreach (var descendant in Descendants(child))
                    yield return descendant;
            }
        }

        static bool Visible(VisualElement element)
        {
            for (Element e = element; e != null && !(e is Page); e = e.Parent)
                if (e is VisualElement v && !v.IsVisible)
                    return false;
            return true;
        }

        static bool FlyoutEnabled(Page page)
            => (page.IsSet(Shell.FlyoutBehaviorProperty) ? Shell.GetFlyoutBehavior(page) : _shell.FlyoutBehavior) != FlyoutBehavior.Disabled;

        static IEnumerable<Element> FlyoutEntries() => ((IShellController)_shell).GenerateFlyoutGrouping().SelectMany(group => group);

        static string FlyoutText(Element entry) => entry is BaseShellItem item ? item.Title : (entry as MenuItem)?.Text;

        static void Open(object dialog)
        {
            lock (Dialogs)
                Dialogs.Add(dialog);
            Console.WriteLine("[dialog] " + Describe(dialog));
        }

        static string Describe(object dialog)
        {
            switch (dialog)
            {
                case AlertArguments alert:
                    return $"{alert.Title}: {alert.Message} [{string.Join("/", new[] { alert.Accept, alert.Cancel }.Where(b => b != null))}]";
                case PromptArguments prompt:
                    return $"{prompt.Title}: {prompt.Message} [prompt: {prompt.Accept}/{prompt.Cancel}]";
            }
            return null;
        }

        static bool AnswerOnLoop(string text)
        {
            object dialog;
            lock (Dialogs)
                dialog = Dialogs.LastOrDefault();
            if (dialog == null)
                return AnswerAlertDialog(text);
            bool Is(string button) => button != null && string.Equals(text, button, StringComparison.OrdinalIgnoreCase);
            bool? result = null;
            string input = null;
            switch (dialog)
            {
                case AlertArguments alert:
                    // With no native buttons, yes or ok take Accept when the alert has one. An
                    // alert with only a cancel button takes ok as that button, so the awaited
                    // DisplayAlert gives false.
                    if (Is(alert.Accept) || (alert.Accept != null && (Is("yes") || Is("ok"))))
                        result = true;
                    else if (Is(alert.Cancel) || Is("no") || Is("cancel") || Is("ok"))
                        result = false;
                    break;
                case PromptArguments prompt:
                    result = !(Is(prompt.Cancel) || Is("cancel"));
                    // Only an accepted answer is cut to MaxLength, so MaxLength 4 and "123456"
                    // give "1234". A cancelled prompt gets null below.
                    input = result == true && prompt.MaxLength >= 0 && text.Length > prompt.MaxLength ? text.Substring(0, prompt.MaxLength) : text;
                    break;
            }
            if (result == null)
                return false;
            lock (Dialogs)
                Dialogs.Remove(dialog);
            if (dialog is AlertArguments answeredAlert)
                answeredAlert.SetResult(result.Value);
            else
                ((PromptArguments)dialog).SetResult(result == true ? input : null);
            return true;
        }

        // Android's own AlertDialog (its stand-in): a button by its text, or yes/ok and no/cancel.
        static bool AnswerAlertDialog(string text)
        {
            if (global::Android.App.AlertDialog.HostPress(text))
                return true;
            var yes = string.Equals(text, "yes", StringComparison.OrdinalIgnoreCase) || string.Equals(text, "ok", StringComparison.OrdinalIgnoreCase);
            var no = string.Equals(text, "no", StringComparison.OrdinalIgnoreCase) || string.Equals(text, "cancel", StringComparison.OrdinalIgnoreCase);
            return (yes || no) && global::Android.App.AlertDialog.HostPress(yes ? global::Android.Content.DialogButtonType.Positive : global::Android.Content.DialogButtonType.Negative);
        }

        static void ShowMainPage()
        {
            var page = _app.MainPage;
            if (page == null)
                return;
            // Android's renderers set IsPlatformEnabled as they build native views. Here the page
            // and every visual element already below it are marked at once, and later ones are
            // marked in OnDescendantAdded.
            page.IsPlatformEnabled = true;
            foreach (var element in Descendants(page).OfType<VisualElement>())
                element.IsPlatformEnabled = true;
            SetShell(page as Shell);
        }

        static void SetShell(Shell shell)
        {
            if (_shell != null)
                _shell.PropertyChanged -= OnShellPropertyChanged;
            _shell = shell;
            if (_shell == null)
                return;
            _shell.PropertyChanged += OnShellPropertyChanged;
            CreateShellPage();
        }

        // What the Shell's renderer does for the shown ShellContent: build its page.
        static void CreateShellPage() => ((IShellContentController)_shell.CurrentItem?.CurrentItem?.CurrentItem)?.GetOrCreateContent();

        static void OnShellPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == Shell.CurrentStateProperty.PropertyName)
                CreateShellPage();
        }

        static void OnDescendantAdded(object sender, ElementEventArgs e)
        {
            if (e.Element is VisualElement element)
                element.IsPlatformEnabled = true;
        }

        static void OnApplicationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Application.MainPage))
                ShowMainPage();
        }
    }
}
