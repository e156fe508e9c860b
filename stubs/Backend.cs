// Stand-in for the app's back end: a small working replacement on a loopback port. Accounts and
// tokens, phone codes (the SMS is this server's log line), the demo trial, the catalogues, the
// version and the new-content text. Its data comes from backend.json; its state lives in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Backend
{
    public class BackendServer : IDisposable
    {
        /// <summary>How long a demo trial runs from the first registration of its number.</summary>
        static readonly TimeSpan TrialLength = TimeSpan.FromDays(7);

        class Account { public string kind, name, number; }
        class PendingCode { public string number, code; }

        readonly HttpListener listener = new HttpListener();
        readonly Action<string> log;
        readonly JObject data;
        readonly Dictionary<string, Account> tokens = new Dictionary<string, Account>();
        readonly Dictionary<string, PendingCode> sessions = new Dictionary<string, PendingCode>();
        readonly Dictionary<string, DateTime> trialStarts = new Dictionary<string, DateTime>();

        /// <summary>The base address, http://127.0.0.1:port, with no slash at the end.</summary>
        public string Address { get; }

        public BackendServer(Action<string> log)
        {
            this.log = log;
            data = JObject.Parse(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "backend.json")));
            foreach (JProperty registered in data["demoRegistrations"].Children<JProperty>())
                trialStarts[registered.Name] = registered.Value.ToObject<DateTime>().ToUniversalTime();
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Address = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener.Prefixes.Add(Address + "/");
            listener.Start();
            listener.BeginGetContext(OnRequest, null);
        }

        void OnRequest(IAsyncResult result)
        {
            HttpListenerContext context;
            try { context = listener.EndGetContext(result); listener.BeginGetContext(OnRequest, null); }
            catch (Exception) { return; }
            int status = 200;
            string body;
            lock (tokens)
            {
                try { body = Answer(context.Request); }
                catch (Exception e) { status = (e as HttpError)?.Status ?? 500; body = Json(new { message = e.Message }); }
            }
            log($"server: {context.Request.HttpMethod} {context.Request.Url.AbsolutePath} -> {status}");
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = status;
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        class HttpError : Exception
        {
            public readonly int Status;
            public HttpError(int status, string message) : base(message) { Status = status; }
        }

        string Answer(HttpListenerRequest request)
        {
            Dictionary<string, string> form = ReadForm(request);
            switch (request.HttpMethod + " " + request.Url.AbsolutePath.TrimEnd('/'))
            {
                case "POST /api/login":
                    JToken pro = data["proAccount"];
                    if (Field(form, "username") != (string)pro["username"] || Field(form, "password") != (string)pro["password"])
                        throw new HttpError(401, "Wrong username or password");
                    return Json(new { token = NewToken(new Account { kind = "pro", name = Field(form, "username") }) });
                case "GET /api/auth":
                    return Json(new { message = "Signed in as " + Caller(request, "pro", "plain").name });
                case "POST /api/logout":
                    Caller(request, "pro", "plain");
                    tokens.Remove(Bearer(request));
                    return Json(new { message = "Signed out" });
                case "POST /api/otp":
                    return SendCode(form, demo: false);
                case "POST /api/otp/verify":
                    return VerifyCode(form, "plain");
                case "POST /demo/register":
                    return SendCode(form, demo: true);
                case "POST /demo/verify":
                    return VerifyCode(form, "demo");
                case "GET /demo/auth":
                    Account demo = Caller(request, "demo");
                    return Json(new { name = demo.name, trialExpired = TrialOver(demo) });
                case "GET /api/models-config":
                case "GET /api/models-config/curriculum/DEV":
                    Caller(request, "pro", "plain");
                    return data["catalogue"].ToString(Formatting.None);
                case "GET /demo/models":
                    if (TrialOver(Caller(request, "demo"))) throw new HttpError(403, "The trial is over");
                    return data["demoCatalogue"].ToString(Formatting.None);
                case "GET /models/newcontent.txt":
                    return (string)data["newContent"];
                case "GET /version":
                    return data["version"].ToString(Formatting.None);
                default:
                    throw new HttpError(404, "Not found");
            }
        }

        /// <summary>Opens a session with a random six-digit code; the code goes out as the SMS would.</summary>
        string SendCode(Dictionary<string, string> form, bool demo)
        {
            string number = Field(form, "phone_number");
            if (!Regex.IsMatch(number, @"^\+\d{8,15}$")) throw new HttpError(400, "Invalid phone number");
            if (demo && !trialStarts.ContainsKey(number)) trialStarts[number] = DateTime.UtcNow;
            string code = RandomNumber(6), session = RandomHex();
            sessions[session] = new PendingCode { number = number, code = code };
            log($"SMS to {number}: your code is {code}");
            return Json(new { session_token = session });
        }

        string VerifyCode(Dictionary<string, string> form, string kind)
        {
            if (!sessions.TryGetValue(Field(form, "session_token"), out PendingCode pending)
                || pending.number != Field(form, "phone_number") || pending.code != Field(form, "security_code"))
                throw new HttpError(400, "Incorrect code");
            sessions.Remove(Field(form, "session_token"));
            string token = NewToken(new Account { kind = kind, name = Field(form, "name"), number = pending.number });
            return Json(new { message = "Verified", token });
        }

        bool TrialOver(Account demo) => DateTime.UtcNow - trialStarts[demo.number] > TrialLength;

        Account Caller(HttpListenerRequest request, params string[] kinds)
        {
            if (!tokens.TryGetValue(Bearer(request), out Account account) || !kinds.Contains(account.kind))
                throw new HttpError(401, "Invalid token");
            return account;
        }

        static string Bearer(HttpListenerRequest request) => (request.Headers["Authorization"] ?? "").Replace("Token ", "");

        string NewToken(Account account)
        {
            string token = RandomHex();
            tokens[token] = account;
            return token;
        }

        static string RandomHex() => string.Concat(RandomBytes(20).Select(b => b.ToString("x2")));

        static string RandomNumber(int digits) => string.Concat(RandomBytes(digits).Select(b => (b % 10).ToString()));

        static byte[] RandomBytes(int count)
        {
            var bytes = new byte[count];
            using (var random = RandomNumberGenerator.Create()) random.GetBytes(bytes);
            return bytes;
        }

        static string Json(object value) => JsonConvert.SerializeObject(value);

        static string Field(Dictionary<string, string> form, string name) => form.TryGetValue(name, out string value) ? value : "";

        static Dictionary<string, string> ReadForm(HttpListenerRequest request)
        {
            string text;
            using (var reader = new StreamReader(request.InputStream)) text = reader.ReadToEnd();
            return text.Split('&').Where(pair => pair.Contains("=")).Select(pair => pair.Split(new[] { '=' }, 2))
                .ToDictionary(pair => Decode(pair[0]), pair => Decode(pair[1]));
        }

        static string Decode(string value) => Uri.UnescapeDataString(value.Replace('+', ' '));

        public void Dispose() => listener.Close();
    }
}
