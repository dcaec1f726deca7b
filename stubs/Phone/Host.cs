// Part of the phone stand-in: the host's part of starting the app, its life cycle, its dialogs,
// and what a person does on the screen (type, click, tap, pick, toggle, follow a link, go back).
using System.Collections;
using System.Reflection;
using Microsoft.Maui.Controls.Internals;
using SolbeTro;
using WebView = Microsoft.Maui.Controls.WebView;

namespace Phone
{
    public class Host
    {
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        Page mShown;
        Action<string> mPending;
        IMauiContext mContext;

        public UiThread Ui { get; private set; }
        public App App { get; private set; }
        public Window Window { get; private set; }
        public PhoneLauncher Launcher { get; } = new PhoneLauncher();
        public PhoneGeolocation Geolocation { get; } = new PhoneGeolocation();
        public PhoneClipboard Clipboard { get; } = new PhoneClipboard();

        /// <summary>
        /// Answers for the dialogs to come, taken in turn before any typed answer.
        /// </summary>
        public Queue<string> Answers { get; } = new Queue<string>();

        /// <summary>
        /// The dialogs shown so far, as printed.
        /// </summary>
        public List<string> Dialogs { get; } = new List<string>();

        /// <summary>
        /// Starts the app as the phone does: platform services, MauiProgram, the window, start.
        /// </summary>
        public static Host Start(string DataFolder, string ServerUrl, double Latitude, double Longitude)
        {
            Host lHost = new Host();
            lHost.Ui = new UiThread();
            SynchronizationContext.SetSynchronizationContext(lHost.Ui);
            DispatcherProvider.SetCurrent(lHost.Ui);
            SetService(typeof(FileSystem), "SetCurrent", new PhoneFileSystem(DataFolder));
            lHost.Geolocation.Position = new Location(Latitude, Longitude);
            SetService(typeof(Microsoft.Maui.Devices.Sensors.Geolocation), "SetDefault", lHost.Geolocation);
            SetService(typeof(Microsoft.Maui.ApplicationModel.Launcher), "SetDefault", lHost.Launcher);
            SetService(typeof(Microsoft.Maui.ApplicationModel.DataTransfer.Clipboard), "SetDefault", lHost.Clipboard);
            SetService(typeof(DeviceInfo), "SetCurrent", new PhoneDeviceInfo());
            DependencyService.Register<IBle, PhoneBle>();
            DependencyService.Register<IFontNamedSizeService, PhoneFontSizes>();
            Network.Watch();

            MauiApp lMauiApp = MauiProgram.CreateMauiApp();
            lHost.mContext = new MauiContext(lMauiApp.Services);
            if (!string.IsNullOrEmpty(ServerUrl))
                WebHelpers.DefaultUrl = ServerUrl;
            App.LogAppStatus("Activated");
            lHost.App = (App)lMauiApp.Services.GetRequiredService<IApplication>();
            lHost.Window = (Window)((IApplication)lHost.App).CreateWindow(null);
            lHost.HookDialogs();

            ((IWindow)lHost.Window).Created();
            ((IWindow)lHost.Window).Activated();
            lHost.Settle();
            return lHost;
        }

        static void SetService(Type Owner, string Method, object Service)
        {
            Owner.GetMethod(Method, All).Invoke(null, new[] { Service });
        }

        /// <summary>
        /// The page on the screen: the top modal page, or the window's page.
        /// </summary>
        public Page Shown
        {
            get { return Window.Navigation.ModalStack.LastOrDefault() ?? Window.Page; }
        }

        /// <summary>
        /// Lets the app finish what it started, and tells pages they appear and disappear.
        /// </summary>
        public void Settle(double Seconds = 0)
        {
            for (int i = 0; i < 20; i++)
            {
                Ui.Pump(TimeSpan.FromMilliseconds(Seconds > 0 ? Seconds * 1000 : 150), TimeSpan.FromSeconds(Math.Max(Seconds, 20)));
                Seconds = 0;
                HookDialogs();
                Page lShown = Shown;
                if (lShown == mShown)
                    break;
                mShown?.SendDisappearing();
                mShown = lShown;
                typeof(VisualElement).GetProperty("IsPlatformEnabled", All)?.SetValue(lShown, true);
                Console.WriteLine($"[screen] {lShown.GetType().Name}");
                // Only views without a handler get a Browser, and only when the page on screen
                // changes, so a WebView added to a page already shown keeps no handler here, while
                // MAUI on a device gives every view added to a shown page its handler.
                foreach (WebView lWebView in Descendants(lShown).OfType<WebView>().Where(v => v.Handler == null))
                {
                    Browser lBrowser = new Browser();
                    lBrowser.SetMauiContext(mContext);
                    lWebView.Handler = lBrowser;
                }
                lShown.SendAppearing();
            }
        }

