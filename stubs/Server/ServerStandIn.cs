// Stand-in for every server the game talks to: one HttpListener on 127.0.0.1 that hands each
// request to the service named by the first part of its path (/app/, /uc/, /pay/, /game/).
// Requests are served one at a time, in order.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace Server
{
    public class ServerStandIn
    {
        readonly HttpListener m_listener = new HttpListener();
        readonly Dictionary<string, IServiceHandler> m_services = new Dictionary<string, IServiceHandler>();
        Thread m_thread;

        public int Port { get; private set; }

        /// <summary>http://127.0.0.1:PORT/</summary>
        public string BaseUrl { get { return "http://127.0.0.1:" + Port + "/"; } }

        /// <summary>The game's Resources folder; its data/ holds the tables.</summary>
        public string ResourcesFolder { get; private set; }

        public UserCenterService Users { get; private set; }

        ServerStandIn(int port, ServerOptions options)
        {
            Port = port;
            ResourcesFolder = options.ResourcesFolder ?? FindResourcesFolder();
            Users = new UserCenterService();
            ResourceUpdateSet update = null;
            if (options.UpdateFolder != null)
            {
                string folder = options.UpdateFolder == "" ? ResourcesFolder : options.UpdateFolder;
                update = new ResourceUpdateSet(folder, BaseUrl + "app/res/");
            }
            App = new AppCenterService(BaseUrl, options.UpdateState, update);
            Register("app", App);
            Register("uc", Users);
            Register("pay", new PayCenterService(ResourcesFolder));
            Game = new GameService(ResourcesFolder, Users);
            Register("game", Game);
        }

        public AppCenterService App { get; private set; }

        public GameService Game { get; private set; }

        public static ServerStandIn Start(int port, ServerOptions options = null)
        {
            var server = new ServerStandIn(port, options ?? new ServerOptions());
            server.m_listener.Prefixes.Add(server.BaseUrl);
            server.m_listener.Start();
            server.m_thread = new Thread(server.Loop) { IsBackground = true, Name = "server stand-in" };
            server.m_thread.Start();
            return server;
        }

        /// <summary>Sets the handler of /service/... (the game server registers "game").</summary>
        public void Register(string service, IServiceHandler handler)
        {
            lock (m_services) m_services[service] = handler;
        }

        public void Stop()
        {
            m_listener.Close();
            m_thread.Join();
        }

        void Loop()
        {
            while (true)
            {
                HttpListenerContext context;
                try { context = m_listener.GetContext(); }
                catch (HttpListenerException) { return; }
                catch (ObjectDisposedException) { return; }
                Serve(context);
            }
        }

        void Serve(HttpListenerContext context)
        {
            Reply reply;
            try
            {
                string body;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
                string path = context.Request.Url.AbsolutePath.TrimStart('/');
                int slash = path.IndexOf('/');
                string service = slash < 0 ? path : path.Substring(0, slash);
                string action = slash < 0 ? "" : path.Substring(slash + 1);
                IServiceHandler handler;
                lock (m_services) m_services.TryGetValue(service, out handler);
                reply = (handler == null ? null : handler.Handle(action, body)) ?? Reply.Status404();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("server stand-in: " + e);
                reply = Reply.Text(e.Message);
                context.Response.StatusCode = 500;
            }
            try
            {
                if (reply.Status != 200) context.Response.StatusCode = reply.Status;
                context.Response.ContentType = reply.ContentType;
                context.Response.ContentLength64 = reply.Body.Length;
                context.Response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
                context.Response.Close();
            }
            catch (HttpListenerException) { }
        }

        /// <summary>002_Britero/Resources, looked for upward from the program and the working folder.</summary>
        static string FindResourcesFolder()
        {
            foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
            {
                for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                {
                    string candidate = Path.Combine(dir.FullName, "002_Britero", "Resources");
                    if (Directory.Exists(candidate)) return candidate;
                }
            }
            throw new DirectoryNotFoundException("002_Britero/Resources not found; give --data FOLDER");
        }
    }
}
