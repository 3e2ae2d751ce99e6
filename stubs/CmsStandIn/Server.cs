// Stand-in for the CMS's web server: xsp4 from Debian's mono-xsp4 does not start on Debian's Mono 6.8
// (its TLS types are missing from Mono.Security), so this serves the site over HttpListener on localhost.
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Web;
using System.Web.Hosting;

namespace CmsStandIn
{
    public class Server : MarshalByRefObject
    {
        public static void Main(string[] args)
        {
            var server = (Server)ApplicationHost.CreateApplicationHost(typeof(Server), "/", Path.GetFullPath(args[0]));
            server.Serve("http://127.0.0.1:" + args[1] + "/");
        }

        public void Serve(string prefix)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine("Serving " + prefix);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                ThreadPool.QueueUserWorkItem(state => HttpRuntime.ProcessRequest(new WorkerRequest(context)));
            }
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }

        private class WorkerRequest : SimpleWorkerRequest
        {
            private readonly HttpListenerContext context;

            public WorkerRequest(HttpListenerContext context)
                : base(context.Request.Url.AbsolutePath.TrimStart('/'), context.Request.Url.Query.TrimStart('?'), TextWriter.Null)
            {
                this.context = context;
            }

            public override string GetHttpVerbName() { return context.Request.HttpMethod; }
            public override string GetRemoteAddress() { return context.Request.RemoteEndPoint.Address.ToString(); }
            public override int GetLocalPort() { return context.Request.LocalEndPoint.Port; }
            public override string GetKnownRequestHeader(int index) { return context.Request.Headers[GetKnownRequestHeaderName(index)]; }
            public override string GetUnknownRequestHeader(string name) { return context.Request.Headers[name]; }
            public override int ReadEntityBody(byte[] buffer, int size) { return context.Request.InputStream.Read(buffer, 0, size); }
            /// <summary>
            /// The description is ignored, so HttpListener sends its default reason phrase, where a
            /// real ASP.NET host sends the one given.
            /// </summary>
            public override void SendStatus(int statusCode, string statusDescription) { context.Response.StatusCode = statusCode; }
            public override void SendKnownResponseHeader(int index, string value) { SendUnknownResponseHeader(GetKnownResponseHeaderName(index), value); }

            public override void SendUnknownResponseHeader(string name, string value)
            {
                // Unlike a real ASP.NET host, this drops Content-Length and Transfer-Encoding:
                // HttpListenerResponse sets them itself and refuses them through Headers.
                if (name != "Content-Length" && name != "Transfer-Encoding")
                    context.Response.Headers[name] = value;
            }

            public override void SendResponseFromMemory(byte[] data, int length) { context.Response.OutputStream.Write(data, 0, length); }
            public override void FlushResponse(bool finalFlush) { }
            public override void EndOfRequest() { context.Response.Close(); }
        }
    }
}