        /// <summary>
        /// Lets the app run until Done holds, or Seconds have passed.
        /// </summary>
        public bool WaitUntil(Func<bool> Done, double Seconds = 30)
        {
            DateTime lEnd = DateTime.Now.AddSeconds(Seconds);
            while (!Done() && DateTime.Now < lEnd)
                Settle(0.1);
            return Done();
        }

        public void Sleep()
        {
            App.LogAppStatus("Paused");
            ((IWindow)Window).Deactivated();
            ((IWindow)Window).Stopped();
            Settle();
        }

        public void Resume()
        {
            App.LogAppStatus("Resumed");
            ((IWindow)Window).Resumed();
            ((IWindow)Window).Activated();
            Settle();
        }

        /// <summary>
        /// Answers the window's dialogs; MAUI drops the answerer when the window's page changes, so
        /// it is set again each time the screen settles.
        /// </summary>
        void HookDialogs()
        {
            object lManager = typeof(Window).GetProperty("AlertManager", All).GetValue(Window);
            FieldInfo lField = lManager.GetType().GetField("_subscription", All);
            if (lField.GetValue(lManager) is DialogProxy)
                return;
            Type lInterface = typeof(Window).Assembly.GetType("Microsoft.Maui.Controls.Platform.IAlertManagerSubscription");
            DialogProxy lProxy = (DialogProxy)DispatchProxy.Create(lInterface, typeof(DialogProxy));
            lProxy.Host = this;
            lField.SetValue(lManager, lProxy);
        }

        /// <summary>
        /// Shows a dialog and takes its answer, now from Answers or later from a typed answer.
        /// A dialog with one button needs no answer.
        /// </summary>
        internal void Ask(string Text, bool NeedsAnswer, Action<string> Answer)
        {
            Dialogs.Add(Text);
            Console.WriteLine($"[dialog] {Text}");
            // A dialog with no accept button is answered at once with null here, so the code
            // awaiting it goes on without a pause, unlike a device, where DisplayAlert completes
            // only when the person dismisses it.
            if (!NeedsAnswer)
                Answer(null);
            else if (Answers.Count > 0)
                Answer(Answers.Dequeue());
            else
                mPending = Answer;
        }

        public void Answer(string Text)
        {
            Action<string> lPending = mPending;
            mPending = null;
            if (lPending == null)
                Answers.Enqueue(Text);
            else
                lPending(Text);
            Settle();
        }

        /// <summary>
        /// A named element of the page on the screen: a field of the page, as x:Name makes one.
        /// </summary>
        public T Find<T>(string Name) where T : class
        {
            // PARENT/TEXT: a button or element of that type inside the named element.
            Element lParent = Shown;
            string lWhere = $"{Shown.GetType().Name} has no element";
            if (Name.Contains('/'))
            {
                string[] lPath = Name.Split('/', 2);
                lParent = Find<Element>(lPath[0]);
                lWhere = $"{lPath[0]} holds no";
                Name = lPath[1];
            }
            for (Type lType = Shown.GetType(); lType != null && lParent == Shown; lType = lType.BaseType)
            {
                FieldInfo lField = lType.GetField(Name, All | BindingFlags.DeclaredOnly);
                if (lField != null && typeof(Element).IsAssignableFrom(lField.FieldType))
                    return lField.GetValue(lField.IsStatic ? null : Shown) as T ?? throw new InvalidOperationException($"{Name} is not a {typeof(T).Name}");
            }
            // An element without a name is found by its type or a button by its text, the first, or
            // with #N the Nth.
            int lNth = 1;
            int lHash = Name.LastIndexOf('#');
            if (lHash > 0 && int.TryParse(Name.Substring(lHash + 1), out int lNumber))
            {
                lNth = lNumber;
                Name = Name.Substring(0, lHash);
            }
            T lFound = Descendants(lParent).Where(e => e.GetType().Name == Name || (e as Button)?.Text == Name).ElementAtOrDefault(lNth - 1) as T;
            return lFound ?? throw new InvalidOperationException($"{lWhere} {Name}" + (lNth > 1 ? $"#{lNth}" : ""));
        }

