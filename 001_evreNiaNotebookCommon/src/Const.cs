/*
 * Exposes one lazily created persister for NotebookCommonConfig, stored as NotebookCommon.json in
 * the Configs folder; the file is first read when CommonConfig.Value is first accessed.
 */
using evreNia.Notebook.Contracts;
using System;

namespace evreNia.Notebook.Common
{
    public class Const
    {
        public static Lazy<ConfigPersister<NotebookCommonConfig>> CommonConfig =
            new Lazy<ConfigPersister<NotebookCommonConfig>>(() => CreateCommonConfigPersister());

        private static ConfigPersister<NotebookCommonConfig> CreateCommonConfigPersister()
        {
            return new ConfigPersister<NotebookCommonConfig>("NotebookCommon.json", "Configs", debounceMs: 500);
        }
    }
}
