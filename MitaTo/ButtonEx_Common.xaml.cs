/*
 * Wraps a button from the XAML. The caption is bound through the StrContent dependency property,
 * and each click of the inner button is forwarded as ButtonClick.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace MitaTo
{
    /// <summary>
    /// The main action button of the views; ButtonClick is raised on a click.
    /// </summary>
    public partial class ButtonEx_Common : UserControl
    {
        /// <summary>
        /// A registered dependency property, so bindings and styles can set the caption. It
        /// defaults to an empty string.
        /// </summary>
        public static readonly DependencyProperty StrContentProperty =
            DependencyProperty.Register("StrContent", typeof(string), typeof(ButtonEx_Common), new PropertyMetadata(string.Empty));

        public event EventHandler ButtonClick;

        public ButtonEx_Common()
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
            // Forwards the click with this control as the sender. Nothing happens when no handler
            // is attached.
            if (ButtonClick != null) ButtonClick(this, e);
        }
    }
}
