/*
 * The game log chart's hover card (DataDisplay): shows the sample it is given as DataContext.
 */
using System.Windows.Controls;

namespace torveNex.App.Views.GameLog
{
    public partial class GameFloatingBorder : UserControl
    {
        public GameFloatingBorder()
        {
            InitializeComponent();
        }
    }
}
