using System.Windows.Controls;

namespace torveNex.App.Views.GameLog
{
    /// <summary>
    /// The game log chart's hover card; the chart makes it in code and sets its DataContext.
    /// </summary>
    public partial class GameFloatingBorder : UserControl
    {
        public GameFloatingBorder()
        {
            InitializeComponent();
        }
    }
}
