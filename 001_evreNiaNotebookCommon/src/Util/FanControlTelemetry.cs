/*
 * Records fan and pump auto-control telemetry: a sample class for each control tick, an event
 * class for ticks that changed duty, and a recorder that keeps both. The recorder stores samples
 * in a fixed-size ring that overwrites the oldest, and events in a newest-first list capped at 50;
 * one lock guards both. Snapshots copy the collections, not the sample or event objects.
 */
using System;
using System.Collections.Generic;
using evreNia.Notebook.Contracts;

namespace evreNia.Notebook.Common.Util
{
    /// <summary>
    /// 单次自动控制采样记录（样本环形缓冲使用）。
    /// </summary>
    public sealed class AutoControlTelemetrySample
    {
        /// <summary>
        /// 采样时间戳。
        /// </summary>
        public DateTime Timestamp { get; set; }

        /// <summary>
        /// 控制区域（风扇/水泵）。
        /// </summary>
        public EnumControlRegion Region { get; set; }

        /// <summary>
        /// 有效温度（:℃）。
        /// </summary>
        public double EffectiveTemp { get; set; }

        /// <summary>
        /// PID 输出转速（%）。
        /// </summary>
        public uint ActualDuty { get; set; }

        /// <summary>
        /// 目标转速（%）。
        /// </summary>
        public uint TargetDuty { get; set; }

        /// <summary>
        /// 控制动作（EC/Skip/Increase/Decrease/Force）。
        /// </summary>
        public string Action { get; set; }

        /// <summary>
        /// Raw temperatures stored with the sample; the recorder neither reads them nor copies them
        /// into events.
        /// </summary>
        public uint CpuTemp { get; set; }

        public uint GpuTemp { get; set; }

        public uint InletTemp { get; set; }

        public uint OutletTemp { get; set; }
    }

    /// <summary>
    /// 自动控制动作事件记录（面向用户的数据源）。
    /// </summary>
    public sealed class AutoControlTelemetryEvent
    {
        public DateTime Timestamp { get; set; }

        /// <summary>
        /// 控制区域（风扇/水泵）。
        /// </summary>
        public EnumControlRegion Region { get; set; }

        /// <summary>
        /// 控制动作（Increase/Decrease/Force...）。
        /// </summary>
        public string Action { get; set; }

        /// <summary>
        /// 旧转速（%）。
        /// </summary>
        public uint OldDuty { get; set; }

        /// <summary>
        /// 新转速（%）。
        /// </summary>
        public uint NewDuty { get; set; }

        /// <summary>
        /// Copied from the sample that produced the event, as is TargetDuty.
        /// </summary>
        public double EffectiveTemp { get; set; }

        public uint TargetDuty { get; set; }

        /// <summary>
        /// 直接给 UI 绑定的展示文本。
        /// </summary>
        public string DisplayText
        {
            get
            {
                // Any region other than Fan is labelled as pump.
                string region = Region == EnumControlRegion.Fan ? "风扇" : "水泵";
                // For example "14:03:05 风扇 40%→55% Increase (Temp 72.4℃, Target 60%)"; the
                // temperature shows one decimal.
                return $"{Timestamp:HH:mm:ss} {region} {OldDuty}%→{NewDuty}% {Action} (Temp {EffectiveTemp:F1}℃, Target {TargetDuty}%)";
            }
        }
    }

    /// <summary>
    /// 自动控制遥测记录器：采样环形缓冲与动作事件列表（线程安全）。
    /// </summary>
    public sealed class AutoControlTelemetryRecorder
    {
        /// <summary>
        /// Ring storage; its length is the capacity and never changes after construction.
        /// </summary>
        private readonly AutoControlTelemetrySample[] _samples;
        /// <summary>
        /// Index of the slot the next sample will overwrite.
        /// </summary>
        private int _sampleHead;
        /// <summary>
        /// Number of valid samples, from 0 up to the capacity.
        /// </summary>
        private int _sampleCount;
        private const int MaxEvents = 50;
        private readonly object _lock = new object();
        private readonly List<AutoControlTelemetryEvent> _events = new List<AutoControlTelemetryEvent>();

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="capacity">样本缓冲容量，非正数时使用默认值 300</param>
        public AutoControlTelemetryRecorder(int capacity = 300)
        {
            if (capacity <= 0)
            {
                capacity = 300;
            }
            _samples = new AutoControlTelemetrySample[capacity];
        }

        /// <summary>
        /// 添加采样；动作导致转速变化时同时记录事件（最新在前）。
        /// </summary>
        /// <param name="sample">采样记录</param>
        /// <param name="previousDuty">本次采样前的转速（%）</param>
        public void AddSample(AutoControlTelemetrySample sample, uint previousDuty)
        {
            // Null samples are dropped without touching the ring or the events.
            if (sample == null) return;

            lock (_lock)
            {
                _samples[_sampleHead] = sample;
                // With capacity 3, heads run 0, 1, 2, 0; the fourth sample overwrites the first
                // while the count stays 3.
                _sampleHead = (_sampleHead + 1) % _samples.Length;
                if (_sampleCount < _samples.Length)
                {
                    _sampleCount++;
                }

                // EC, Skip or any other action never creates an event, and neither do the listed
                // actions when duty did not change.
                if (IsActionEvent(sample.Action) && sample.ActualDuty != previousDuty)
                {
                    _events.Insert(0, new AutoControlTelemetryEvent
                    {
                        Timestamp = sample.Timestamp,
                        Region = sample.Region,
                        Action = sample.Action,
                        OldDuty = previousDuty,
                        NewDuty = sample.ActualDuty,
                        EffectiveTemp = sample.EffectiveTemp,
                        TargetDuty = sample.TargetDuty
                    });

                    if (_events.Count > MaxEvents)
                    {
                        // The list is newest first, so removing the last entry drops the oldest
                        // event.
                        _events.RemoveAt(_events.Count - 1);
                    }
                }
            }
        }

        /// <summary>
        /// 获取样本快照（按时间先后排列）。
        /// </summary>
        public List<AutoControlTelemetrySample> GetSamplesSnapshot()
        {
            lock (_lock)
            {
                var result = new List<AutoControlTelemetrySample>(_sampleCount);
                if (_sampleCount == 0) return result;

                // Index of the oldest sample. Full ring, capacity 5, head 2: start is 2 and the
                // read order is 2, 3, 4, 0, 1. Partial ring, head 3, count 3: start is 0.
                int start = (_sampleHead - _sampleCount + _samples.Length) % _samples.Length;
                for (int i = 0; i < _sampleCount; i++)
                {
                    int index = (start + i) % _samples.Length;
                    // Slots are null only before their first write or after Clear, which also
                    // resets the count.
                    if (_samples[index] != null)
                    {
                        result.Add(_samples[index]);
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// 获取事件快照（最新在前）。
        /// </summary>
        public List<AutoControlTelemetryEvent> GetEventsSnapshot()
        {
            lock (_lock)
            {
                return new List<AutoControlTelemetryEvent>(_events);
            }
        }

        /// <summary>
        /// 清空样本和事件。
        /// </summary>
        public void Clear()
        {
            lock (_lock)
            {
                _sampleHead = 0;
                _sampleCount = 0;
                // Releases references so cleared samples can be collected.
                Array.Clear(_samples, 0, _samples.Length);
                _events.Clear();
            }
        }

        private static bool IsActionEvent(string action)
        {
            // Exact, case-sensitive match against three action names.
            return action == "Increase" || action == "Decrease" || action == "Force";
        }
    }
}
