using System;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Client.Services;
using Common.Enum;
using Common.Model.Filter;
using Common.Model.Imports;
using Common.Service.ServiceModel.ImportBuffer;
using CR_ClientManagerService;
using ServiceStack.Text;
using Xunit;

namespace SolteRel.Tests
{
    /// <summary>
    /// A response whose rows are declared as a base type carries each row as the type the server
    /// made it, the way ServiceStack.Text writes it; the pages take the rows as that type.
    /// </summary>
    public class TypedRowsTests
    {
        [Fact]
        public void ImportedBuffers_AreReadAsTheirDerivedRows()
        {
            string answer = JsonSerializer.SerializeToString(new GetImportedBuffersResponse
            {
                Result = true,
                ImportModels = new ImportModel[]
                {
                    new ImportDocumentModel { ID = 1, DocumentNumber = "D-7" },
                    new ImportItemModel { ID = 2 },
                }
            });
            int port = ClientManagerServiceTests.freePort();
            using HttpListener listener = answerWith(port, answer);
            var client = new ClientManagerService("user", "secret", $"127.0.0.1:{port}", 45);
            Assert.True(client.Connect().GetAwaiter().GetResult());

            ImportModel[] rows = new Service(client).GetImportedBuffers(new ImportModelFilter(ImportType.Documents, false, false));
            client.Disconnect();

            Assert.Equal("D-7", Assert.IsType<ImportDocumentModel>(rows[0]).DocumentNumber);
            Assert.IsType<ImportItemModel>(rows[1]);
        }

        /// <summary>
        /// A local answer: the event stream's "connect", an empty authentication, and json for
        /// any other request.
        /// </summary>
        private static HttpListener answerWith(int port, string json)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context = await listener.GetContextAsync();
                    string path = context.Request.Url.AbsolutePath;
                    bool stream = path == "/event-stream";
                    byte[] body = Encoding.UTF8.GetBytes(stream ? "event: connect\ndata: {}\n\n" : path.EndsWith("/Authenticate") ? "{}" : json);
                    await context.Response.OutputStream.WriteAsync(body);
                    if (stream)
                        await context.Response.OutputStream.FlushAsync();
                    else
                        context.Response.Close();
                }
            });
            return listener;
        }
    }
}
