// Stand-in for the PLC (outside hardware that cannot be had here). On one loopback address it
// answers the network scan (UDP 4445), the telnet login with `startftp` (TCP 23), FTP with passive
// mode (TCP 21, logins refused until `startftp`) on a folder of the PLC's files, and the cyclic
// protocol (TCP 4444, CyclicPlc.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Zallevia.Stubs
{
    /// <summary>
    /// The PLC on a loopback address, for the program's tests and for trying the program.
    /// </summary>
    public sealed class PlcStandIn : IDisposable
    {
        /// <summary>
        /// The password literals as they stand in the program's FTP and telnet code.
        /// </summary>
        private static readonly string[] Passwords = { "PASSWORD_PLACEHOLDER", "<ftp-password>" };

        private const string AppFolder = "ffx/codesys/prj/sequencer/app";
        private const string ResFolder = "ffx/codesys/prj/sequencer/res";

        private readonly HashSet<IDisposable> _open = new HashSet<IDisposable>();
        private IPAddress _address;
        private string _root;
        private volatile bool _ftpStarted;

        /// <summary>
        /// Fills <paramref name="root"/> with the PLC's folders and the shipped resource files and
        /// starts serving on <paramref name="address"/>, which must be a loopback address.
        /// </summary>
        public void Start(IPAddress address, string root)
        {
            if (address.AddressFamily != AddressFamily.InterNetwork || !IPAddress.IsLoopback(address))
                throw new ArgumentException("The PLC stand-in serves only loopback addresses 127.x.x.x.", nameof(address));

            _address = address;
            _root = Path.GetFullPath(root);
            Directory.CreateDirectory(Path.Combine(_root, AppFolder));
            Directory.CreateDirectory(Path.Combine(_root, ResFolder));
            foreach (string csv in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "ResourceDefinition"), "*.csv"))
                File.Copy(csv, Path.Combine(_root, ResFolder, Path.GetFileName(csv)), true);

            Listen(4444, ServeCyclic);
            Listen(23, ServeTelnet);
            Listen(21, ServeFtp);
            var scan = new UdpClient(new IPEndPoint(address, 4445));
            Keep(scan);
            Run(() => ServeScan(scan));
        }

        /// <summary>
        /// Closes every listener and connection.
        /// </summary>
        public void Dispose()
        {
            lock (_open)
            {
                foreach (IDisposable open in _open)
                    open.Dispose();
                _open.Clear();
            }
        }

        #region Sockets

        private void Keep(IDisposable open)
        {
            lock (_open)
                _open.Add(open);
        }

        private void Forget(IDisposable open)
        {
            lock (_open)
                _open.Remove(open);
            open.Dispose();
        }

        private static void Run(Action action)
        {
            new Thread(() => action()) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Serves each connection to <paramref name="port"/> on its own thread until either side
        /// closes it.
        /// </summary>
        private void Listen(int port, Action<Socket> serve)
        {
            var listener = new TcpListener(_address, port);
            listener.Start();
            Keep(listener.Server);
            Run(() =>
            {
                while (true)
                {
                    Socket client;
                    try
                    {
                        client = listener.AcceptSocket();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    Keep(client);
                    Run(() =>
                    {
                        try
                        {
                            serve(client);
                        }
                        catch (Exception)
                        {
                            // The other side went away or the stand-in was disposed.
                        }
                        finally
                        {
                            Forget(client);
                        }
                    });
                }
            });
        }

        private static bool ReadExactly(Socket socket, byte[] buffer)
        {
            for (int read = 0, got; read < buffer.Length; read += got)
            {
                got = socket.Receive(buffer, read, buffer.Length - read, SocketFlags.None);
                if (got == 0)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// One line up to "\n" without "\r", or null at the end of the stream.
        /// </summary>
        private static string ReadLine(Stream stream)
        {
            var line = new List<byte>();
            for (int b = stream.ReadByte(); b != '\n'; b = stream.ReadByte())
            {
                if (b < 0)
                    return null;
                if (b != '\r')
                    line.Add((byte)b);
            }
            return Encoding.UTF8.GetString(line.ToArray());
        }

        private static void Write(Stream stream, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }

        private static bool LoginValid(string user, string password)
        {
            return user == "root" && Passwords.Contains(password);
        }

        #endregion

        #region Scan, cyclic protocol, telnet

        /// <summary>
        /// Answers each probe <c>ZSCAN;1</c> to its sender.
        /// </summary>
        private static void ServeScan(UdpClient scan)
        {
            byte[] answer = Encoding.UTF8.GetBytes("ZSCAN;1;PlcStandIn;02-00-00-00-00-01");
            try
            {
                while (true)
                {
                    var sender = new IPEndPoint(IPAddress.Any, 0);
                    if (Encoding.ASCII.GetString(scan.Receive(ref sender)) == "ZSCAN;1")
                        scan.Send(answer, answer.Length, sender);
                }
            }
            catch (Exception)
            {
                // Closed by Dispose.
            }
        }

        /// <summary>
        /// Answers each telegram with one status reply, about 10 ms later.
        /// </summary>
        private void ServeCyclic(Socket client)
        {
            var plc = new CyclicPlc(Path.Combine(_root, AppFolder));
            var telegram = new byte[CyclicPlc.TelegramLength];
            while (ReadExactly(client, telegram))
            {
                Thread.Sleep(10);
                client.Send(plc.Answer(telegram));
            }
        }

        /// <summary>
        /// After the login, <c>startftp</c> starts the FTP server.
        /// </summary>
        private void ServeTelnet(Socket client)
        {
            using (var stream = new NetworkStream(client))
            {
                Write(stream, "login: ");
                while (true)
                {
                    string user = ReadLine(stream);
                    if (user == null)
                        return;
                    Write(stream, "Password: ");
                    string password = ReadLine(stream);
                    if (password == null)
                        return;
                    if (LoginValid(user, password))
                        break;
                    Write(stream, "\r\nLogin incorrect\r\nlogin: ");
                }

                Write(stream, "\r\n# ");
                for (string line = ReadLine(stream); line != null; line = ReadLine(stream))
                {
                    _ftpStarted |= line == "startftp";
                    Write(stream, line == "startftp" ? "ftp started\r\n# " : "unknown command\r\n# ");
                }
            }
        }

        #endregion

        #region FTP

        /// <summary>
        /// The commands the program's FTP client sends, with passive data connections. Paths are
        /// relative to the working folder, or to the root with a leading "/"; the login folder is
        /// the root. Logins are refused until telnet's <c>startftp</c> has started the server.
        /// </summary>
        private void ServeFtp(Socket client)
        {
            TcpListener passive = null;
            string user = null;
            bool loggedIn = false;
            string folder = "";

            using (var stream = new NetworkStream(client))
            {
                try
                {
                    Write(stream, "220 PLC stand-in FTP\r\n");
                    for (string line = ReadLine(stream); line != null; line = ReadLine(stream))
                    {
                        int space = line.IndexOf(' ');
                        string verb = (space < 0 ? line : line.Substring(0, space)).ToUpperInvariant();
                        string argument = space < 0 ? "" : line.Substring(space + 1);
                        string path = Local(folder, argument);
                        string reply;

                        if (!loggedIn && verb != "USER" && verb != "PASS" && verb != "QUIT")
                        {
                            reply = "530 Not logged in";
                        }
                        else switch (verb)
                        {
                            case "USER":
                                user = argument;
                                loggedIn = false;
                                reply = "331 Password required";
                                break;
                            case "PASS":
                                loggedIn = _ftpStarted && LoginValid(user, argument);
                                reply = loggedIn ? "230 Logged in" : "530 Login incorrect";
                                break;
                            case "QUIT":
                                Write(stream, "221 Bye\r\n");
                                return;
                            case "PWD":
                                reply = "257 \"/" + folder + "\"";
                                break;
                            case "CWD":
                                reply = Directory.Exists(path) ? "250 OK" : "550 No such folder";
                                if (Directory.Exists(path))
                                    folder = Path.GetRelativePath(_root, path) == "." ? "" : Path.GetRelativePath(_root, path).Replace('\\', '/');
                                break;
                            case "OPTS":
                            case "TYPE":
                                reply = "200 OK";
                                break;
                            case "PASV":
                                passive?.Stop();
                                passive = new TcpListener(_address, 0);
                                passive.Start();
                                int port = ((IPEndPoint)passive.LocalEndpoint).Port;
                                reply = $"227 Entering Passive Mode ({_address.ToString().Replace('.', ',')},{port / 256},{port % 256})";
                                break;
                            case "NLST":
                                reply = !Directory.Exists(path) ? "550 No such folder" : Transfer(stream, ref passive, data =>
                                {
                                    // Plain file names only: the program deletes every name listed.
                                    string names = string.Concat(Directory.GetFiles(path).Select(f => Path.GetFileName(f) + "\r\n"));
                                    data.Write(Encoding.UTF8.GetBytes(names));
                                });
                                break;
                            case "RETR":
                                reply = !File.Exists(path) ? "550 No such file" : Transfer(stream, ref passive, data => data.Write(File.ReadAllBytes(path)));
                                break;
                            case "STOR":
                                reply = Transfer(stream, ref passive, data =>
                                {
                                    using (FileStream file = File.Create(path))
                                        data.CopyTo(file);
                                });
                                break;
                            case "DELE":
                                reply = File.Exists(path) ? "250 Deleted" : "550 No such file";
                                if (File.Exists(path))
                                    File.Delete(path);
                                break;
                            default:
                                reply = "502 Not implemented";
                                break;
                        }
                        Write(stream, reply + "\r\n");
                    }
                }
                finally
                {
                    passive?.Stop();
                }
            }
        }

        /// <summary>
        /// Opens the passive data connection, lets <paramref name="transfer"/> use it and closes
        /// it: 150 before, the returned 226 after.
        /// </summary>
        private string Transfer(Stream control, ref TcpListener passive, Action<Stream> transfer)
        {
            if (passive == null)
                return "425 Use PASV first";

            Write(control, "150 Opening data connection\r\n");
            using (Socket socket = passive.AcceptSocket())
            using (var data = new NetworkStream(socket))
            {
                transfer(data);
                socket.Shutdown(SocketShutdown.Both);
            }
            passive.Stop();
            passive = null;
            return "226 Transfer complete";
        }

        private string Local(string folder, string path)
        {
            return Path.GetFullPath(Path.Combine(_root, path.StartsWith("/") ? path.TrimStart('/') : Path.Combine(folder, path)));
        }

        #endregion
    }
}
