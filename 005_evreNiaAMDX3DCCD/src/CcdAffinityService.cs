/*
 * Reads and changes the CPU affinity mask of processes by pid, and maps a mask back to a CCD
 * label. Each Win32 routine opens a process handle, calls the affinity API and closes the handle
 * in a finally block, turning failures and exceptions into false or -1 instead of throwing.
 * BindToCcd writes a CcdInfo's AffinityMask, and ClearBinding writes a mask the caller supplies,
 * such as the result of GetSystemAffinityMask. InferCcdStatus compares a mask read by
 * GetCurrentAffinityMask with the CCD list, and splits by CCD only when CanSplitCcdStatus allows
 * it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace evreNia.AMDX3DCCD
{
    public static class CcdAffinityService
    {
        /// <summary>
        /// Status text that InferCcdStatus returns when CCD splitting is off, or when the mask
        /// equals no single CCD's mask.
        /// </summary>
        public const string FullCoresStatus = "全核心";
        /// <summary>
        /// Status text for a negative mask, such as the -1 failure value from
        /// GetCurrentAffinityMask, or for a null or empty CCD list.
        /// </summary>
        public const string NotAvailableStatus = "N/A";
        
        /// <summary>
        /// 将进程绑定到指定 CCD
        /// </summary>
        public static bool BindToCcd(int pid, CcdInfo ccd)
        {
            IntPtr hProcess = IntPtr.Zero;
            try
            {
                // If either requested right is denied, OpenProcess yields a zero handle and the
                // method returns false without touching the process.
                const int PROCESS_SET_AND_QUERY_INFORMATION = 0x0200 | 0x0400; // PROCESS_SET_INFORMATION (0x0200) | PROCESS_QUERY_INFORMATION (0x0400)
                hProcess = Win32ApiHelper.OpenProcess(PROCESS_SET_AND_QUERY_INFORMATION, false, pid);
                
                // A zero handle means the process could not be opened, for example because it has
                // exited or access is denied; nothing is held, so the finally block has nothing to
                // close.
                if (hProcess == IntPtr.Zero)
                {
                    return false;
                }
                
                // 返回值: 成功返回非零，失败返回零
                UIntPtr affinityMask = new UIntPtr((ulong)ccd.AffinityMask);
                // The long mask is reinterpreted as unsigned with the same bits. For example, a
                // CCD with logical processors 0-15 has mask 0xFFFF, and the process may then run
                // only on those 16 processors.
                return Win32ApiHelper.SetProcessAffinityMask(hProcess, affinityMask);
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                // This runs on success, failure and exception alike, so every handle that was
                // opened is closed exactly once.
                if (hProcess != IntPtr.Zero)
                {
                    Win32ApiHelper.CloseHandle(hProcess);
                }
            }
        }
        
        /// <summary>
        /// 清除进程的亲和性绑定（恢复为系统默认）
        /// </summary>
        public static bool ClearBinding(int pid, long systemMask)
        {
            IntPtr hProcess = IntPtr.Zero;
            try
            {
                // Uses the same open, set and close sequence as BindToCcd; only the written mask
                // differs.
                const int PROCESS_SET_AND_QUERY_INFORMATION = 0x0200 | 0x0400; // PROCESS_SET_INFORMATION (0x0200) | PROCESS_QUERY_INFORMATION (0x0400)
                hProcess = Win32ApiHelper.OpenProcess(PROCESS_SET_AND_QUERY_INFORMATION, false, pid);
                
                if (hProcess == IntPtr.Zero)
                {
                    return false;
                }
                
                // 恢复为系统掩码
                UIntPtr systemAffinityMask = new UIntPtr((ulong)systemMask);
                // No check is made on systemMask: whatever bits it holds become the process's new
                // affinity.
                return Win32ApiHelper.SetProcessAffinityMask(hProcess, systemAffinityMask);
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                if (hProcess != IntPtr.Zero)
                {
                    Win32ApiHelper.CloseHandle(hProcess);
                }
            }
        }
        
        /// <summary>
        /// 获取进程当前的亲和性掩码
        /// </summary>
        public static long GetCurrentAffinityMask(int pid)
        {
            IntPtr hProcess = IntPtr.Zero;
            try
            {
                // Limited query rights are enough to read the affinity mask.
                const int PROCESS_QUERY_LIMITED_INFORMATION = 0x1000;
                hProcess = Win32ApiHelper.OpenProcess(
                    PROCESS_QUERY_LIMITED_INFORMATION, 
                    false, 
                    pid);
                
                if (hProcess == IntPtr.Zero)
                {
                    // -1 is the failure value, and InferCcdStatus turns any negative mask into the
                    // N/A status.
                    return -1;
                }
                
                // Only the process mask is kept; the system mask output is discarded.
                if (Win32ApiHelper.GetProcessAffinityMask(hProcess, out UIntPtr processMask, out _))
                {
                    // The mask is cast back to long to match CcdInfo.AffinityMask, so the result
                    // compares directly with CCD masks.
                    return (long)processMask.ToUInt64();
                }
                
                return -1;
            }
            catch (Exception)
            {
                return -1;
            }
            finally
            {
                if (hProcess != IntPtr.Zero)
                {
                    Win32ApiHelper.CloseHandle(hProcess);
                }
            }
        }
        
        /// <summary>
        /// 获取当前系统的可用核心掩码
        /// </summary>
        public static long GetSystemAffinityMask()
        {
            IntPtr hProcess = IntPtr.Zero;
            try
            {
                // 使用当前进程获取系统掩码
                int currentPid;
                // Every failure path below returns (1L << ProcessorCount) - 1, the low
                // ProcessorCount bits set. With 16 logical processors that is 0xFFFF.
                try
                {
                    // 安全地获取当前进程ID
                    currentPid = Process.GetCurrentProcess().Id;
                }
                catch (Exception)
                {
                    // 如果获取当前进程ID失败，使用默认系统掩码
                    return (1L << Environment.ProcessorCount) - 1;
                }
                
                // 检查进程ID是否有效
                if (currentPid == 0)
                {
                    // 如果进程ID无效，使用默认系统掩码
                    return (1L << Environment.ProcessorCount) - 1;
                }
                
                // The system mask is read through this process's own handle, because
                // GetProcessAffinityMask reports it alongside the process mask.
                const int PROCESS_QUERY_LIMITED_INFORMATION = 0x1000;
                hProcess = Win32ApiHelper.OpenProcess(
                    PROCESS_QUERY_LIMITED_INFORMATION, 
                    false, 
                    currentPid);
                
                if (hProcess == IntPtr.Zero)
                {
                    // 如果无法打开进程句柄，使用默认系统掩码
                    return (1L << Environment.ProcessorCount) - 1;
                }
                
                // 尝试获取系统亲和性掩码
                if (Win32ApiHelper.GetProcessAffinityMask(hProcess, out _, out UIntPtr systemMask))
                {
                    // 如果获取到的系统掩码有效，则返回该掩码
                    long result = (long)systemMask.ToUInt64();
                    // A zero system mask is treated as invalid and replaced by the fallback.
                    if (result > 0)
                    {
                        return result;
                    }
                }
                
                // 如果无法获取系统掩码或返回值无效，使用默认系统掩码
                return (1L << Environment.ProcessorCount) - 1;
            }
            catch (Exception)
            {
                // 如果发生异常，使用默认系统掩码
                return (1L << Environment.ProcessorCount) - 1;
            }
            finally
            {
                if (hProcess != IntPtr.Zero)
                {
                    Win32ApiHelper.CloseHandle(hProcess);
                }
            }
        }
        
        /// <summary>
        /// 根据进程掩码和 CCD 信息，推断进程当前的 CCD 状态
        /// </summary>
        public static string InferCcdStatus(long processMask, List<CcdInfo> ccds)
        {
            // This form evaluates CanSplitCcdStatus, including the CPU name check, on every call.
            // ResolveBatch instead computes the flag once per pass and calls the three-argument
            // overload.
            return InferCcdStatus(processMask, ccds, CanSplitCcdStatus(ccds));
        }

        public static string InferCcdStatus(long processMask, List<CcdInfo> ccds, bool canSplitCcdStatus)
        {
            // The checks run in order: a negative mask or a missing CCD list gives N/A before
            // splitting is considered, so a failed read never shows as full cores.
            if (processMask < 0)
                return NotAvailableStatus;
                
            if (ccds == null || ccds.Count == 0)
                return NotAvailableStatus;

            // 无法区分 CCD 的平台：统一显示为全核心
            if (!canSplitCcdStatus)
            {
                return FullCoresStatus;
            }
            
            // Only an exact match counts. With CCD0 = 0xFF and CCD1 = 0xFF00, mask 0xFF gives
            // "CCD0", while 0x0F (a subset) or 0x1FF (one CCD plus one extra core) gives the
            // full-cores status.
            foreach (var ccd in ccds)
            {
                if (processMask == ccd.AffinityMask)
                {
                    // The label uses the CCD's Index, which DetectCcds assigns in processor order.
                    return $"CCD{ccd.Index}";
                }
            }
            
            // 掩码与任何单个 CCD 都不匹配时，显示为"全核心"
            return FullCoresStatus;
        }

        /// <summary>
        /// 只有双CCD AMD X3D平台才允许进行 CCD 状态判断。
        /// 判断将通过 CCD 数量和 CPU 名称进行。
        /// </summary>
        public static bool CanSplitCcdStatus(List<CcdInfo> ccds)
        {
            // 只有当检测到的 CCD 数量正好为 2 时，才认为是 AMD X3D 双 CCD 平台
            if (ccds == null || ccds.Count != 2)
                return false;

            // 再次确认 CPU 确实是 AMD X3D 系列（防止某些非 X3D 平台也会被检测到两个 CCD 的情况）
            if (!CpuInfoService.IsAmdX3d())
                return false;

            // A fallback list from CpuTopologyDetector always has two entries, so in that case the
            // CPU name check alone decides.
            return true;
        }
        
        /// <summary>
        /// 批量绑定多个进程到同一个 CCD
        /// </summary>
        public static Dictionary<int, bool> BindMultipleToCcd(List<int> pids, CcdInfo ccd)
        {
            // Results are keyed by pid, so a pid that appears twice is bound twice and only its
            // last outcome is kept.
            var results = new Dictionary<int, bool>();
            
            foreach (int pid in pids)
            {
                // Each pid is opened and bound on its own, so one failure does not stop the rest.
                results[pid] = BindToCcd(pid, ccd);
            }
            
            return results;
        }
        
        /// <summary>
        /// 批量清除多个进程的亲和性绑定
        /// </summary>
        public static Dictionary<int, bool> ClearMultipleBinding(List<int> pids, long systemMask)
        {
            // Mirrors BindMultipleToCcd, restoring each pid to systemMask with the same pid
            // keying.
            var results = new Dictionary<int, bool>();
            
            foreach (int pid in pids)
            {
                results[pid] = ClearBinding(pid, systemMask);
            }
            
            return results;
        }
    }
}
