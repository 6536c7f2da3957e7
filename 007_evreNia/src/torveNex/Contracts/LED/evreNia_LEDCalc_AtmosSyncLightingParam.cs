/*
 * Defines numeric lighting-effect codes and a plain value struct holding one atmosphere-sync
 * lighting setting, which renders itself as comma-separated key:value text.
 */
namespace torveNex.Contracts.LED
{
	public enum evreNia_LEDCalc_LightingEffect
	{
		None,
		Sleep,
		Static,
		Breath,
		ColorCycle,
		Rainbow,
		Tune,
		Flicker,
		Lightning,
		Music,
		RazerConnect,
		StarryNight,
		MusicA,
		StatusDisplay,
		/// <summary>
		/// Aliases share the underlying value, so Fixed and Static are both 2, and ToString on such
		/// a value may print either name.
		/// </summary>
		Fixed = Static,
		Breathing = Breath,
		Flash = Flicker,
		// 027 设备页（A 代）的效果
		RainInWindow = 14,
		Meteor = 15,
		HorseRace = 16,
		TurnOn_TurnOff = 17,
		Wave = 18,
		Spectrum = 19,
		Reactive = 20,
		Custom = 21,
		LEDCALC_EFFECT_POWER = 22,
		LEDCALC_EFFECT_AMPLITUDE = ColorCycle,
		LEDCALC_EFFECT_START_END = Static,
		LEDCALC_EFFECT_GLARY = StatusDisplay,
		LEDCALC_EFFECT_SOUND_VISUALIZED = Music
	}

	public struct evreNia_LEDCalc_AtmosSyncLightingParam
	{
		public bool EnableAtmosSync;

		public evreNia_LEDCalc_LightingEffect LightingEffect;

		public int Speed;

		public int Dir;

		public int Bri;

		public ColorRGB Color;

		public int ConnectedDevices;

		public override string ToString()
		{
			// For Speed 5 and Breath this begins "Speed:5,LightingEffect:Breath,", and every
			// field, including the last, is followed by a comma.
			return $"{"Speed"}:{Speed}," + "LightingEffect:" + LightingEffect.ToString() + "," + $"{"Dir"}:{Dir}," + $"{"Color"}:R{Color.R},G:{Color.G},B:{Color.B}," + $"{"EnableAtmosSync"}:{EnableAtmosSync}," + $"{"ConnectedDevices"}:{ConnectedDevices},";
		}
	}
}
