// Stands in for the web server: Debian's xsp4 crashes at start on its own Mono, so this program
// serves the example app on 127.0.0.1 with HttpListener and hands each request to Mono's real
// ASP.NET (System.Web.Hosting) in-process.
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Web;
using System.Web.Hosting;

namespace LeftImage.Example
{
    /// <summary>
    /// Lives in the ASP.NET app's own domain and runs one request at a time through HttpRuntime.
    /// </summary>
    public class Host : MarshalByRefObject
    {
        /// <summary>
        /// Makes the ASP.NET app on a folder; this assembly must sit in the folder's bin/.
        /// </summary>
        public static Host Create(string physicalDir)
        {
            return (Host)ApplicationHost.CreateApplicationHost(typeof(Host), "/", physicalDir);
        }

        /// <summary>
        /// Runs a request and returns the response body, with its status and content type.
        /// </summary>
        public byte[] Process(string verb, string path, string query, string contentType, string userAgent, byte[] body,
            out int status, out string responseType)
        {
            var request = new Request(path.TrimStart('/'), query, verb, contentType, userAgent, body);
            HttpRuntime.ProcessRequest(request);
            request.Done.WaitOne();

            status = request.Status;
            responseType = request.ResponseType;
            return request.Output.ToArray();
        }

        /// <summary>
        /// Keeps the host alive however long the server waits between requests.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
            // This program is built into the app's bin/, so the app is the folder above.
            string root = Path.GetDirectoryName(Path.GetDirectoryName(typeof(Host).Assembly.Location));
            var host = Create(root);

            var listener = new HttpListener();
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
            listener.Start();
            Console.WriteLine("Serving {0} on http://127.0.0.1:{1}/", root, port);

            while (true)
            {
                var context = listener.GetContext();
                var body = new MemoryStream();
                context.Request.InputStream.CopyTo(body);

                // The web server's default document.
                string path = context.Request.Url.AbsolutePath == "/" ? "/Default.aspx" : context.Request.Url.AbsolutePath;
                int status;
                string responseType;
                byte[] output = host.Process(context.Request.HttpMethod, path, context.Request.Url.Query.TrimStart('?'),
                    context.Request.ContentType, context.Request.UserAgent, body.ToArray(), out status, out responseType);

                context.Response.StatusCode = status;
                if (responseType != null) { context.Response.ContentType = responseType; }
                context.Response.OutputStream.Write(output, 0, output.Length);
                context.Response.Close();
            }
        }
    }

    /// <summary>
    /// One request, its body read whole beforehand, and the response gathered in memory.
    /// </summary>
    class Request : SimpleWorkerRequest
    {
        readonly string verb;
        readonly string contentType;
        readonly string userAgent;
        readonly byte[] body;

        public readonly MemoryStream Output = new MemoryStream();
        public readonly ManualResetEvent Done = new ManualResetEvent(false);
        public int Status = 200;
        public string ResponseType;

        public Request(string page, string query, string verb, string contentType, string userAgent, byte[] body)
            : base(page, query, TextWriter.Null)
        {
            this.verb = verb;
            this.contentType = contentType;
            this.userAgent = userAgent;
            this.body = body ?? new byte[0];
        }

        public override string GetHttpVerbName()
        {
            return verb;
        }

        public override string GetKnownRequestHeader(int index)
        {
            switch (index)
            {
                case HeaderContentType:
                    return contentType;
                case HeaderContentLength:
                    return body.Length.ToString();
                case HeaderUserAgent:
                    return userAgent;
                default:
                    return base.GetKnownRequestHeader(index);
            }
        }

        public override byte[] GetPreloadedEntityBody()
        {
            return body;
        }

        public override bool IsEntireEntityBodyIsPreloaded()
        {
            return true;
        }

        public override void SendStatus(int statusCode, string statusDescription)
        {
            Status = statusCode;
        }

        public override void SendKnownResponseHeader(int index, string value)
        {
            if (index == HeaderContentType) { ResponseType = value; }
        }

        public override void SendUnknownResponseHeader(string name, string value)
        {
            if (name.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) { ResponseType = value; }
        }

        public override void SendResponseFromMemory(byte[] data, int length)
        {
            Output.Write(data, 0, length);
        }

        public override void EndOfRequest()
        {
            Done.Set();
        }
    }
}
