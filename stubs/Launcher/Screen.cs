// The launcher: a console program that plays the phone (a stand-in; no Android device can be had
// here). It shows the screen on top, page or popup, and takes the user's touches and the device's
// commands; tests drive the app through it the same way.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using CheckBox = Plugin.InputKit.Shared.Controls.CheckBox;
using Plugin.Media;
using Esri.ArcGISRuntime.Geometry;
using SignaturePad.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using MapView = Esri.ArcGISRuntime.Xamarin.Forms.MapView;

namespace Launcher
{
    public static class Screen
    {
        static int alertsShown;
        static int openedShown;
        static int requests;

        /// <summary>
        /// Counts the app's HTTP requests in flight, so that the phone is idle only when none is.
        /// </summary>
        class RequestCounter : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
        {
            public void OnNext(DiagnosticListener listener)
            {
                if (listener.Name == "HttpHandlerDiagnosticListener")
                    listener.Subscribe(this);
            }

            public void OnNext(KeyValuePair<string, object> e)
            {
                if (e.Key == "System.Net.Http.HttpRequestOut.Start")
                    Interlocked.Increment(ref requests);
                else if (e.Key == "System.Net.Http.HttpRequestOut.Stop")
                    Interlocked.Decrement(ref requests);
            }

            public void OnCompleted()
            {
            }

            public void OnError(Exception error)
            {
            }
        }

        static Screen()
        {
            DiagnosticListener.AllListeners.Subscribe(new RequestCounter());
        }

        /// <summary>
        /// Starts the app as the phone does, and waits until it has shown its first screen.
        /// </summary>
        public static void Start()
        {
            Phone.StartMainLauncher();
            WaitIdle();
        }

        /// <summary>
        /// Waits until the phone has nothing to do and no request is in flight.
        /// </summary>
        public static void WaitIdle()
        {
            Phone.WaitIdle(() => Volatile.Read(ref requests) > 0);
        }

        /// <summary>
        /// Runs one command line and waits until the phone is idle. Returns false for quit.
        /// </summary>
        public static bool Command(string line)
        {
            var words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#"))
                return true;
            string Rest(int from) => string.Join(" ", words.Skip(from));
            switch (words[0])
            {
                case "quit":
                    return false;
                case "screen":
                    break;
                case "network":
                    Phone.Run(() => Connectivity.SetNetworkAccess(words[1] == "on" ? NetworkAccess.Internet : NetworkAccess.None));
                    break;
                case "photo":
                    CrossMedia.PhotoPath = words[1] == "none" ? null : System.IO.Path.GetFullPath(Rest(1));
                    break;
                case "position":
                    SetPosition(words[1] == "none" ? null : new Location(Number(words[1]), Number(words[2])));
                    break;
                case "back":
                    Phone.Run(() => Back());
                    break;
                case "tap":
                case "check":
                    Phone.Run(() => Touch(words[0], Rest(1), ""));
                    break;
                default:
                    Phone.Run(() => Touch(words[0], words.Length > 1 ? words[1] : "", words.Length > 2 ? words[2] : ""));
                    break;
            }
            WaitIdle();
            return true;
        }

        static double Number(string text)
        {
            return double.Parse(text, CultureInfo.InvariantCulture);
        }

        static void SetPosition(Location location)
        {
            Geolocation.Position = location;
            Phone.Run(() => Esri.ArcGISRuntime.Location.SystemLocationDataSource.ReportPosition(location == null ? null
                : new Esri.ArcGISRuntime.Geometry.MapPoint(location.Longitude, location.Latitude, Esri.ArcGISRuntime.Geometry.SpatialReferences.Wgs84)));
        }

        static void Back()
        {
            var popups = Rg.Plugins.Popup.Services.PopupNavigation.Instance;
            if (popups.PopupStack.Count > 0)
                popups.PopAsync();
            else
                Phone.Application.MainPage.SendBackButtonPressed();
        }

