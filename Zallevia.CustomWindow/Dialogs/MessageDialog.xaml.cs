using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Zallevia.DialogService;

namespace Zallevia.CustomWindow.Dialogs
{
    /// <summary>
    /// Message dialog shown as an overlay of a <see cref="ZalleviaMainWindow"/>. Its buttons are named
    /// ButtonOk, ButtonYes, ButtonNo and ButtonCancel so callers can relabel them through FindName;
    /// those the <see cref="DialogButton"/> does not offer are collapsed. The first click sets
    /// <see cref="Result"/> and then signals the event given to the constructor.
    /// </summary>
    public partial class MessageDialog : UserControl
    {
        private readonly ManualResetEvent _answered;

        /// <summary>
        /// Must be called on the UI thread.
        /// </summary>
        public MessageDialog(string message, string caption, DialogButton button, DialogIcon icon, ManualResetEvent answered)
        {
            InitializeComponent();
            _answered = answered;

            CaptionText.Text = caption;
            MessageText.Text = message;
            SetIcon(icon);

            ButtonOk.Visibility = button == DialogButton.OK ? Visibility.Visible : Visibility.Collapsed;
            ButtonYes.Visibility = button != DialogButton.OK ? Visibility.Visible : Visibility.Collapsed;
            ButtonNo.Visibility = button != DialogButton.OK ? Visibility.Visible : Visibility.Collapsed;
            ButtonCancel.Visibility = button == DialogButton.YesNoCancel ? Visibility.Visible : Visibility.Collapsed;

            Loaded += (sender, e) => (button == DialogButton.OK ? ButtonOk : ButtonYes).Focus();
        }

        /// <summary>
        /// The button the user clicked. Read from another thread once the event is signalled.
        /// </summary>
        public DialogResult Result { get; private set; }

        private void SetIcon(DialogIcon icon)
        {
            switch (icon)
            {
                case DialogIcon.Question:
                    IconGlyph.Text = "?";
                    IconCircle.Fill = Brushes.RoyalBlue;
                    break;
                case DialogIcon.Warning:
                    IconGlyph.Text = "!";
                    IconCircle.Fill = Brushes.DarkOrange;
                    break;
                case DialogIcon.Error:
                    IconGlyph.Text = "\u00D7";
                    IconCircle.Fill = Brushes.Firebrick;
                    break;
                default:
                    IconGlyph.Text = "i";
                    IconCircle.Fill = Brushes.RoyalBlue;
                    break;
            }
        }

        private void ButtonOkOnClick(object sender, RoutedEventArgs e)
        {
            Answer(DialogResult.OK);
        }

        private void ButtonYesOnClick(object sender, RoutedEventArgs e)
        {
            Answer(DialogResult.Yes);
        }

        private void ButtonNoOnClick(object sender, RoutedEventArgs e)
        {
            Answer(DialogResult.No);
        }

        private void ButtonCancelOnClick(object sender, RoutedEventArgs e)
        {
            Answer(DialogResult.Cancel);
        }

        /// <summary>
        /// Only the first answer counts: the buttons are disabled before the event is signalled.
        /// </summary>
        private void Answer(DialogResult result)
        {
            ButtonPanel.IsEnabled = false;
            Result = result;
            _answered.Set();
        }
    }
}
