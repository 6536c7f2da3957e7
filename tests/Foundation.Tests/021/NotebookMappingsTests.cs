using evreNia.Notebook.Contracts;
using evreNia.Notebook.Contracts.Mappings;
using Xunit;

namespace Tests.Part021
{
    public class NotebookMappingsTests
    {
        [Fact]
        public void ModelNameMatchesTheLongestWholeWordKey()
        {
            Assert.Equal(NotebookMappings.X16_Pro_IXA1, NotebookMappings.MatchKey("COLORFUL X16 Pro IXA1"));
            Assert.Equal(EnumNotebookSDK.N15_25, NotebookMappings.GetNotebookSDKType("COLORFUL X16 Pro IXA1"));
            Assert.Equal(EnumNotebookSDK.N14, NotebookMappings.GetNotebookSDKType("Vendor  N14 24"));
            Assert.Equal(string.Empty, NotebookMappings.MatchKey("AX15"));
            Assert.Equal(EnumNotebookSDK.None, NotebookMappings.GetNotebookSDKType("Desktop PC"));
        }

        [Fact]
        public void PaddedOrDoubleSpacedModelNameStillMatches()
        {
            Assert.Equal(NotebookMappings.X16_Pro_IXA1, NotebookMappings.MatchKey("COLORFUL X16 Pro IXA1 "));
            Assert.Equal(NotebookMappings.X16_Pro_IXA1, NotebookMappings.MatchKey("COLORFUL X16  Pro IXA1"));
        }

        [Fact]
        public void PcNameGivesItsModelKeyAndOnlyPAndGSeriesNamesTheirBackground()
        {
            Assert.True(NotebookMappings.GetNotebookDesktopInfoByPCName("P16 Pro IXA1", out var res, out _, out var background));
            Assert.Equal((NotebookMappings.P16_Pro_IXA1, "YinXing"), (res, background));
            Assert.True(NotebookMappings.GetNotebookDesktopInfoByPCName("Vendor S1 Pro", out res, out _, out background));
            Assert.Equal((NotebookMappings.S1_PRO, ""), (res, background));
            Assert.Equal("NoSuchKey", NotebookResources.GetString("NoSuchKey"));
        }
    }
}
