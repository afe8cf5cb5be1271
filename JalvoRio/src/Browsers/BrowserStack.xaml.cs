/*
 * Binds this control's XAML to a new BrowserStackModel and traces when its content control
 * receives focus.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace JalvoRio.Browsers
{
    public partial class BrowserStack: UserControl
    {
        public BrowserStack()
        {
            InitializeComponent();
            // Set after InitializeComponent, so the XAML bindings resolve against this model.
            this.DataContext = new BrowserStackModel();
        }

        private void ContentControl_GotFocus(object sender, RoutedEventArgs e)
        {
            Trace.TraceInformation("Web View got focus");
        }
    }
}
