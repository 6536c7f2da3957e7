/*
 * Stream direction. The Acm names reuse Render (0) and Capture (1), while AcmDataFlowParam adds
 * its own value, 3.
 */
namespace evreNia.Contracts.Audio.Enum
{
    public enum EnumDataFlow
    {
        Render = 0,

        Capture = 1,

        All = 2,

        AcmDataFlowRender = Render,

        AcmDataFlowCapture = Capture,

        AcmDataFlowParam = 3
    }
}
