// Stand-in for the controller (a device): the TCP server and the memory image it answers from (format in Program.cs).
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Evteria.ComDriver;

namespace PlcSimulator
{
    /// <summary>
    /// Listens on 127.0.0.1 and answers each connection's requests from the image file.
    /// </summary>
    public sealed class Simulator : IDisposable
    {
        private readonly string _imagePath;
        private readonly TcpListener _listener;
        private readonly List<string> _received = new List<string>();
        private readonly List<TcpClient> _clients = new List<TcpClient>();
        private readonly object _imageLock = new object();
        private Image _image;
        private (DateTime, long) _imageTime;

        /// <summary>
        /// Loads the image and starts listening; port 0 picks a free port.
        /// </summary>
        public Simulator(string imagePath, int port)
        {
            _imagePath = imagePath;
            _imageTime = Stamp(imagePath);
            _image = Image.Parse(imagePath);
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public int Port { get; }

        /// <summary>Every string sent with SendString, in order (a snapshot).</summary>
        public IList<string> Received
        {
            get { lock (_received) { return _received.ToArray(); } }
        }

        public void Dispose()
        {
            _listener.Stop();
            lock (_clients)
            {
                _clients.ForEach(c => c.Dispose());
            }
        }

        private void Accept()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = _listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                lock (_clients)
                {
                    _clients.Add(client);
                }
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        private void Serve(TcpClient client)
        {
            try
            {
                using (client)
                {
                    NetworkStream stream = client.GetStream();
                    Frame request;
                    while ((request = Frame.ReadFrom(stream)) != null)
                    {
                        Answer(request).WriteTo(stream);
                    }
                }
            }
            catch (Exception)
            {
                // The app went away or the simulator is closing.
            }
            lock (_clients)
            {
                _clients.Remove(client);
            }
        }

        private Frame Answer(Frame request)
        {
            try
            {
                Image image = CurrentImage();
                switch (request.Kind)
                {
                    case FrameKind.Version:
                        return Frame.Reply(Encoding.UTF8.GetBytes(string.Join("\n", Frame.VersionFields.Select(f => image.Values.GetValueOrDefault(f, "")))));
                    case FrameKind.Binary:
                        return Frame.Reply(image.Read(request.Command, request.SubCommand, request.Address, request.Count));
                    case FrameKind.Operands:
                        var values = new byte[4 * request.Count];
                        for (int i = 0; i < request.Count; i++)
                        {
                            BinaryPrimitives.WriteInt32LittleEndian(values.AsSpan(4 * i), image.Operands.GetValueOrDefault(((OperandTypes)request.Command, request.Address + i)));
                        }
                        return Frame.Reply(values);
                    case FrameKind.String:
                        string text = Encoding.ASCII.GetString(request.Payload);
                        lock (_received)
                        {
                            _received.Add(text);
                        }
                        Console.WriteLine(text);
                        return Frame.Reply(Array.Empty<byte>());
                    default:
                        return Frame.Error($"Unknown request kind {request.Kind}.");
                }
            }
            catch (Exception ex)
            {
                return Frame.Error(ex.Message);
            }
        }

        /// <summary>
        /// The image, read again when the file has changed; a file that does not parse (e.g. half
        /// written) keeps the last good image. A change is a new write time or a new length, since
        /// a file read while being written may still show the write time it ends with.
        /// </summary>
        private Image CurrentImage()
        {
            lock (_imageLock)
            {
                var time = Stamp(_imagePath);
                if (time != _imageTime)
                {
                    try
                    {
                        _image = Image.Parse(_imagePath);
                        _imageTime = time;
                        Console.WriteLine($"Image {_imagePath} read again.");
                    }
                    catch (Exception ex)
                    {
                        Console.Error.WriteLine($"Image {_imagePath} not read: {ex.Message}");
                    }
                }
                return _image;
            }
        }

        /// <summary>The file's write time and length.</summary>
        private static (DateTime, long) Stamp(string path)
        {
            var file = new FileInfo(path);
            return (file.LastWriteTimeUtc, file.Length);
        }

        /// <summary>
        /// The parsed image file.
        /// </summary>
        private sealed class Image
        {
            public readonly Dictionary<string, string> Values = new Dictionary<string, string>();
            public readonly Dictionary<(OperandTypes, int), int> Operands = new Dictionary<(OperandTypes, int), int>();
            private readonly Dictionary<(int, int), List<(int Start, List<byte> Bytes)>> _blocks = new Dictionary<(int, int), List<(int, List<byte>)>>();

            public static Image Parse(string path)
            {
                var image = new Image();
                string[] lines = File.ReadAllLines(path);
                for (int n = 0; n < lines.Length; n++)
                {
                    string line = lines[n].Split('#')[0].Trim();
                    string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                    if (words.Length == 0)
                    {
                        continue;
                    }
                    string key = words[0].ToLowerInvariant();
                    try
                    {
                        if (key == "block")
                        {
                            image.Add(Number(words[1]), Number(words[2]), Number(words[3]), words.Skip(4).SelectMany(w => w.Contains('*')
                                ? Enumerable.Repeat(Convert.ToByte(w.Split('*')[0], 16), Number(w.Split('*')[1]))
                                : new[] { Convert.ToByte(w, 16) }));
                        }
                        else if (key == "operand")
                        {
                            var type = Enum.Parse<OperandTypes>(words[1], true);
                            for (int i = 3; i < words.Length; i++)
                            {
                                image.Operands[(type, Number(words[2]) + i - 3)] = Number(words[i]);
                            }
                        }
                        else if (Frame.VersionFields.Contains(key) || key == "bank")
                        {
                            image.Values[key] = line.Substring(words[0].Length).Trim();
                        }
                        else
                        {
                            throw new FormatException($"unknown entry '{words[0]}'");
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new FormatException($"{path} line {n + 1}: {ex.Message}");
                    }
                }
                return image;
            }

            /// <summary>
            /// The bytes of (command, sub) at [address, address + count), or to the block's end when count is 0.
            /// </summary>
            public byte[] Read(int command, int sub, int address, int count)
            {
                int buffer = Values.TryGetValue("buffer", out string b) ? Number(b) : 0;
                int bank = Values.TryGetValue("bank", out string k) ? Number(k) : 0;
                if (buffer > 0 && count > buffer)
                {
                    throw new InvalidOperationException($"A read of {count} bytes is larger than the buffer ({buffer}).");
                }
                if (bank > 0 && count > 0 && address / bank != (address + count - 1) / bank)
                {
                    throw new InvalidOperationException($"A read of {count} bytes at 0x{address:X} crosses a flash bank.");
                }
                if (_blocks.TryGetValue((command, sub), out var blocks))
                {
                    foreach (var block in blocks)
                    {
                        int end = block.Start + block.Bytes.Count;
                        if (address >= block.Start && (count == 0 ? address < end : address + count <= end))
                        {
                            return block.Bytes.GetRange(address - block.Start, count == 0 ? end - address : count).ToArray();
                        }
                    }
                }
                throw new InvalidOperationException($"No data for command 0x{command:X2}/{sub} at 0x{address:X} ({count} bytes).");
            }

            private void Add(int command, int sub, int address, IEnumerable<byte> bytes)
            {
                if (!_blocks.TryGetValue((command, sub), out var blocks))
                {
                    _blocks[(command, sub)] = blocks = new List<(int, List<byte>)>();
                }
                var joined = blocks.FirstOrDefault(block => block.Start + block.Bytes.Count == address);
                if (joined.Bytes == null)
                {
                    blocks.Add((address, joined.Bytes = new List<byte>()));
                }
                joined.Bytes.AddRange(bytes);
            }

            private static int Number(string text)
            {
                return text.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? Convert.ToInt32(text.Substring(2), 16) : int.Parse(text);
            }
        }
    }
}
