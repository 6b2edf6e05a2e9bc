// Stand-in for the maker's update service, which can't be had: a small HTTP server that serves
// one folder as the latest version of a product. The updater reaches it through the standard
// proxy setting (http_proxy under Mono), so it answers absolute-URI request lines for any host.
//   GET .../update/GetLastestVersionFiles/{id}/{alias}  -> the UpdateInformation JSON of the folder
//   GET .../files/{path}                                -> the bytes of that file
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;

namespace UpdateServer
{
    public class UpdateServer : IDisposable
    {
        private const string FilesPath = "/files";
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _folder;
        private readonly string _startupFile;

        public UpdateServer(int port, string folder, string startupFile)
        {
            _folder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar);
            _startupFile = startupFile;
            _listener.Prefixes.Add("http://*:" + port + "/");
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public static void Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("UpdateServer <port> <folder> [startupFile]");
                return;
            }
            using (new UpdateServer(int.Parse(args[0]), args[1], args.Length > 2 ? args[2] : string.Empty))
            {
                Console.WriteLine("Serving {0} on port {1}; Ctrl+C stops.", args[1], args[0]);
                Thread.Sleep(Timeout.Infinite);
            }
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    var body = Answer(context.Request);
                    context.Response.StatusCode = body == null ? 404 : 200;
                    if (body != null) context.Response.OutputStream.Write(body, 0, body.Length);
                }
                catch (Exception)
                {
                    context.Response.StatusCode = 500;
                }
                context.Response.Close();
            }
        }

        private byte[] Answer(HttpListenerRequest request)
        {
            var path = Uri.UnescapeDataString(request.Url.AbsolutePath);
            if (path.Contains("/update/GetLastestVersionFiles/"))
            {
                var information = new Dictionary<string, object>
                {
                    { "DownloadUrl", "http://" + request.UserHostName },
                    { "BaseDirectory", FilesPath },
                    { "StartupFile", _startupFile },
                    { "Items", Directory.GetFiles(_folder, "*", SearchOption.AllDirectories).Select(Describe).ToList() },
                };
                return Encoding.UTF8.GetBytes(new JavaScriptSerializer().Serialize(information));
            }
            if (path.StartsWith(FilesPath + "/"))
            {
                var file = Path.GetFullPath(_folder + path.Substring(FilesPath.Length).Replace('/', Path.DirectorySeparatorChar));
                if (file.StartsWith(_folder + Path.DirectorySeparatorChar) && File.Exists(file)) return File.ReadAllBytes(file);
            }
            return null;
        }

        private Dictionary<string, object> Describe(string file)
        {
            using (var md5 = MD5.Create())
            {
                return new Dictionary<string, object>
                {
                    { "FileName", file.Substring(_folder.Length).Replace(Path.DirectorySeparatorChar, '/') },
                    { "MD5", Convert.ToBase64String(md5.ComputeHash(File.ReadAllBytes(file))) },
                    { "Length", new FileInfo(file).Length },
                };
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
