/*
 * Moves the caret to the end of the existing text each time the attached TextBox receives focus.
 */
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace DravoLio.Views.Behaviors
{
    public class PutCursorAtEndTextBoxBehavior : Behavior<TextBox>
    {
        private TextBox _textBox;

        protected override void OnAttached()
        {
            base.OnAttached();

            // Keeping the box lets the handler and OnDetaching use the same instance.
            _textBox = AssociatedObject;

            if (_textBox == null)
                return;

            _textBox.GotFocus += (TextBox_GotFocus);
        }

        protected override void OnDetaching()
        {
            if (_textBox == null)
                return;

            _textBox.GotFocus -= (TextBox_GotFocus);

            base.OnDetaching();
        }

        private void TextBox_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            // Text "abc" gives a caret index of 3, just after the last character.
            _textBox.CaretIndex = _textBox.Text.Length;
        }
    }
}
