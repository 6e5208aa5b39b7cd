/*
 * Drives a phone against a controller simulator that serves a controller image saved to a
 * temporary file, and checks the live screen by reading the draw list the renderer keeps. Each
 * test builds a ControllerImage, saves it, starts a Simulator on that file, opens a phone and
 * connects through Favorites or a group. Later it saves the image again to change what the
 * controller reports, then waits for a frame that shows the change. The draw list, ConnectData,
 * the Database and UserPreferences are shared static state, and xUnit does not run tests in the
 * same "Phone" collection in parallel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Android;
using Android.Views;
using Android.Widget;
using Communication.Data;
using Communication.DrawItemModels;
using Communication.Models;
using Communication.Textures;
using Evteria.Models;
using Evteria.RemoteOperator;
using Evteria.RemoteOperator.Fonts;
using OpenTK.Graphics.ES11;
using OpenTK.Platform.Android;
using PlcSimulator;
using Xunit;
using Op = Evteria.RemoteOperator.Utils.en_OperandTypes;
using T = Evteria.RemoteOperator.Utils.en_ObjectsType;

namespace Evteria.Tests
{
    /// <summary>
    /// Remote operation on the phone: connecting to a controller stand-in, the cache, the live
    /// screen GLActivity shows (read from the draw list GLView renders) and the touches and keys
    /// the controller gets.
    /// </summary>
    [Collection("Phone")]
    public class LiveScreenTests : IDisposable
    {
        /// <summary>A family with keys: F1..F21 are key ids 41..61 (0x29..0x3D), ESC 40.</summary>
        private const string Model = "V560-56-T25B";

        /// <summary>
        /// Supplies the phones: Registered gives one already logged in, and Boot gives a fresh
        /// start that must log in itself.
        /// </summary>
        private readonly PhoneHome _home;
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own temporary file,
        /// which Dispose deletes afterwards.
        /// </summary>
        private readonly string _image = Path.GetTempFileName();

        public LiveScreenTests(PhoneHome home)
        {
            _home = home;
        }

        /// <summary>
        /// xUnit calls this after each test, once the Simulator and the phone opened in the test
        /// have been disposed.
        /// </summary>
        public void Dispose()
        {
            File.Delete(_image);
        }

        /// <summary>
        /// A property rather than a field, so each read takes the draw list of whichever Delegator
        /// is current at that moment.
        /// </summary>
        private static List<DrawItemBase> Frame => Drawer.Delegator.DrawList;

        /// <summary>
        /// Joins every text item with no separator, so checks are made on the joined string; for
        /// example, items "ZZ1" and " 1234" give "ZZ1 1234".
        /// </summary>
        private static string Texts(List<DrawItemBase> frame) => string.Concat(frame.OfType<DrawTextItem>().Select(t => t.Text));

        /// <summary>
        /// Matches on the Textures value of static texture items; CRC-based items from the cache
        /// never match.
        /// </summary>
        private static bool Shows(List<DrawItemBase> frame, Textures picture) => frame.OfType<DrawStaticTextureItem>().Any(s => s.Textures == picture);

        /// <summary>The shown views under a view, depth first.</summary>
        private static IEnumerable<View> Shown(View view)
        {
            // A hidden view cuts off its whole subtree, because its children cannot be seen
            // either.
            if (view == null || view.Visibility != ViewStates.Visible)
                return Enumerable.Empty<View>();
            // Pre-order traversal: each view comes before its children, and the children are
            // visited in index order.
            var children = view is ViewGroup g ? Enumerable.Range(0, g.ChildCount).SelectMany(i => Shown(g.GetChildAt(i))) : Enumerable.Empty<View>();
            return new[] { view }.Concat(children);
        }

        /// <summary>The first shown view of the screen in front of this type (that matches), or null.</summary>
        private static TView OnScreen<TView>(Phone phone, Func<TView, bool> which = null) where TView : View =>
            phone.Invoke(() => Shown(phone.TopActivity.ContentView).OfType<TView>().FirstOrDefault(v => which == null || which(v)));

        /// <summary>
        /// Matches a button by the resource id of its background drawable; a button with no
        /// background never matches.
        /// </summary>
        private static Button Drawn(Phone phone, int drawable) => OnScreen<Button>(phone, b => b.Background?.ResourceId == drawable);

        /// <summary>The button of a key (F1.., ESC) in the key bar.</summary>
        private static View Key(Phone phone, string title) => OnScreen<TextView>(phone, t => t.Text == title).Parent.GetChildAt(0);

        /// <summary>Waits for a frame that passes the check; on a timeout says which and what was drawn.</summary>
        private static void WaitForFrame(Phone phone, string what, Func<List<DrawItemBase>, bool> check)
        {
            try
            {
                // Also requires GLActivity on top, so a frame left over from before the connection
                // cannot pass the check.
                phone.WaitUntil(() => phone.TopActivity is GLActivity && check(Frame));
            }
            catch (TimeoutException)
            {
                // On timeout, reports the joined texts, each item's texture or type, and the
                // connection status, then fails the test.
                Assert.Fail(what + ": the frame shows \"" + Texts(Frame) + "\" and " + string.Join(", ", Frame.Select(i => i is DrawStaticTextureItem s ? s.Textures.ToString() : i.GetType().Name))
                    + "; status " + ConnectData.ConnectionStatus);
            }
        }

        /// <summary>
        /// The random six-hex-digit suffix keeps the nickname unique in the shared database, so Row
        /// finds this controller and no other. A group id of 0 makes it a favourite, and the
        /// address is the loopback at the simulator's port.
        /// </summary>
        private static PlcModel NewPlc(int port, int groupId = 0)
        {
            var plc = new PlcModel { NickName = "Tank " + Guid.NewGuid().ToString("N").Substring(0, 6), Name = "P", Ip = "127.0.0.1", Port = port, NetworkID = Screens.NetworkId(), GroupID = groupId, IsInFavorites = groupId == 0 };
            Database.Connection.AddPlcModel(plc);
            return plc;
        }

        /// <summary>A phone on Favorites, which lists a new favourite controller at this port.</summary>
        private Phone Favourites(int port, out PlcModel plc)
        {
            // The controller is added after the phone is already registered.
            var phone = _home.Registered();
            plc = NewPlc(port);
            // Going to Groups and back leaves Favorites on top, where the test expects it to list
            // the controller just added.
            phone.Click("groupsButton");
            phone.Back();
            phone.WaitIdle();
            return phone;
        }

        /// <summary>Taps the controller in Favorites and answers the cache dialog.</summary>
        private static void Connect(Phone phone, PlcModel plc, string cache)
        {
            phone.Choose("plcListView", phone.Row("plcListView", plc.NickName));
            // The cache question is a dialog whose text starts with "Cache:". "No" skips the
            // fetch, so texts are drawn as text items, and "Yes" fetches the cache.
            phone.WaitUntil(() => phone.DialogText()?.StartsWith("Cache:") == true);
            phone.PressDialogButton(cache);
        }

        [Fact]
        public void AFavouriteShowsItsControllersScreenLiveAndTakesTapsAndKeys()
        {
            // A numeric at (20, 50) on a memory integer holding 1234; the test keeps the object so
            // it can change the value later.
            var level = Element.Numeric(20, 50, Op.MemoryInt, 1234);
            // Save returns the image, so it can be changed and saved again; font 1 is made 72 high
            // for the text at (20, 100).
            var image = new ControllerImage(Model, machineFont1: 72).Page(1, Element.Text(20, 20, "LEVEL"), level, Element.Rectangle(10, 10, 140, 70), Element.Text(20, 100, "LEVEL", 1))
                .Save(_image);
            // The image is saved before the simulator starts, because the simulator is given the
            // file's path.
            using (var controller = new Simulator(_image, 0))
            using (var phone = Favourites(controller.Port, out var plc))
            {
                Connect(phone, plc, "No");
                // The leading space in " 1234" is part of how the numeric is drawn, so it is
                // matched as well.
                WaitForFrame(phone, "the page", f => Texts(f).Contains("LEVEL") && Texts(f).Contains(" 1234"));
                // The rectangle's four sides, each a quad on its edge.
                var sides = Frame.OfType<DrawGLMatrixCurrentColorItem>().Select(q => (X: q.Points.Where((p, i) => i % 2 == 0).ToList(), Y: q.Points.Where((p, i) => i % 2 == 1).ToList()))
                    .Where(q => q.X.Min() >= 10 && q.X.Max() <= 151 && q.Y.Min() >= 10 && q.Y.Max() <= 81 && (q.X.Max() - q.X.Min() <= 1 || q.Y.Max() - q.Y.Min() <= 1)).ToList();
                // The rectangle spans 10..150 by 10..70; a side stays within one pixel past that
                // and is at most one pixel thick on one axis.
                Assert.Equal(4, sides.Count);
                // The status bar shows "Connected", the nickname, and a connection timer still
                // under a minute (00:00:ss).
                phone.WaitUntil(() => OnScreen<TextView>(phone, t => t.Text == "Connected") != null && OnScreen<TextView>(phone, t => t.Text == plc.NickName) != null
                                      && OnScreen<TextView>(phone, t => Regex.IsMatch(t.Text, @"^00:00:\d\d$")) != null);

                level.Value = 4321;
                // Saving again changes what the controller reports; the next wait lasts until the
                // redraw shows it.
                image.Save(_image);
                WaitForFrame(phone, "the new value", f => Texts(f).Contains(" 4321"));
                // Once drawn, the letters in font 1 (72 high) still move on by their own width (0.6 of 72), not by the
                // width of the same letters in font 0 (12 high).
                var big = Frame.OfType<DrawTextItem>().Where(t => t.TextSize == 72).Select(t => t.TextLeft).ToList();
                // One draw item for each of the five letters of "LEVEL" in font 1.
                Assert.Equal(5, big.Count);
                // The differences between consecutive left edges are each 43.2 (0.6 × 72),
                // compared to three decimal places.
                Assert.All(big.Skip(1).Zip(big, (next, left) => next - left), step => Assert.Equal(43.2, step, 3));
                // Adds page 2 and reports the display on it; the exact match "FLOW" proves nothing
                // from page 1 is left.
                image.Page(2, Element.Text(20, 20, "FLOW")).Screen(ScreenStatus.HMIDisplay, 2).Save(_image);
                WaitForFrame(phone, "page 2", f => Texts(f) == "FLOW");

                // The controller's 320x240 fills the 720 pixels' width (2.25 a unit), centred in the 1280 of height.
                var view = OnScreen<AndroidGameView>(phone);
                // Controller point (100, 50): x = 225 and y = 112.5 + 370 + 1 = 483.5, which is
                // 50.44 units down. The simulator receives it as TP00640032 (0x64 = 100, 0x32 =
                // 50).
                phone.Touch(view, 100 * 2.25f, 50 * 2.25f + (1280 - 240 * 2.25f) / 2 + 1);
                // F1 is key id 41, which is 0x29, so the controller receives KB29.
                phone.Click(Key(phone, "F1"));
                phone.WaitUntil(() => controller.Received.Contains("KB29"));

                // The first toggle is taken as view-only; the other one is the second toggle on
                // the screen.
                var viewOnly = OnScreen<ToggleButton>(phone);
                var play = OnScreen<ToggleButton>(phone, b => b != viewOnly);
                // With either toggle on, a touch at (300, 600) and F2 (KB2A) must send nothing.
                // The second click turns the toggle off again, so later input gets through.
                foreach (var stop in new[] { viewOnly, play })
                {
                    phone.Click(stop);
                    phone.Touch(view, 300, 600);
                    phone.Click(Key(phone, "F2"));
                    phone.Click(stop);
                }
                // ESC is key id 40, which is 0x28.
                phone.Click(Key(phone, "ESC"));
                phone.WaitUntil(() => controller.Received.Contains("KB28"));
                // An exact, ordered match, so nothing from the touches or keys made while a toggle
                // was on was sent.
                Assert.Equal(new[] { "TP00640032", "TPFFFFFFFF", "KB29", "KB28" }, controller.Received);

                // The refresh button is found by its drawable; setting 5 in its dialog and
                // pressing OK stores 5 in ConnectData.RefreshTime.
                phone.Click(Drawn(phone, Resource.Drawable.refresh));
                phone.Type("selHour", "5");
                phone.Click("rbOk");
                Assert.Equal(5, ConnectData.RefreshTime);

                // Leaving the live screen returns to Favorites and clears ConnectData.Plc.
                phone.Back();
                phone.WaitIdle();
                Assert.IsType<FavoritesActivity>(phone.TopActivity);
                Assert.Null(ConnectData.Plc);
            }
        }

        [Fact]
        public void TheCacheIsFetchedOnYesAndMatchedOnTheNextConnect()
        {
            var image = new ControllerImage(Model).Page(1, Element.Text(20, 20, "LEVEL"), Element.Of(T.Image, 100, 100)).Keypad("SPEED", "1 2", 5).Save(_image);
            using (var controller = new Simulator(_image, 0))
            using (var phone = _home.Registered())
            {
                // A group with a unique name; the controller in it gets IsInFavorites false, so it
                // is reached through the group's device list.
                var group = new GroupModel { Name = "Cache " + Guid.NewGuid().ToString("N").Substring(0, 6) };
                Database.Connection.SaveGroupModel(group);
                var plc = NewPlc(controller.Port, group.ID);
                phone.Click("groupsButton");
                phone.Choose("groups_list_view", phone.Row("groups_list_view", group.Name));
                phone.WaitIdle();

                // Cancelling the question leaves the group screen as it was.
                phone.Choose("devicelist", 0);
                phone.WaitUntil(() => phone.DialogText()?.StartsWith("Cache:") == true);
                // Back dismisses the question without connecting, so the group screen stays on
                // top.
                phone.Back();
                phone.WaitIdle();
                Assert.IsType<GroupActivity>(phone.TopActivity);

                phone.Choose("devicelist", 0);
                phone.WaitUntil(() => phone.DialogText()?.StartsWith("Cache:") == true);
                // "Yes" fetches the fonts and images.
                phone.PressDialogButton("Yes");
                // Texts are drawn from the cached glyphs, the image from the cached image.
                WaitForFrame(phone, "the cached page", f => f.OfType<DrawCrcTextureItem>().Count() >= 5 && !f.OfType<DrawTextItem>().Any()
                                                            && f.OfType<DrawCrcTextureItem>().Any(i => i.CrcId == ControllerImage.ImageCrc));
                // Reads the row back by ID: the stored CRCs must equal the image's, and the font
                // and image items must be saved for this device.
                var saved = Database.Connection.GetPlcModel("ID", plc.ID.ToString());
                Assert.Equal((image.FontsCrc, image.ImagesCrc), (saved.FontsCRC, saved.ImagesCRC));
                Assert.NotEmpty(Database.Connection.GetFontItemsByDeviceID(plc.ID));
                Assert.NotEmpty(Database.Connection.GetImageItemsByDeviceID(plc.ID));

                phone.Back();
                phone.WaitIdle();
                // With the CRCs matching, no question should appear. The wait also accepts the
                // dialog so that the next assertion fails straight away instead of timing out.
                phone.Choose("devicelist", 0);
                phone.WaitUntil(() => phone.TopActivity is GLActivity || phone.DialogText()?.StartsWith("Cache:") == true);
                Assert.IsType<GLActivity>(phone.TopActivity);
                WaitForFrame(phone, "the page from the cache", f => f.OfType<DrawCrcTextureItem>().Any(i => i.CrcId == ControllerImage.ImageCrc));

                // The name's font 5, which the cache lacks, is measured as drawn, in font 0; the
                // blinking cursor after the input is a glyph of its own, not the input's space.
                image.Screen(ScreenStatus.VirtualKeypad).Save(_image);
                // Among items with Pointer[7] at 50, exactly four distinct glyph CRCs must appear.
                WaitForFrame(phone, "the keypad with its cursor", f => f.OfType<DrawCrcTextureItem>().Where(i => i.Pointer[7] == 50).Select(i => i.CrcId).Distinct().Count() == 4);
                phone.Back();

                // With the controller's own fonts on as well, a cached font is measured and spaced
                // as it is drawn (font 0: 4 pixels a glyph, lines of 6). Only this thread's glyphs
                // count: the view's worker may still end its pass.
                var tops = new List<float>();
                // Only calls from this thread are recorded in tops.
                int me = Environment.CurrentManagedThreadId;
                var before = Drawer.Delegator;
                // Replaces the global Delegator: any text measured by the controller's own fonts
                // comes out 100 wide, and each cached glyph records Pointer[7], its top.
                Drawer.Delegator = new Communication.Delegator
                {
                    GetTextSizeDelItem = (text, height) => new Xamarin.Forms.Size(100, height),
                    DrawCrcTextureDel = (crc, p) => { if (Environment.CurrentManagedThreadId == me) tops.Add(p[7]); return true; }
                };
                // Font information is built in a 64-byte Buf for this controller's cached fonts,
                // with machine fonts switched on.
                var fonts = new FontDrawer(new DAL(), plc.ID) { FontsInfoDlu = new Buf(64).Text(0, "FI").U8(3, 1).I32(4, -12), UseMachineFonts = true };
                // 8 is two glyphs of 4 pixels each; it is not the 100 the delegate would give, so
                // the cached font is what measures.
                Assert.Equal(8, fonts.CalculateLineLength("AB", 0));
                // "\r\n" starts a second line, so B is drawn one line height (6) below A.
                fonts.DrawText(0, 0, "A\r\nB", 0, ControllerImage.Black, ControllerImage.White, FontDrawer.en_TextAlignment.LeftUp, -1, false);
                // Restores the Delegator the live view was drawing through.
                Drawer.Delegator = before;
                Assert.Equal(new float[] { 0, 6 }, tops);
            }
        }

        [Fact]
        public void AStartupControllerThatDoesNotAnswerGivesTheErrorAndFavorites()
        {
            // The first session saves a controller at a free port, where nothing answers, as the
            // startup page.
            PlcModel plc;
            using (_home.Registered())
            {
                plc = NewPlc(Screens.FreePort());
                UserPreferences.StartupPage = "Plc";
                UserPreferences.StartupPageId = plc.ID;
            }

            // A fresh boot then tries the startup controller right after login.
            using (var phone = _home.Boot())
            {
                PhoneHome.LogIn(phone);
                phone.WaitUntil(() => phone.DialogText() == "Connection Error: Connection to PLC failed.");
                // Only Favorites is on the stack: the live screen was never left open.
                Assert.IsType<FavoritesActivity>(Assert.Single(phone.Activities));
                // The list is filled once the connection has failed.
                phone.PressDialogButton("Ok");
                // The list shows the controller only after OK is pressed on the error.
                phone.Row("plcListView", plc.NickName);
                // Resets the shared preference so later boots open on Favorites.
                UserPreferences.StartupPage = "Favorites";
            }
        }

        [Fact]
        public void EachScreenTheControllerReportsIsDrawn()
        {
            // One image holds every screen the table reports: the page, both keypads, the alarm
            // screens and a text screen.
            var image = new ControllerImage(Model).Page(1, Element.Text(20, 20, "LEVEL")).Keypad("SPEED", "12").AlphanumericKeypad("NAME", "AB").Alarms()
                .TextScreen("BOOT OS", "READY").Save(_image);
            // For each status: the texts that must appear, and the static picture that must be
            // drawn (null when none is needed).
            var screens = new (ScreenStatus Status, string[] Texts, Textures? Picture)[]
            {
                (ScreenStatus.Info, new string[0], Textures.InfoScreen),
                (ScreenStatus.VirtualKeypad, new[] { "SPEED", "12" }, Textures.ComplexNumeric),
                (ScreenStatus.AccessToFlash, new string[0], Textures.IgicConfigure),
                (ScreenStatus.Calibration, new string[0], Textures.CalibrationScreen),
                (ScreenStatus.HMIDisplay, new[] { "LEVEL" }, null),
                (ScreenStatus.DayOfWeek, new string[0], Textures.TAG_ChooseDayOfWeek),
                (ScreenStatus.DayOfMonth, new string[0], Textures.TAG_ChooseDate),
                (ScreenStatus.Month, new string[0], Textures.TAG_ChooseDayOfMonth),
                (ScreenStatus.VirtualAlphanumericKeypad, new[] { "NAME", "AB" }, null),
                (ScreenStatus.AlarmGroupList, new[] { "ALARM GROUPS", "PUMPS" }, null),
                (ScreenStatus.AlarmsList, new[] { "ACTIVE ALARMS", "HIGH LEVEL" }, null),
                (ScreenStatus.AlarmDetails, new[] { "HIGH LEVEL", "CHECK THE PUMP" }, null),
                (ScreenStatus.AlarmsHistory, new[] { "ALARM HISTORY", "HIGH LEVEL", "00:29:55", "09:29:55" }, null),
                (ScreenStatus.SdBrowserMain, new string[0], Textures.TAG_FileBrowser)
            };
            using (var controller = new Simulator(_image, 0))
            using (var phone = Favourites(controller.Port, out var plc))
            {
                Connect(phone, plc, "No");
                foreach (var screen in screens)
                {
                    // Only the reported screen changes; each wait holds until that screen's texts
                    // are drawn and, if given, its picture.
                    image.Screen(screen.Status).Save(_image);
                    WaitForFrame(phone, screen.Status.ToString(), f => screen.Texts.All(Texts(f).Contains) && (screen.Picture == null || Shows(f, screen.Picture.Value)));
                }

                // With the arrow bit set, reset (right) shows pressed as acknowledge (left) does:
                // the same colours on the bottom edge of each.
                image.Screen(ScreenStatus.AlarmDetails).Save(_image);
                // The quad running from (left, 240) to (left + 76, 240) is the bottom edge of a
                // 76-wide button; its colours are returned, or null if no such quad is drawn.
                Func<List<DrawItemBase>, int, byte[]> bottomEdge = (f, left) => f.OfType<DrawGLMatrixCurrentColorItem>()
                    .FirstOrDefault(q => q.Points[0] == left && q.Points[1] == 240 && q.Points[2] == left + 76 && q.Points[3] == 240)?.Colors;
                // The button at 0 is acknowledge and the one at 244 (ending at 320) is reset; both
                // must exist and have equal colours.
                WaitForFrame(phone, "the details' buttons", f => bottomEdge(f, 0) is byte[] ack && bottomEdge(f, 244) is byte[] reset && ack.SequenceEqual(reset));

                // A controller in its boot OS shows its text screen.
                phone.Back();
                // Overwrites the file with a boot-OS controller, then connects again.
                new ControllerImage("CLR BOOT").TextScreen("BOOT OS", "READY").Save(_image);
                Connect(phone, plc, "No");
                WaitForFrame(phone, "the boot text screen", f => Texts(f).Contains("BOOT OS") && Texts(f).Contains("READY"));

                // A controller with the wide alarm screens that sends no alarm details.
                phone.Back();
                // Only the connection status is checked, which must stay "Connected".
                new ControllerImage("V1040", 800).Screen(ScreenStatus.AlarmDetails).Save(_image);
                Connect(phone, plc, "No");
                WaitForFrame(phone, "no alarm details", f => ConnectData.ConnectionStatus == "Connected");
            }
        }

        [Fact]
        public void EachElementTypeIsDrawnOnAPage()
        {
            // What each type shows of its value; the others draw shapes or pictures (without the
            // cache a picture is the missing-image mark).
            var texts = new Dictionary<T, string>
            {
                { T.Text, "TEXT" }, { T.NoAction_Text, "TEXT" }, { T.Numeric, " 1234" }, { T.NoAction_Numeric, " 1234" }, { T.NumericRange, " 1234" },
                { T.NoAction_NumRange, " 1234" }, { T.Ascii, "PUMP" }, { T.NoAction_Ascii, "PUMP" }, { T.BinaryText, "ON" }, { T.ListOfText, "RUN" },
                { T.RangeOfText, "NORMAL" }, { T.Button, "START" }, { T.Timer, "15:30" }, { T.NoAction_Timer, "15:30" }, { T.RTClock, "15:30:12" },
                { T.NoAction_RTC, "15:30:12" }, { T.UTCTime, "01/01/26 00:00:00" }, { T.NoAction_UTC, "01/01/26 00:00:00" }, { T.TaskCounter, "1234" },
                { T.NoAction_Counter, "1234" }, { T.Stopwatch, "00.20.34" }, { T.NoAction_StopW, "00.20.34" }, { T.PasswordString, "****" },
                { T.SDMemoryBrowser, "SD" }, { T.Trend, "FLOW" }, { T.ThermometerGraph, "+100" }
            };
            // The starting page holds only a marker, so every later frame can be compared against
            // it.
            var image = new ControllerImage(Model).Page(2, Element.Text(200, 200, "ZZ")).Screen(ScreenStatus.HMIDisplay, 2).Save(_image);
            using (var controller = new Simulator(_image, 0))
            using (var phone = Favourites(controller.Port, out var plc))
            {
                Connect(phone, plc, "No");
                WaitForFrame(phone, "the marker alone", f => Texts(f) == "ZZ");
                // The number of non-text items with the marker alone; types that show no text must
                // draw more than this.
                int marker = Frame.Count(i => !(i is DrawTextItem));

                int n = 0;
                // Every element type is tried, in the enum's order.
                foreach (T type in Enum.GetValues(typeof(T)))
                {
                    // Each type on a page of its own, after a marker that tells the frames apart.
                    string mark = "ZZ" + ++n;
                    // 2 - n % 2 alternates between pages 1 and 2 (n = 1 gives 1, n = 2 gives 2),
                    // so every step reports a page change.
                    image.Page(2 - n % 2, Element.Text(200, 200, mark), Element.Of(type)).Screen(ScreenStatus.HMIDisplay, 2 - n % 2).Save(_image);
                    // A type with an expected text must show it after the marker; any other type
                    // must add non-text items.
                    WaitForFrame(phone, type.ToString(), f => Texts(f).StartsWith(mark)
                        && (texts.TryGetValue(type, out var text) ? Texts(f).Substring(mark.Length).Contains(text) : f.Count(i => !(i is DrawTextItem)) > marker));
                }
            }
        }

        [Fact]
        public void ElementsDrawWhatTheirSettingsSay()
        {
            // The same marker-only start as the element-type test.
            var image = new ControllerImage(Model).Page(2, Element.Text(200, 200, "ZZ")).Screen(ScreenStatus.HMIDisplay, 2).Save(_image);
            using (var controller = new Simulator(_image, 0))
            using (var phone = Favourites(controller.Port, out var plc))
            {
                Connect(phone, plc, "No");
                WaitForFrame(phone, "the marker alone", f => Texts(f) == "ZZ");
                int n = 0;
                // Each case on a page of its own after a marker (a new page starts a trend's curve afresh).
                void shows(string what, Func<List<DrawItemBase>, string, bool> check, params Element[] elements)
                {
                    // Marks count up from ZZ1; the check receives the frame and the text that
                    // follows the mark.
                    string mark = "ZZ" + ++n;
                    // The page alternates just as in the element-type test.
                    image.Page(2 - n % 2, new[] { Element.Text(200, 200, mark) }.Concat(elements).ToArray()).Screen(ScreenStatus.HMIDisplay, 2 - n % 2).Save(_image);
                    WaitForFrame(phone, what, f => Texts(f).StartsWith(mark) && check(f, Texts(f).Substring(mark.Length)));
                }
                // A string of at most five characters in a long or double word operand holding "PUMPSXYZ".
                Element ascii(Op type, string operand, int y)
                {
                    // y also sets the operand's address, 80 + y: 90 for the ML element and 120 for
                    // the DW one.
                    var e = Element.Of(T.Ascii, 10, y).Set(10, 5, 0, (int)type, 0, 0, 0, 80 + y);
                    e.Operands.Add($"operand {operand} {80 + y} 0x504D5550 0x5A595853");
                    return e;
                }
                var counter = Element.Of(T.TaskCounter);
                // 0x8000 read as a signed 16-bit value is -32768.
                counter.Value = 0x8000;
                // A pointer (a line's quad) from the centre whose far end is above it.
                bool pointsUp(List<DrawItemBase> f, int x, int y) => f.OfType<DrawGLMatrixCurrentColorItem>()
                    .Any(q => q.DrawType == All.TriangleFan && Math.Abs(q.Points[0] - x) <= 2 && Math.Abs(q.Points[1] - y) <= 2 && q.Points[3] < y);
                // The trend's red curve in its chart: lines, or points, in the order drawn.
                List<float[]> curve(List<DrawItemBase> f, All type) => f.OfType<DrawGLMatrixCurrentColorItem>()
                    .Where(q => q.DrawType == type && q.Points[0] >= 30 && q.Colors.Take(3).SequenceEqual(new byte[] { 255, 0, 0 })).Select(q => q.Points).ToList();

                // Each operand shows "PUMPS", and the two strings join into "PUMPSPUMPS".
                shows("five characters", (f, t) => t == "PUMPSPUMPS", ascii(Op.MemoryLong, "ML", 10), ascii(Op.DW, "DW", 40));
                shows("the smallest int", (f, t) => t == "-32768", counter);
                // Each meter's pointer must start within 2 pixels of its centre and end higher up.
                shows("counter-clockwise meters", (f, t) => pointsUp(f, 30, 30) && pointsUp(f, 120, 30),
                    Element.Of(T.ListOfMeters).Set(31, 0).Set(38, 90, 0), Element.Of(T.Meter, 100, 10).Set(19, 0).Set(26, 90, 0));
                // The one-letter unit follows the value after a space.
                shows("a one-letter unit", (f, t) => t == " 1234 V", Element.Of(T.NumericRange).Set(66, 1, 'V'));
                // Exactly one label, "+100".
                shows("one scale label", (f, t) => t == "+100", Element.Of(T.ThermometerGraph).Set(48, 1));

                // The trend's samples 10, 30, 50, 40, 60, 80, 70, 90, 60, 50 between its limits 0 and 100 (rising first).
                shows("the curve", (f, t) => curve(f, All.TriangleFan) is var c && c.Count == 9 && c[0][1] > c[0][3], Element.Of(T.Trend));
                image.TrendState(10, 4);
                // Once the buffer has wrapped, a full screen still gives 9 segments.
                shows("a screen of samples after the buffer wrapped", (f, t) => curve(f, All.TriangleFan).Count == 9, Element.Of(T.Trend));
                image.TrendState(10, 10, -5, -1);
                // The negative limits with one decimal show -0.5 and -0.1.
                shows("negative limits with a decimal", (f, t) => t.Contains("-0.5") && t.Contains("-0.1"), Element.Of(T.Trend).Set(223, 1));
                image.TrendState(10, 10, 0, 90);
                // In points mode each of the 10 samples is one point item.
                shows("each sample a point, the largest on the top row", (f, t) => curve(f, All.Points).Count == 10, Element.Of(T.Trend).Set(23, 0));
                image.TrendState(10, 10, stopRunOperand: true);
                // The >> button is drawn as two ">" items, both size 16.
                shows("the >> button in its letter size", (f, t) => f.OfType<DrawTextItem>().Where(i => i.Text == ">").Select(i => i.TextSize).SequenceEqual(new[] { 16f, 16f }),
                    Element.Of(T.Trend).Set(74, 1));
            }
        }
    }
}