        static void Touch(string verb, string target, string rest)
        {
            if (verb == "map")
            {
                // Taps the first visible map at the two numbers of the map command, taken as
                // given, instead of at a point on the screen where a finger lands.
                Views<MapView>().First().TapAt(Number(target), Number(rest));
                return;
            }
            if (verb == "sign")
            {
                // Always adds the same fixed four-point stroke, since the sign command takes no
                // input, whereas a real pad records the path of the user's finger.
                Views<SignaturePadView>().First().AddStroke(new[] { new Point(10, 40), new Point(30, 10), new Point(50, 40), new Point(70, 10) });
                return;
            }
            var element = Find(target);
            switch (verb)
            {
                case "tap":
                    Tap(element, target);
                    break;
                case "type":
                    if (element is DatePicker date)
                        date.Date = DateTime.Parse(rest, CultureInfo.InvariantCulture);
                    else
                        ((InputView)element).Text = rest;
                    break;
                case "enter":
                    if (element is SearchBar search)
                        ((ISearchBarController)search).OnSearchButtonPressed();
                    else
                        ((IEntryController)element).SendCompleted();
                    break;
                case "pick":
                    var picker = (Picker)element;
                    var items = Items(picker);
                    // Sets the index at once without opening the picker's list as a phone does.
                    // ITEM is matched exactly, then as an index, then as part of an item. With
                    // items Oak and Oak Hill, pick X Hill gives index 1.
                    picker.SelectedIndex = items.Contains(rest) ? items.IndexOf(rest) : int.TryParse(rest, out var index) ? index : items.IndexOf(items.First(i => i.Contains(rest)));
                    break;
                case "select":
                    var list = (ListView)element;
                    var rows = list.ItemsSource.Cast<object>().ToList();
                    // Picks the row by index or by the first row whose rendered text contains
                    // ITEM, without scrolling the list to it first.
                    list.SelectedItem = int.TryParse(rest, out var row) ? rows[row] : rows.First(r => Describe(list, r).Contains(rest));
                    break;
                case "check":
                    Tap((CheckBox)element, target);
                    break;
                default:
                    throw new ArgumentException("unknown command " + verb);
            }
        }

        static void Tap(Element element, string text)
        {
            if (element is Button button)
            {
                ((IButtonController)button).SendClicked();
                return;
            }
            if (element is Label label && label.FormattedText != null)
            {
                var span = label.FormattedText.Spans.FirstOrDefault(s => s.Text != null && s.Text.Contains(text) && s.GestureRecognizers.Count > 0);
                if (span != null)
                {
                    span.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(label);
                    return;
                }
            }
            // There is no touch position: a control with no tap recognizer of its own passes the
            // tap up its parents to the first view that has one.
            for (var e = element; e != null; e = e.Parent)
            {
                if (e is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer tap)
                {
                    tap.SendTapped(view);
                    return;
                }
            }
            throw new ArgumentException(text + " can't be tapped");
        }

        static IEnumerable<T> Views<T>()
        {
            return Visible(Phone.TopPage).OfType<T>();
        }

        static IEnumerable<Element> Visible(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                yield break;
            yield return element;
            foreach (var child in ((IElementController)element).LogicalChildren)
                foreach (var e in Visible(child))
                    yield return e;
        }

        /// <summary>
        /// A control on the screen on top, by its name, its text, or the handler a tap on it runs.
        /// </summary>
        public static Element Find(string target)
        {
            var views = Visible(Phone.TopPage).ToList();
            return views.FirstOrDefault(e => e.StyleId == target)
                ?? views.FirstOrDefault(e => Text(e) == target)
                ?? views.FirstOrDefault(e => Text(e)?.Contains(target) == true)
                ?? views.FirstOrDefault(e => e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any(t => Handler(t) == target))
                ?? throw new ArgumentException("nothing on the screen called " + target);
        }

