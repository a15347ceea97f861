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
        /// The XAML defines only an empty Grid, so this control shows no content.
        /// </summary>
        public PresetSEControl()
        {
            InitializeComponent();
        }
    }
}
