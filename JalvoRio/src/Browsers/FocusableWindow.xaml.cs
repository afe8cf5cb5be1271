/*
 * Hosts a stack of Chromium browsers in a borderless popup window that is owned by a slideshow
 * window and placed over it. SetupPoll prepares the first browser and parks the window at x =
 * OFFSCREEN with its final y and size. PositionAndShow then moves it to the stored Location, and
 * OffScreenHide parks it again. While the window is on screen, keyboard hooks turn key-ups into
 * Left, Right or Escape events for the BrowserManager. A control panel slides between Closed,
 * Normal and Expanded heights and shrinks the browser by the same amount. The panel also shows a
 * security title and description based only on whether the page URL starts with https. Destroy
 * cleans up the browsers and closes the window.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Web;

using CefSharp;
using CefSharp.Wpf;
using JalvoRio.WCFContracts;
using JalvoRio.Shared.UrlUtilities;
using JalvoRio.PowerPointAddIn;

namespace JalvoRio.Browsers
{
    /// <summary>
    /// Interaction logic for FocusableWindow.xaml
    /// </summary>
    public partial class FocusableWindow : Window, IBrowserWindow
    {
        #region Constants

        //Windows native window constants
        public const System.Int64 WS_POPUP = unchecked((System.Int64)0x80000000L);
        public const System.Int64 WS_CHILD = unchecked((System.Int64)0x40000000L);

        /// <summary>
        /// Index passed to GetWindowLongPtr32 and SetWindowLongPtr32 in OnSourceInitialized to read
        /// and rewrite the window style bits.
        /// </summary>
        public const int GWL_STYLE = -16;

        public const int HWND_MESSAGE = -3;

        /// <summary>
        /// Used as an x coordinate by SetupPoll and as Left by OffScreenHide, so the window is
        /// moved outside the desktop rather than hidden, and stays shown.
        /// </summary>
        public const int OFFSCREEN = -32000;

        /// <summary>
        /// WM_KEYDOWN
        /// </summary>
        public const int WM_KEYDOWN = 0x0100;

        /// <summary>
        /// WM_KEYUP
        /// </summary>
        public const int WM_KEYUP = 0x0101;

        /// <summary>
        /// WM_KILLFOCUS
        /// </summary>
        public const int WM_KILLFOCUS = 0x0008;

        /// <summary>
        /// WM_SETFOCUS
        /// </summary>
        public const int WM_SETFOCUS = 0x0007;

        /// <summary>
        /// SetupPoll combines SWP_SHOWWINDOW with SWP_NOACTIVATE so the parked window does not take
        /// activation, while PositionAndShow passes SWP_SHOWWINDOW alone.
        /// </summary>
        public const int SWP_SHOWWINDOW = 0x0040;
        public const int SWP_NOACTIVATE = 0x0010;
        public const int SWP_NOSIZE = 0x0001;
        public const int SWP_NOMOVE = 0x0002;
        #endregion

        #region Instance Variables
        /// <summary>
        /// Found from webControl when the hooks are installed. OnThreadFilterMessage forwards only
        /// messages addressed to its handle, and the same instance is used later to remove the
        /// hook.
        /// </summary>
        private HwndSource hwndSource;
        /// <summary>
        /// Slideshow window handle, stored as an int. It becomes this window's owner and is the
        /// target of SetFocus whenever focus is handed back.
        /// </summary>
        private int slideShowHwnd;

        private BrowserManager browserManager;
        /// <summary>
        /// Lets hookKeyboardEvents add the thread filter and the source hook only once, and remove
        /// them only after they were added.
        /// </summary>
        private bool hookAdded;
        /// <summary>
        /// Set on WM_KEYDOWN and cleared only after a mapped WM_KEYUP has been forwarded, so a
        /// key-up acts only after a key-down has been seen.
        /// </summary>
        private bool canHandle;
        /// <summary>
        /// Target rectangle from SetupPoll. SetupPoll uses only its Y, Width and Height, while
        /// PositionAndShow uses all four values.
        /// </summary>
        private RECT location;
        private RECT shrunkenLocation;

        /// <summary>
        /// Consumed by webControl_GotFocus, so the very first focus event does not set
        /// browserFocused.
        /// </summary>
        private bool firstGotFocus = true;
        private Storyboard sbAnimateTop;
        private Storyboard sbAnimateMiddle;
        private Storyboard sbAnimateOff;
        /// <summary>
        /// Set when the web control (after its first focus) or the control panel gains focus,
        /// cleared when the panel loses focus, and read through viewFocused.
        /// </summary>
        private bool browserFocused;
        /// <summary>
        /// The browser shrinks by the panel height minus 2 pixels. For example, an
        /// originalBrowserHeight of 600 gives 600 - 140 + 2 = 462 when Expanded and 600 - 50 + 2 =
        /// 552 in the Normal state.
        /// </summary>
        private const int topHeight = 140;
        private const int middleHeight = 50;

        /// <summary>
        /// -1 means not yet measured; animateMiddle or animateOff records the browser's height once,
        /// before the first shrink, and every storyboard sizes from it.
        /// </summary>
        private double originalBrowserHeight = -1;

        /// <summary>
        /// Ensures the five panel event handlers are attached at most once and detached only if
        /// they were attached.
        /// </summary>
        private bool listenersPresent = false;

        private ControlPanelVisibility controlPanelVisibility;
        /// <summary>
        /// Only compared for equality in this window; the numeric values 0, 2 and 4 play no part.
        /// </summary>
        private enum ControlPanelVisibility
        {
            Closed = 0,
            Normal = 2, 
            Expanded = 4
        }

        /// <summary>
        /// Keyed by the two states that determineSecurityDescription looks up; any other key is
        /// never requested.
        /// </summary>
        Dictionary<string, string> securityStateMessages = new Dictionary<string,string>
        {
            { "unverified-secure", "Your information (for example, passwords or credit cards) is private when sent to this site." },
            { "unverified-insecure", "You should not enter any sensitive information on this site (for example, passwords or credit cards) because it could be stolen by attackers." }
        };
        #endregion

        private bool viewFocused
        {
            get
            {
                return browserFocused;
            }
        }

        #region Properties
        public string EmbedID { get; set; }

        public RECT Location
        {
            get
            {
                return location;
            }
            set
            {
                location = value;
            }
        }

        public RECT ShrunkenLocation
        {
            get
           {
               return shrunkenLocation;
           }
            set
           {
               shrunkenLocation = value;
           }
        }

        /// <summary>
        /// Besides storing the handle, the setter makes that window the owner of this one, so this
        /// window stays above it in z-order. OnSourceInitialized applies the stored value as owner
        /// as well.
        /// </summary>
        public int SlideshowHwnd
        {
            get
            {
                return slideShowHwnd;
            }
            set
            {
                slideShowHwnd = value;
                WindowInteropHelper helper = new WindowInteropHelper(this);
                helper.Owner = new System.IntPtr(value);
            }
        }

        public BrowserStack WebControl
        {
            get
            {
                return webControl;
            }
        }

        public BrowserManager BrowserManager
        {
            get
            {
                return browserManager;
            }
            set
            {
                browserManager = value;
            }
        }

        public bool Navigated { get; set; }
        public IPluginServer PluginServer { get; set; }
        #endregion

        /// <summary>
        /// Show is called immediately, which creates the native handle and so runs
        /// OnSourceInitialized before the constructor returns. The panel starts Closed.
        /// </summary>
        public FocusableWindow()
        {
            this.InitializeComponent();
            this.controlPanelVisibility = ControlPanelVisibility.Closed;
            Trace.TraceInformation("Showing window");
            this.Show();
        }

        /// <summary>
        /// Attached in OnSourceInitialized. Because the panel starts Closed, this refresh does
        /// nothing unless the panel was opened before loading finished.
        /// </summary>
        private void webControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.updateWebControlPanel();
        }

        #region Hotkey Handling
        /// <summary>
        /// Sees every message the dispatcher pumps on this thread. It passes nothing on until the
        /// current browser exists, has finished loading and is visible, and the message targets
        /// hwndSource. HandleBrowserMessages may then mark the message handled.
        /// </summary>
        private void OnThreadFilterMessage(ref System.Windows.Interop.MSG msg, ref bool handled)
        {
            if (this.webControl == null) return;
            var model = (BrowserStackModel)webControl.DataContext;
            if (model.Current == null) return;
            if (model.Current.IsLoading) return;
            if (!model.Current.IsVisible) return;

            if (msg.hwnd != this.hwndSource.Handle)
            {
                return;
            }


            this.HandleBrowserMessages(msg.hwnd, (int)msg.message, msg.wParam, msg.lParam, ref handled);
            
            
        }

        /// <summary>
        /// Also installed as an HwndSource hook, so it is reached both from the thread filter and
        /// from the window procedure. It always returns zero and acts only through canHandle,
        /// handled and the browser manager.
        /// </summary>
        private IntPtr HandleBrowserMessages(System.IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {

            switch (msg)
            {
                case WM_KEYDOWN:
                    {
                        this.canHandle = true;
                        break;
                    }
                case WM_KEYUP:
                    {
                        if (this.canHandle)
                        {
                            Key key = Key.None;

                            // Four codes map to Key.Right, three to Key.Left and 0x1b to
                            // Key.Escape. Any other code leaves Key.None, so nothing below fires
                            // and canHandle stays true.
                            switch (wParam.ToInt32())
                            {
                                case 0x20:
                                case 0x22:
                                case 0x27:
                                case 0x28:

                                    key = Key.Right;
                                    break;
                                case 0x21:
                                case 0x25:
                                case 0x26:
                                    key = Key.Left;
                                    break;
                                case 0x1b:
                                    key = Key.Escape;
                                    break;
                            }

                            Trace.TraceInformation("Key Press: {0}", key);

                            switch (key)
                            {
                                case Key.Left:
                                case Key.Right:
                                case Key.Escape:
                                    // The Key enum value is cast to int, and that is the number
                                    // HandleBrowserEvent receives; setting handled stops further
                                    // processing of the message.
                                    this.browserManager.HandleBrowserEvent((int)key);
                                    handled = true;
                                    this.canHandle = false;
                                    break;
                            }
                        }
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
            return System.IntPtr.Zero;
        }


        /// <summary>
        /// Adds or removes the thread filter and the source hook together. Adding needs webControl
        /// to sit in a presentation source with a live handle; otherwise hookAdded stays false and
        /// a later call tries again. Removal also needs a live handle, otherwise hookAdded stays
        /// true.
        /// </summary>
        private void hookKeyboardEvents(bool hook)
        {
            if (hook)
            {
                if (!hookAdded)
                {
                    this.hwndSource = (HwndSource)PresentationSource.FromVisual(this.webControl);
                    if (this.hwndSource != null &&
                        this.hwndSource.Handle != System.IntPtr.Zero)
                    {
                        ComponentDispatcher.ThreadFilterMessage += OnThreadFilterMessage;
                        this.hwndSource.AddHook(this.HandleBrowserMessages);
                        this.hookAdded = true;
                    }
                }
            }
            else if (hookAdded)
            {
                if (this.hwndSource != null && this.hwndSource.Handle != System.IntPtr.Zero)
                {
                    ComponentDispatcher.ThreadFilterMessage -= OnThreadFilterMessage;
                    this.hwndSource.RemoveHook(this.HandleBrowserMessages);
                    this.hookAdded = false;
                }
            }
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// CefSharp raises this event off the WPF thread, so the URL update is marshalled onto the
        /// window's dispatcher, and Invoke blocks until it has run.
        /// </summary>
        private void FrameLoadEnd(object sender, FrameLoadEndEventArgs args)
        {
            this.Dispatcher.Invoke(new System.Action(() =>
            {
                FocusControlPanel.SetUrl(determineUrl());
            }));
        }
        
        private void webControl_GotFocus(object sender, RoutedEventArgs e)
        {
            Trace.TraceInformation("Web Control got focus");

            if (firstGotFocus)
            {
                // The first focus event is ignored and does not mark the browser as focused.
                firstGotFocus = false;
                return;
            }

            this.browserFocused = true;
        }

        /// <summary>
        /// Escape collapses the panel and returns focus to the slideshow. Space, Return, PageDown,
        /// PageUp, Left and Right open the panel to the middle state and refresh it. End, Home, Up
        /// and all other keys do nothing.
        /// </summary>
        private void webControl_KeyUp(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Escape:
                    {
                        this.unsetFocusableWindow();
                        break;
                    }
                case Key.Space:
                case Key.Return:
                case Key.Next:
                case Key.Prior:
                case Key.Left:
                case Key.Right:
                    {
                        this.animateMiddle();
                        this.updateWebControlPanel();
                        break;
                    }
                case Key.End:
                case Key.Home:
                case Key.Up:
                    {
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }

        private void focusControlPanel_HideControls(object sender, EventArgs e)
        {
            this.unsetFocusableWindow();
        }

        /// <summary>
        /// From Normal the panel expands to the top height. From Expanded, or any other state, it
        /// returns to the middle height.
        /// </summary>
        private void focusControlPanel_ToggleExpandControls(object sender, EventArgs e)
        {
            if (this.controlPanelVisibility == ControlPanelVisibility.Normal)
            {
                this.animateTop();
            }
            else
            {
                this.animateMiddle();
            }
        }

        private void focusControlPanel_OpenLearnMore(object sender, EventArgs e)
        {
            PluginServer.OpenExternalBrowser(AppRoute.SecurityInformation, "");
        }

        private string determineUrl()
        {
            var view = firstView();
            if (view == null)
            {
                return "";
            }

            string url = view.Address;
            if (url.StartsWith("https://api.presenter.example"))
            {
                // Beware, hack
                url = HttpUtility.ParseQueryString(new Uri(url).Query)["url"];
            }
            return url;
        }

        private bool isSecureConnection()
        {
            // Only the scheme prefix is checked, case-insensitively, so an empty URL or an http
            // URL counts as not secure.
            return this.determineUrl().ToLower().StartsWith("https");
        }

        private string determineSecurityTitle(bool secure)
        {
            string title = "Info or Insecure";
            if (secure)
            {
                title = "Secure";
            }
            return title;
        }

        private string determineSecurityDescription(bool secure)
        {
            string desc = securityStateMessages["unverified-insecure"];
            if (secure)
            {
                desc = securityStateMessages["unverified-secure"];
            }
            return desc;
        }

        /// <summary>
        /// Does nothing while the panel is Closed. Callers therefore call animateMiddle first,
        /// which sets Normal before this method reads the state.
        /// </summary>
        private void updateWebControlPanel()
        {
            if (this.controlPanelVisibility != ControlPanelVisibility.Closed)
            {
                var secure = this.isSecureConnection();
                this.FocusControlPanel.SetSecurityImage(secure);
                this.FocusControlPanel.SetSecurityTitle(determineSecurityTitle(secure));
                this.FocusControlPanel.SetSecurityDescription(determineSecurityDescription(secure));
                this.FocusControlPanel.SetUrl(determineUrl());
            }
        }

        /// <summary>
        /// A click opens the panel only from Closed; clicks while it is Normal or Expanded leave it
        /// as it is.
        /// </summary>
        private void webControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (this.controlPanelVisibility == ControlPanelVisibility.Closed)
            {
                this.animateMiddle();
                this.updateWebControlPanel();
            }
        }

        private void focusControlPanel_PreviousSlide(object sender, EventArgs e)
        {
            this.PluginServer.PrevSlide();
        }

        private void focusControlPanel_NextSlide(object sender, EventArgs e)
        {
            this.PluginServer.NextSlide();
        }
        

        #endregion

        #region Animation Code

        /// <summary>
        /// Builds a single easing keyframe that moves the property from its current value to value
        /// over 250 ms. The animation targets the control object directly, not by name, and is
        /// appended to the given storyboard.
        /// </summary>
        private void addAnimationToStoryboardForPropertyOnElement(Storyboard storyboard, DependencyProperty property, DependencyObject control, Double value)
        {
            TimeSpan duration = TimeSpan.FromMilliseconds(250);

            DoubleAnimationUsingKeyFrames animation = new DoubleAnimationUsingKeyFrames();

            EasingDoubleKeyFrame keyFrame = new EasingDoubleKeyFrame();
            keyFrame.KeyTime = KeyTime.FromTimeSpan(duration);
            keyFrame.Value = value;
            animation.KeyFrames.Add(keyFrame);

            Storyboard.SetTargetProperty(animation, new PropertyPath(property));
            Storyboard.SetTarget(animation, control);
            storyboard.Children.Add(animation);
        }

        /// <summary>
        /// Called by animateMiddle, so the panel's slide, hide, expand and learn-more commands work
        /// only after the panel has been opened.
        /// </summary>
        private void addEventListeners()
        {
            if (!this.listenersPresent)
            {
                this.listenersPresent = true;
                this.FocusControlPanel.NextSlide += focusControlPanel_NextSlide;
                this.FocusControlPanel.PreviousSlide += focusControlPanel_PreviousSlide;
                this.FocusControlPanel.HideControls += focusControlPanel_HideControls;
                this.FocusControlPanel.ToggleExpandControls += focusControlPanel_ToggleExpandControls;
                this.FocusControlPanel.OpenLearnMore += focusControlPanel_OpenLearnMore;
            }
        }

        private void removeEventListeners()
        {
            if (this.listenersPresent)
            {
                this.listenersPresent = false;
                this.FocusControlPanel.NextSlide -= focusControlPanel_NextSlide;
                this.FocusControlPanel.PreviousSlide -= focusControlPanel_PreviousSlide;
                this.FocusControlPanel.HideControls -= focusControlPanel_HideControls;
                this.FocusControlPanel.ToggleExpandControls -= focusControlPanel_ToggleExpandControls;
                this.FocusControlPanel.OpenLearnMore -= focusControlPanel_OpenLearnMore;
            }
        }

        /// <summary>
        /// Detaches the panel handlers first so a closed panel sends no commands. The storyboard is
        /// built on first use, with the browser height recorded at that time, and is reused on
        /// every later call.
        /// </summary>
        private void animateOff()
        {
            Trace.TraceInformation("Animating control panel to off.");
            this.removeEventListeners();
            // Records the full browser height before any shrink has happened, so every storyboard
            // can size the browser from the same base.
            if (originalBrowserHeight == -1)
            {
                originalBrowserHeight = webControl.ActualHeight;
            }
            if (sbAnimateOff == null)
            {
                sbAnimateOff = new Storyboard();

                this.addAnimationToStoryboardForPropertyOnElement(sbAnimateOff, HeightProperty, this.FocusControlPanel, 0);
                this.addAnimationToStoryboardForPropertyOnElement(sbAnimateOff, HeightProperty, this.webControl, this.originalBrowserHeight);
            }
            sbAnimateOff.Begin();
            this.controlPanelVisibility = ControlPanelVisibility.Closed;
            
        }

        /// <summary>
        /// Records the base height if needed, attaches the panel handlers, then plays a cached
        /// storyboard that sets the panel to 50 and the browser to base - 48. The state is set to
        /// Normal as soon as the animation starts, not when it ends.
        /// </summary>
        private void animateMiddle()
        {
            Trace.TraceInformation("Animating control panel to middle.");

            if (originalBrowserHeight == -1)
            {
                originalBrowserHeight = webControl.ActualHeight;
            }

            this.addEventListeners();
            if (sbAnimateMiddle == null)
            {
                sbAnimateMiddle = new Storyboard();
                addAnimationToStoryboardForPropertyOnElement(sbAnimateMiddle, HeightProperty, FocusControlPanel, middleHeight);
                addAnimationToStoryboardForPropertyOnElement(sbAnimateMiddle, HeightProperty, webControl, originalBrowserHeight - middleHeight + 2);
            }
            sbAnimateMiddle.Begin();

            this.controlPanelVisibility = ControlPanelVisibility.Normal;

        }

        //Should be used when the user intentionally opens the controls, not accidentally
        private void animateTop()
        {
            // Neither records originalBrowserHeight nor attaches handlers. It is reached only
            // through ToggleExpandControls, whose handler exists only after animateMiddle has done
            // both.
            Trace.TraceInformation("Animating control panel to full.");
            if (sbAnimateTop == null)
            {
                sbAnimateTop = new Storyboard();
                addAnimationToStoryboardForPropertyOnElement(sbAnimateTop, HeightProperty, FocusControlPanel, topHeight);
                addAnimationToStoryboardForPropertyOnElement(sbAnimateTop, HeightProperty, webControl, originalBrowserHeight - topHeight + 2);
            }
            sbAnimateTop.Begin();

            this.controlPanelVisibility = ControlPanelVisibility.Expanded;
        }

        private void ControlPanelGotFocus(object sender, RoutedEventArgs e)
        {
            Trace.TraceInformation("Web control panel got focus");
            this.browserFocused = true;
        }

        private void ControlPanelLostFocus(object sender, RoutedEventArgs e)
        {
            Trace.TraceInformation("Web control panel lost got focus");
            this.browserFocused = false;
        }

        /// <summary>
        /// Any exception while reading the model or casting its first entry is logged and turned
        /// into null, so callers only need a null check.
        /// </summary>
        private ChromiumWebBrowser firstView()
        {
            try
            {
                var model = (BrowserStackModel)this.webControl.DataContext;
                return (ChromiumWebBrowser)model.AtIndex(0);
            }
            catch (Exception e)
            {
                Trace.TraceError("Error when attempting to retrieve first view from webcontrol:\r\n {0}", e.ToString());
            }
            return null;
        }

        private void Inspect_Click(object sender, RoutedEventArgs e)
        {
            var view = this.firstView();
            if (view == null) return;
            view.ShowDevTools();
        }

        private void Reload_Click(object sender, RoutedEventArgs e)
        {
            var view = this.firstView();
            if (view == null) return;
            view.Reload();
        }

        #endregion


        #region Navigation
        /// <summary>
        /// new Uri normalises the string and throws UriFormatException for a relative or malformed
        /// URL. The page is loaded into the current browser, not necessarily the first view.
        /// </summary>
        public void Navigate(string url)
        {
            (this.webControl.DataContext as BrowserStackModel).Current.Load(new Uri(url).ToString());
        }
        #endregion

        #region Javascript calling
        /// <summary>
        /// The script is queued without waiting for a result; only exceptions thrown while queuing
        /// are caught and logged.
        /// </summary>
        public void ExecuteJavaScript(string rawJavaScript)
        {
            try
            {
                (this.webControl.DataContext as BrowserStackModel).Current.ExecuteScriptAsync(rawJavaScript);
            }
            catch (Exception e)
            {
                Trace.TraceError("Error while evaluating Javascript: {0}", e.Message);
            }
        }
        #endregion

        #region Window Events

        /// <summary>
        /// Hides the window, cleans up every browser in the stack, then closes, which runs
        /// OnClosed. An InvalidOperationException from cleanup is logged as a warning, and the
        /// window still closes.
        /// </summary>
        public void Destroy()
        {
            this.Hide();
            try
            {
                if (this.webControl != null)
                {
                    (this.webControl.DataContext as BrowserStackModel).CleanUpAll();
                    this.webControl.InvalidateVisual();
                    this.webControl.UpdateLayout();
                }
            }
            catch (System.InvalidOperationException)
            {
                // Called Stop() on a invalid view
                Trace.TraceWarning("Called Stop on an invalid view");
            }
            this.Close();
        }

        #region Overrides
        /// <summary>
        /// Removes the key hooks after the base close. Clearing webControl makes
        /// OnThreadFilterMessage stop at its first check if a message still arrives.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            try
            {
                base.OnClosed(e);
                this.hookKeyboardEvents(false);
            }
            catch (System.InvalidOperationException ex)
            {
                Trace.TraceError("Error while trying to close browser window: " + ex.ToString());
            }
            webControl = null;
        }
        
        /// <summary>
        /// Runs once the native handle exists. WS_POPUP is ORed into the existing style bits, and
        /// the owner is set from slideShowHwnd, which stays zero unless SlideshowHwnd was assigned
        /// earlier.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            webControl.Loaded += new RoutedEventHandler(webControl_Loaded);

            WindowInteropHelper helper = new WindowInteropHelper(this);
            IntPtr hwnd = helper.EnsureHandle();

            long style = DLLImports.GetWindowLongPtr32(hwnd, GWL_STYLE);

            style |= WS_POPUP;

            DLLImports.SetWindowLongPtr32(hwnd, GWL_STYLE, (int)style);
            
            helper.Owner = new System.IntPtr(this.slideShowHwnd);
            Trace.TraceInformation("Creating Pop up");
        }
        #endregion

        #endregion

        #region IPluginServer Implementations

        /// <summary>
        /// Runs on the dispatcher and blocks the caller until it finishes. It stores the rectangle
        /// and embed ID, and gives the handler a new KeyboardHandler that points back to this
        /// window. It then makes sure index 0 holds a browser showing url and wires that browser to
        /// the handler, FrameLoadEnd and an EmptyMenuHandler.
        /// </summary>
        public void SetupPoll(string url, RECT coords, string embedId, bool show, IRequestHandler handler)
        {
            this.Dispatcher.Invoke(new System.Action(() =>
                {
                    this.location = coords;
                    this.EmbedID = embedId;

                    //setup four view browsers
                    var model = webControl.DataContext as BrowserStackModel;

                    (handler as RequestHandler).keyboardHandler = new KeyboardHandler();
                    ((KeyboardHandler)(handler as RequestHandler).keyboardHandler).Window = this;

                    model.Handler = handler;

                    // An empty stack gets a new tab loaded with url; otherwise the existing first
                    // browser is simply pointed at url.
                    var view = model.AtIndex(0) as ChromiumWebBrowser;
                    if (view == null)
                    {
                        model.AtIndex(model.AddTab(url));
                        view = model.AtIndex(0) as ChromiumWebBrowser;
                    }
                    else
                    {
                        view.Address = url;
                    }

                    // Fetched again so both branches end up holding the browser at index 0.
                    view = model.AtIndex(0) as ChromiumWebBrowser;
                    view.RequestHandler = handler;
                    view.FrameLoadEnd += FrameLoadEnd;
                    view.MenuHandler = new EmptyMenuHandler();

                    // Position the window
                    WindowInteropHelper helper = new WindowInteropHelper(this);
                    // The window is shown at its final y and size but at x = OFFSCREEN, without
                    // activation, so PositionAndShow only needs to move it.
                    DLLImports.SetWindowPos(helper.EnsureHandle(), System.IntPtr.Zero, OFFSCREEN, (int)this.location.Y, (int)this.location.Width, (int)this.location.Height, SWP_SHOWWINDOW | SWP_NOACTIVATE);
                    // The browser takes the window's WPF size after the native resize.
                    this.webControl.Width = this.Width;
                    this.webControl.Height = this.Height;

                    Trace.TraceInformation("Creating Poll");
                }));
        }

        /// <summary>
        /// Moves the window to the stored Location and hands focus back to the slideshow window. It
        /// then installs the key hooks, so key messages addressed to this window are watched while
        /// it is visible.
        /// </summary>
        public void PositionAndShow()
        {
            this.Dispatcher.Invoke(new System.Action(() =>
                {
                    WindowInteropHelper helper = new WindowInteropHelper(this);
                    DLLImports.SetWindowPos(helper.EnsureHandle(), System.IntPtr.Zero, (int)this.Location.X, (int)this.Location.Y, (int)this.Location.Width, (int)this.Location.Height, SWP_SHOWWINDOW);
                    DLLImports.SetFocus(new System.IntPtr(this.SlideshowHwnd));
                    this.hookKeyboardEvents(true);

                    Trace.TraceInformation("Moving Poll on screen");
                }));
        }

        /// <summary>
        /// Parks the window by setting Left instead of hiding it. It also removes the key hooks and
        /// returns focus to the slideshow window.
        /// </summary>
        public void OffScreenHide()
        {
            this.Dispatcher.Invoke(new System.Action(() =>
            {
                this.Left = OFFSCREEN;
                this.hookKeyboardEvents(false);
                DLLImports.SetFocus(new System.IntPtr(this.slideShowHwnd));
                
                Trace.TraceInformation("Hiding offscreen");
            }));
        }

        #endregion

        #region IBrowserWindow Implementations
        /// <summary>
        /// Clears WPF keyboard focus, collapses the panel, then gives Win32 focus back to the
        /// slideshow window. It runs for Escape and for the panel's hide command.
        /// </summary>
        public void unsetFocusableWindow()
        {
            Keyboard.ClearFocus();
            this.animateOff();
            DLLImports.SetFocus(new System.IntPtr(this.slideShowHwnd));
        }

        /// <summary>
        /// Accepts the same seven codes that HandleBrowserMessages maps to Left or Right, but not
        /// 0x1b. Any of them opens the panel to the middle state and refreshes it, and other codes
        /// are ignored.
        /// </summary>
        public void KeyUpOverride(int type)
        {
            switch (type)
            {
                case 0x20:
                case 0x21:
                case 0x22:
                case 0x25:
                case 0x26:
                case 0x27:
                case 0x28:
                    // Invoke runs the animation on the window's thread and blocks the caller until
                    // the storyboard has been started and the panel refreshed.
                    this.Dispatcher.Invoke(new System.Action(() =>
                    {
                        this.animateMiddle();
                        this.updateWebControlPanel();
                    }));
                    break;
            }
        }
        #endregion        
    }
}
