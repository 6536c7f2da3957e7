namespace evreNia.Garnelia
{
    public class GarneliaDeviceInfo
    {
    }
}
