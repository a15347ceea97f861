// Stand-in for the Fluent.Ribbon library, which no registry here serves. It holds only the ribbon
// parts that MainWindow.xaml and MainWindow.xaml.cs use, built from plain WPF controls: the
// Backstage opens above the tabs, and switching tabs raises SelectedTabChanged.
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Fluent
{
    public class RibbonWindow : Window
    {
    }

    /// <summary>
    /// The Menu (Backstage) docks on top; the tab items sit below it in a tab control.
    /// </summary>
    [ContentProperty("Tabs")]
    public class Ribbon : ContentControl
    {
        private readonly DockPanel panel = new DockPanel();
        private readonly TabControl tabControl = new TabControl();
        private UIElement menu;

        public event SelectionChangedEventHandler SelectedTabChanged;

        public Ribbon()
        {
            panel.Children.Add(tabControl);
            Content = panel;
            tabControl.SelectionChanged += tabControl_SelectionChanged;
        }

        public IList Tabs { get { return tabControl.Items; } }

        public RibbonTabItem SelectedTabItem { get { return tabControl.SelectedItem as RibbonTabItem; } }

        public UIElement Menu
        {
            get { return menu; }
            set
            {
                menu = value;
                DockPanel.SetDock(menu, Dock.Top);
                panel.Children.Insert(0, menu);
            }
        }

        private void tabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection changes of combo boxes inside the tabs bubble up here too.
            if (e.OriginalSource == tabControl && SelectedTabChanged != null)
                SelectedTabChanged(this, e);
        }
    }

    /// <summary>
    /// A tab whose group boxes stand side by side.
    /// </summary>
    [ContentProperty("Groups")]
    public class RibbonTabItem : TabItem
    {
        private readonly StackPanel panel = new StackPanel() { Orientation = Orientation.Horizontal };

        public RibbonTabItem()
        {
            Content = panel;
        }

        public UIElementCollection Groups { get { return panel.Children; } }
    }

    /// <summary>
    /// A headed group whose controls stand side by side.
    /// </summary>
    [ContentProperty("Items")]
    public class RibbonGroupBox : GroupBox
    {
        private readonly StackPanel panel = new StackPanel() { Orientation = Orientation.Horizontal };

        public RibbonGroupBox()
        {
            Content = panel;
        }

        public UIElementCollection Items { get { return panel.Children; } }
    }

    /// <summary>
    /// The application menu: a "File" header that unfolds its content.
    /// </summary>
    public class Backstage : Expander
    {
        public Backstage()
        {
            Header = "File";
        }
    }

    /// <summary>
    /// Tabs on the left. Items that are no tab, such as an Exit button, stand in the tab strip
    /// as they are.
    /// </summary>
    public class BackstageTabControl : TabControl
    {
        public BackstageTabControl()
        {
            TabStripPlacement = Dock.Left;
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is UIElement;
        }
    }

    public class BackstageTabItem : TabItem
    {
    }

    public enum RibbonControlSize
    {
        Small,
        Middle,
        Large
    }

    /// <summary>
    /// A button whose Header is its content.
    /// </summary>
    public class Button : System.Windows.Controls.Button
    {
        private RibbonControlSize size;

        public object Header
        {
            get { return Content; }
            set { Content = value; }
        }

        public RibbonControlSize Size
        {
            get { return size; }
            set
            {
                size = value;
                MinHeight = (size == RibbonControlSize.Large) ? 48 : 22;
            }
        }
    }
}
