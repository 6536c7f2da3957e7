/*
 * Drives a light bar over HID through native GarneliaHID exports and keeps its settings stored.
 * Init opens the device and restores Mode, Speed, Brightness and two colour ids from a 19-byte
 * block at offset 620 through InsydeDriver, writing defaults when that block is unset. Each setter
 * sends one 0xE2 command whose first payload byte selects what changes, then rewrites the whole
 * block. Colour ids 1 to 7 convert to and from WPF colours.
 */
using System.Runtime.InteropServices;
using System.Windows.Media;

namespace GalvaLia
{
    public class LightBar_X58
    {
        [DllImport("GarneliaHID.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool Init_HIDdevice(int HID_VID, int HID_PID, int MyUsagePage, int MyUsage);
        #region ==Common Driver Function==
        /// <summary>
        /// Arguments are report id, payload length, command and payload. Every setter here passes
        /// command 0xE2; the first payload byte is 1 for speed, 2 for brightness and 3 for colour,
        /// while the effect setter sends a single byte.
        /// </summary>
        [DllImport("GarneliaHID.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int WriteData(byte ReportID, byte DataSize, byte CMD, byte[] setData);
        [DllImport("GarneliaHID.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int ReadData(byte _ReportID, byte cmd, byte[] getData, byte read_size);

        #endregion
        /// <summary>
        /// Report id sent with every write; it equals the usage value passed to Init_HIDdevice.
        /// </summary>
        byte _ReportID = 0xCD;

        /// <summary>
        /// These defaults apply until Handle_Reg loads stored values. They are also what Handle_Reg
        /// writes back when the store is unset, with Mode forced to 2.
        /// </summary>
        public byte Speed = 3;
		public byte Brightness = 4;
        public byte Mode = 2;
        public byte Static_ColorID = 1;
        public byte MoveRightLeft_ColorID = 1;

        /// <summary>
        /// Every setter checks this flag. It stays false if Init fails or was never called, and
        /// setters then neither send nor store anything.
        /// </summary>
        bool device_isOpen = false;

        /// <summary>
        /// Returns false and leaves the stored settings untouched when the device cannot be opened.
        /// </summary>
        public bool Init()
		{
			if (Init_HIDdevice(0x48D, 0x8911, 0xFF89, 0xCD))
			{
                device_isOpen = true;
                Handle_Reg();
                return true;
			}					
			else					
				return false;
		}


		#region  == Set Function ==

		public void Set_Effect(byte mode)
		{		
			if (!device_isOpen)
				return;

			byte cmd = 0xE2;
			byte[] data = new byte[1];
			
			// Effects 0–5 map to payload 5–10; for example, 3 sends 8. Any other value leaves the
			// payload at 0, yet it is still sent, kept in Mode and stored.
			switch (mode)
			{				
                case 0://static
                    {
                        data[0] = 5;
                        break;
                    }
				case 1://Color shift
					{						
                        data[0] = 6;
						break;
					}
				case 2://Color Wave
					{
                        data[0] = 7;
                        break;
					}
				case 3://Smooth
					{
                        data[0] = 8;
                        break;
					}
				case 4://Moving
					{
                        data[0] = 9;
                        break;
					}
				case 5://Off
					{
                        data[0] = 10;
                        break;
					}
				default:
					{

						break;
					}


			}
            WriteData(_ReportID, (byte)(data.Length), cmd, data);

            Mode = mode;
			Handle_setReg();
		}
        


        public void Set_Color(byte colorID)
        {
			byte[] data;
			
			if (!device_isOpen)
				return;
			
			
			data = new byte[2];
			data[0] = 3;
			data[1] = colorID;

			WriteData(_ReportID, (byte)(data.Length), 0xE2, data);

            // The colour id is sent as given but remembered in only one field: Static_ColorID in
            // static mode (0) or MoveRightLeft_ColorID in moving mode (4). The block is rewritten
            // in either case.
            if (Mode == 0)//static mode
            {                
                Static_ColorID = colorID;
            }
            else if(Mode == 4)//move mode
            {
                MoveRightLeft_ColorID = colorID;
            }
            Handle_setReg();
        }

		public void Set_Brightness(byte br)
		{
			if (!device_isOpen)
				return;
			
			byte cmd = 0xE2;
			byte[] data = new byte[2];
			data[0] = 0x02;				

			// Levels 0–4 are sent as 1–5; for example, 4 sends 5. Other levels send 0 but are
			// still kept and stored.
			switch(br)
			{
				case 0:
				{
					data[1] = 0x01;
					break;
				}
				case 1:
				{
					data[1] = 0x02;
					break;
				}
				case 2:
				{
					data[1] = 0x03;
					break;
				}
				case 3:
				{
					data[1] = 0x04;
					break;
				}
				case 4:
				{
					data[1] = 0x05;
					break;
				}
				default:
				{

					break;
				}


			}
			WriteData(_ReportID, (byte)(data.Length), cmd, data);

			Brightness = br;
			Handle_setReg();
		}

		public void Set_speed(byte speed)
		{
			if (!device_isOpen)
				return;

			byte[] data = new byte[2];
			data[0] = 0x01;	
			// Speed is sent raw, with no range mapping.
			data[1] = speed;	

			WriteData(_ReportID, (byte)data.Length, 0xE2, data);

			Speed = speed;
			Handle_setReg();
		}

		#endregion

		#region == Registry ==

		private void Handle_Reg()
		{			
			byte[] data = InsydeDriver.ReadAppSettings(620, 19);

            // Byte 3, the static colour id, also marks the block as written. Convert_toColorID
            // never yields 0, so a 0 there means nothing has been stored; defaults are then
            // written, otherwise bytes 0–4 are loaded.
            if (data[3] == 0)// bios no set
            {
                Mode = 2;
                data[0] = Mode;
                data[1] = Speed;
                data[2] = Brightness;
                data[3] = Static_ColorID;
                data[4] = MoveRightLeft_ColorID;
                Handle_setReg();
            }
            else
            {
                Mode = data[0];
                Speed = data[1];
                Brightness = data[2];
                Static_ColorID = data[3];
                MoveRightLeft_ColorID = data[4];
            }
		}

        private void Handle_setReg()
        {
            // Builds a fresh 19-byte block with bytes 0–4 taken from the fields and 5–18 left
            // zero, then overwrites offset 620.
            byte[] data = new byte[19];
            data[0] = Mode;
            data[1] = Speed;
            data[2] = Brightness;
            data[3] = Static_ColorID;
            data[4] = MoveRightLeft_ColorID;
            InsydeDriver.WriteAppSettings(620, data.Length, data);
        }


        #endregion

        #region == lightbar color convert ==
        public Color Convert_toColor(byte colorID)
        {
            // Ids 1–7 map to fixed RGB values. Any other id, including 0, yields Colors.Red, the
            // same as id 1.
            Color _color = Colors.Red;
            switch (colorID)
            {
                case 1:
                    {
                        _color = Color.FromRgb(255, 0, 0);
                        return _color;
                    }
                case 2:
                    {
                        _color = Color.FromRgb(255, 255, 0);
                        return _color;
                    }
                case 3:
                    {
                        _color = Color.FromRgb(128, 255, 0);
                        return _color;
                    }
                case 4:
                    {
                        _color = Color.FromRgb(0, 255, 0);
                        return _color;
                    }
                case 5:
                    {
                        _color = Color.FromRgb(0, 255, 255);
                        return _color;
                    }
                case 6:
                    {
                        _color = Color.FromRgb(0, 0, 255);
                        return _color;
                    }
                case 7:
                    {
                        _color = Color.FromRgb(128, 0, 255);
                        return _color;
                    }
            }
            return _color;
        }

        public byte Convert_toColorID(Color _color)
        {
            byte colorID = 1;
            // Matches WPF's "#AARRGGBB" text from Color.ToString(), so only exact opaque matches
            // of the seven colours from Convert_toColor map back. Any other colour, including a
            // different alpha, yields 1.
            switch (_color.ToString())
            {
                case "#FFFF0000":
                    {
                        colorID = 1;
                        break;
                    }
                case "#FFFFFF00":
                    {
                        colorID = 2;
                        break;
                    }
                case "#FF80FF00":
                    {
                        colorID = 3;
                        break;
                    }
                case "#FF00FF00":
                    {
                        colorID = 4;
                        break;
                    }
                case "#FF00FFFF":
                    {
                        colorID = 5;
                        break;
                    }
                case "#FF0000FF":
                    {
                        colorID = 6;
                        break;
                    }
                case "#FF8000FF":
                    {
                        colorID = 7;
                        break;
                    }                
            }
            return colorID;
        }
        #endregion
    }
}
