// Stand-in for the phone platform: starts the app's own App, does what a platform's renderers do when
// the top page changes, shows alerts, prints the screen as text and takes typed taps.
using System.Reflection;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace SOLNONEX.Firearm.PhoneHost
{
    public class Phone
    {
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(60);

        /// <summary>Xamarin.Forms' named colours, to print a button's background by its name.</summary>
        private static readonly FieldInfo[] ColorFields = typeof(Color).GetFields(BindingFlags.Public | BindingFlags.Static)
            .Where(f => f.FieldType == typeof(Color)).ToArray();

        private readonly UiLoop _loop;
        private readonly List<AlertArguments> _alerts = new List<AlertArguments>();
        private Page _top;

        public Application App { get; private set; }

        /// <summary>The page on top of the navigation stack.</summary>
        public Page Top => _top;

        /// <summary>The alert that waits for an answer, or null.</summary>
        public AlertArguments Alert => _alerts.FirstOrDefault();

        private Phone(TextWriter output)
        {
            _loop = new UiLoop();
            SynchronizationContext.SetSynchronizationContext(_loop);
            Device.PlatformServices = new HostPlatformServices(_loop, output);
            DependencyService.Register<ISystemResourcesProvider, HostSystemResources>();
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) => _alerts.Add(alert));
            Run(() => App = new App());
        }

        /// <summary>
        /// Starts the app on this thread; OpenUri calls are written to output (the console when null).
        /// </summary>
        public static Phone Start(TextWriter output = null)
        {
            return new Phone(output ?? Console.Out);
        }

        public void Stop()
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
        }

        /// <summary>Runs one action on the UI loop, then the loop until the app is idle.</summary>
        public T Run<T>(Func<T> action)
        {
            var result = action();
            _loop.RunUntilIdle(SyncTop, () => _alerts.Count > 0, Timeout);
            return result;
        }

        public void Run(Action action)
        {
            Run(() => { action(); return true; });
        }

        /// <summary>
        /// Taps the visible view with that x:Name, ClassId or text: a Button is clicked, any other
        /// view, or else its nearest parent that has them, gets its tap recognizers.
        /// </summary>
        public bool Tap(string name)
        {
            var view = Find(name);
            if (view == null)
                return false;
            if (view is Button button)
            {
                Run(button.SendClicked);
                return true;
            }
            var target = view;
            while (target != null && !target.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
                target = target.Parent as View;
            if (target == null)
                return false;
            Run(() =>
            {
                foreach (var tap in target.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                    tap.SendTapped(target);
            });
            return true;
        }

        /// <summary>Sets the text of the visible Entry with that x:Name.</summary>
        public bool Type(string name, string text)
        {
            if (!(Find(name) is Entry entry))
                return false;
            Run(() => entry.Text = text);
            return true;
        }

        /// <summary>Answers the waiting alert with the button that has that text.</summary>
        public bool Answer(string button)
        {
            var alert = Alert;
            if (alert == null || (button != alert.Accept && button != alert.Cancel))
                return false;
            _alerts.Remove(alert);
            Run(() => alert.SetResult(button == alert.Accept));
            return true;
        }

        /// <summary>The hardware back button: pops the top page.</summary>
        public bool Back()
        {
            if (!(App.MainPage is NavigationPage navigation) || navigation.StackDepth < 2)
                return false;
            Run(() => navigation.PopAsync());
            return true;
        }

        /// <summary>The top page's class name, then each visible element in tree order.</summary>
        public string Screen()
        {
            var text = new StringBuilder();
            text.AppendLine("== " + _top?.GetType().Name);
            if (_top != null)
                foreach (var element in Visible(_top))
                {
                    var line = Describe(element);
                    if (line != null)
                        text.AppendLine(line);
                }
            var alert = Alert;
            if (alert != null)
                text.AppendLine(string.Format("ALERT {0}: {1}{2}{3}", alert.Title, alert.Message,
                    alert.Accept != null ? " [" + alert.Accept + "]" : "", alert.Cancel != null ? " [" + alert.Cancel + "]" : ""));
            return text.ToString();
        }

        /// <summary>
        /// One typed command: tap X, type X text, answer X, back. Returns the screen, or a short
        /// message when the command names nothing on the screen.
        /// </summary>
        public string Command(string line)
        {
            var parts = line.Trim().Split(' ', 2);
            var argument = parts.Length > 1 ? parts[1] : "";
            bool done;
            switch (parts[0])
            {
                case "tap":
                    done = Tap(argument);
                    break;
                case "type":
                    var words = argument.Split(' ', 2);
                    done = Type(words[0], words.Length > 1 ? words[1] : "");
                    break;
                case "answer":
                    done = Answer(argument);
                    break;
                case "back":
                    done = Back();
                    break;
                default:
                    return "commands: tap X, type X text, answer X, back, quit" + Environment.NewLine;
            }
            return done ? Screen() : "not on the screen: " + line.Trim() + Environment.NewLine;
        }

        /// <summary>What a platform does when the top page changes.</summary>
        private void SyncTop()
        {
            var main = App?.MainPage;
            var top = (main as NavigationPage)?.CurrentPage ?? main;
            if (top == _top || top == null)
                return;
            var old = _top;
            _top = top;
            old?.SendDisappearing();
            top.IsPlatformEnabled = true;
            top.SendAppearing();
        }

        private View Find(string name)
        {
            if (_top == null || string.IsNullOrEmpty(name))
                return null;
            var views = Visible(_top).OfType<View>().ToList();
            return views.FirstOrDefault(v => v.StyleId == name)
                ?? views.FirstOrDefault(v => v.ClassId == name)
                ?? views.FirstOrDefault(v => TextOf(v)?.Trim() == name.Trim());
        }

        /// <summary>The visible elements in tree order; the app's own controls are shown whole.</summary>
        private static IEnumerable<Element> Visible(Element element)
        {
            foreach (var child in element.LogicalChildren)
            {
                if (child is VisualElement visual && !visual.IsVisible)
                    continue;
                yield return child;
                if (child is CustomButton || child is CustomCheckbox || child is CustomLoader)
                    continue;
                foreach (var descendant in Visible(child))
                    yield return descendant;
            }
        }

        private static string TextOf(View view)
        {
            switch (view)
            {
                case Label label:
                    return label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;
                case Button button:
                    return button.Text;
                case CustomButton customButton:
                    return customButton.Text;
                case CustomCheckbox checkbox:
                    return checkbox.Text;
                default:
                    return null;
            }
        }

        /// <summary>" Red" for a background set to a named colour, else nothing.</summary>
        private static string ColorName(Color color)
        {
            var field = ColorFields.FirstOrDefault(f => (Color)f.GetValue(null) == color);
            return field == null ? "" : " " + field.Name;
        }

        private static string Describe(Element element)
        {
            switch (element)
            {
                case Label label:
                    var text = TextOf(label);
                    return string.IsNullOrEmpty(text) ? null : text;
                case Entry entry:
                    var value = entry.Text ?? "";
                    return entry.StyleId + ": " + (entry.IsPassword ? new string('*', value.Length) : value);
                case Button button:
                    return "[" + button.Text + "]" + ColorName(button.BackgroundColor);
                case CustomButton customButton:
                    return "[" + customButton.Text + "]" + ColorName(customButton.BackgroundColor);
                case CustomCheckbox checkbox:
                    return (checkbox.IsChecked ? "[x] " : "[ ] ") + checkbox.Text;
                case CustomLoader _:
                    return "(loading)";
                case View view when view.StyleId != null && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any():
                    return "<" + view.StyleId + ">";
                default:
                    return null;
            }
        }
    }
}
