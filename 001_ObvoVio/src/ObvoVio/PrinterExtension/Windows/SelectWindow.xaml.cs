/*
 * Modal list picker. Select<T> binds a sequence to listView, preselects the caller's item and
 * shows the dialog, copying the chosen item back only when the dialog is confirmed. Confirmation
 * comes from OK or, when ImmediateReturn is set, from a mouse-up; on activation the selected row
 * is scrolled into view and given focus.
 */
using ObvoVio.DataMaps;
using ObvoVio.PrinterExtension.Localize;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ObvoVio.PrinterExtension.Windows
{
  /// <summary>
  /// Interaction logic for SelectWindow.xaml
  /// </summary>
  public partial class SelectWindow : Window
  {
    bool _bIsActivated = false;
    public bool ImmediateReturn = true;
    public Point WindowCenter = new Point(0d, 0d);
    public WindowRoundedStyle.TitleBar TitleBar = null;
    public SelectWindow(Window owner)
    {
      this.Owner = owner;
      this.InitializeComponent();
      TitleBar = new WindowRoundedStyle.TitleBar(this, OnCloseButtonClick)
      {
        Background = ObvoVio.DataMaps.TemplateMode.TemplateNormalBrush
      };
      OK_Button.Content = CultureManager.Get(StringIds.Button_Confirm_Label);
    }

    /// <summary>
    /// Uses ICollection&lt;T&gt;.Count when the source provides it; otherwise it enumerates the
    /// whole sequence once.
    /// </summary>
    public static int Count<T>(IEnumerable<T> source)
    {
      var collection = source as System.Collections.Generic.ICollection<T>;
      if (collection != null)
      {
        return collection.Count;
      }
      int c = 0;
      using (var enumerator = source.GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          c++;
        }
      }
      return c;
    }

    /// <summary>
    /// Returns false and leaves selection untouched on cancel or on any exception, including a
    /// failed cast of the selected item to T.
    /// </summary>
    public bool Select<T>(IEnumerable<T> collection, ref T selection)
    {
      var selected = false;
      try
      {
        listView.ItemsSource = collection;
        listView.SelectedItem = selection;
        selected = Select();
        if (selected)
        {
          selection = (T)(listView.SelectedItem);
        }
      }
      catch (Exception)
      {
        selected = false;
      }
      return selected;
    }

    public bool Select()
    {
      try
      {
        // Falls back to the first item when the preselection matched nothing; any error here is
        // ignored.
        if (listView.SelectedIndex < 0)
        {
          listView.SelectedIndex = 0;
        }
      }
      catch
      {
      }

      this.Title = this.Title.ToUpper();
      try
      {
        ShowDialog();
        if (this.DialogResult == true)
        {
          return true;
        }
      }
      catch (Exception)
      {
      }
      return false;
    }

    new bool? ShowDialog()
    {
      return base.ShowDialog();
    }
    private void OnCloseButtonClick(object sender, EventArgs e)
    {
      DialogResult = false;
    }

    private void OnButtonClick(object sender, EventArgs e)
    {
      Button activeButton = sender as Button;
      switch (activeButton.Name)
      {
        case "CancelButton":
          DialogResult = false;
          break;
        case "OK_Button":
          DialogResult = true;
          break;
        default:
          DialogResult = false;
          break;
      }
    }

    private void OnWindowActivated(object sender, EventArgs e)
    {
      // Scrolls the selected row into view and gives it keyboard focus, but only when the list has
      // more than one item.
      if (listView.Items.Count > 1)
      {
        int index = listView.SelectedIndex;
        listView.ScrollIntoView(listView.Items[index]);
        ListBoxItem container = (ListBoxItem)listView.ItemContainerGenerator.ContainerFromIndex(index);
        FocusManager.SetFocusedElement(this, container);
        Keyboard.Focus(container);
      }
      _bIsActivated = true;
    }

    private void OnSourceInitialized(object sender, EventArgs e)
    {
      LayoutHelpers.SetWindowLocation(this, this.WindowCenter);
      this.InvalidateMeasure();
    }

    private void OnSizeChanged(object sender, SizeChangedEventArgs e)
    {
      // Before the first activation, size changes leave the list height alone; after it, the list
      // may grow to the window height minus the bottom row.
      if (_bIsActivated)
      {
        listView.MaxHeight = this.Height - FinalRow.Height.Value;
      }
    }

    private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
    }

    private void OnMouseUp(object sender, MouseButtonEventArgs e)
    {
      // When ImmediateReturn is true, a click confirms the current selection without pressing OK.
      if (ImmediateReturn)
      {
        DialogResult = true;
      }
    }

    private void OnContentRendered(object sender, EventArgs e)
    {
      this.UpdateLayout();
    }
  }
}
