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
        public void DeviceNameAndUiStringsComeFromTheEmbeddedResources()
        {
            Assert.True(NotebookMappings.GetNotebookDesktopInfoByPCName("Vendor S1 Pro", out var res, out var device));
            Assert.Equal(NotebookMappings.S1_PRO, res);
            Assert.False(string.IsNullOrEmpty(device));
            Assert.NotEqual("FanControl", NotebookResources.FanControl);
            Assert.Equal("NoSuchKey", NotebookResources.GetString("NoSuchKey"));
        }
    }
}
