// Stand-in for Stylet's Bootstrapper<TRootViewModel> and the ApplicationLoader resource dictionary that names it in App.xaml.
using System;
using System.Windows;
using StyletIoC;

namespace Stylet
{
    public interface IBootstrapper
    {
        void Setup(Application application);
    }

    /// <summary>On startup: OnStart, ConfigureIoC, Configure, shows the root view model's window, OnLaunch. On exit: OnExit, then disposes the container.</summary>
    public abstract class Bootstrapper<TRootViewModel> : IBootstrapper, IDisposable where TRootViewModel : class
    {
        private TRootViewModel rootViewModel;

        protected IContainer Container { get; private set; }

        protected virtual TRootViewModel RootViewModel => rootViewModel ?? (rootViewModel = Container.Get<TRootViewModel>());

        public void Setup(Application application)
        {
            Execute.Dispatcher = application.Dispatcher;
            application.Startup += (s, e) => Start(e.Args);
            application.Exit += (s, e) =>
            {
                OnExit(e);
                Dispose();
            };
        }

        public virtual void Start(string[] args)
        {
            OnStart();
            var builder = new StyletIoCBuilder();
            builder.Bind<IWindowManager>().To<WindowManager>().InSingletonScope();
            builder.Bind<IEventAggregator>().To<EventAggregator>().InSingletonScope();
            ConfigureIoC(builder);
            Container = builder.BuildContainer();
            Configure();
            Container.Get<IWindowManager>().ShowWindow(RootViewModel);
            OnLaunch();
        }

        protected virtual void OnStart() { }

        protected virtual void ConfigureIoC(IStyletIoCBuilder builder) { }

        protected virtual void Configure() { }

        protected virtual void OnLaunch() { }

        protected virtual void OnExit(ExitEventArgs e) { }

        public virtual void Dispose()
        {
            (rootViewModel as IDisposable)?.Dispose();
            Container?.Dispose();
        }
    }
}

namespace Stylet.Xaml
{
    /// <summary>App.xaml: &lt;s:ApplicationLoader&gt;&lt;s:ApplicationLoader.Bootstrapper&gt;&lt;local:Bootstrapper/&gt;…</summary>
    public class ApplicationLoader : ResourceDictionary
    {
        private IBootstrapper bootstrapper;

        public IBootstrapper Bootstrapper
        {
            get => bootstrapper;
            set
            {
                bootstrapper = value;
                value.Setup(Application.Current);
            }
        }
    }
}
