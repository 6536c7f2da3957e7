/*
 * Keeps an in-memory copy of a light bar's settings in step with two native libraries: a 19-byte
 * block at page 2, offsets 108–126, read and written through ReadAppSettings and WriteAppSettings,
 * and 62-byte command packets sent through SetLightBarData62. Init opens the LED interface and
 * then loads the block, seeding it from the field defaults when its first byte is 0. Each setter
 * updates the fields, sends a packet to the device and then writes only the changed bytes back to
 * the block. SetSpeed rebuilds its packet from the stored mode and colour fields, so those fields
 * must hold current values.
 */
using System.Runtime.InteropServices;


namespace GalvaLia.Device
{
	public class LightBar_X170
	{
		/// <summary>
		/// Both calls take a ref to the first byte of a managed array as the buffer, so the length
		/// passed must not exceed that array's length.
		/// </summary>
		[DllImport("InsydeDCHU.dll")]
		public static extern int ReadAppSettings(int page, int offset, int length, ref byte buffer);
		[DllImport("InsydeDCHU.dll")]
		public static extern int WriteAppSettings(int page, int offset, int length, ref byte buffer);
		[DllImport("LineLEDAPI.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern bool InitLineLEDIo();
		[DllImport("LineLEDAPI.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int SetLightBarData62(byte cmd, byte[] data);

		//AppSettings을 읽고 설정하는 임시 변수들, 이때 AppSetting은 값이 잘못되어 있으면 고친다
		public byte Speed = 1;
		public byte Brightness = 4;
		public byte LED_ON = 1;

		/// <summary>
		/// Mode is stored at offset 108, then Speed, Brightness and LED_ON at 109–111 and the
		/// static colour at 112–114; BreathMode, BlinkMode and MeteorMode sit at 115, 119 and 123,
		/// each followed by that mode's R, G and B.
		/// </summary>
		public byte Mode = 0;
		public byte BreathMode = 0;
		public byte BlinkMode = 0;
		public byte MeteorMode = 0;

		public byte Static_R = 255;
		public byte Static_G = 0;
		public byte Static_B = 0;

		public byte Breath_R = 255;
		public byte Breath_G = 0;
		public byte Breath_B = 0;

		public byte Blink_R = 255;
		public byte Blink_G = 0;
		public byte Blink_B = 0;

		public byte Meteor_R = 255;
		public byte Meteor_G = 0;
		public byte Meteor_B = 0;

		public LightBar_X170()
		{
		}
		public void FirstRun()
		{
		}
		/// <summary>
		/// Returns false without reading storage when the LED interface cannot be opened, leaving
		/// every field at its current value.
		/// </summary>
		public bool Init()
		{

			if (InitLineLEDIo())
			{

				ReadX170LightBarData();
				return true;
			}
			else
				return false;
		}
		public void ReadX170LightBarData()
		{

			// Index i of this array is storage offset 108 + i; for example, LightBarData[7] is
			// offset 115, the BreathMode byte.
			byte[] LightBarData = new byte[19];
			ReadAppSettings(2, 108, 19, ref LightBarData[0]);

			Mode = LightBarData[0];
			// A zero mode byte is taken as an unset block, so the whole block is rewritten from
			// the current fields with mode 0xB5 instead of being loaded.
			if (Mode == 0)
			{
				Mode = 0xB5;
				LightBarData[0] = Mode;

				LightBarData[1] = Speed;
				LightBarData[2] = Brightness;
				LightBarData[3] = LED_ON;

				LightBarData[4] = Static_R;
				LightBarData[5] = Static_G;
				LightBarData[6] = Static_B;

				LightBarData[7] = BreathMode;
				LightBarData[8] = Breath_R;
				LightBarData[9] = Breath_G;
				LightBarData[10] = Breath_B;

				LightBarData[11] = BlinkMode;
				LightBarData[12] = Blink_R;
				LightBarData[13] = Blink_G;
				LightBarData[14] = Blink_B;

				LightBarData[15] = MeteorMode;
				LightBarData[16] = Meteor_R;
				LightBarData[17] = Meteor_G;
				LightBarData[18] = Meteor_B;

				WriteAppSettings(2, 108, 19, ref LightBarData[0]);
			}
			else
			{
				// Otherwise every field is loaded from the block as stored, with no range check.
				Speed = LightBarData[1];
				Brightness = LightBarData[2];
				LED_ON = LightBarData[3];

				Static_R = LightBarData[4];
				Static_G = LightBarData[5];
				Static_B = LightBarData[6];

				BreathMode = LightBarData[7];
				Breath_R = LightBarData[8];
				Breath_G = LightBarData[9];
				Breath_B = LightBarData[10];

				BlinkMode = LightBarData[11];
				Blink_R = LightBarData[12];
				Blink_G = LightBarData[13];
				Blink_B = LightBarData[14];

				MeteorMode = LightBarData[15];
				Meteor_R = LightBarData[16];
				Meteor_G = LightBarData[17];
				Meteor_B = LightBarData[18];

			}


		}
		public void Set_Mode(byte cmd)
		{
			Mode = cmd;

			byte[] buffer = new byte[62];
			// A first byte of 0 matches the per-mode flag cleared below, where Set_CustomRGB sends
			// 1 together with a colour.
			buffer[0] = 0;
			buffer[1] = Speed;
			SetLightBarData62(cmd, buffer);

			byte[] LightBarData = new byte[3];

			LightBarData[0] = cmd;
			LightBarData[1] = Speed;
			LightBarData[2] = Brightness;
			// Writes only offsets 108–110 (mode, speed and brightness), so the stored colour bytes
			// keep their values.
			WriteAppSettings(2, 108, 3, ref LightBarData[0]);
			byte[] LightBarMode = new byte[1];
			LightBarMode[0] = 0;

			// For 0xB2, 0xB3 and 0xB5 the mode's flag byte is cleared, so SetSpeed and later loads
			// use 0 as the packet's first byte; 0xB0 has no flag byte here.
			if (cmd == 0xB2)
			{
				BreathMode = 0;
				WriteAppSettings(2, 115, 1, ref LightBarMode[0]);
			}
			else if (cmd == 0xB3)
			{
				BlinkMode = 0;
				WriteAppSettings(2, 119, 1, ref LightBarMode[0]);
			}
			else if (cmd == 0xB5)
			{
				MeteorMode = 0;
				WriteAppSettings(2, 123, 1, ref LightBarMode[0]);
			}
		}
		public void Set_CustomRGB(byte cmd, byte R, byte G, byte B)
		{

			Mode = cmd;
			byte[] buffer = new byte[62];
			buffer[0] = 1;
			buffer[1] = Speed;
			buffer[2] = R;
			buffer[3] = G;
			buffer[4] = B;
			SetLightBarData62(cmd, buffer);

			byte[] LightBarData = new byte[3];

			LightBarData[0] = cmd;
			LightBarData[1] = Speed;
			LightBarData[2] = Brightness;
			WriteAppSettings(2, 108, 3, ref LightBarData[0]);

			// Flag, R, G and B are written in one call starting at the mode's flag offset; for
			// example, 0xB3 writes 1, R, G, B to offsets 119–122.
			byte[] LightBarRGBData = new byte[4];
			LightBarRGBData[0] = 1;
			LightBarRGBData[1] = R;
			LightBarRGBData[2] = G;
			LightBarRGBData[3] = B;

			int pos = 114;

			if (cmd == 0xB0)
			{
				// Static mode has no flag byte, so the write starts at offset 111 and puts the
				// current LED_ON value there instead of 1, with the colour landing at 112–114.
				pos = 111;
				LightBarRGBData[0] = LED_ON;
				Static_R = R;
				Static_G = G;
				Static_B = B;
			}
			else if (cmd == 0xB2)
			{
				pos = 115;
				BreathMode = 1;
				Breath_R = R;
				Breath_G = G;
				Breath_B = B;
			}
			else if (cmd == 0xB3)
			{
				pos = 119;
				BlinkMode = 1;
				Blink_R = R;
				Blink_G = G;
				Blink_B = B;
			}
			else if (cmd == 0xB5)
			{
				pos = 123;
				MeteorMode = 1;
				Meteor_R = R;
				Meteor_G = G;
				Meteor_B = B;
			}

			WriteAppSettings(2, pos, 4, ref LightBarRGBData[0]);

		}
		public void SetLED_OFF()
		{
			LED_ON = 0;

			byte[] buffer2 = new byte[62];
			// Sends command 0xBF with an all-zero payload; SetBrightness uses the same command
			// with the level in the first byte, so this packet equals brightness 0.
			SetLightBarData62(0xBF, buffer2);

			byte[] LightBarLEDON = new byte[1];
			LightBarLEDON[0] = LED_ON;
			WriteAppSettings(2, 111, 1, ref LightBarLEDON[0]);
		}
		public void SetBrightness(byte level)
		{

			Brightness = level;


			byte[] buffer2 = new byte[62];
			buffer2[0] = level;
			SetLightBarData62(0xBF, buffer2);

			byte[] LBBrightnessData = new byte[1];
			LBBrightnessData[0] = Brightness;
			WriteAppSettings(2, 110, 1, ref LBBrightnessData[0]);

			// Setting a brightness also marks the LED as on in storage, reusing the one-byte array
			// for offset 111.
			LED_ON = 1;
			LBBrightnessData[0] = LED_ON;
			WriteAppSettings(2, 111, 1, ref LBBrightnessData[0]);
		}
		public void SetSpeed(byte NewSpeed)
		{
			Speed = NewSpeed;

			byte[] buffer = new byte[62];

			// The packet repeats the current mode's flag and colour so that only the speed changes
			// on the device; Mode itself is not written back to storage.
			if (Mode == 0xB0)
			{
				buffer[0] = 1;
				buffer[1] = Speed;
				buffer[2] = Static_R;
				buffer[3] = Static_G;
				buffer[4] = Static_B;
			}
			else if (Mode == 0xB2)
			{
				buffer[0] = BreathMode;
				buffer[1] = Speed;
				buffer[2] = Breath_R;
				buffer[3] = Breath_G;
				buffer[4] = Breath_B;
			}
			else if (Mode == 0xB3)
			{
				buffer[0] = BlinkMode;
				buffer[1] = Speed;
				buffer[2] = Blink_R;
				buffer[3] = Blink_G;
				buffer[4] = Blink_B;
			}
			else if (Mode == 0xB5)
			{
				buffer[0] = MeteorMode;
				buffer[1] = Speed;
				buffer[2] = Meteor_R;
				buffer[3] = Meteor_G;
				buffer[4] = Meteor_B;
			}
			else//從BIOS來的或是手動按鍵的需要寫入
			{
				buffer[0] = 0;
				buffer[1] = Speed;
				buffer[2] = 0;
				buffer[3] = 0;
				buffer[4] = 0;
			}
			SetLightBarData62(Mode, buffer);
			byte[] LBBrightnessData = new byte[1];
			LBBrightnessData[0] = Speed;
			// Only offset 109 is updated.
			WriteAppSettings(2, 109, 1, ref LBBrightnessData[0]);

		}
	}
}
