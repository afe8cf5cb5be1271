/*
 * Raises the control bar's events from its button and mouse handlers, and writes page details into
 * its named XAML elements. Each handler fires its event only when a subscriber exists, with the
 * control as sender and empty arguments. FocusableWindow subscribes through addEventListeners and
 * unsubscribes in animateOff. SetSecurityImage picks one of two resource bitmaps by a flag and
 * turns it into a WPF BitmapImage through convertBitmap, which encodes it to an in-memory BMP
 * stream.
 */
using System;

using System.Windows;
using System.Windows.Controls;

using CefSharp;
using CefSharp.Wpf;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Resources;
using System.Windows.Media.Imaging;

namespace JalvoRio.Browsers
{
    /// <summary>
    /// Interaction logic for ControlBar.xaml
    /// </summary>
    public partial class ControlBar : System.Windows.Controls.UserControl
    {
        public event EventHandler NextSlide;
        public event EventHandler PreviousSlide;
        public event EventHandler HideControls;
        public event EventHandler ToggleExpandControls;
        public event EventHandler OpenLearnMore;

        public ControlBar()
        {
            InitializeComponent();
        }

        #region Event Handlers
        private void next_Click(object sender, RoutedEventArgs e)
        {
            // An event with no subscribers is null, so invoking it unchecked would throw
            // NullReferenceException; each handler here has the same guard.
            if (this.NextSlide != null)
            {
                this.NextSlide(this, new EventArgs());
            }
        }

        private void previous_Click(object sender, RoutedEventArgs e)
        {
            if (this.PreviousSlide != null)
            {
                this.PreviousSlide(this, new EventArgs());
            }
        }

        private void hideControls_Click(object sender, RoutedEventArgs e)
        {
            if (this.HideControls != null)
            {
                this.HideControls(this, new EventArgs());
            }
        }

        private void learnMore_MouseDown(object sender, RoutedEventArgs e)
        {
            if (this.OpenLearnMore != null)
            {
                this.OpenLearnMore(this, new EventArgs());
            }
        }

        /// <summary>
        /// Raised on left-button release over the security icon, so the host can switch the bar
        /// between its normal and expanded heights.
        /// </summary>
        private void securityButton_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (this.ToggleExpandControls != null)
            {
                this.ToggleExpandControls(this, new EventArgs());
            }
        }
        #endregion

        /// <summary>
        /// The stream is left open because BitmapImage reads from StreamSource and it must not be
        /// disposed there.
        /// </summary>
        private BitmapImage convertBitmap(System.Drawing.Bitmap bitmap)
        {
            MemoryStream ms = new MemoryStream();
            bitmap.Save(ms, ImageFormat.Bmp);
            BitmapImage bi = new BitmapImage();
            bi.BeginInit();

            // Save leaves the position at the end of the stream; without rewinding, the decoder
            // would start reading past the data.
            ms.Seek(0, SeekOrigin.Begin);
            bi.StreamSource = ms;

            bi.EndInit();
            return bi;
        }

        public void SetUrl(string url)
        {
            // Content accepts any object, and a string shows as plain text; FocusableWindow passes
            // an empty string when no view exists.
            this.UrlLabel.Content = url;
        }

        public void SetSecurityTitle(string title)
        {
            this.ExtendedSecurityTitle.Content = title;
        }

        public void SetSecurityDescription(string extDescription)
        {
            this.ExtendedDescription.Text = extDescription;
        }

        public void SetSecurityImage(bool isSecure)
        {
            Bitmap bmp;
            if (isSecure)
            {
                bmp = Properties.Resources.secureConnection;
            }
            else
            {
                bmp = Properties.Resources.insecureConnection;
            }
            // Copies the resource bitmap before conversion; both are released once the image is in
            // its stream.
            using (bmp)
            using (Bitmap copy = new Bitmap(bmp))
            {
                this.SecurityButton.Source = this.convertBitmap(copy);
            }
        }
    }
}
