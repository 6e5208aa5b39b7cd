// Stand-in for the phone's screen and touch: a console that prints the front screen after each
// change and reads taps and typing as short commands.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Android.App;
using Android.Views;
using Android.Webkit;
using Android.Widget;

namespace Android
{
    /// <summary>
    /// The phone's screen as text. Each shown view gets a number; commands name a view by that
    /// number or by its id name.
    /// </summary>
    public sealed class PhoneConsole
    {
        public const string Help =
            "Commands (V is a view's number or id name, N an item number from 0):\n" +
            "  click V           tap a view (a check box toggles)\n" +
            "  type V TEXT       put TEXT into a text field (or a number into a number picker)\n" +
            "  check V on|off    set a check box\n" +
            "  choose V N        choose item N of a spinner, or tap row N of a list\n" +
            "  hold V N          long-press row N of a list (opens its context menu)\n" +
            "  touch V X Y       tap a view at X, Y in its pixels (e.g. the live screen)\n" +
            "  pick TITLE        pick an item of the open context menu\n" +
            "  press TEXT        press a button of the open dialog\n" +
            "  back              the back key\n" +
            "  rotate            turn the phone\n" +
            "  help              this text\n" +
            "  quit              switch the phone off\n" +
            "  (empty line)      show the screen again";

        private readonly Phone _phone;
        private readonly TextWriter _out;
        private readonly object _print = new object();
        private List<View> _numbered = new List<View>();
        private int _shownVersion = -1;
        private int _shownToasts;
        private Content.Intent _shownIntent;
        private volatile bool _busy;

        public PhoneConsole(Phone phone, TextWriter output)
        {
            _phone = phone;
            _out = output;
        }

        /// <summary>
        /// Shows the screen, then takes commands until quit, the end of input, or the app closes.
        /// The screen is shown again when background work changes it.
        /// </summary>
        public void Run(TextReader input)
        {
            _out.WriteLine(Help);
            Idle(30000);
            Show();
            var running = true;
            var watcher = new Thread(() =>
            {
                while (Volatile.Read(ref running))
                {
                    Thread.Sleep(300);
                    if (!_busy && _phone.Version != _shownVersion && Idle())
                    {
                        Show();
                    }
                }
            }) { IsBackground = true };
            watcher.Start();
            try
            {
                string line;
                while (_phone.TopActivity != null && (line = input.ReadLine()) != null)
                {
                    if (line.Trim() == "quit")
                    {
                        break;
                    }
                    _busy = true;
                    try
                    {
                        Execute(line.Trim());
                    }
                    catch (Exception e) when (!(e is TimeoutException))
                    {
                        _out.WriteLine("! " + (e.InnerException ?? e).Message);
                    }
                    Settle();
                    Show();
                    _busy = false;
                }
            }
            finally
            {
                Volatile.Write(ref running, false);
            }
            if (_phone.TopActivity == null)
            {
                _out.WriteLine("The app has closed.");
            }
        }

