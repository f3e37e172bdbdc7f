// Stands in for the game's time server: answers getNcdConf with the time now and the ad state.
using System;
using System.Net;
using System.Text;
using System.Threading;

namespace TimeServer
{
    public class Server
    {
        public const string c_confPath = "/index.php/app/user/getNcdConf";
        readonly HttpListener listener = new();

        // 1 switches the game's ads off.
        public int AdState { get; set; }
        public string Url { get; }

        public Server(int port, int adState)
        {
            Url = $"http://127.0.0.1:{port}/";
            AdState = adState;
            listener.Prefixes.Add(Url);
        }

        public void Start()
        {
            listener.Start();
            new Thread(Serve) { IsBackground = true, Name = "TimeServer" }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception) when (!listener.IsListening)
                {
                    return;
                }
                Answer(context);
            }
        }

        void Answer(HttpListenerContext context)
        {
            var response = context.Response;
            if (context.Request.HttpMethod == "GET" && context.Request.Url.AbsolutePath == c_confPath)
            {
                var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                var body = Encoding.UTF8.GetBytes($"{{\"data\":{{\"NCD_TIMESTAMP\":\"{now}\",\"NCD_ADV_STATE\":{AdState}}}}}");
                response.ContentType = "application/json";
                response.OutputStream.Write(body);
            }
            else
            {
                response.StatusCode = 404;
            }
            response.Close();
        }
    }
}
