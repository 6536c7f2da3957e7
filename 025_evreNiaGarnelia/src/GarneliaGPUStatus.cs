namespace evreNia.Garnelia
{
    public class GarneliaGPUStatus
    {
    }
}
