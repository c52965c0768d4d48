// Stand-in for the game server: the HTTP host. It answers POST /scrapi/{path} on 127.0.0.1 with
// the JSON of the matching handler in State.Routes, keeps the session in a cookie and reports
// errors as {"error": "<code>", "message": "..."}, the shape Web.LoadWebException reads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Encodings.Web;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace DalleVik.Server
{
    /// <summary>
    /// A started server. Tests: var host = ServerHost.Start(); talk to host.BaseUrl; host.State.Reset()
    /// before each test; host.Stop() (or Dispose) at the end.
    /// </summary>
    public sealed class ServerHost : IDisposable
    {
        // Plain characters such as + stay as they are in dates and messages.
        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        private readonly HttpListener listener;
        private readonly Task loop;

        private ServerHost(HttpListener listener, int port, State state, TextWriter log)
        {
            this.listener = listener;
            Port = port;
            State = state;
            Log = log;
            loop = Task.Run(AcceptLoop);
        }

        /// <summary>
        /// Starts listening on 127.0.0.1:port; port 0 picks a free one. The state defaults to a new
        /// State loaded from the seed.json beside this assembly. log, when given, gets one line per
        /// request.
        /// </summary>
        public static ServerHost Start(int port = 0, State state = null, TextWriter log = null)
        {
            state = state ?? new State();

            // HttpListener cannot take port 0, so a free port is found first; another process may
            // take it in between, hence the retries.
            for (int attempt = 0; ; attempt++)
            {
                int tryPort = port != 0 ? port : FreePort();
                var listener = new HttpListener();
                listener.Prefixes.Add($"http://127.0.0.1:{tryPort}/");

                try
                {
                    listener.Start();
                    return new ServerHost(listener, tryPort, state, log);
                }
                catch (HttpListenerException) when (port == 0 && attempt < 10)
                {
                    listener.Close();
                }
            }
        }

        public int Port { get; }

        public string BaseUrl => $"http://127.0.0.1:{Port}/";

        public State State { get; }

        public TextWriter Log { get; set; }

        /// <summary>
        /// The lowest app version served (the BBF-Application-Version header); null serves every
        /// version. A lower one is answered with version_error, on which the app opens its upgrade page.
        /// </summary>
        public Version MinAppVersion { get; set; }

        public void Stop()
        {
            if (listener.IsListening)
            {
                listener.Stop();
                listener.Close();

                try
                {
                    loop.Wait(TimeSpan.FromSeconds(5));
                }
                catch (AggregateException) { }
            }
        }

        public void Dispose()
        {
            Stop();
        }

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private async Task AcceptLoop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;

                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception) when (!listener.IsListening)
                {
                    break;
                }
                catch (HttpListenerException)
                {
                    continue;
                }

                _ = Task.Run(() => Serve(context));
            }
        }

        private void Serve(HttpListenerContext context)
        {
            var response = context.Response;
            string url = context.Request.Url.AbsolutePath;
            int status = 200;
            JsonNode result;

            try
            {
                if (!url.StartsWith("/scrapi/", StringComparison.Ordinal))
                {
                    throw new ApiError("resource_error", "Not found: " + url);
                }

                if (context.Request.HttpMethod != "POST")
                {
                    throw new ApiError("resource_error", "Only POST is served.");
                }

                if (MinAppVersion != null && !(Version.TryParse(context.Request.Headers["BBF-Application-Version"], out var version) && version >= MinAppVersion))
                {
                    throw new ApiError("version_error", $"Please upgrade: this server needs version {MinAppVersion} of the app or later.");
                }

                // The bytes are kept for a multipart upload, which is not JSON.
                var raw = new MemoryStream();
                context.Request.InputStream.CopyTo(raw);
                bool multipart = (context.Request.ContentType ?? "").StartsWith("multipart/", StringComparison.OrdinalIgnoreCase);

                string text;
                using (var reader = new StreamReader(new MemoryStream(raw.ToArray()), Encoding.UTF8))
                {
                    text = multipart ? null : reader.ReadToEnd();
                }

                JsonNode body;
                try
                {
                    body = string.IsNullOrWhiteSpace(text) ? null : JsonNode.Parse(text, Request.BodyOptions);
                }
                catch (JsonException e)
                {
                    throw new ApiError("validation_error", "The request body is not JSON: " + e.Message);
                }

                var request = new Request(url.Substring("/scrapi/".Length).Trim('/'), body, ParseCookies(context.Request.Headers["Cookie"]))
                {
                    ContentType = context.Request.ContentType, Raw = raw.ToArray()
                };

                result = State.Handle(request);

                foreach (string cookie in request.SetCookies)
                {
                    response.Headers.Add("Set-Cookie", cookie);
                }
            }
            catch (ApiError e)
            {
                status = e.Status;
                result = e.ToJson();
            }
            catch (Exception e)
            {
                status = 500;
                result = new JsonObject { ["error"] = "internal_error", ["message"] = e.Message };
            }

            try
            {
                byte[] bytes = Encoding.UTF8.GetBytes((result ?? new JsonObject()).ToJsonString(JsonOptions));
                response.StatusCode = status;
                response.ContentType = "application/json; charset=utf-8";
                response.ContentLength64 = bytes.Length;
                response.OutputStream.Write(bytes, 0, bytes.Length);
                response.Close();

                Log?.WriteLine($"{context.Request.HttpMethod} {url} -> {status}");
            }
            catch (Exception) { } // The client went away.
        }

        private static Dictionary<string, string> ParseCookies(string header)
        {
            var cookies = new Dictionary<string, string>(StringComparer.Ordinal);

            foreach (string part in (header ?? string.Empty).Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                int equals = part.IndexOf('=');

                if (equals > 0)
                {
                    cookies[part.Substring(0, equals).Trim()] = part.Substring(equals + 1).Trim().Trim('"');
                }
            }

            return cookies;
        }
    }

    /// <summary>
    /// One call: the path after /scrapi/, the JSON body (property names matched case-insensitively)
    /// and the cookies. State.Handle fills AccountId from the session cookie; a handler adds
    /// Set-Cookie values to SetCookies.
    /// </summary>
    public class Request
    {
        public static readonly JsonNodeOptions BodyOptions = new JsonNodeOptions { PropertyNameCaseInsensitive = true };

        public Request(string path, JsonNode body = null, IDictionary<string, string> cookies = null)
        {
            Path = path;
            Body = body;
            Fields = body as JsonObject ?? new JsonObject(BodyOptions);
            Cookies = cookies ?? new Dictionary<string, string>();
        }

        public string Path { get; }

        public JsonNode Body { get; }

        public JsonObject Fields { get; }

        public IDictionary<string, string> Cookies { get; }

        public List<string> SetCookies { get; } = new List<string>();

        /// <summary>
        /// The body as sent and its content type (a multipart upload has no JSON body).
        /// </summary>
        public string ContentType { get; set; }

        public byte[] Raw { get; set; }

        public int? AccountId { get; set; }

        public string SessionToken => Cookies.TryGetValue(State.SessionCookie, out string token) ? token : null;

        /// <summary>
        /// The contest mode the client set in its contest_id cookie; null in free play.
        /// </summary>
        public int? ContestId => Cookies.TryGetValue("contest_id", out string value) && int.TryParse(value, out int id) ? id : null;

        public bool Has(string name) => Fields.ContainsKey(name);

        public string Str(string name) => State.Str(Fields, name);

        public int? Int(string name) => State.Int(Fields, name);

        public bool? Bool(string name) => State.Bool(Fields, name);
    }

    /// <summary>
    /// Thrown by a handler; answered as {"error": Code, "message": Message}.
    /// </summary>
    public class ApiError : Exception
    {
        public ApiError(string code, string message) : base(message)
        {
            Code = code;
        }

        public string Code { get; }

        public int Status
        {
            get
            {
                switch (Code)
                {
                    case "authentication_error": return 401;
                    case "resource_error": return 404;
                    case "validation_error": return 400;
                    case "key_error": return 403;
                    case "version_error": return 426;
                    default: return 500;
                }
            }
        }

        public JsonObject ToJson()
        {
            return new JsonObject { ["error"] = Code, ["message"] = Message };
        }
    }

    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 0;
            Version minAppVersion = null;

            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--port" && i + 1 < args.Length && int.TryParse(args[i + 1], out port))
                {
                    i++;
                }
                else if (args[i].StartsWith("--port=", StringComparison.Ordinal) && int.TryParse(args[i].Substring(7), out port))
                {
                }
                else if (args[i] == "--min-app-version" && i + 1 < args.Length && Version.TryParse(args[i + 1], out minAppVersion))
                {
                    i++;
                }
                else
                {
                    Console.Error.WriteLine("usage: Server [--port N] [--min-app-version V]   (port 0 or none picks a free port)");
                    return 2;
                }
            }

            using (var host = ServerHost.Start(port, log: Console.Out))
            {
                host.MinAppVersion = minAppVersion;
                Console.WriteLine($"Listening on {host.BaseUrl}");

                var done = new ManualResetEventSlim();
                Console.CancelKeyPress += (sender, e) => { e.Cancel = true; done.Set(); };
                AppDomain.CurrentDomain.ProcessExit += (sender, e) => done.Set();
                done.Wait();
            }

            return 0;
        }
    }
}
