// Stand-in for the local vehicle service that UDP talks to. Each line typed as seven numbers
// "c0 c1 c2 c3 c4 order1 order2" goes to 127.0.0.1:100 as a 24-byte packet: A5 5A, the five floats and
// the two order bytes, in this machine's byte order. Each 8-byte packet that arrives on 127.0.0.1:200 is
// printed as its two floats: the negated pedestrian x and the speed.
using System;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Threading;

class LocalService
{
    static void Main()
    {
        UdpClient socket = new UdpClient(new IPEndPoint(IPAddress.Loopback, 200));
        new Thread(() =>
        {
            IPEndPoint from = null;
            while (true)
            {
                byte[] packet = socket.Receive(ref from);
                Console.WriteLine("pedestrian {0} speed {1}", BitConverter.ToSingle(packet, 0), BitConverter.ToSingle(packet, 4));
            }
        }) { IsBackground = true }.Start();

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] numbers = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (numbers.Length != 7)
            {
                Console.WriteLine("type c0 c1 c2 c3 c4 order1 order2");
                continue;
            }
            byte[] data = { 0xa5, 0x5a };
            Array.Resize(ref data, 24);
            for (int i = 0; i < 5; i++)
            {
                BitConverter.GetBytes(float.Parse(numbers[i], CultureInfo.InvariantCulture)).CopyTo(data, 2 + 4 * i);
            }
            data[22] = byte.Parse(numbers[5]);
            data[23] = byte.Parse(numbers[6]);
            socket.Send(data, data.Length, new IPEndPoint(IPAddress.Loopback, 100));
        }
    }
}
