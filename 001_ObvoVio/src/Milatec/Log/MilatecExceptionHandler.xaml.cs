using System;
using System.Runtime.CompilerServices;
using System.Reflection;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Controls;


namespace Milatec.Log
{
    /// <summary>
    /// Interaction logic for MilatecExceptionHandler.xaml
    /// </summary>
    public partial class MilatecExceptionHandler : Window
    {
        #region static methods

        /// <summary>
        /// Show exception information in MilatecExceptionHandler 
        /// </summary>
        /// <param name="ex">
        /// Exception to show in MilatecExceptionHandler.
        /// </param>
        /// <param name="file">
        /// File path where show is called
        /// </param>
        /// <param name="line">
        /// Line number where show is called
        /// </param>
        /// <param name="method">
        /// Method name where show is called
        /// </param>
        public static bool Show(Exception ex, [CallerFilePath] string file = null, [CallerLineNumber] int line = 0, [CallerMemberName] string method = null)
        {
            return Show(ex.ToString(), file, line, method);
        }

        /// <summary>
        /// Show a message in MilatecExceptionHandler
        /// </summary>
        /// <param name="message">
        /// Inform message to the user.
        /// </param>
        /// <param name="file">
        /// File path where show is called
        /// </param>
        /// <param name="line">
        /// Line number where show is called
        /// </param>
        /// <param name="method">
        /// Method name where show is called
        /// </param>
        public static bool Show(
            string message,
            [CallerFilePath] string file = null,
            [CallerLineNumber] int line = 0,
            [CallerMemberName] string method = null
        )
        {
            try
            {
                var dialog = new MilatecExceptionHandler();

                dialog.OK_Button.Content = OK_ButtonLabel;
                dialog.CloseAppButton.Content = $"  {CloseAppButtonLabel}  ";
                dialog.AppendText(Assembly.GetExecutingAssembly().FullName, Colors.DarkBlue);
                dialog.AppendText($"\n{file}", Colors.DarkBlue);
                dialog.AppendText($"\nline {line}", Colors.DarkBlue);
                dialog.AppendText($"\n{method}():\n\n", Colors.DarkBlue);
                dialog.AppendText(message);

                var result = dialog.ShowDialog();
                return result.Value; //True if button closeApp is pressed
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// Visual logging of exceptions
        /// </summary>
        /// <param name="ex">
        /// Exception to log
        /// </param>
        /// <param name="file">
        /// File path where show is called
        /// </param>
        /// <param name="line">
        /// Line number where show is called
        /// </param>
        /// <param name="method">
        /// Method name where show is called
        /// </param>
        public static void Log(
            Exception ex,
            [CallerFilePath] string file = null,
            [CallerLineNumber] int line = 0,
            [CallerMemberName] string method = null
            )
        {
        }
        #endregion static methods

        public static string OK_ButtonLabel = "OK";
        public static string CloseAppButtonLabel = "Close Application";
        #region constructors

        /// <summary>
        /// Constructor without parameters
        /// </summary>
        private MilatecExceptionHandler()
        {
            InitializeComponent();
        }
        #endregion constructors


        /// <summary>
        /// Append colored text.
        /// </summary>
        /// <param name="text">
        /// Text to append.
        /// </param>
        /// <param name="color">
        /// Text color.
        /// </param>
        private void AppendText(string text, Color color)
        {
            try
            {
                var run = new Run() { Foreground = new SolidColorBrush(color) };
                text = text.Replace("\t", "    ");
                if (IsFirstLine)
                {
                    run.Text = text.TrimStart(new char[] { '\n' });
                }
                else
                {
                    run.Text = text;
                }
                var paragraph = (Paragraph)textBox.Document.ContentEnd.GetAdjacentElement(LogicalDirection.Backward);
                paragraph.Inlines.Add(run);
                textBox.ScrollToEnd();
                IsFirstLine = false;
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Append black text.
        /// </summary>
        /// <param name="text">
        /// Text to append.
        /// </param>
        private void AppendText(string text)
        {
            AppendText(text, Colors.Black);
        }


        /// <summary>
        /// Show this MilatecExceptionHandler
        /// </summary>
        /// <returns>
        /// True or false according to the choice of the user.
        /// </returns>
        private new bool? ShowDialog()
        {
            return base.ShowDialog();
        }


        private void OnButtonClick(Object sender, RoutedEventArgs e)
        {
            string buttonName = ((Button)sender).Name;
            if (buttonName == "CloseAppButton")
            {
                DialogResult = true;
            }
            else
            {
                DialogResult = false;
            }
        }

        private bool IsFirstLine = true;
    }
}
