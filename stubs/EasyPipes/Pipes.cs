// Stand-in for the EasyPipes library: a Server serves registered interface implementations on a named
// pipe, a Client hands out Castle DynamicProxy proxies whose calls go over the pipe. Each call is one
// request (interface, method signature, JSON arguments) and one reply (JSON result or error text).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Reflection;
using System.Threading;
using Castle.DynamicProxy;
using Newtonsoft.Json;

namespace EasyPipes
{
    public class Server
    {
        private readonly string pipeName;
        private readonly Dictionary<string, KeyValuePair<Type, object>> services = new Dictionary<string, KeyValuePair<Type, object>>();
        private readonly List<Stream> streams = new List<Stream>();
        private CancellationTokenSource cancel;

        public Server(string pipeName) { this.pipeName = pipeName; }

        public void RegisterService<T>(T instance)
        {
            lock (services) services[typeof(T).FullName] = new KeyValuePair<Type, object>(typeof(T), instance);
        }

        public void DeregisterService<T>()
        {
            lock (services) services.Remove(typeof(T).FullName);
        }

        public void Start()
        {
            cancel = new CancellationTokenSource();
            var token = cancel.Token;
            new Thread(() => Listen(token)) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            cancel?.Cancel();
            lock (streams) { streams.ForEach(s => s.Dispose()); streams.Clear(); }
        }

        private void Listen(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                var pipe = new NamedPipeServerStream(pipeName, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
                lock (streams) streams.Add(pipe);
                try { pipe.WaitForConnectionAsync(token).Wait(); }
                catch (Exception) { pipe.Dispose(); return; }
                new Thread(() => Serve(pipe)) { IsBackground = true }.Start();
            }
        }

        private void Serve(Stream pipe)
        {
            var reader = new BinaryReader(pipe);
            var writer = new BinaryWriter(pipe);
            try
            {
                while (true)
                {
                    string service = reader.ReadString(), signature = reader.ReadString();
                    var args = reader.ReadString();
                    string result = null, error = null;
                    try
                    {
                        KeyValuePair<Type, object> entry;
                        lock (services)
                            if (!services.TryGetValue(service, out entry)) throw new InvalidOperationException("No service " + service + " on " + pipeName);
                        var method = entry.Key.GetMethods().Concat(entry.Key.GetInterfaces().SelectMany(i => i.GetMethods())).First(m => m.ToString() == signature);
                        var json = JsonConvert.DeserializeObject<string[]>(args);
                        var values = method.GetParameters().Select((p, i) => JsonConvert.DeserializeObject(json[i], p.ParameterType)).ToArray();
                        result = JsonConvert.SerializeObject(method.Invoke(entry.Value, values));
                    }
                    catch (Exception ex) { error = (ex is TargetInvocationException ? ex.InnerException : ex).ToString(); }
                    writer.Write(error == null);
                    writer.Write(error ?? result);
                    writer.Flush();
                }
            }
            catch (Exception) { }
            finally { pipe.Dispose(); lock (streams) streams.Remove(pipe); }
        }
    }

    public class Client
    {
        private static readonly ProxyGenerator generator = new ProxyGenerator();
        private readonly string pipeName;
        private NamedPipeClientStream pipe;

        public Client(string pipeName) { this.pipeName = pipeName; }

        public T GetServiceProxy<T>() where T : class => generator.CreateInterfaceProxyWithoutTarget<T>(new Call(this, typeof(T).FullName));

        private class Call : IInterceptor
        {
            private readonly Client client;
            private readonly string service;
            public Call(Client client, string service) { this.client = client; this.service = service; }
            public void Intercept(IInvocation invocation) => client.Send(service, invocation);
        }

        private void Send(string service, IInvocation invocation)
        {
            lock (this)
            {
                try
                {
                    if (pipe == null || !pipe.IsConnected)
                    {
                        pipe = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut);
                        pipe.Connect(5000);
                    }
                    var writer = new BinaryWriter(pipe);
                    writer.Write(service);
                    writer.Write(invocation.Method.ToString());
                    writer.Write(JsonConvert.SerializeObject(invocation.Arguments.Select(a => JsonConvert.SerializeObject(a)).ToArray()));
                    writer.Flush();
                    var reader = new BinaryReader(pipe);
                    bool ok = reader.ReadBoolean();
                    string reply = reader.ReadString();
                    if (!ok) throw new InvalidOperationException(reply);
                    if (invocation.Method.ReturnType != typeof(void))
                        invocation.ReturnValue = JsonConvert.DeserializeObject(reply, invocation.Method.ReturnType);
                }
                catch (IOException)
                {
                    pipe?.Dispose();
                    pipe = null;
                    throw;
                }
            }
        }
    }
}
