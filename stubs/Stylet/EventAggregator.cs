// Stand-in for Stylet's event aggregator: subscribers (held weakly) implement IHandle<T>; Publish hands a message to every IHandle<T> that accepts its type.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace Stylet
{
    public interface IHandle { }

    public interface IHandle<in TMessageType> : IHandle
    {
        void Handle(TMessageType message);
    }

    public interface IEventAggregator
    {
        void Subscribe(IHandle handler);
        void Unsubscribe(IHandle handler);
        void Publish(object message);
        void PublishOnUIThread(object message);
    }

    public class EventAggregator : IEventAggregator
    {
        private readonly List<WeakReference> handlers = new List<WeakReference>();

        public void Subscribe(IHandle handler)
        {
            lock (handlers)
                if (!handlers.Any(h => h.Target == handler))
                    handlers.Add(new WeakReference(handler));
        }

        public void Unsubscribe(IHandle handler)
        {
            lock (handlers)
                handlers.RemoveAll(h => h.Target == null || h.Target == handler);
        }

        public void PublishOnUIThread(object message) => Execute.OnUIThread(() => Publish(message));

        /// <summary>Delivers on the calling thread.</summary>
        public void Publish(object message)
        {
            object[] targets;
            lock (handlers)
            {
                handlers.RemoveAll(h => !h.IsAlive);
                targets = handlers.Select(h => h.Target).Where(t => t != null).ToArray();
            }
            foreach (var target in targets)
                foreach (var i in target.GetType().GetInterfaces())
                    if (i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IHandle<>) && i.GetGenericArguments()[0].IsInstanceOfType(message))
                    {
                        try { i.GetMethod("Handle").Invoke(target, new[] { message }); }
                        catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
                    }
        }
    }
}