        static string Handler(TapGestureRecognizer tap)
        {
            var field = typeof(TapGestureRecognizer).GetField("Tapped", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            return (field?.GetValue(tap) as Delegate)?.GetInvocationList().First().Method.Name;
        }

        static string Text(Element e)
        {
            switch (e)
            {
                case Label label:
                    return label.FormattedText?.ToString() ?? label.Text;
                case Button button:
                    return button.Text;
                case CheckBox box:
                    return box.Text;
                default:
                    return null;
            }
        }

        static List<string> Items(Picker picker)
        {
            return picker.Items.ToList();
        }

        static string Describe(ListView list, object row)
        {
            if (list.ItemTemplate == null)
                return row?.ToString();
            var content = list.ItemTemplate.CreateContent();
            var cell = content as ViewCell;
            if (cell == null)
                return row?.ToString();
            cell.View.BindingContext = row;
            var parts = new List<string>();
            foreach (var e in Visible(cell.View))
            {
                if (e is Label label && !string.IsNullOrEmpty(label.Text))
                    parts.Add(label.Text);
                if (e is Image image && image.Source is UriImageSource uri)
                    parts.Add(uri.Uri.ToString());
            }
            return string.Join(" | ", parts);
        }

        /// <summary>
        /// The screen on top: its controls with their values, list items, and the alerts and
        /// addresses opened since it was last printed.
        /// </summary>
        public static string Print()
        {
            return Phone.Run(() =>
            {
                var page = Phone.TopPage;
                var text = new StringBuilder("== " + page.GetType().Name + " ==\n");
                foreach (var e in Visible(page))
                {
                    var name = string.IsNullOrEmpty(e.StyleId) || e.StyleId == e.GetType().FullName ? "" : e.StyleId + ": ";
                    switch (e)
                    {
                        case Label label when !string.IsNullOrEmpty(Text(label)):
                            text.AppendLine("  " + name + Text(label));
                            break;
                        case Button button:
                            text.AppendLine("  [" + name + button.Text + "]");
                            break;
                        case SearchBar search:
                            text.AppendLine("  " + name + "<" + (search.Text ?? "") + "> (" + search.Placeholder + ")" + (search.IsEnabled ? "" : " disabled"));
                            break;
                        case InputView input:
                            text.AppendLine("  " + name + "<" + (input.Text ?? "") + ">" + (input is Entry entry ? " (" + entry.Placeholder + ")" + Red(entry.PlaceholderColor) : ""));
                            break;
                        case Picker picker:
                            text.AppendLine("  " + name + "{" + (picker.SelectedIndex < 0 ? picker.Title : Items(picker)[picker.SelectedIndex]) + "}" + Red(picker.TitleColor) + " of: " + string.Join("; ", Items(picker)));
                            break;
                        case DatePicker date:
                            text.AppendLine("  " + name + "[" + date.Date.ToString(date.Format, CultureInfo.InvariantCulture) + "]");
                            break;
                        case ListView list:
                            text.AppendLine("  " + name + "list:");
                            var rows = list.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
                            for (int i = 0; i < rows.Count; i++)
                                text.AppendLine("    [" + i + "] " + Describe(list, rows[i]));
                            break;
                        case CheckBox box:
                            text.AppendLine("  [" + (box.IsChecked ? "x" : " ") + "] " + box.Text);
                            break;
                        case SignaturePadView pad:
                            text.AppendLine("  " + name + (pad.IsBlank ? "(signature pad, blank)" : "(signature pad, signed)"));
                            break;
                        case MapView map:
                            text.AppendLine("  " + name + "map" + (map.Map == null ? " (no map)" : "") + ", centre " + Format(map.Viewpoint) + ", pins: " + map.GraphicsOverlays.Sum(o => o.Graphics.Count));
                            break;
                        case Image image when image.Source is UriImageSource uri:
                            var tapped = image.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                            text.AppendLine("  " + name + "image " + uri.Uri + (tapped == null ? "" : " (tap " + Handler(tapped) + ")"));
                            break;
                        case View view when view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer tap && !(view is Label):
                            text.AppendLine("  (" + name + "tap " + Handler(tap) + ")");
                            break;
                    }
                }
                foreach (var alert in Phone.Alerts.Skip(alertsShown))
                    text.AppendLine("ALERT " + alert);
                alertsShown = Phone.Alerts.Count;
                foreach (var uri in Xamarin.Essentials.Launcher.Opened.Skip(openedShown))
                    text.AppendLine("OPENED " + uri);
                openedShown = Xamarin.Essentials.Launcher.Opened.Count;
                return text.ToString();
            });
        }

        static string Red(Color color)
        {
            return color == Color.Red ? " (red)" : "";
        }

        static string Format(Esri.ArcGISRuntime.Mapping.Viewpoint viewpoint)
        {
            if (viewpoint == null)
                return "none";
            var centre = (MapPoint)GeometryEngine.Project(viewpoint.TargetGeometry is Envelope extent ? extent.GetCenter() : viewpoint.TargetGeometry, SpatialReferences.Wgs84);
            return string.Format(CultureInfo.InvariantCulture, "{0:0.00000},{1:0.00000} at 1:{2:0}", centre.Y, centre.X, viewpoint.TargetScale);
        }
    }
}
