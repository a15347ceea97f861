using System.Windows;
using System.Windows.Controls;

namespace VelvoTra
{
    /// <summary>
    /// Interaction logic for PresetSEControl.xaml
    /// </summary>
    public partial class PresetSEControl : UserControl
    {
        /// <summary>
        /// Shows the control unit's title and address and lets the address be edited; the XAML
        /// binds to PresetSEConfig property names.
        /// </summary>
        public PresetSEControl()
        {
            InitializeComponent();
        }
    }
}
