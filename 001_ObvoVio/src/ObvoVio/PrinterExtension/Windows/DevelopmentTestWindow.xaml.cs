using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace ObvoVio.PrinterExtension.Windows
{
    /// <summary>
    /// Development testing window.
    /// </summary>
    public partial class DevelopmentTestWindow : Window
    {
        public DevelopmentTestWindow()
        {
            InitializeComponent();
            ShowCommandInputBox(false);

            ClearTextBox.Click += OnClearTextBox;
        }

        private bool IsFirstLine = true;
        public readonly Color InputColor = Colors.Blue;

        public string InputBox { get { return textBoxInput.Text; } set { textBoxInput.Text = value;  textBoxInput.CaretIndex = textBoxInput.Text.Length; } }


        public event EventHandler<CommandArgs> CommandReceived
        {
            add
            {
                CommandReceivedInternal += value;
                ShowCommandInputBox(true);
            }
            remove
            {
                CommandReceivedInternal -= value;
            }
        }
        private event EventHandler<CommandArgs> CommandReceivedInternal;

        public class CommandArgs : EventArgs
        {
            public string Command { get; }

            public CommandArgs(string command)
            {
                this.Command = command;
            }
        }


        private void InputKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                string command = textBoxInput.Text;
                command = command.Trim();
                CommandReceivedInternal?.Invoke(this, new CommandArgs(command));
            }
        }

        public void AppendText(string text, Color color)
        {
            Run run = new Run()
            {
                Foreground = new SolidColorBrush(color)
            };

            if (IsFirstLine)
            {
                run.Text = text.TrimStart('\n');
            }
            else
            {
                run.Text = text;
            }

            Paragraph paragraph = (Paragraph)textBoxOutput.Document.ContentEnd.GetAdjacentElement(LogicalDirection.Backward);

            paragraph.Inlines.Add(run);

            textBoxOutput.ScrollToEnd();

            IsFirstLine = false;
        }

        public void AppendText(string text)
        {
            AppendText(text, Colors.Black);
        }

        private void OnClearTextBox(object sender, RoutedEventArgs e)
        {
            Paragraph paragraph = (Paragraph)textBoxOutput.Document.ContentEnd.GetAdjacentElement(LogicalDirection.Backward);

            paragraph.Inlines.Clear();

            IsFirstLine = true;
        }

        /// <summary>
        /// Show or hide the command input box.
        /// </summary>
        /// <param name="show"></param>
        private void ShowCommandInputBox(bool show)
        {
            try
            {
                if (this.FindName("CommandInput") is RowDefinition CommandInputRow)
                {
                    CommandInputRow.Height = new GridLength(show ? 70 : 0);
                }

                if (show)
                {
                    textBoxInput.Foreground = new SolidColorBrush(InputColor);
                    InputBox = "?";
                    textBoxInput.Focus();
                }
            }
            catch (Exception e)
            {
                Debug.WriteLine("Exception Show... " + e.Message);

#if DEBUG
                Console.WriteLine("DevelopmentTestWindow - Exception Show... " + e.Message);
#endif
            }
        }
    }
}
