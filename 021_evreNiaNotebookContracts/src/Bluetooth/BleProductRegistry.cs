/*
 * Keeps BLE product matchers and protocol factories keyed by product ID, added through Register or
 * found by reflection in RegisterFromAssembly. When scanning, callers use GetAllParsers,
 * GetScanCompanyIdFilter and CreateScanFilter to narrow advertisements, and Match to pick the
 * first matcher that accepts one. CreateProtocol then finds the factory by that matcher's
 * ProductId and builds a protocol for a connected device. Matchers stay in registration order, and
 * that order decides which matcher Match returns. Factories are keyed ignoring case, one per
 * product ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace evreNia.Notebook.Contracts.Bluetooth
{
    /// <summary>
    /// 设备注册器（Service 层持有）
    /// 各设备 DLL 在应用启动时向此注册器注册匹配规则与协议工厂，
    /// Service 层调用 Match() 查找匹配，调用 CreateProtocol() 创建协议实例。
    /// </summary>
    public sealed class BleProductRegistry
    {
        /// <summary>
        /// Registration order is kept here. Match tries matchers in this order, so an earlier
        /// matcher that accepts an advertisement hides any later one.
        /// </summary>
        private readonly List<IBleProductMatcher> _matchers = new List<IBleProductMatcher>();
        /// <summary>
        /// Holds one factory per ProductId, compared ignoring case, so IDs that differ only in case
        /// share a slot. Registering the same ID again replaces the factory while the matcher list
        /// grows by one.
        /// </summary>
        private readonly Dictionary<string, IBleProtocolFactory> _factories =
            new Dictionary<string, IBleProtocolFactory>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// 注册一台设备的匹配规则与协议工厂
        /// </summary>
        /// <param name="matcher">广播匹配策略</param>
        /// <param name="factory">协议实例工厂</param>
        public void Register(IBleProductMatcher matcher, IBleProtocolFactory factory)
        {
            if (matcher == null) throw new ArgumentNullException(nameof(matcher));
            if (factory == null) throw new ArgumentNullException(nameof(factory));
            // The two ProductIds only need to agree ignoring case, because CreateProtocol later
            // finds the factory through the matcher's ID using the same comparison.
            if (!string.Equals(matcher.ProductId, factory.ProductId, StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException("Matcher 与 Factory 的 ProductId 必须一致");

            // The matcher is added first, then the factory is stored under the matcher's ID,
            // overwriting any earlier factory for that ID.
            _matchers.Add(matcher);
            _factories[matcher.ProductId] = factory;
        }

        /// <summary>
        /// 获取所有已注册设备的广播解析器（去重）
        /// 用于构建 GetAdvertisedServiceUuids 扫描过滤集合
        /// </summary>
        public IEnumerable<IAdvertismentParser> GetAllParsers()
        {
            // Nulls are dropped and Distinct uses the parsers' default equality, so one parser
            // shared by several matchers appears once. The query is lazy and reads the list only
            // when it is enumerated.
            return _matchers.Select(m => m.AdvertisementParser).Where(p => p != null).Distinct();
        }

        /// <summary>
        /// 按广播数据匹配设备，返回首个匹配的 Matcher
        /// </summary>
        public IBleProductMatcher Match(BleAdvertisementData adv, string localName)
        {
            // Calls TryMatch on each matcher in order and stops at the first true. Returns null
            // when none accept or none are registered.
            return _matchers.FirstOrDefault(m => m.TryMatch(adv, localName));
        }

        /// <summary>
        /// 推荐的外部扫描 CompanyID 过滤条件
        /// 仅当所有已注册设备使用同一 CompanyID 时返回该值，否则返回 null
        /// </summary>
        public ushort? GetScanCompanyIdFilter()
        {
            // Matchers with no filter are skipped. For example, filters A, A and none give one
            // distinct value, A. Filters A and B give two, and the method returns null, as it also
            // does for an empty registry.
            var filters = _matchers.Select(m => m.ScanCompanyIdFilter)
                .Where(f => f.HasValue)
                .Select(f => f.Value)
                .Distinct()
                .ToList();
            return filters.Count == 1 ? (ushort?)filters[0] : null;
        }

        /// <summary>
        /// 自动扫描过滤：按广播特征推荐设备
        /// </summary>
        public Func<BleAdvertisementData, bool> CreateScanFilter(string localName = null)
        {
            // localName is captured once, but Match runs on every call, so matchers registered
            // after the filter was made are still consulted.
            return adv => Match(adv, localName) != null;
        }

        /// <summary>
        /// 创建协议实例，通过 ProductId 定位工厂
        /// </summary>
        /// <param name="matcher">匹配到的 Matcher</param>
        /// <param name="device">已完成 GATT 发现与 Notify 订阅的设备会话</param>
        /// <returns>具体协议实例</returns>
        public object CreateProtocol(IBleProductMatcher matcher, IBluetoothDevice device)
        {
            if (matcher == null) throw new ArgumentNullException(nameof(matcher));
            if (device == null) throw new ArgumentNullException(nameof(device));

            // Looks up the factory by the matcher's ProductId, ignoring case, and throws for an ID
            // never registered here. The result is a plain object that the caller casts to
            // whatever type that factory builds.
            if (!_factories.TryGetValue(matcher.ProductId, out var factory))
                throw new InvalidOperationException($"未注册 ProductId: {matcher.ProductId}");

            return factory.CreateProtocol(device);
        }

        /// <summary>
        /// 自动扫描并注册程序集中所有的 Matcher 与 Protocol Factory
        /// </summary>
        /// <param name="assembly">目标检索程序集</param>
        public void RegisterFromAssembly(Assembly assembly)
        {
            if (assembly == null) throw new ArgumentNullException(nameof(assembly));

            var matcherType = typeof(IBleProductMatcher);
            var factoryType = typeof(IBleProtocolFactory);

            // 收集 Factory 实例（按 ProductId 映射）
            var factoryMap = new Dictionary<string, IBleProtocolFactory>(StringComparer.OrdinalIgnoreCase);
            // First pass: creates one instance of each concrete class implementing the factory
            // interface, which needs a public parameterless constructor for
            // Activator.CreateInstance. A later factory with the same ProductId replaces an
            // earlier one in the local map. Factories with no matching matcher are never
            // registered.
            foreach (var t in assembly.GetTypes())
            {
                if (t.IsClass && !t.IsAbstract && factoryType.IsAssignableFrom(t))
                {
                    var factory = (IBleProtocolFactory)Activator.CreateInstance(t);
                    factoryMap[factory.ProductId] = factory;
                }
            }

            // 配对注册 Matcher 与对应 Factory
            foreach (var t in assembly.GetTypes())
            {
                // Second pass: each concrete matcher class is created the same way and paired with
                // its factory by ProductId, ignoring case.
                if (t.IsClass && !t.IsAbstract && matcherType.IsAssignableFrom(t))
                {
                    var matcher = (IBleProductMatcher)Activator.CreateInstance(t);
                    if (!factoryMap.TryGetValue(matcher.ProductId, out var factory))
                    {
                        // A matcher with no factory stops the scan, and pairs registered before it
                        // stay in the registry.
                        throw new InvalidOperationException(
                            $"程序集 {assembly.GetName().Name} 中未找到 ProductId={matcher.ProductId} 的 IBleProtocolFactory");
                    }
                    // Goes through Register, so its ProductId check also applies. Scanning the
                    // same assembly twice adds every matcher a second time.
                    Register(matcher, factory);
                }
            }
        }
    }
}
