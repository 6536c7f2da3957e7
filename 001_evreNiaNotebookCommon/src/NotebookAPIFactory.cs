/*
 * Builds the process-wide INotebookAPI once. It reads the machine's static hardware info, maps the
 * model name to an SDK type, and tries to load that SDK's assembly from a fixed folder under the
 * application base directory. If no assembly or matching type is found it uses
 * NotColorfulNotebookAPI, then attaches the hardware info and caches the result for every later
 * call.
 */
using evreNia.Notebook.Contracts;
using evreNia.Notebook.Contracts.Mappings;
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace evreNia.Notebook.Common
{
    public class NotebookAPIFactory
    {
        private static readonly object _lock = new object();
        private static INotebookAPI _instance;

        public static INotebookAPI GetNotebookAPI(out EnumNotebookSDK sdkType)
        {
            sdkType = EnumNotebookSDK.Unknown;
            // Fast path without the lock; later calls return the cached instance and leave sdkType
            // as Unknown, so only the call that creates the API reports the SDK type.
            if (_instance != null)
            {
                return _instance;
            }

            lock (_lock)
            {
                // Checked again under the lock so two first callers cannot both build an API.
                if (_instance != null)
                {
                    return _instance;
                }

                // Get hardware info
                HardwareStaticInfo staticInfo = WMIUtils.GetStaticInfo();

                // Map model name to specific SDK type
                sdkType = NotebookMappings.GetNotebookSDKType(staticInfo.PCName);
                INotebookAPI api;
                if (sdkType == EnumNotebookSDK.Unknown)
                {
                    api = new NotColorfulNotebookAPI(); // Use default API if no mapping is found
                }

                api = LoadUsingReflection(sdkType);
                // A missing DLL, or one without a usable type, yields null here and the default
                // API is used instead.
                if (api == null)
                {
                    api = new NotColorfulNotebookAPI();
                }
                api.HardwareStaticInfo = staticInfo;
                // Stored after HardwareStaticInfo is set; if loading threw, nothing is stored and
                // the next call tries again.
                _instance = api;
            }

            return _instance;
        }

        // Dynamically load the SDK using reflection
        private static INotebookAPI LoadUsingReflection(EnumNotebookSDK sdkType)
        {
            try
            {
                // Build DLL path based on sdkType
                string dllPath = GetDllPath(sdkType);
                if (string.IsNullOrEmpty(dllPath) || !File.Exists(dllPath))
                {
                    return null;
                }

                Assembly assembly = Assembly.LoadFrom(dllPath);
                // Takes the first concrete type implementing INotebookAPI; it is created through
                // its public parameterless constructor.
                Type apiType = assembly.GetTypes().FirstOrDefault(t => typeof(INotebookAPI).IsAssignableFrom(t) && !t.IsInterface && !t.IsAbstract);

                if (apiType != null)
                {
                    return (INotebookAPI)Activator.CreateInstance(apiType);
                }
            }
            catch (Exception ex)
            {
                // Assembly load, type scan and constructor errors all propagate to the caller of
                // GetNotebookAPI.
                throw ex;
            }

            return null;
        }

        // Build the DLL path based on the SDK type
        private static string GetDllPath(EnumNotebookSDK sdkType)
        {
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            string dllName = "";

            // Example: S1Pro gives <base>\evreNia\Notebook\NotebookSDK\S1Pro\evreNia.S1Pro.dll;
            // any other value, including Unknown, returns null.
            switch (sdkType)
            {
                case EnumNotebookSDK.Garnelia:
                    dllName = @"evreNia\Notebook\NotebookSDK\Garnelia\evreNia.Garnelia.dll";
                    break;
                case EnumNotebookSDK.S1Pro:
                    dllName = @"evreNia\Notebook\NotebookSDK\S1Pro\evreNia.S1Pro.dll";
                    break;
                case EnumNotebookSDK.N14:
                    dllName = @"evreNia\Notebook\NotebookSDK\N14\evreNia.N14.dll";
                    break;
                case EnumNotebookSDK.N15_25:
                    dllName = @"evreNia\Notebook\NotebookSDK\N15_25\evreNia.N15_25.dll";
                    break;
                case EnumNotebookSDK.Selvorio:
                    dllName = @"evreNia\Notebook\NotebookSDK\Selvorio\evreNia.Selvorio.dll";
                    break;
                case EnumNotebookSDK.Quanta_26:
                    dllName = @"evreNia\Notebook\NotebookSDK\Quanta_26\evreNia.Quanta_26.dll";
                    break;
                default:
                    return null;
            }

            return Path.Combine(baseDir, dllName);
        }
    }
}
