/*
 * Builds the dialog from a box type. The constructor sets the owner, the message and both
 * captions, then hides parts of the window by type. Each button click records its result before
 * closing the window, so the caller reads MessageBoxChooseResult once the window has closed.
 */
using System;
using System.Windows;

namespace MitaTo
{
    /// <summary>
    /// The tool's message box: OK, OK and Cancel, or (Cash_Wait) a waiting text without buttons
    /// that the caller closes. MessageBoxChooseResult tells which button closed it.
    /// </summary>
    public partial class MessageBox_Common : Window
    {
        public static readonly DependencyProperty StrMessageProperty =
            DependencyProperty.Register("StrMessage", typeof(string), typeof(MessageBox_Common), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty StrCashTipProperty =
            DependencyProperty.Register("StrCashTip", typeof(string), typeof(MessageBox_Common), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Stays None when the window closes without BtnOK or BtnCancel being clicked, for example
        /// a Cash_Wait box that the caller closes.
        /// </summary>
        private MessageBoxResult messageBoxChooseResult = MessageBoxResult.None;

        public MessageBox_Common(Window owner, TypeItems.MessageBoxType messageBoxType, string message, string okText, string cancelText)
        {
            InitializeComponent();
            this.Owner = owner;
            StrMessage = message;
            // Both captions are set even when the box type then hides a button.
            BtnOK.StrContent = okText;
            BtnCancel.StrContent = cancelText;
            // Only OK and Cash_Wait change the layout. Any other type keeps both buttons visible.
            switch (messageBoxType)
            {
                case TypeItems.MessageBoxType.OK:
                    BtnCancel.Visibility = Visibility.Collapsed;
                    break;
                case TypeItems.MessageBoxType.Cash_Wait:
                    // The button panel is hidden, so this box closes only when the caller closes
                    // it.
                    PanelButtons.Visibility = Visibility.Collapsed;
                    PanelWait.Visibility = Visibility.Visible;
                    break;
            }
        }

        public MessageBoxResult MessageBoxChooseResult
        {
            get { return messageBoxChooseResult; }
        }

        public string StrMessage
        {
            get { return (string)GetValue(StrMessageProperty); }
            set { SetValue(StrMessageProperty, value); }
        }

        /// <summary>
        /// The waiting text of a Cash_Wait box.
        /// </summary>
        public string StrCashTip
        {
            get { return (string)GetValue(StrCashTipProperty); }
            set { SetValue(StrCashTipProperty, value); }
        }

        private void BtnOK_ButtonClick(object sender, EventArgs e)
        {
            // The result is stored before Close, so Closing and Closed handlers already see it.
            messageBoxChooseResult = MessageBoxResult.OK;
            this.Close();
        }

        private void BtnCancel_ButtonClick(object sender, EventArgs e)
        {
            // Cancel is recorded only for this button. Closing the window any other way leaves
            // None.
            messageBoxChooseResult = MessageBoxResult.Cancel;
            this.Close();
        }
    }
}
