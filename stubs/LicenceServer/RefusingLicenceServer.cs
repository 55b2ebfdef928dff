// Stand-in for the platform's licence (activation binding) server, written for this project.
// It answers every request with a refusal: IsValid false and an error message, never a licence.
using System;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace LicenceServer
{
    public class RefusingLicenceServer
    {
        public const string RefusalMessage = "激活码无效";

        private readonly HttpListener _listener = new HttpListener();

        /// <summary>
        /// Listens on http://127.0.0.1:port/ for any path.
        /// </summary>
        public RefusingLicenceServer(int port)
        {
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        }

        public int Requests { get; private set; }

        public void Start()
        {
            _listener.Start();
            Task.Run(async () =>
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = await _listener.GetContextAsync();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    Requests++;
                    var body = Encoding.UTF8.GetBytes("{\"IsValid\":false,\"ErrorMsg\":\"" + RefusalMessage + "\",\"Data\":null}");
                    context.Response.ContentType = "application/json; charset=utf-8";
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            });
        }

        public void Stop()
        {
            _listener.Close();
        }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8099;
            var server = new RefusingLicenceServer(port);
            server.Start();
            Console.WriteLine($"Refusing licence server on http://127.0.0.1:{port}/ (Enter to stop)");
            Console.ReadLine();
            server.Stop();
        }
    }
}
