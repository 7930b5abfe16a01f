// Stand-in for the game's server (not rebuilt): listens on 127.0.0.1 and answers each command the
// client sends with the fields the client reads, keeping the players' state in memory.
// Frames as the client's NetCallable writes them: code (2 bytes), flags (1 = body zipped,
// 2 = reply zipped), body length (4 bytes), body; reply: length (4 bytes), body. Big-endian.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public delegate JObject CommandHandler(Player player, JObject request);

    public class Server
    {
        public readonly Dictionary<int, CommandHandler> handlers = new Dictionary<int, CommandHandler>();
        public readonly Dictionary<string, Player> players = new Dictionary<string, Player>();
        /// <summary>Third-party account ("type/account") -> the uid the account logs in with.</summary>
        public readonly Dictionary<string, string> accounts = new Dictionary<string, string>();
        /// <summary>The folder of config tables the config sync offers and serves over HTTP GET (none by default).</summary>
        public string configFolder;
        private readonly TcpListener listener_;
        private readonly object lock_ = new object();

        public int Port { get { return ((IPEndPoint)listener_.LocalEndpoint).Port; } }

        /// <summary>
        /// The server's clock in seconds: real time, unless a host that runs the game's time
        /// faster shares its clock with the server.
        /// </summary>
        public static Func<long> Clock;

        public static long Now()
        {
            return Clock != null ? Clock() : DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        public Server(int port)
        {
            listener_ = new TcpListener(IPAddress.Loopback, port);
            Handlers.Register(this);
        }

        public void Start()
        {
            listener_.Start();
            new Thread(AcceptLoop) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener_.Stop();
        }

        private void AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try { client = listener_.AcceptTcpClient(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Serve(client));
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    NetworkStream stream = client.GetStream();
                    byte[] head = ReadExactly(stream, 7);
                    if (Encoding.ASCII.GetString(head, 0, 4) == "GET ")
                    {
                        ServeFile(stream, head);
                        return;
                    }
                    short code = (short)((head[0] << 8) | head[1]);
                    byte flags = head[2];
                    int length = (head[3] << 24) | (head[4] << 16) | (head[5] << 8) | head[6];
                    byte[] body = ReadExactly(stream, length);
                    if ((flags & 1) != 0) body = Unzip(body);
                    string reply;
                    lock (lock_)
                    {
                        reply = Handle(code, Encoding.UTF8.GetString(body)).ToString(Newtonsoft.Json.Formatting.None);
                    }
                    byte[] bytes = Encoding.UTF8.GetBytes(reply);
                    if ((flags & 2) != 0) bytes = Zip(bytes);
                    byte[] len = { (byte)(bytes.Length >> 24), (byte)(bytes.Length >> 16), (byte)(bytes.Length >> 8), (byte)bytes.Length };
                    stream.Write(len, 0, 4);
                    stream.Write(bytes, 0, bytes.Length);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("[GameServer] " + e.Message);
                }
            }
        }

        /// <summary>
        /// An HTTP GET, as the config sync downloads a table: the named file of the config folder, or 404.
        /// </summary>
        private void ServeFile(NetworkStream stream, byte[] head)
        {
            StringBuilder text = new StringBuilder(Encoding.ASCII.GetString(head));
            while (!text.ToString().EndsWith("\r\n\r\n"))
            {
                int b = stream.ReadByte();
                if (b < 0) throw new EndOfStreamException();
                text.Append((char)b);
            }
            string file = configFolder == null ? null : Path.Combine(configFolder, Path.GetFileName(Uri.UnescapeDataString(text.ToString().Split(' ')[1])));
            bool found = file != null && File.Exists(file);
            byte[] body = found ? File.ReadAllBytes(file) : new byte[0];
            byte[] header = Encoding.ASCII.GetBytes("HTTP/1.1 " + (found ? "200 OK" : "404 Not Found") + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
            stream.Write(header, 0, header.Length);
            stream.Write(body, 0, body.Length);
        }

        /// <summary>
        /// A signed request carries its commands under "root": one object, or an array (a batch);
        /// a batch is answered with one "rsp" entry a command. A raw request is the fields alone.
        /// </summary>
        public JObject Handle(short code, string text)
        {
            JObject envelope = JObject.Parse(string.IsNullOrEmpty(text) ? "{}" : text);
            JToken root = envelope["root"];
            JObject reply;
            if (root is JArray)
            {
                JArray rsp = new JArray();
                foreach (JToken item in (JArray)root)
                {
                    JObject request = (JObject)item;
                    int command = request.Value<int?>("command") ?? code;
                    rsp.Add(Dispatch(command, Merge(envelope, request)));
                }
                reply = new JObject { ["sc"] = 0, ["rsp"] = rsp };
            }
            else
            {
                JObject request = root as JObject ?? envelope;
                reply = Dispatch(code, Merge(envelope, request));
            }
            reply["tc"] = Now();
            return reply;
        }

        private static JObject Merge(JObject envelope, JObject request)
        {
            JObject merged = (JObject)request.DeepClone();
            foreach (string key in new[] { "gpId", "mac", "p", "lang", "versionCode" })
            {
                if (merged[key] == null && envelope[key] != null) merged[key] = envelope[key];
            }
            return merged;
        }

        private JObject Dispatch(int command, JObject request)
        {
            CommandHandler handler;
            JObject reply;
            if (handlers.TryGetValue(command, out handler))
            {
                try
                {
                    reply = handler(FindPlayer(request), request) ?? new JObject();
                }
                catch (Exception e)
                {
                    // A fault in a handler is the server's unknown error (-1), with its message in "er".
                    Console.Error.WriteLine("[GameServer] " + command + ": " + e);
                    reply = new JObject { ["sc"] = -1, ["er"] = e.Message };
                }
            }
            else
            {
                reply = new JObject();
            }
            if (reply["sc"] == null) reply["sc"] = 0;
            reply["command"] = command;
            return reply;
        }

        public Player FindPlayer(JObject request)
        {
            string gpId = (string)request["gpId"];
            Player player;
            if (gpId != null && players.TryGetValue(gpId, out player)) return player;
            return null;
        }

        public Player FindByLogin(string loginId, int areaId)
        {
            foreach (Player player in players.Values)
            {
                if (player.loginId == loginId && player.areaId == areaId) return player;
            }
            return null;
        }

        private static byte[] ReadExactly(Stream stream, int count)
        {
            byte[] buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n <= 0) throw new EndOfStreamException();
                read += n;
            }
            return buffer;
        }

        private static byte[] Zip(byte[] data)
        {
            MemoryStream output = new MemoryStream();
            using (GZipStream zip = new GZipStream(output, CompressionMode.Compress)) zip.Write(data, 0, data.Length);
            return output.ToArray();
        }

        private static byte[] Unzip(byte[] data)
        {
            MemoryStream output = new MemoryStream();
            using (GZipStream zip = new GZipStream(new MemoryStream(data), CompressionMode.Decompress)) zip.CopyTo(output);
            return output.ToArray();
        }
    }
}
