/*
 * Stand-in for the vendor's web services that torveNex.Web (032) calls: an HttpListener on
 * 127.0.0.1 answering with the same envelopes. UpdateInfo returns the update result;
 * cryptography@1, computer@1 and Daily@1 use RESTfulResult {Succeeded, Data} and the RSA/AES
 * envelope; every other route answers ResponseInfo {Code, Success, Message, Data}.
 * Sign-in is a plain stand-in: SMS and e-mail codes are printed on the console instead of being
 * sent, and e-mail passwords are kept as the client sends them; billing always answers unpaid.
 * Other GET routes return what Store holds for them (filtered by the query fields the items carry,
 * paged by page/size); other POST bodies are added to Store. A route it does not hold answers 404.
 * It starts from versions.json (latest version per id the apps send: 027's UpdateInfo appId, 033's
 * version@1 versionClass) and store.json (the other routes the clients in 032 and 020 call, with
 * what they hold at start) in its folder. version@1/download gives the address of the installer
 * stand-in kept beside it (Installer), which it serves itself.
 * Run: mono WebServer.exe [port], then point WebConfig.BaseUrl at http://127.0.0.1:port/.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;

namespace WebServer
{
    public class StandInServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(2048);

        /// <summary>The file version@1/download points to, kept beside the server</summary>
        public const string Installer = "torveNexSetup.txt";
        private readonly string dir = Path.GetDirectoryName(typeof(StandInServer).Assembly.Location);

        /// <summary>Latest version per app id (UpdateInfo) or version class (version@1)</summary>
        public Dictionary<string, string> Versions;
        /// <summary>What other routes hold: GET returns it, POST adds its body</summary>
        public Dictionary<string, JToken> Store;
        public List<JObject> Computers = new List<JObject>();
        public List<string> Dailies = new List<string>();
        /// <summary>Codes sent, by phone number or e-mail address</summary>
        public Dictionary<string, string> Codes = new Dictionary<string, string>();
        /// <summary>Passwords, by e-mail address</summary>
        public Dictionary<string, string> Passwords = new Dictionary<string, string>();
        public Dictionary<string, JObject> Users = new Dictionary<string, JObject>();

        public string Url { get; }

        public StandInServer(int port = 0)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Versions = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(Path.Combine(dir, "versions.json")));
            Store = JsonConvert.DeserializeObject<Dictionary<string, JToken>>(File.ReadAllText(Path.Combine(dir, "store.json")));
            Url = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(Url);
            listener.Start();
            listener.BeginGetContext(OnContext, null);
        }

        private void OnContext(IAsyncResult result)
        {
            try
            {
                var context = listener.EndGetContext(result);
                listener.BeginGetContext(OnContext, null);
                Handle(context);
            }
            catch (Exception) { }
        }

        private void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            string route = request.Url.AbsolutePath.Trim('/');
            string text = new StreamReader(request.InputStream).ReadToEnd();
            var body = text.StartsWith("{") ? JObject.Parse(text) : new JObject();
            var query = request.QueryString;
            string token = (request.Headers["Authorization"] ?? "").Replace("Bearer ", "");
            int status = 200;
            object reply;
            switch (route)
            {
                case "UpdateInfo":
                    if (!Versions.TryGetValue(query["appId"] ?? "", out var latest))
                    {
                        reply = new { Code = 1, Message = "unknown app", HaseNewVersion = false, CanUpdate = false };
                        break;
                    }
                    bool newer = new Version(latest) > new Version(query["curVersion"]);
                    reply = new { Code = 0, Message = "", HaseNewVersion = newer, CanUpdate = newer, NewVersion = newer ? latest : "" };
                    break;
                case "version@1":
                    reply = Versions.TryGetValue(query["versionClass"] ?? "", out var current) ? Result(new { Version = current }) : Result(null, 1, "unknown app");
                    break;
                case "version@1/download":
                    reply = Result(new { DownloadUrl = Url + Installer });
                    break;
                case Installer:
                    Send(context, 200, "application/octet-stream", File.ReadAllBytes(Path.Combine(dir, Installer)));
                    return;
                case "cryptography@1/rsa-public-key":
                    reply = new { Succeeded = true, StatusCode = 200, Data = rsa.ToXmlString(false) };
                    break;
                case "computer@1":
                case "Daily@1":
                    string key = Encoding.UTF8.GetString(rsa.Decrypt(Convert.FromBase64String((string)body["strEncryptKey"]), false));
                    string iv = (string)body["strEncryptKV"];
                    string data = Aes(false, (string)body["strEncryptData"], key, iv);
                    if (route == "Daily@1")
                    {
                        Dailies.Add(JsonConvert.DeserializeObject<string>(data));
                        data = JsonConvert.SerializeObject(Dailies.Count.ToString());
                    }
                    else
                    {
                        var computer = JObject.Parse(data);
                        computer["Id"] = Computers.Count + 1;
                        Computers.Add(computer);
                        data = computer.ToString();
                    }
                    reply = new { Succeeded = true, StatusCode = 200, Data = Aes(true, data, key, iv) };
                    break;
                case "user@1/sms":
                case "user@1/email-code":
                    string to = Field(body, "phone") ?? Field(body, "email");
                    Codes[to] = new Random().Next(100000, 1000000).ToString();
                    Console.WriteLine("code " + Codes[to] + " sent to " + to);
                    reply = Result(null);
                    break;
                case "user@1/phone-login":
                    reply = !CodeSent(Field(body, "phone"), Field(body, "code")) ? Result(null, 10010, "verification code error")
                        : SignIn(new JObject { ["Phone"] = Field(body, "phone"), ["NickName"] = Field(body, "phone"), ["LoginWay"] = "手机" });
                    break;
                case "user@1/email-login":
                case "user@1/email-reset-password":
                    // Sign-in (LoginType 1) checks the password; registering (LoginType 2) and
                    // resetting check the code sent and keep the new password.
                    string email = Field(body, "email"), password = Field(body, "password");
                    bool known = Passwords.TryGetValue(email ?? "", out var kept);
                    if (route.EndsWith("login") && Field(body, "loginType") == "1")
                    {
                        reply = !known || kept != password ? Result(null, 10022, "wrong e-mail or password")
                            : SignIn(new JObject { ["UserAccount"] = email, ["NickName"] = email, ["LoginWay"] = "邮箱" });
                    }
                    else if (!CodeSent(email, Field(body, "code")))
                    {
                        reply = Result(null, 10010, "verification code error");
                    }
                    else if (route.EndsWith("login") == known)
                    {
                        reply = known ? Result(null, 10021, "e-mail already registered") : Result(null, 10022, "e-mail not registered");
                    }
                    else
                    {
                        Passwords[email] = password;
                        reply = route.EndsWith("login") ? SignIn(new JObject { ["UserAccount"] = email, ["NickName"] = email, ["LoginWay"] = "邮箱" }) : Result(null);
                    }
                    break;
                case "user@1/info":
                    reply = Users.TryGetValue(token, out var user) ? Result(user) : Result(null, 10006, "not logged in");
                    break;
                case "order@1":
                    reply = Result(new { OrderNo = Guid.NewGuid().ToString("N") });
                    break;
                case "pay@1":
                case "pay@1/status":
                    reply = Result(null, 1, "unpaid");
                    break;
                default:
                    if (!Store.TryGetValue(route, out var held))
                    {
                        status = 404;
                        reply = Result(null, 404, "unknown route " + route);
                    }
                    else if (request.HttpMethod == "POST")
                    {
                        var list = held as JArray ?? new JArray();
                        list.Add(body);
                        Store[route] = list;
                        reply = Result(null);
                    }
                    else if (held is JArray items)
                    {
                        var found = items.Where(i => query.AllKeys.All(k => !(i is JObject o) || o.GetValue(k, StringComparison.OrdinalIgnoreCase) is not JValue v || v.ToString() == query[k])).ToList();
                        if (int.TryParse(query["page"], out int page) && int.TryParse(query["size"], out int size))
                        {
                            reply = Result(new { DataList = found.Skip((page - 1) * size).Take(size), PageTotal = (found.Count + size - 1) / size, Total = found.Count });
                        }
                        else
                        {
                            reply = Result(found);
                        }
                    }
                    else
                    {
                        reply = Result(held);
                    }
                    break;
            }
            Send(context, status, "application/json", Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(reply)));
        }

        private static void Send(HttpListenerContext context, int status, string type, byte[] bytes)
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = type;
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private static string Field(JObject body, string name)
        {
            return (string)body.GetValue(name, StringComparison.OrdinalIgnoreCase);
        }

        private bool CodeSent(string to, string code)
        {
            return to != null && Codes.TryGetValue(to, out var sent) && sent == code;
        }

        private object SignIn(JObject user)
        {
            string token = Guid.NewGuid().ToString("N");
            user["UserId"] = Guid.NewGuid().ToString();
            user["Token"] = token;
            user["UserLevel"] = 1;
            Users[token] = user;
            return Result(user);
        }

        private static object Result(object data, int code = 0, string message = "")
        {
            return new { Code = code, Success = code == 0, Message = message, Data = data };
        }

        private static string Aes(bool encrypt, string text, string key, string iv)
        {
            using (var aes = System.Security.Cryptography.Aes.Create())
            using (var transform = encrypt ? aes.CreateEncryptor(Convert.FromBase64String(key), Convert.FromBase64String(iv)) : aes.CreateDecryptor(Convert.FromBase64String(key), Convert.FromBase64String(iv)))
            {
                byte[] data = encrypt ? Encoding.UTF8.GetBytes(text) : Convert.FromBase64String(text);
                byte[] result = transform.TransformFinalBlock(data, 0, data.Length);
                return encrypt ? Convert.ToBase64String(result) : Encoding.UTF8.GetString(result);
            }
        }

        public void Dispose()
        {
            listener.Close();
        }

        public static void Main(string[] args)
        {
            using (var server = new StandInServer(args.Length > 0 ? int.Parse(args[0]) : 0))
            {
                Console.WriteLine("Listening on " + server.Url + " (Enter ends)");
                Console.ReadLine();
            }
        }
    }
}
