using Intel.Overclocking.SDK.Tuning;

namespace evreNia.MBoard.Overclock.Intel
{
    public class CPU_Tuning_Data
    {
        public string Name;

        /// <summary>
        /// Each control stays null until assigned, because the class sets none itself.
        /// </summary>
        public ClientTuningControl CoreMaxTurboRatio;

        public ClientTuningControl CoreRatioLimit;

        public ClientTuningControl CoreVoltageOverride;

        public ClientTuningControl CoreVoltageOffset;
    }
}