        /// <summary>
        /// Runs one command.
        /// </summary>
        public void Execute(string line)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return;
            }
            string Rest(int from) => string.Join(" ", words.Skip(from));
            switch (words[0])
            {
                case "click":
                    _phone.Click(View(words[1]));
                    break;
                case "type":
                    _phone.Type(View(words[1]), Rest(2));
                    break;
                case "check":
                    _phone.Check((CompoundButton)View(words[1]), words[2] == "on");
                    break;
                case "choose":
                    _phone.Choose((AdapterView)View(words[1]), int.Parse(words[2]));
                    break;
                case "hold":
                    _phone.LongPress((AdapterView)View(words[1]), int.Parse(words[2]));
                    break;
                case "touch":
                    _phone.Touch(View(words[1]), float.Parse(words[2]), float.Parse(words[3]));
                    break;
                case "pick":
                    _phone.PickMenuItem(Rest(1));
                    break;
                case "press":
                    _phone.PressDialogButton(Rest(1));
                    break;
                case "back":
                    _phone.Back();
                    break;
                case "rotate":
                    _phone.Rotate();
                    break;
                case "help":
                    _out.WriteLine(Help);
                    break;
                default:
                    _out.WriteLine("! Unknown command; type help");
                    break;
            }
        }

        /// <summary>
        /// The front screen as text: the top activity, its views, a context menu, the dialog in
        /// front and the last toast.
        /// </summary>
        public string Describe()
        {
            return _phone.Invoke(() =>
            {
                var text = new StringBuilder();
                var numbered = new List<View>();
                var top = _phone.TopActivity;
                var label = top?.GetType().GetCustomAttribute<ActivityAttribute>()?.Label;
                text.AppendLine("==== " + (top == null ? "(no app running)" : top.GetType().Name + (label != null ? " - " + label : "")) + " ====");
                Tree(top?.ContentView, 1, text, numbered);
                if (_phone.MenuItems.Count > 0)
                {
                    text.AppendLine("  ---- menu: " + _phone.MenuTitle + " ----");
                    text.AppendLine("  " + string.Join("  ", _phone.MenuItems.Select(i => "<" + i + ">")));
                }
                var dialog = _phone.OpenDialog;
                if (dialog != null)
                {
                    numbered.Clear();
                    text.AppendLine("  ---- dialog: " + dialog.Title + " ----");
                    if (dialog is AlertDialog alert && alert.Message != null)
                    {
                        text.AppendLine("  " + alert.Message.Replace("\n", "\n  "));
                    }
                    Tree(dialog.ContentView, 2, text, numbered);
                    if (dialog.Buttons.Count > 0)
                    {
                        text.AppendLine("  " + string.Join("  ", dialog.Buttons.Select(b => "<" + b + ">")));
                    }
                }
                if (_phone.ToastCount != _shownToasts)
                {
                    _shownToasts = _phone.ToastCount;
                    text.AppendLine("  (toast: " + _phone.LastToast + ")");
                }
                if (_phone.LastSentIntent != _shownIntent)
                {
                    _shownIntent = _phone.LastSentIntent;
                    text.AppendLine("  (sent out of the app: " + _phone.LastSentIntent + ")");
                }
                if (_phone.Crash != null)
                {
                    text.AppendLine("  !! the app crashed: " + _phone.Crash.GetType().Name + ": " + _phone.Crash.Message);
                }
                _numbered = numbered;
                return text.ToString();
            });
        }

        private void Show()
        {
            lock (_print)
            {
                _shownVersion = _phone.Version;
                _out.Write(Describe());
                _out.Write("> ");
                _out.Flush();
            }
        }

        private bool Idle(int timeoutMs = 200)
        {
            try
            {
                _phone.WaitIdle(timeoutMs);
                return true;
            }
            catch (Exception)
            {
                return _phone.Crash != null;
            }
        }

        private void Settle()
        {
            Thread.Sleep(100);
            Idle();
        }

        private View View(string word)
        {
            return int.TryParse(word, out var number) && number > 0 && number <= _numbered.Count
                ? _numbered[number - 1]
                : _phone.Find(word);
        }

        private void Tree(View view, int depth, StringBuilder text, List<View> numbered)
        {
            if (view == null || view.Visibility != ViewStates.Visible)
            {
                return;
            }
            var line = Line(view);
            if (line != null)
            {
                numbered.Add(view);
                text.Append(new string(' ', depth * 2)).Append('[').Append(numbered.Count).Append("] ").AppendLine(line);
            }
            if (view is AdapterView list)
            {
                for (var i = 0; i < list.ChildCount; i++)
                {
                    text.Append(new string(' ', depth * 2 + 2)).Append(list is Spinner && i == list.SelectedItemPosition ? "*" : "").Append("row ").Append(i).AppendLine(":");
                    Tree(list.GetChildAt(i), depth + 2, text, numbered);
                }
                return;
            }
            if (view is ViewGroup group)
            {
                for (var i = 0; i < group.ChildCount; i++)
                {
                    Tree(group.GetChildAt(i), depth + (line != null ? 1 : 0), text, numbered);
                }
            }
        }

        /// <summary>
        /// One view's line, or null for a view there is nothing to see or tap on.
        /// </summary>
        private string Line(View view)
        {
            var name = _phone.App.Name("Id", view.Id);
            var image = view is ImageView i ? i.ImageResource : view.Background?.ResourceId ?? view.BackgroundResource;
            var imageName = image != 0 ? _phone.App.Name("Drawable", image) : null;
            var parts = new List<string> { view.GetType().Name };
            if (name != null)
            {
                parts.Add(name);
            }
            if (imageName != null)
            {
                parts.Add("(" + imageName + ")");
            }
            switch (view)
            {
                case CompoundButton button:
                    parts.Insert(0, button.Checked ? "[x]" : "[ ]");
                    break;
                case EditText edit:
                    parts.Add("= \"" + edit.Text + "\"");
                    break;
                case TextView label when label.Text.Length > 0:
                    parts.Add("\"" + label.Text + "\"");
                    break;
                case Spinner spinner:
                    parts.Add("= " + (spinner.SelectedItem ?? "(none)"));
                    break;
                case ListView list:
                    parts.Add("(" + list.ChildCount + " rows)");
                    break;
                case NumberPicker picker:
                    parts.Add("= " + picker.Value);
                    break;
                case View gl when Frame(gl) is string frame:
                    parts.Add(frame);
                    break;
                case WebView web:
                    var page = web.Text;
                    parts.Add(web.Url + (page.Length > 0 ? "\n      | " + string.Join("\n      | ", page.Split('\n').Take(6)) : ""));
                    break;
                default:
                    if (name == null && imageName == null && !view.HasClickHandlers)
                    {
                        return null;
                    }
                    break;
            }
            return string.Join(" ", parts);
        }

        /// <summary>
        /// For a GL view (one with a Delegator), its size and what its last frame drew: the texts
        /// in order, and how many shapes and pictures; null for any other view.
        /// </summary>
        private static string Frame(View view)
        {
            var delegator = view.GetType().GetField("Delegator")?.GetValue(view);
            if (!(delegator?.GetType().GetProperty("DrawList")?.GetValue(delegator) is IEnumerable items))
            {
                return null;
            }
            var texts = new StringBuilder();
            int shapes = 0, pictures = 0;
            foreach (var item in items)
            {
                var type = item.GetType();
                if (type.Name == "DrawTextItem")
                {
                    texts.Append(type.GetProperty("Text").GetValue(item));
                }
                else if (type.Name.Contains("GLMatrix"))
                {
                    shapes++;
                }
                else
                {
                    pictures++;
                }
            }
            return view.Width + "x" + view.Height + " px; frame: \"" + texts + "\", " + shapes + " shapes, " + pictures + " pictures";
        }
    }
}