        static IEnumerable<Element> Descendants(Element Parent)
        {
            foreach (Element lChild in ((IElementController)Parent).LogicalChildren)
            {
                yield return lChild;
                foreach (Element lGrandChild in Descendants(lChild))
                    yield return lGrandChild;
            }
        }

        public void Type(string Name, string Text)
        {
            Find<InputView>(Name).Text = Text;
            Settle();
        }

        public void Click(string Name)
        {
            ((IButtonController)Find<Button>(Name)).SendClicked();
            Settle();
        }

        public void Tap(string Name)
        {
            View lView = Find<View>(Name);
            if (lView is Button)
            {
                Click(Name);
                return;
            }
            MethodInfo lSend = typeof(TapGestureRecognizer).GetMethod("SendTapped", All);
            // Each TapGestureRecognizer is fired once, whatever its NumberOfTapsRequired, while on
            // a device a recognizer that asks for two taps needs two taps.
            foreach (TapGestureRecognizer lTap in lView.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                lSend.Invoke(lTap, new object[] { lView, null });
            Settle();
        }

        public void Select(string Name, int Index)
        {
            View lView = Find<View>(Name);
            if (lView is Picker lPicker)
                lPicker.SelectedIndex = Index;
            else if (lView is ItemsView<Cell> lList)
                ((ListView)lList).SelectedItem = lList.ItemsSource.Cast<object>().ElementAt(Index);
            else if (lView is SelectableItemsView lItems)
                lItems.SelectedItem = lItems.ItemsSource.Cast<object>().ElementAt(Index);
            Settle();
        }

        public void Toggle(string Name)
        {
            View lView = Find<View>(Name);
            if (lView is Switch lSwitch)
                lSwitch.IsToggled = !lSwitch.IsToggled;
            else if (lView is CheckBox lCheck)
                lCheck.IsChecked = !lCheck.IsChecked;
            Settle();
        }

        /// <summary>
        /// Follows a link in the named WebView, as a tap on it in the page does.
        /// </summary>
        public void Link(string Name, string Url)
        {
            ((Browser)Find<WebView>(Name).Handler).LoadUrl(Url);
            Settle();
        }

        public void PickDate(string Name, DateTime Date)
        {
            Find<DatePicker>(Name).Date = Date;
            Settle();
        }

        public void Back()
        {
            // With no modal page open, a back press the page does not handle does nothing here,
            // whereas the Android back button on the root page leaves the app.
            if (!Shown.SendBackButtonPressed() && Window.Navigation.ModalStack.Count > 0)
                Window.Navigation.PopModalAsync();
            Settle();
        }

        /// <summary>
        /// The page on the screen: its type and each named element with its text, value, items and
        /// whether it is visible; a visible named layout also lists the texts of its unnamed labels.
        /// </summary>
        public string Show()
        {
            var lText = new System.Text.StringBuilder();
            lText.AppendLine($"page {Shown.GetType().Name}");
            List<FieldInfo> lFields = new List<FieldInfo>();
            for (Type lType = Shown.GetType(); lType != typeof(Page) && lType != null; lType = lType.BaseType)
                lFields.AddRange(lType.GetFields(All | BindingFlags.DeclaredOnly).Where(f => !f.IsStatic && typeof(View).IsAssignableFrom(f.FieldType)));
            HashSet<object> lNamed = lFields.Select(f => f.GetValue(Shown)).Where(v => v != null).ToHashSet();
            foreach (FieldInfo lField in lFields)
            {
                if (lField.GetValue(Shown) is View lView)
                    lText.AppendLine($"  {lField.Name}: {Describe(lView, lNamed)}");
            }
            return lText.ToString();
        }

        static string Describe(View View, HashSet<object> Named)
        {
            List<string> lParts = new List<string>() { View.GetType().Name };
            switch (View)
            {
                case Label lLabel: lParts.Add($"\"{lLabel.Text}\""); break;
                case Button lButton: lParts.Add($"\"{lButton.Text}\""); break;
                case InputView lInput: lParts.Add($"\"{lInput.Text}\""); break;
                case Switch lSwitch: lParts.Add(lSwitch.IsToggled ? "on" : "off"); break;
                case CheckBox lCheck: lParts.Add(lCheck.IsChecked ? "checked" : "unchecked"); break;
                case DatePicker lDate: lParts.Add(lDate.Date?.ToString("yyyy-MM-dd")); break;
                case Slider lSlider: lParts.Add(lSlider.Value.ToString()); break;
                case WebView lWebView: lParts.Add((lWebView.Handler as Browser)?.Address); break;
                case Microsoft.Maui.Controls.Maps.Map lMap:
                    IEnumerable<Microsoft.Maui.Controls.Maps.Pin> lPins = lMap.Pins.Concat((lMap as CMMap)?.CustomPins ?? new List<CMMarker>());
                    lParts.Add($"pins [{string.Join(" | ", lPins.Select(p => string.Create(System.Globalization.CultureInfo.InvariantCulture, $"{p.Label} {p.Location?.Latitude:0.#####},{p.Location?.Longitude:0.#####}")))}]");
                    lParts.Add($"elements [{string.Join(" | ", lMap.MapElements.Select(e => e is Microsoft.Maui.Controls.Maps.Polyline l ? $"Polyline {l.Geopath.Count} points" : $"{e.GetType().Name} 1 point"))}]");
                    break;
                case Picker lPicker:
                    lParts.Add($"[{string.Join(" | ", ((IEnumerable)lPicker.ItemsSource ?? lPicker.Items).Cast<object>().Select(ItemText))}]");
                    lParts.Add($"selected {lPicker.SelectedIndex}");
                    break;
                case ItemsView<Cell> lList:
                    lParts.Add($"[{string.Join(" | ", (lList.ItemsSource ?? new object[0]).Cast<object>().Select(ItemText))}]");
                    break;
                case ItemsView lItems:
                    lParts.Add($"[{string.Join(" | ", (lItems.ItemsSource ?? new object[0]).Cast<object>().Select(ItemText))}]");
                    break;
            }
            if (!View.IsVisible)
                lParts.Add("hidden");
            else if (View is Layout lLayout)
            {
                List<string> lTexts = Labels(lLayout, Named).ToList();
                if (lTexts.Count > 0)
                    lParts.Add("texts: " + string.Join(" | ", lTexts));
            }
            return string.Join(" ", lParts);
        }

        static IEnumerable<string> Labels(Element Parent, HashSet<object> Named)
        {
            foreach (Element lChild in ((IElementController)Parent).LogicalChildren)
            {
                if (Named.Contains(lChild) || (lChild is VisualElement lVisual && !lVisual.IsVisible))
                    continue;
                if (lChild is Label lLabel && !string.IsNullOrEmpty(lLabel.Text) && lLabel.FontFamily != "FontAwesome")
                    yield return lLabel.Text;
                foreach (string lText in Labels(lChild, Named))
                    yield return lText;
            }
        }

        /// <summary>
        /// An item as a list shows it: its text, or its name, message or place.
        /// </summary>
        public static string ItemText(object Item)
        {
            string lText = Item?.ToString();
            if (Item == null || lText != Item.GetType().FullName)
                return lText;
            foreach (string lName in new[] { "Name", "CommandName", "Message", "Location", "Label", "Desc" })
            {
                object lValue = Item.GetType().GetProperty(lName)?.GetValue(Item);
                if (lValue != null)
                    return lValue.ToString();
            }
            return lText;
        }
    }

    /// <summary>
    /// Takes MAUI's requests to show an alert, an action sheet or a prompt.
    /// </summary>
    public class DialogProxy : DispatchProxy
    {
        internal Host Host;

        protected override object Invoke(MethodInfo Method, object[] Args)
        {
            switch (Args[1])
            {
                case AlertArguments lAlert:
                    // An alert counts as accepted when the answer equals its accept text or is
                    // "yes" in any case, so "yes" accepts an alert whose accept button reads "OK";
                    // on a device only a tap on the accept button gives true.
                    Host.Ask($"{lAlert.Title}: {lAlert.Message} [{lAlert.Accept} / {lAlert.Cancel}]", lAlert.Accept != null,
                        a => lAlert.SetResult(a != null && (a == lAlert.Accept || a.Equals("yes", StringComparison.OrdinalIgnoreCase))));
                    break;
                case ActionSheetArguments lSheet:
                    Host.Ask($"{lSheet.Title}: [{string.Join(" | ", lSheet.Buttons)}] [{lSheet.Cancel}]", true, a => lSheet.SetResult(a));
                    break;
                case PromptArguments lPrompt:
                    Host.Ask($"{lPrompt.Title}: {lPrompt.Message} [{lPrompt.Accept} / {lPrompt.Cancel}]", true, a => lPrompt.SetResult(a));
                    break;
            }
            return null;
        }
    }
}
