/*
 * Wraps a button from the XAML. StrContent holds its caption as a dependency property, and the
 * inner button's Click is raised again as ButtonClick.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace MitaTo
{
    /// <summary>
    /// The secondary (cancel / back) button of the views; ButtonClick is raised on a click.
    /// </summary>
    public partial class ButtonExBack_Common : UserControl
    {
        /// <summary>
        /// The default is an empty string, so the caption stays blank until StrContent is set.
        /// </summary>
        public static readonly DependencyProperty StrContentProperty =
            DependencyProperty.Register("StrContent", typeof(string), typeof(ButtonExBack_Common), new PropertyMetadata(string.Empty));

        public event EventHandler ButtonClick;

        public ButtonExBack_Common()
        {
            InitializeComponent();
        }

        public string StrContent
        {
            get { return (string)GetValue(StrContentProperty); }
            set { SetValue(StrContentProperty, value); }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The sender is this control, not the inner button, and the routed args are passed on
            // as plain EventArgs. With no subscriber, a click does nothing.
            if (ButtonClick != null) ButtonClick(this, e);
        }
    }
}
