/*
 * Code-behind for PrizePoolDescriptionView; its constructor only loads the layout defined in XAML.
 */
namespace torveNex.App.Views.PlayerClub.Jigsaw
{
    /// <summary>
    /// PrizePoolDescriptionView.xaml 的交互逻辑
    /// </summary>
    public partial class PrizePoolDescriptionView
    {
        public PrizePoolDescriptionView()
        {
            InitializeComponent();
        }
    }
}
