/*
 * Builds the CCD list by grouping the logical processors that share an L3 cache, as reported by
 * GetLogicalProcessorInformationEx. DetectCcds turns each distinct L3 group into a CcdInfo, adding
 * its affinity mask and the CPU set ids looked up from GetSystemCpuSetInformation. On CPUs whose
 * name reads as AMD X3D, it then marks the CCD with the larger cache as 3D V-Cache. If the L3
 * query yields nothing or anything throws, it falls back to splitting the logical processors into
 * two halves. Raw buffers are parsed at fixed byte offsets and freed in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace evreNia.AMDX3DCCD
{
    public static class CpuTopologyDetector
    {
        public static List<CcdInfo> DetectCcds()
        {
            try
            {
                // 方法1: 使用 GetLogicalProcessorInformationEx 查询 L3 缓存分组
                var l3CacheGroups = GetL3CacheGroups();
                // Null (API failure) and an empty list (no L3 entries) both take the fallback, so
                // DetectCcds never returns an empty list.
                if (l3CacheGroups == null || l3CacheGroups.Count == 0)
                {
                    // 回退到方法2
                    return CreateFallbackCcds();
                }
                
                // 为每个 L3 缓存分组创建 CCD
                var cpuSetIdMap = GetCpuSetIdMap();
                var ccdList = new List<CcdInfo>();
                
                for (int i = 0; i < l3CacheGroups.Count; i++)
                {
                    var group = l3CacheGroups[i];
                    // Index follows the sorted group order, so CCD0 is the group holding the
                    // lowest-numbered logical processor.
                    var ccd = new CcdInfo
                    {
                        Index = i,
                        LogicalCoreIndices = group.LogicalCores,
                        L3CacheSize = group.CacheSize,
                        AffinityMask = CalculateAffinityMask(group.LogicalCores),
                        CpuSetIds = GetCpuSetIdsForCores(group.LogicalCores, cpuSetIdMap)
                    };
                    
                    ccdList.Add(ccd);
                }
                
                // 对于 AMD X3D 处理器，识别 3D V-Cache CCD
                if (CpuInfoService.IsAmdX3d())
                {
                    // The choice depends only on the CPU name. The X3D path marks nothing unless
                    // there are exactly two CCDs.
                    PostProcessX3dCcds(ccdList);
                }
                else
                {
                    PostProcessNonX3dCcds(ccdList);
                }
                
                return ccdList;
            }
            catch (Exception)
            {
                // Any exception from the helpers discards partial work and returns the two-half
                // fallback.
                return CreateFallbackCcds();
            }
        }
        
        /// <summary>
        /// Intermediate parse result: one L3 entry's reported CacheSize and the sorted logical
        /// processor numbers it serves.
        /// </summary>
        private class L3CacheGroup
        {
            public int CacheSize { get; set; }
            public List<int> LogicalCores { get; set; } = new List<int>();
        }
        
        /// <summary>
        /// 使用 GetLogicalProcessorInformationEx 获取 L3 缓存分组
        /// </summary>
        private static List<L3CacheGroup> GetL3CacheGroups()
        {
            // 第一次调用获取所需缓冲区大小
            int bufferSize = 0;
            // This first call passes no buffer and only fills bufferSize with the needed byte
            // count; its boolean result is ignored.
            Win32ApiHelper.GetLogicalProcessorInformationEx(2, IntPtr.Zero, ref bufferSize);
            
            if (bufferSize == 0)
                return null;
            
            // 分配缓冲区
            IntPtr buffer = Marshal.AllocHGlobal(bufferSize);
            try
            {
                // 第二次调用获取实际数据
                if (!Win32ApiHelper.GetLogicalProcessorInformationEx(2, buffer, ref bufferSize))
                {
                    return null;
                }
                
                var groups = new List<L3CacheGroup>();
                
                // 解析缓冲区中的数据
                IntPtr ptr = buffer;
                int offset = 0;
                // The loop ends at the end of the data, at a non-positive record size, or after
                // 1000 records, whichever comes first.
                int safety = 1000; // 防止无限循环
                
                while (offset < bufferSize && safety-- > 0)
                {
                    // Each variable-length record begins with its relationship type and its total
                    // byte size, and that size is used to step to the next record.
                    int relationship = Marshal.ReadInt32(ptr, 0);
                    int size = Marshal.ReadInt32(ptr, 4);
                    if (size <= 0)
                    {
                        break;
                    }
                    
                    // 检查是否为 RelationCache (2) - 布局为 Relationship(0), Size(4), Level(8), CacheSize(12) 等
                    if (relationship == 2)
                    {
                        // Level is a single byte, and only level 3 entries are kept.
                        int cacheLevel = Marshal.ReadByte(ptr, 8);
                        if (cacheLevel == 3)
                        {
                            // 这是 L3 缓存
                            int cacheSize = Marshal.ReadInt32(ptr, 12);
                            
                            // GroupCount 字段在偏移38处
                            ushort groupCount = (ushort)Marshal.ReadInt16(ptr, 38);
                            // A zero count is treated as one, so the single group mask is still
                            // read.
                            if (groupCount == 0)
                            {
                                // 旧版系统此字段为保留字段，仅有一个 GroupMask
                                groupCount = 1;
                            }
                            
                            // GroupMasks数组从偏移40开始
                            int groupMasksOffset = 40;
                            
                            // 提取逻辑处理器掩码
                            List<int> logicalCores = new List<int>();
                            // Reads one mask per processor group, and the extracted indices are
                            // bit positions within each mask.
                            for (int i = 0; i < groupCount; i++)
                            {
                                ulong mask;
                                // The mask field is pointer-sized, so the 64-bit branch reads 8
                                // bytes per entry and the 32-bit branch reads 4.
                                if (IntPtr.Size == 8)
                                {
                                    // GROUP_AFFINITY 结构体大小为 16 字节（8 + 8）
                                    mask = (ulong)Marshal.ReadInt64(ptr, groupMasksOffset + i * 16);
                                }
                                else
                                {
                                    // On a 32-bit process GROUP_AFFINITY is 12 bytes (4-byte mask
                                    // plus group and reserved fields).
                                    mask = (uint)Marshal.ReadInt32(ptr, groupMasksOffset + i * 12);
                                }
                                
                                // 从掩码中提取有效的逻辑处理器索引
                                logicalCores.AddRange(ExtractCoresFromMask(mask));
                            }
                            
                            // An L3 entry whose masks have no set bits is dropped.
                            if (logicalCores.Count > 0)
                            {
                                logicalCores.Sort();
                                groups.Add(new L3CacheGroup
                                {
                                    CacheSize = cacheSize,
                                    LogicalCores = logicalCores
                                });
                            }
                        }
                    }
                    
                    // 移动到下一个条目
                    offset += size;
                    // ptr is recomputed from the buffer start plus the running offset, so it
                    // always points at the start of the next record.
                    ptr = IntPtr.Add(buffer, offset);
                }
                
                // 去重相同核心组
                if (groups.Count > 0)
                {
                    try
                    {
                        // Entries with identical core lists are merged, keyed by the comma-joined
                        // sorted indices. Two entries for cores 0-3 both map to "0,1,2,3", and the
                        // one with the larger CacheSize is kept.
                        Dictionary<string, L3CacheGroup> uniqueMap = new Dictionary<string, L3CacheGroup>();
                        foreach (var g in groups)
                        {
                            if (g == null || g.LogicalCores == null || g.LogicalCores.Count == 0) continue;
                            
                            g.LogicalCores.Sort();
                            string key = string.Join(",", g.LogicalCores);
                            L3CacheGroup existing;
                            if (uniqueMap.TryGetValue(key, out existing))
                            {
                                if (g.CacheSize > existing.CacheSize)
                                {
                                    uniqueMap[key] = g;
                                }
                            }
                            else
                            {
                                uniqueMap[key] = g;
                            }
                        }
                        // If merging throws, the empty catch leaves the unmerged list in place.
                        // The sort that follows orders groups by first core; this is safe because
                        // every group kept has at least one core.
                        groups = new List<L3CacheGroup>(uniqueMap.Values);
                    }
                    catch { }

                    // 按首核排序
                    groups.Sort((a, b) => a.LogicalCores[0].CompareTo(b.LogicalCores[0]));
                }
                
                return groups;
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                // The buffer is freed on every path after allocation, including the early null
                // return.
                Marshal.FreeHGlobal(buffer);
            }
        }
        
        /// <summary>
        /// 从 64 位掩码中提取设置位的索引
        /// </summary>
        private static List<int> ExtractCoresFromMask(ulong mask)
        {
            var cores = new List<int>();
            // Scans all 64 bit positions. Mask 0x0F yields [0,1,2,3], and 0 yields an empty list.
            for (int i = 0; i < 64; i++)
            {
                if ((mask & (1UL << i)) != 0)
                {
                    cores.Add(i);
                }
            }
            return cores;
        }
        
        /// <summary>
        /// 获取逻辑处理器到 CpuSetId 的映射
        /// </summary>
        private static Dictionary<int, uint> GetCpuSetIdMap()
        {
            // 首先查询所需大小
            int requiredSize = 0;
            // This size probe passes no buffer and reports the needed byte count through
            // requiredSize.
            Win32ApiHelper.GetSystemCpuSetInformation(IntPtr.Zero, 0, out requiredSize, IntPtr.Zero, 0);
            
            // A zero size yields an empty map, which leaves every CCD's CpuSetIds as an empty
            // array.
            if (requiredSize == 0)
                return new Dictionary<int, uint>();
            
            IntPtr buffer = Marshal.AllocHGlobal(requiredSize);
            try
            {
                // 然后获取实际数据
                if (!Win32ApiHelper.GetSystemCpuSetInformation(buffer, requiredSize, out requiredSize, IntPtr.Zero, 0))
                {
                    return new Dictionary<int, uint>();
                }
                
                var result = new Dictionary<int, uint>();
                IntPtr ptr = buffer;
                int offset = 0;
                // Parsing stops after 100 records, at a non-positive size, or at the end of the
                // data.
                int safety = 100; // 防止无限循环
                
                while (offset < requiredSize && safety-- > 0)
                {
                    // In these records the size comes first and the type second. Fields are read
                    // from the unchanged ptr at the running offset plus a fixed displacement.
                    int size = Marshal.ReadInt32(ptr, offset);
                    if (size <= 0)
                    {
                        break;
                    }
                    
                    int relationship = Marshal.ReadInt32(ptr, offset + 4);
                    // CPU_SET_INFORMATION_TYPE::CpuSetInformation = 0
                    if (relationship == 0 && size >= 24)
                    {
                        // CPU_SET_INFORMATION 结构体布局: Id(8), Group(12), LogicalProcessorIndex(14)
                        int id = Marshal.ReadInt32(ptr, offset + 8);
                        byte logicalProcessorIndex = Marshal.ReadByte(ptr, offset + 14);
                        // Keyed by logical processor index, the same numbering the L3 group masks
                        // give, so GetCpuSetIdsForCores can look cores up directly. A later record
                        // with the same index overwrites an earlier one.
                        result[logicalProcessorIndex] = (uint)id;
                    }
                    
                    offset += size;
                }
                
                return result;
            }
            catch (Exception)
            {
                // 异常时返回空字典
                return new Dictionary<int, uint>();
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }
        
        /// <summary>
        /// 计算亲和性掩码
        /// </summary>
        private static long CalculateAffinityMask(List<int> cores)
        {
            long mask = 0;
            foreach (int coreIndex in cores)
            {
                // Sets bit n for each core n; for example, cores 8-15 give 0xFF00. Duplicate
                // indices leave the mask unchanged.
                mask |= (1L << coreIndex);
            }
            return mask;
        }
        
        /// <summary>
        /// 为指定的核心获取 CpuSetId 数组
        /// </summary>
        private static uint[] GetCpuSetIdsForCores(List<int> cores, Dictionary<int, uint> cpuSetIdMap)
        {
            // Cores missing from the map are skipped, so the array can be shorter than the core
            // list or empty.
            var ids = new List<uint>();
            foreach (int core in cores)
            {
                if (cpuSetIdMap.ContainsKey(core))
                {
                    ids.Add(cpuSetIdMap[core]);
                }
            }
            return ids.ToArray();
        }
        
        /// <summary>
        /// 针对非 X3D 处理器进行后处理
        /// </summary>
        private static void PostProcessNonX3dCcds(List<CcdInfo> ccdList)
        {
            if (ccdList == null)
                return;
                
            foreach (var ccd in ccdList)
            {
                ccd.Has3DVCache = false;
            }
        }
        
        /// <summary>
        /// 针对 X3D 处理器进行后处理，识别 3D V-Cache CCD
        /// </summary>
        private static void PostProcessX3dCcds(List<CcdInfo> ccdList)
        {
            // Only a two-CCD layout is marked; with any other count, every flag keeps its default
            // false.
            if (ccdList == null || ccdList.Count != 2)
                return;

            var ccd0 = ccdList[0];
            var ccd1 = ccdList[1];

            // The CCD with strictly larger L3 is marked, so 96 MB against 32 MB marks CCD0. Equal
            // sizes mark neither, and DisplayName then shows no X3D suffix.
            if (ccd0.L3CacheSize > ccd1.L3CacheSize)
            {
                ccd0.Has3DVCache = true;
                ccd1.Has3DVCache = false;
            }
            else if (ccd1.L3CacheSize > ccd0.L3CacheSize)
            {
                ccd0.Has3DVCache = false;
                ccd1.Has3DVCache = true;
            }
            else
            {
                ccd0.Has3DVCache = false;
                ccd1.Has3DVCache = false;
            }
        }
        
        /// <summary>
        /// 回退方案：基于逻辑 CPU 数量平均切分
        /// </summary>
        private static List<CcdInfo> CreateFallbackCcds()
        {
            // With 16 logical processors, half is 8: CCD0 holds 0-7 (mask 0xFF) and CCD1 holds
            // 8-15 (mask 0xFF00). With 15, CCD0 gets 0-6 and CCD1 gets the extra processor, 7-14.
            int total = Environment.ProcessorCount;
            int half = total / 2;

            var ccd0Cores = new List<int>();
            var ccd1Cores = new List<int>();

            for (int i = 0; i < total; i++)
            {
                if (i < half)
                    ccd0Cores.Add(i);
                else
                    ccd1Cores.Add(i);
            }

            // Both fallback CCDs get the same fixed 32 MB size and no X3D flag, because nothing is
            // measured on this path.
            var ccd0 = new CcdInfo
            {
                Index = 0,
                LogicalCoreIndices = ccd0Cores,
                AffinityMask = CalculateAffinityMask(ccd0Cores),
                L3CacheSize = 32L * 1024 * 1024, // 32MB
                Has3DVCache = false
            };

            var ccd1 = new CcdInfo
            {
                Index = 1,
                LogicalCoreIndices = ccd1Cores,
                AffinityMask = CalculateAffinityMask(ccd1Cores),
                L3CacheSize = 32L * 1024 * 1024, // 32MB
                Has3DVCache = false
            };

            return new List<CcdInfo> { ccd0, ccd1 };
        }
    }
}
