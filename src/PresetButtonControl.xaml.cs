using System.Windows;
using System.Windows.Controls;

namespace VelvoTra
{
    /// <summary>
    /// Interaction logic for PresetButtonControl.xaml
    /// </summary>
    public partial class PresetButtonControl : UserControl
    {
        /// <summary>
        /// The XAML binds to PresetButtonConfig property names such as selectedPresetSeConfigIr and
        /// linkIrRfChannel.
        /// </summary>
        public PresetButtonControl()
        {
            InitializeComponent();
        }
    }
}
