/*
 * One theme of the AI avatar drawing: the server's theme with its keywords split apart; a draw
 * picks one keyword and a style from 1 to StyleIndex.
 */
namespace torveNex.App.BindingModels
{
    public class DrawThemeConfigModel
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string Type { get; set; }
        public string[] Keyword { get; set; }
        public string ModelId { get; set; }
        public string StyleIndex { get; set; }
        public string Icon { get; set; }
        public string XcxIcon { get; set; }
        public string Sort { get; set; }
        public string IsEnabled { get; set; }
        public string Remarks { get; set; }
        public string Description { get; set; }
    }
}
