/*
 * Custom fan control that also takes sensor readings as a params array through UpdateBuffer.
 */
using System;

namespace evreNia.Notebook.Contracts
{
    /// <summary>
    /// 软件自控算法
    /// </summary>
    public interface ICustomFanControlBySoftware : ICustomFanControl, IFanControl, IDisposable
    {
        void UpdateBuffer(params uint[] sensorInfo);
    }
}
