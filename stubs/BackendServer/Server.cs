// Stand-in for the app's backend server: a small HTTP server on this machine answering the calls of the client
// (005_Backend), with its own state in memory. This file: listening, routing, JSON bodies, errors and sessions.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace BackendServer
{
    /// <summary>An error answered as {"error": code, "errorValue": value} with an HTTP status.</summary>
    public sealed class ApiError : Exception
    {
        public ApiError(int status, string code, long? value = null) : base(code)
        {
            Status = status;
            Value = value;
        }

        public int Status { get; }
        public long? Value { get; }
    }

    /// <summary>Who may call a function: anyone, any session (API key or account), or an account session.</summary>
    enum Access { Anyone, Session, Account }

    /// <summary>One call: its query, its JSON body and the session of its bearer token.</summary>
    sealed class Call
    {
        public HttpListenerRequest Request;
        public Dictionary<string, string> Query = new Dictionary<string, string>();
        public JsonObject Body = new JsonObject();
        public AccessToken Token;
        public Account Account;

        public string Text(string name)
        {
            string value;
            if (Query.TryGetValue(name, out value)) return value;
            JsonNode node = Body[name];
            if (node == null) throw new ApiError(400, "SYS_PARAMS_NOT_ENOUGH");
            return node.GetValueKind() == JsonValueKind.String ? node.GetValue<string>() : node.ToJsonString();
        }

        public long Number(string name)
        {
            long value;
            if (!long.TryParse(Text(name), out value)) throw new ApiError(400, "SYS_PARAMS_NOT_ENOUGH");
            return value;
        }

        public int Int(string name)
        {
            return (int)Number(name);
        }
    }

    public sealed partial class Server : IDisposable
    {
        const string DateFormat = "yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fff'Z'";

        readonly Dictionary<string, Dictionary<string, (Access, Func<Call, JsonNode>)>> routes = new Dictionary<string, Dictionary<string, (Access, Func<Call, JsonNode>)>>();
        HttpListener listener;

        /// <summary>Creates the server with the data of a folder (default: the data folder beside the program).</summary>
        public Server(string dataFolder = null)
        {
            string baseFolder = AppContext.BaseDirectory;
            State = new ServerState(dataFolder ?? Path.Combine(baseFolder, "data"), Path.Combine(baseFolder, "assets"));
            AddAuthRoutes();
            AddAccountRoutes();
            AddRegionalRoutes();
            AddContentRoutes();
        }

        /// <summary>The server's state: accounts, devices, tokens, profiles, progress, exams, payments, mails sent.</summary>
        public ServerState State { get; }

        public int Port { get; private set; }

        /// <summary>The server's address, for the client's endpoints: http://localhost:N/.</summary>
        public string BaseUrl { get { return "http://localhost:" + Port + "/"; } }

        /// <summary>Starts listening on the port, or on a free port when it is 0.</summary>
        public void Start(int port = 0)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }

            Port = port;
            listener = new HttpListener();
            listener.Prefixes.Add(BaseUrl);
            listener.Start();
            Task.Run(Listen);
        }

        public void Dispose()
        {
            if (listener != null)
            {
                listener.Close();
                listener = null;
            }
        }

        void Route(string method, string function, Access access, Func<Call, JsonNode> handler)
        {
            if (!routes.ContainsKey(function)) routes[function] = new Dictionary<string, (Access, Func<Call, JsonNode>)>();
            routes[function][method] = (access, handler);
        }

        async Task Listen()
        {
            HttpListener current = listener;
            while (current != null && current.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await current.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Handle(context));
            }
        }

        void Handle(HttpListenerContext context)
        {
            HttpListenerResponse response = context.Response;
            try
            {
                string function = context.Request.Url.AbsolutePath.TrimStart('/');
                if (function.StartsWith("files/"))
                {
                    ServeFile(context, function.Substring("files/".Length));
                    return;
                }

                Dictionary<string, (Access, Func<Call, JsonNode>)> methods;
                if (!routes.TryGetValue(function, out methods))
                {
                    WriteText(response, 404, "Not found: " + function);
                    return;
                }

                (Access, Func<Call, JsonNode>) route;
                if (!methods.TryGetValue(context.Request.HttpMethod, out route))
                {
                    WriteText(response, 405, "Method not allowed: " + context.Request.HttpMethod);
                    return;
                }

                Call call = Read(context.Request);
                JsonNode result;
                lock (State)
                {
                    Authorize(call, route.Item1);
                    result = route.Item2(call);
                }
                WriteJson(response, 200, result ?? new JsonObject());
            }
            catch (ApiError e)
            {
                var error = new JsonObject { ["error"] = e.Message };
                if (e.Value != null) error["errorValue"] = e.Value.Value;
                WriteJson(response, e.Status, error);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                WriteJson(response, 500, new JsonObject { ["error"] = "INTERNAL_SERVER_ERROR" });
            }
        }

        static Call Read(HttpListenerRequest request)
        {
            var call = new Call { Request = request };
            foreach (string key in request.QueryString.AllKeys)
            {
                if (key != null) call.Query[key] = request.QueryString[key];
            }

            string text;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                text = reader.ReadToEnd();
            }

            if (!string.IsNullOrWhiteSpace(text))
            {
                JsonNode body;
                try
                {
                    body = JsonNode.Parse(text);
                }
                catch (JsonException)
                {
                    throw new ApiError(400, "SYS_PARAMS_NOT_ENOUGH");
                }
                if (body is JsonObject) call.Body = (JsonObject)body;
            }
            return call;
        }

        /// <summary>Finds the session of the bearer token, and refuses the call when it needs one it lacks.</summary>
        void Authorize(Call call, Access access)
        {
            string header = call.Request.Headers["Authorization"];
            if (header != null && header.StartsWith("Bearer "))
            {
                call.Token = State.FindAccessToken(header.Substring("Bearer ".Length));
                if (call.Token != null && call.Token.AccountId != 0) call.Account = State.Accounts[call.Token.AccountId];
            }

            if (access != Access.Anyone && call.Token == null) throw new ApiError(401, "UNAUTHORIZED_ACCESS");
            if (access == Access.Account && call.Account == null) throw new ApiError(403, "ACCOUNT_AUTH_REQUIRED");
        }

        static void WriteJson(HttpListenerResponse response, int status, JsonNode body)
        {
            Write(response, status, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(body.ToJsonString()));
        }

        static void WriteText(HttpListenerResponse response, int status, string text)
        {
            Write(response, status, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes(text));
        }

        static void Write(HttpListenerResponse response, int status, string contentType, byte[] data)
        {
            try
            {
                response.StatusCode = status;
                response.ContentType = contentType;
                response.ContentLength64 = data.Length;
                response.OutputStream.Write(data, 0, data.Length);
                response.Close();
            }
            catch (Exception)
            {
                // The client went away.
            }
        }

        internal static string Date(DateTime date)
        {
            return date.ToUniversalTime().ToString(DateFormat, System.Globalization.CultureInfo.InvariantCulture);
        }

        internal static DateTime FromUnix(long seconds)
        {
            return DateTimeOffset.FromUnixTimeSeconds(seconds).UtcDateTime;
        }
    }
}
