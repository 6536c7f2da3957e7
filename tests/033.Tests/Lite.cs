using System;
using System.IO;
using System.Threading;
using Castle.Core.Logging;
using Castle.DynamicProxy;
using torveNex.ConfigManager;

namespace Tests.Part033
{
    /// <summary>What the tests of 033's pages share: configs in a folder of their own, a wait, and the view model factory.</summary>
    static class Lite
    {
        public static readonly ILoggerFactory Log = new NullLogFactory();

        static readonly string Dir = Path.Combine(Path.GetTempPath(), "033tests-" + Guid.NewGuid());

        public static IConfigManager<T> Config<T>() where T : IConfig, new() => new ConfigManagerFactory(Log).CreateConfigManager<T>(Path.Combine(Dir, typeof(T).Name + ".json"));

        public static bool Until(Func<bool> done)
        {
            for (int i = 0; i < 50; i++, Thread.Sleep(100))
                if (done()) return true;
            return false;
        }

        /// <summary>An implementation of T (the view model factory, the Lite service) whose members answer by their return type.</summary>
        public static T Proxy<T>(Func<Type, object> create) where T : class => new ProxyGenerator().CreateInterfaceProxyWithoutTarget<T>(new Creator { Create = create });

        class Creator : IInterceptor
        {
            public Func<Type, object> Create;
            public void Intercept(IInvocation call) => call.ReturnValue = Create(call.Method.ReturnType);
        }
    }
}
