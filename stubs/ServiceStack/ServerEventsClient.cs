// Stands in for ServiceStack's ServerEventsClient (ServiceStack.Client), which NuGet does not serve
// in a form usable here. It holds a long-lived GET of {BaseUri}event-stream open and reads it as
// server-sent events: "event: NAME" and "data: JSON" lines, a blank line ending each message, lines
// starting with ':' being heartbeats. The server opens every stream with a "connect" message. A
// stream that ends, fails or stays silent longer than the idle timeout counts as lost; the client
// then retries until it is stopped.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace ServiceStack
{
    public class ServerEventsClient : IDisposable
    {
        private const string ConnectSelector = "connect";
        private static readonly TimeSpan IdleTimeout = TimeSpan.FromSeconds(30);
        private static readonly TimeSpan RetryDelay = TimeSpan.FromSeconds(2);

        private readonly System.Net.Http.HttpClient _http;
        private readonly CancellationTokenSource _stop = new CancellationTokenSource();
        private readonly TaskCompletionSource<bool> _firstConnect = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        private bool _hasConnected;
        private bool _isConnected;
        private bool _started;

        public ServerEventsClient(string baseUri)
        {
            EventStreamUri = (baseUri.EndsWith("/") ? baseUri : baseUri + "/") + "event-stream";
            _http = new System.Net.Http.HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        }

        public string EventStreamUri { get; }

        /// <summary>
        /// Every message other than the stream's own "connect", in the order the server sent them.
        /// Raised on a background thread.
        /// </summary>
        public event EventHandler<ServerEventMessage> OnMessage;

        /// <summary>
        /// Raised once when an open stream is lost.
        /// </summary>
        public event EventHandler OnDisconnect;

        /// <summary>
        /// Raised when a lost stream is open again.
        /// </summary>
        public event EventHandler OnReconnect;

        /// <summary>
        /// Opens the stream. The task ends when the server's "connect" message arrives, and fails
        /// with the reason when the first attempt does not get that far; after that the client
        /// keeps the stream open on its own.
        /// </summary>
        public Task Connect()
        {
            if (!_started)
            {
                _started = true;
                Task.Run(() => run(_stop.Token));
            }
            return _firstConnect.Task;
        }

        public void Stop()
        {
            if (!_stop.IsCancellationRequested)
            {
                _stop.Cancel();
            }
            _firstConnect.TrySetCanceled();
        }

        public void Dispose()
        {
            Stop();
            _http.Dispose();
        }

        private async Task run(CancellationToken stop)
        {
            while (!stop.IsCancellationRequested)
            {
                Exception failure = null;
                try
                {
                    await readStream(stop).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    failure = ex;
                }

                if (stop.IsCancellationRequested)
                {
                    return;
                }

                if (!_hasConnected)
                {
                    _firstConnect.TrySetException(failure ?? new IOException("The event stream closed before the server's connect message."));
                    return;
                }

                if (_isConnected)
                {
                    _isConnected = false;
                    OnDisconnect?.Invoke(this, EventArgs.Empty);
                }

                try
                {
                    await Task.Delay(RetryDelay, stop).ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Reads one stream until it ends. The idle timer restarts with every line received.
        /// </summary>
        private async Task readStream(CancellationToken stop)
        {
            using (CancellationTokenSource idle = CancellationTokenSource.CreateLinkedTokenSource(stop))
            {
                idle.CancelAfter(IdleTimeout);
                using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, EventStreamUri))
                using (HttpResponseMessage response = await _http.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, idle.Token).ConfigureAwait(false))
                {
                    response.EnsureSuccessStatusCode();
                    using (Stream body = await response.Content.ReadAsStreamAsync(idle.Token).ConfigureAwait(false))
                    using (StreamReader reader = new StreamReader(body, Encoding.UTF8))
                    {
                        string selector = null;
                        StringBuilder data = new StringBuilder();
                        while (true)
                        {
                            idle.CancelAfter(IdleTimeout);
                            string line = await reader.ReadLineAsync(idle.Token).ConfigureAwait(false);
                            if (line == null)
                            {
                                return;
                            }

                            if (line.Length == 0)
                            {
                                if (selector != null || data.Length > 0)
                                {
                                    dispatch(selector, data.ToString());
                                }
                                selector = null;
                                data.Clear();
                            }
                            else if (line.StartsWith("event:"))
                            {
                                selector = line.Substring("event:".Length).Trim();
                            }
                            else if (line.StartsWith("data:"))
                            {
                                if (data.Length > 0)
                                {
                                    data.Append('\n');
                                }
                                data.Append(line.Substring("data:".Length).TrimStart());
                            }
                            // Any other line (a ':' heartbeat) only keeps the stream alive.
                        }
                    }
                }
            }
        }

        private void dispatch(string selector, string json)
        {
            if (selector == ConnectSelector)
            {
                if (!_hasConnected)
                {
                    _hasConnected = true;
                    _isConnected = true;
                    _firstConnect.TrySetResult(true);
                }
                else if (!_isConnected)
                {
                    _isConnected = true;
                    OnReconnect?.Invoke(this, EventArgs.Empty);
                }
                return;
            }

            OnMessage?.Invoke(this, new ServerEventMessage(selector, json));
        }
    }
}
