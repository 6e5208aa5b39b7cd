// Stand-in for the controller (a device): answers the controller library's requests on 127.0.0.1 from a memory image file.
//
// Usage: dotnet run --project stubs/PlcSimulator -- --port N --image FILE
//
// The image file is plain text, one entry a line; '#' starts a comment; numbers are decimal or 0x-hex.
//   model V570-57-T40 / V290-19-T40    the model string (the rest of the line)
//   hw A1                              hardware version
//   os 3.12                            OS version, "major.minor"
//   build 7                            OS build number
//   boot 1.4                           boot version
//   binlib 2.1                         binary library version
//   factoryboot 1.0                    factory boot version
//   buffer 1000                        the most payload bytes in one reply
//   bank 0x40000                       optional: flash bank size; a read may not cross a multiple of it
//   block CMD SUB ADDRESS BYTES...     memory read with command CMD and sub-command SUB, hex bytes from
//                                      ADDRESS on; more block lines for the same CMD SUB continue it at
//                                      consecutive addresses. A command whose reply does not depend on
//                                      the address keeps its bytes at address 0 (e.g. "block 0x15 0 0
//                                      00 06 01 00": screen status 6 on page 1). A byte written BB*N
//                                      stands for N bytes BB (e.g. 00*16 for sixteen zeros).
//   operand TYPE ADDRESS VALUES...     operand values of TYPE (MI, ML, MB, ...) from ADDRESS on
// A read of COUNT bytes at ADDRESS is answered from one block holding [ADDRESS, ADDRESS+COUNT); with
// COUNT 0, from ADDRESS to the block's end. A read the image has no data for gets an error reply.
// Operands the image does not list read as 0. The file is read again whenever it changes, so the page
// or an operand can be changed while the app is connected. Each string the app sends (touches "TP…",
// keys "KB…") is printed.
using System;
using System.Threading;

namespace PlcSimulator
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = -1;
            string image = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port")
                {
                    port = int.Parse(args[i + 1]);
                }
                else if (args[i] == "--image")
                {
                    image = args[i + 1];
                }
            }
            if (port < 0 || image == null)
            {
                Console.Error.WriteLine("usage: PlcSimulator --port N --image FILE   (the image format is described at the top of Program.cs)");
                return 2;
            }
            using (var simulator = new Simulator(image, port))
            using (var stop = new ManualResetEventSlim())
            {
                Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
                Console.WriteLine($"Controller stand-in on 127.0.0.1:{simulator.Port}, image {image}. Ctrl+C stops it.");
                stop.Wait();
            }
            return 0;
        }
    }
}
