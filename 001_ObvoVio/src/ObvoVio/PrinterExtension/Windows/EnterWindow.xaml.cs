/*
 * Modal text-entry dialog that edits one string. The string can be masked as a password, limited
 * to digits, limited in length, or barred from certain characters. Enter seeds CurrentString,
 * shows the window and restores the caller's value on cancel. Text_Changed checks each edit
 * against CurrentString and undoes a rejected keystroke by injecting a Backspace, while
 * CloseDialog enforces the minimum length on OK. Reset moves CurrentString into whichever of
 * textBox or passwordBox is visible, and a non-empty SpecialPassword lets a matching entry close
 * the dialog by itself.
 */
using ObvoVio.PrinterExtension.Localize;
using System;
using System.Windows;
using System.Windows.Controls;

namespace ObvoVio.PrinterExtension.Windows
{
  /// <summary>
  /// Interaction logic for EnterWindow.xaml
  /// </summary>
  public partial class EnterWindow : Window
  {
    public int MinCharacters = 0;
    public bool IsChanged { get; private set; }
    public int MaxCharacters = 9999;
    public bool NumbersOnly = false;
    /// <summary>
    /// Defaults to the double-quote character; Text_Changed rejects any edit that contains any
    /// character of this string.
    /// </summary>
    public string CharactersNotAllowed = "\"";
    public string CurrentString = "";
    public Point WindowCenter = new Point(0d, 0d);
    public bool IsPassword = false;
    /// <summary>
    /// True until the first Reset, so only the first password display puts the caret at the end
    /// instead of at textBox's caret position.
    /// </summary>
    bool FirstReset = true;
    public WindowRoundedStyle.TitleBar TitleBar = null;
    public string SpecialPassword = "";
    public bool AllowNoCharacters = false;

    public EnterWindow(Window owner)
    {
      this.Owner = owner;
      this.InitializeComponent();
      TitleBar = new WindowRoundedStyle.TitleBar(this, OnCloseButtonClick);
      OK_Button.Content = CultureManager.Get(StringIds.Button_Confirm_Label);
      IsChanged = false;
      TitleBar.Background = ObvoVio.DataMaps.TemplateMode.TemplateNormalBrush;
    }

    /// <summary>
    /// Null input is treated as empty. Returns the dialog result; currentString gets the edited
    /// text on confirm and its old value on cancel, and IsChanged is true only when the returned
    /// text differs from the old value.
    /// </summary>
    public bool Enter(ref string currentString)
    {
      if (currentString == null)
      {
        currentString = "";
      }
      string savedString = currentString;
      CurrentString = currentString;
      IsChanged = false;
      // Upper-cases whatever title the caller set, on every call.
      this.Title = this.Title.ToUpper();
      PasswordRevealButton.Visibility = (IsPassword ? Visibility.Visible : Visibility.Hidden);
      this.Reset();
      ShowDialog();
      if (this.DialogResult == false)
      {
        CurrentString = savedString;
      }
      currentString = CurrentString;
      if (!currentString.Equals(savedString))
      {
        IsChanged = true;
      }
      return this.DialogResult.Value;
    }

    new bool? ShowDialog()
    {
      return base.ShowDialog();
    }

    private void Reset()
    {
      if (IsPassword)
      {
        textBox.Visibility = Visibility.Hidden;
        passwordBox.Visibility = Visibility.Visible;
        passwordBox.Password = CurrentString;
        // The caret is moved with synthesized keystrokes, replaying textBox's caret position
        // inside the password box.
        SetPasswordCursor(textBox.CaretIndex);
        if (FirstReset)
        {
          SetPasswordCursor(-1);
        }
        passwordBox.Focus();
      }
      else
      {
        textBox.Visibility = Visibility.Visible;
        passwordBox.Visibility = Visibility.Hidden;
        if (textBox.Text != CurrentString)
        {
          textBox.Text = CurrentString;
          textBox.CaretIndex = textBox.Text.Length;
        }
        textBox.Focus();
      }
      FirstReset = false;
    }

    private bool IsAllDigits(string str)
    {
      string theDigits = "1234567890";
      for (int i = 0; i < str.Length; i++)
      {
        if (!theDigits.Contains(str.Substring(i, 1)))
        {
          return false;
        }
      }
      return true;
    }

    private bool CheckForSpecialPassword(string newString, object sender, RoutedEventArgs e)
    {
      if (SpecialPassword.Length <= 0)
      {
        return false;
      }
      // Strings made only of digits, including the empty string, bypass the special-password
      // handling and go through normal validation.
      if (IsAllDigits(newString))
      {
        return false;
      }
      int specialPasswordIndex = 0;
      foreach (char newChar in newString)
      {
        // Example with SpecialPassword "abc": "a" and "ab" are kept as prefixes, "abc" closes the
        // dialog with true, "ax" clears the text and closes with false, and "x" falls through to
        // normal validation.
        if (newChar != SpecialPassword[specialPasswordIndex])
        {
          if (specialPasswordIndex == 0)
          {
            return false;
          }
          CurrentString = "";
          e.Handled = true;
          SpecialPasswordCloseWindow(sender, false);
          return true;
        }
        specialPasswordIndex++;
        if (specialPasswordIndex == SpecialPassword.Length)
        {
          CurrentString = newString;
          e.Handled = true;
          SpecialPasswordCloseWindow(sender, true);
          return true;
        }
      }
      // A partial prefix is accepted as it stands, skipping the length, digit and character checks
      // in Text_Changed.
      CurrentString = newString;
      return true;
    }

