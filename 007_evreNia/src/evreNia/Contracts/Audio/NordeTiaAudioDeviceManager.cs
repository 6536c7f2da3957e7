/*
 * A base audio device holding every IiGameAudioDevice property. A protected constructor copies
 * those properties from any other implementation by reflection, and ToString formats the
 * identifying fields into one line.
 */
namespace evreNia.Contracts.Audio
{
    using System;
    using System.Linq;
    using System.Reflection;

    using evreNia.Contracts.Audio.Enum;

    public class NordeTiaAudioDeviceBase:IiGameAudioDevice,IDisposable
    {
        public String FriendlyName { get; set; }


        public String DeviceName { get; set; }


        public EnumConnectway ConnectWay { get; set; }

        public EnumAudioDeviceState State { get; set; }


        public EnumDataFlow DataFlow { get; set; }


        public String EndpointGuid { get; set; }


        public String InstanceId { get; set; }


        public String Vid { get; set; }


        public String Pid { get; set; }

        public string DriverVersion { get; set; }


        public string MSDriverName { get; set; }


        public string OriginalDriverName { get; set; }


        public EnumAudioProduct ProductType { get; set; }


        /// <summary>
        /// Empty here; a subclass that holds resources overrides it.
        /// </summary>
        public virtual void Dispose()
        {
        }

        #region Constructor

        public NordeTiaAudioDeviceBase()
        {
        }

        /// <summary>
        /// A null device leaves every property at its default. Otherwise each interface property is
        /// matched by name on the runtime type of this, and only properties with a setter there
        /// receive a value.
        /// </summary>
        protected NordeTiaAudioDeviceBase(IiGameAudioDevice device)
        {
            if (device == null)
            {
                return;
            }

            // Gets the 13 properties IiGameAudioDevice declares. GetValue through the interface's
            // PropertyInfo reaches the device's own implementation, whatever its class.
            var properties = typeof(IiGameAudioDevice).GetProperties();
            properties.ToList().ForEach(x =>
            {
                var orgP = this.GetType().GetProperty(x.Name);
                if (orgP != null && orgP.CanWrite && x.CanRead)
                {
                    orgP.SetValue(this, x.GetValue(device));
                }
            });
        }

        #endregion

        public override string ToString()
        {
            // For Vid "1234" and Pid "ABCD" the text starts "VID:1234,PID:ABCD, MSDriverName:".
            // Null strings print as empty, and ConnectWay Unknown ends it with
            // "ConnectWayUnknown". An aliased enum value may print under either of its names.
            return "VID:" + this.Vid + ",PID:" + this.Pid + ", MSDriverName:" + this.MSDriverName + "," + String.Format(" OriginalDriverName:{0}, FriendlyName:{1}, State:{2}, DriverVersion:{3}, ConnectWay{4}", this.OriginalDriverName, this.FriendlyName, this.State.ToString(), this.DriverVersion, this.ConnectWay);
        }
    }
}
