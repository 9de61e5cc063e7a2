// Stand-in for the PBX's web service (what the real server offers over HTTP, such as sign-up
// provisioning): a tiny HttpListener on 127.0.0.1:<port+1>. Areas add handlers by path prefix;
// a handler gets the path and the request body and returns the response, or null for 404.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace Pbx
{
    public partial class PbxServer
    {
        private readonly Dictionary<string, Func<string, string, string>> httpHandlers = new Dictionary<string, Func<string, string, string>>();
        private HttpListener httpListener;

        public void OnHttp(string pathPrefix, Func<string, string, string> handler)
        {
            httpHandlers[pathPrefix] = handler;
            if (httpListener != null)
                return;
            httpListener = new HttpListener();
            httpListener.Prefixes.Add("http://127.0.0.1:" + (port + 1) + "/");
            httpListener.Start();
            new Thread(serveHttp) { IsBackground = true }.Start();
        }

        private void serveHttp()
        {
            while (true)
            {
                HttpListenerContext context = httpListener.GetContext();
                string path = context.Request.Url.AbsolutePath, response = null;
                string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                lock (gate)
                    foreach (var handler in httpHandlers)
                        if (path.StartsWith(handler.Key))
                            try { response = handler.Value(path, body); }
                            catch (Exception e) { Log("FAULT http " + path + ": " + e.Message); }
                Log("http " + path + (response == null ? " 404" : " 200"));
                byte[] bytes = Encoding.UTF8.GetBytes(response ?? "");
                context.Response.StatusCode = response == null ? 404 : 200;
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }
    }
}