    private void SpecialPasswordCloseWindow(object sender, bool dialogResult)
    {
      Grid senderGrid = null;
      TextBox senderTextBox = sender as TextBox;
      if (senderTextBox != null)
      {
        var parentAsTextBox = senderTextBox.Parent as Grid;
        if (parentAsTextBox != null)
        {
          senderGrid = parentAsTextBox;
        }
      }
      else
      {
        PasswordBox senderPasswordBox = sender as PasswordBox;
        if (senderPasswordBox != null)
        {
          var parentAsPasswordBox = senderPasswordBox.Parent as Grid;
          if (parentAsPasswordBox != null)
          {
            senderGrid = parentAsPasswordBox;
          }
        }
        else
        {
          return;
        }
      }
      // The dialog result is set on the window that holds the sender's parent grid.
      Window parentGrid = senderGrid.Parent as Window;
      if (parentGrid != null)
      {
        parentGrid.DialogResult = dialogResult;
      }
    }

    private void Text_Changed(object sender, RoutedEventArgs e)
    {
      string newString = IsPassword ? passwordBox.Password : textBox.Text;
      // Ignores notifications where the text already equals the accepted value, such as after
      // Reset fills the box or after an injected Backspace restores it.
      if (CurrentString == newString)
      {
        return;
      }
      if (CheckForSpecialPassword(newString, sender, e))
      {
        return;
      }
      // Each rejection leaves CurrentString unchanged, sends Backspace to delete the just-typed
      // character and beeps.
      if (newString.Length > MaxCharacters)
      {
        this.SendBackSpace();
        SignalError();
        return;
      }
      if (NumbersOnly && !IsAllDigits(newString))
      {
        this.SendBackSpace();
        SignalError();
        return;
      }
      if (newString.IndexOfAny(CharactersNotAllowed.ToCharArray()) >= 0)
      {
        this.SendBackSpace();
        SignalError();
        return;
      }
      CurrentString = newString;
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
    }

    private void OnCloseButtonClick(object sender, EventArgs e)
    {
      CloseDialog(false);
    }

    private void OnButtonClick(object sender, EventArgs e)
    {
      Button activeButton = sender as Button;
      switch (activeButton.Name)
      {
        case "CancelButton":
          CloseDialog(false);
          break;
        case "OK_Button":
          CloseDialog(true);
          break;
        default:
          CloseDialog(false);
          break;
      }
    }

    private void CloseDialog(bool result)
    {
      // Any exception while setting DialogResult is swallowed, so the dialog simply stays open.
      try
      {
        if (result)
        {
          // With AllowNoCharacters an empty entry is accepted. Otherwise the trimmed text must
          // reach MinCharacters; for example, with MinCharacters 1 an entry of two spaces beeps
          // and keeps the dialog open.
          if (!AllowNoCharacters || CurrentString.Length != 0)
          {
            if (CurrentString.Trim().Length < MinCharacters)
            {
              SignalError();
              if (IsPassword)
              {
                passwordBox.Focus();
              }
              if (!IsPassword)
              {
                textBox.Focus();
              }
              return;
            }
          }
        }
        DialogResult = result;
      }
      catch (Exception)
      {
      }
    }

    private void ToggleReveal(object sender, object eventArgs)
    {
      // Switching mode makes Reset copy CurrentString into the other box, revealing or masking the
      // same text.
      IsPassword = !IsPassword;
      this.Reset();
    }

    private static void SignalError()
    {
      // Beeps at 786 Hz for 100 ms.
      Console.Beep(786, 100);
    }

    private void SendBackSpace()
    {
      // Virtual key 0x08 is Backspace; flag 1 marks an extended key, and adding flag 2 sends the
      // key release.
      NativeMethods.keybd_event(0x08, 0, 1, System.UIntPtr.Zero);
      NativeMethods.keybd_event(0x08, 0, 1 | 2, System.UIntPtr.Zero);   // key up
    }

    /// <summary>
    /// A negative count means the full password length. After focusing passwordBox, each step sends
    /// a Right arrow press and then an Up arrow press.
    /// </summary>
    private void SetPasswordCursor(int count = -1)
    {
      if (count < 0)
      {
        count = passwordBox.Password.Length;
      }
      passwordBox.Focus();
      for (int i = 0; i < count; i++)
      {
        NativeMethods.keybd_event(0x27, 0, 1, System.UIntPtr.Zero);   // send arrow-right
        NativeMethods.keybd_event(0x27, 0, 1 | 2, System.UIntPtr.Zero);   // and its key up
        NativeMethods.keybd_event(0x26, 0, 1, System.UIntPtr.Zero);   // send arrow-up
        NativeMethods.keybd_event(0x26, 0, 1 | 2, System.UIntPtr.Zero);   // and its key up
      }
    }
    
    private void OnSourceInitialized(object sender, EventArgs e)
    {
      // Positions the window relative to WindowCenter before it is first shown.
      LayoutHelpers.SetWindowLocation(this, this.WindowCenter);
    }
  }
}
