// Stand-in for StyletIoC, Stylet's container: bindings made on a builder, constructor injection, singletons,
// instances, factories and abstract factories (interfaces whose CreateX() methods return container-built objects).
using System;
using System.Collections.Generic;
using System.Linq;
using Castle.DynamicProxy;

namespace StyletIoC
{
    public interface IContainer : IDisposable
    {
        T Get<T>();
        object Get(Type type);
    }

    public interface IStyletIoCBuilder
    {
        IoCBinding Bind<TService>();
        IoCBinding Bind(Type serviceType);
        IContainer BuildContainer();
    }

    public class IoCBinding
    {
        internal readonly Type Service;
        internal Type Implementation;
        internal object Instance;
        internal Func<IContainer, object> Factory;
        internal bool Singleton, Abstract, Dispose;

        internal IoCBinding(Type service)
        {
            Service = service;
        }

        public IoCBinding To<TImplementation>() => To(typeof(TImplementation));

        public IoCBinding To(Type implementationType)
        {
            Implementation = implementationType;
            return this;
        }

        public IoCBinding ToSelf() => To(Service);

        /// <summary>The instance is disposed with the container unless DisposeWithContainer(false).</summary>
        public IoCBinding ToInstance(object instance)
        {
            Instance = instance;
            Dispose = true;
            return this;
        }

        public IoCBinding ToFactory<TImplementation>(Func<IContainer, TImplementation> factory)
        {
            Factory = c => factory(c);
            return this;
        }

        public IoCBinding ToAbstractFactory()
        {
            Abstract = true;
            Singleton = true;
            return this;
        }

        public IoCBinding InSingletonScope()
        {
            Singleton = true;
            return this;
        }

        public IoCBinding DisposeWithContainer(bool disposeWithContainer)
        {
            Dispose = disposeWithContainer;
            return this;
        }
    }

    public class StyletIoCBuilder : IStyletIoCBuilder
    {
        private readonly List<IoCBinding> bindings = new List<IoCBinding>();

        public IoCBinding Bind<TService>() => Bind(typeof(TService));

        public IoCBinding Bind(Type serviceType)
        {
            var binding = new IoCBinding(serviceType);
            bindings.Add(binding);
            return binding;
        }

        /// <summary>Each container gets its own singletons; the builder can go on taking bindings afterwards.</summary>
        public IContainer BuildContainer() => new Container(bindings);
    }

    internal class Container : IContainer
    {
        private static readonly ProxyGenerator Proxies = new ProxyGenerator();
        private readonly Dictionary<Type, IoCBinding> bindings = new Dictionary<Type, IoCBinding>();
        private readonly Dictionary<IoCBinding, object> singletons = new Dictionary<IoCBinding, object>();

        public Container(IEnumerable<IoCBinding> list)
        {
            foreach (var binding in list)
                bindings[binding.Service] = binding;
            bindings[typeof(IContainer)] = new IoCBinding(typeof(IContainer)) { Instance = this };
        }

        public T Get<T>() => (T)Get(typeof(T));

        /// <summary>An unbound concrete class is built by constructor injection each time it is asked for.</summary>
        public object Get(Type type)
        {
            if (!bindings.TryGetValue(type, out var binding))
                return Create(type);
            if (binding.Instance != null)
                return binding.Instance;
            if (!binding.Singleton)
                return Make(binding);
            lock (singletons)
            {
                if (!singletons.TryGetValue(binding, out var instance))
                    singletons[binding] = instance = Make(binding);
                return instance;
            }
        }

        private object Make(IoCBinding binding) =>
            binding.Factory != null ? binding.Factory(this)
            : binding.Abstract ? Proxies.CreateInterfaceProxyWithoutTarget(binding.Service, new FactoryInterceptor(this))
            : Create(binding.Implementation ?? binding.Service);

        /// <summary>Uses the constructor with the most parameters that can all be resolved.</summary>
        private object Create(Type type)
        {
            if (type.IsAbstract)
                throw new InvalidOperationException($"No binding for {type.FullName}");
            var constructor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length)
                .FirstOrDefault(c => c.GetParameters().All(p => CanResolve(p.ParameterType)))
                ?? throw new InvalidOperationException($"No constructor of {type.FullName} can be satisfied");
            return constructor.Invoke(constructor.GetParameters().Select(p => Get(p.ParameterType)).ToArray());
        }

        private bool CanResolve(Type type) => bindings.ContainsKey(type) || (type.IsClass && !type.IsAbstract && type != typeof(string));

        public void Dispose()
        {
            foreach (var binding in bindings.Values)
                if (binding.Dispose)
                    (binding.Instance as IDisposable)?.Dispose();
            lock (singletons)
                foreach (var instance in singletons.Values)
                    (instance as IDisposable)?.Dispose();
        }

        private class FactoryInterceptor : IInterceptor
        {
            private readonly Container container;

            public FactoryInterceptor(Container container)
            {
                this.container = container;
            }

            public void Intercept(IInvocation invocation) => invocation.ReturnValue = container.Get(invocation.Method.ReturnType);
        }
    }
}
