/*
 * Bit flags for choosing temperature sensor sources. MaxVisible and All combine all four, 1+2+4+8
 * = 15.
 */
using System;

namespace evreNia.Notebook.Contracts
{
    [Flags]
    public enum EnumSensorSource
    {
        None = 0,
        /// <summary>CPU 温度</summary>
        CPU = 1 << 0,
        /// <summary>GPU 温度</summary>
        GPU = 1 << 1,
        /// <summary>进风口温度</summary>
        Inlet = 1 << 2,
        /// <summary>出风口温度</summary>
        Outlet = 1 << 3,
        /// <summary>全部来源（CPU/GPU/进风/出风）</summary>
        MaxVisible = CPU | GPU | Inlet | Outlet,
        All = MaxVisible,
        Cpu = CPU,
        Gpu = GPU,
        /// <summary>
        /// IlN is an alias of Inlet, 4.
        /// </summary>
        IlN = Inlet,
        CPU_BOARD = CPU,
    }
}
