// Stand-in for ModernWpfUI (ModernWpf.Controls), which NuGet does not serve here. It holds only
// the members PLL_Setting calls, built on plain WPF controls.
using System.Windows;
using System.Windows.Controls;

namespace ModernWpf.Controls
{
    public delegate void NavigationViewSelectionChangedEventHandler(NavigationView sender, NavigationViewSelectionChangedEventArgs args);

    /// <summary>
    /// A menu of NavigationViewItems docked left, with the rest of the children (the Frame) beside
    /// it. Picking an item raises SelectionChanged with that item.
    /// </summary>
    public class NavigationView : DockPanel
    {
        private readonly ListBox menu = new() { MinWidth = 160 };

        public NavigationView()
        {
            DockPanel.SetDock(menu, Dock.Left);
            Children.Add(menu);
            menu.SelectionChanged += (s, e) => SelectionChanged?.Invoke(this, new NavigationViewSelectionChangedEventArgs(menu.SelectedItem));
        }

        public ItemCollection MenuItems => menu.Items;

        public event NavigationViewSelectionChangedEventHandler? SelectionChanged;
    }

    public class NavigationViewItem : ListBoxItem
    {
    }

    public class NavigationViewSelectionChangedEventArgs : EventArgs
    {
        public NavigationViewSelectionChangedEventArgs(object selectedItem)
        {
            SelectedItem = selectedItem;
        }

        public object SelectedItem { get; }
    }

    /// <summary>
    /// A WPF Frame that can also be given the type of the page to create and show.
    /// </summary>
    public class Frame : System.Windows.Controls.Frame
    {
        public Frame()
        {
            NavigationUIVisibility = System.Windows.Navigation.NavigationUIVisibility.Hidden;
        }

        public bool Navigate(Type sourcePageType)
        {
            return Navigate(Activator.CreateInstance(sourcePageType));
        }
    }

    /// <summary>
    /// Shows Content in a small modal window titled Title, closed by one button labelled
    /// CloseButtonText. The task ends when the window closes.
    /// </summary>
    public class ContentDialog
    {
        public object? Title { get; set; }
        public object? Content { get; set; }
        public string? CloseButtonText { get; set; }

        public Task ShowAsync()
        {
            Window window = new()
            {
                Title = Title?.ToString(),
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize
            };
            Button button = new() { Content = CloseButtonText, IsCancel = true, IsDefault = true, Margin = new Thickness(0, 12, 0, 0), HorizontalAlignment = HorizontalAlignment.Right };
            button.Click += (s, e) => window.Close();
            StackPanel panel = new() { Margin = new Thickness(16) };
            panel.Children.Add(new TextBlock { Text = Content?.ToString() });
            panel.Children.Add(button);
            window.Content = panel;
            return window.Dispatcher.InvokeAsync(() => window.ShowDialog()).Task;
        }
    }
}
