using System;
using evreNia.Notebook.Contracts.Model;

namespace evreNia.Notebook.Contracts
{
    /// <summary>
    /// Power state and Windows power plan access. State changes are raised through the event.
    /// </summary>
    public interface IPowerControl
    {
        /// <summary>
        /// 电源状态变化事件
        /// </summary>
        event EventHandler<PowerChangedEventArgs> OnPowerStateChanged;

        /// <summary>
        /// 获取电力状态
        /// </summary>
        /// <returns></returns>
        PowerStateInfo GetPowerState();

        /// <summary>
        /// 获取电源计划
        /// </summary>
        /// <returns></returns>
        EnumWinPowerPlan GetPowerPlan();
        /// <summary>
        /// 设置电源计划
        /// </summary>
        /// <param name="plan"></param>
        void SetPowerPlan(EnumWinPowerPlan plan);
    }
}
