// Stand-in for the enterprise management server the client talks to. The real server is not part of
// this project and is not rebuilt here. This plain stand-in listens on 127.0.0.1 only, accepts any
// user, keeps an event stream open, and answers every login WITHOUT a licence, so the client's
// licence check refuses it. It answers nothing else.
//
// URLs (the client's convention):
//   POST /json/reply/Authenticate   any user name and password -> 200 {"UserName": ...}
//   POST /json/reply/LoginRequest   -> 200 {"Result": true, "Token": {"ClientVersion": n}}, no licence
//   GET  /event-stream              server-sent events: "connect" first, then a ':' heartbeat
//   anything else                   -> 501 {"ResponseStatus": {"ErrorCode": "NotImplemented", ...}}
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ServiceStack.Text;

namespace NerpServer
{
    public sealed class StandInServer : IDisposable
    {
        private static readonly TimeSpan HeartbeatInterval = TimeSpan.FromSeconds(10);

        private readonly HttpListener _listener = new HttpListener();
        private readonly CancellationTokenSource _stop = new CancellationTokenSource();

        private StandInServer(int port)
        {
            Port = port;
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        }

        public int Port { get; }

        /// <summary>
        /// Starts listening on http://127.0.0.1:port/ and serves requests in the background until
        /// Stop.
        /// </summary>
        public static StandInServer Start(int port)
        {
            StandInServer server = new StandInServer(port);
            server._listener.Start();
            Task.Run(server.acceptLoop);
            return server;
        }

        /// <summary>
        /// Stops listening and closes every open event stream.
        /// </summary>
        public void Stop()
        {
            if (_stop.IsCancellationRequested)
            {
                return;
            }
            _stop.Cancel();
            _listener.Close();
        }

        public void Dispose()
        {
            Stop();
        }

        private async Task acceptLoop()
        {
            while (!_stop.IsCancellationRequested)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception) when (_stop.IsCancellationRequested)
                {
                    return;
                }
                catch (HttpListenerException ex)
                {
                    Console.Error.WriteLine($"Accept failed: {ex.Message}");
                    continue;
                }
                _ = Task.Run(() => handle(context));
            }
        }

        private async Task handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            try
            {
                string path = request.Url.AbsolutePath;
                if (request.HttpMethod == "GET" && path == "/event-stream")
                {
                    await eventStream(context.Response).ConfigureAwait(false);
                }
                else if (request.HttpMethod == "POST" && path == "/json/reply/Authenticate")
                {
                    JsonObject body = JsonObject.Parse(readBody(request));
                    string user = body.Get("UserName");
                    Console.WriteLine($"Authenticated {user}.");
                    reply(context.Response, 200, new AuthenticateReply { UserName = user });
                }
                else if (request.HttpMethod == "POST" && path == "/json/reply/LoginRequest")
                {
                    JsonObject body = JsonObject.Parse(readBody(request));
                    int.TryParse(body.Get("ClientVersion"), out int clientVersion);
                    Console.WriteLine($"Login of {body.Get("User")} answered without a licence.");
                    reply(context.Response, 200, new LoginReply { Result = true, Token = new TokenReply { ClientVersion = clientVersion } });
                }
                else
                {
                    reply(context.Response, 501, new ErrorReply
                    {
                        ResponseStatus = new ResponseStatusReply
                        {
                            ErrorCode = "NotImplemented",
                            Message = $"The stand-in server does not answer {request.HttpMethod} {path}."
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                if (!_stop.IsCancellationRequested)
                {
                    Console.Error.WriteLine($"{request.HttpMethod} {request.Url?.AbsolutePath}: {ex.Message}");
                }
                try
                {
                    context.Response.Abort();
                }
                catch (Exception)
                {
                    // The connection is already gone.
                }
            }
        }

        /// <summary>
        /// Holds the stream open: "connect" first, then a heartbeat until the client goes or the
        /// server stops; a stop cuts the connection so the client notices at once.
        /// </summary>
        private async Task eventStream(HttpListenerResponse response)
        {
            response.StatusCode = 200;
            response.ContentType = "text/event-stream";
            response.SendChunked = true;
            Stream output = response.OutputStream;
            await write(output, "event: connect\ndata: {}\n\n").ConfigureAwait(false);
            try
            {
                while (true)
                {
                    await Task.Delay(HeartbeatInterval, _stop.Token).ConfigureAwait(false);
                    await write(output, ":heartbeat\n\n").ConfigureAwait(false);
                }
            }
            catch (OperationCanceledException)
            {
                response.Abort();
            }
        }

        private async Task write(Stream output, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            await output.WriteAsync(bytes, 0, bytes.Length, _stop.Token).ConfigureAwait(false);
            await output.FlushAsync(_stop.Token).ConfigureAwait(false);
        }

        private static string readBody(HttpListenerRequest request)
        {
            using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        private static void reply(HttpListenerResponse response, int statusCode, object body)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(JsonSerializer.SerializeToString(body, body.GetType()));
            response.StatusCode = statusCode;
            response.ContentType = "application/json";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }
    }
}
