namespace torveNex.Hardware.ComputerInfo.Wmic
{
    /// <summary>
    /// One monitor as WMI reports it: the device id from its PnP path, its refresh rate and its
    /// resolution.
    /// </summary>
    public class DisplayDetails
    {
        public string MonitorID { get; set; }
        public string RefreshRate { get; set; }
        public int ResolutionX { get; set; }
        public int ResolutionY { get; set; }
    }
}
