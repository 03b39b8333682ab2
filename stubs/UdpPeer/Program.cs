// Stand-in for the local program that TelteVo reports to over UDP (the program itself is not part
// of this project). It listens on 127.0.0.1:10500 and prints every datagram it receives (TAGEXT 01
// <uid>, ERRAPP TELTEVO...); each line typed on its input is sent to TelteVo on 127.0.0.1:10600
// (CERAPP closes TelteVo).
//   UdpPeer.exe [--listen 10500] [--to 10600]     listen, print, send typed lines
//   UdpPeer.exe --send CERAPP [--to 10600]        send one datagram and end
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace UdpPeer
{
    static class Program
    {
        static int Main(string[] args)
        {
            int listen = 10500, to = 10600;
            string send = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--listen": listen = int.Parse(args[i + 1]); break;
                    case "--to": to = int.Parse(args[i + 1]); break;
                    case "--send": send = args[i + 1]; break;
                }
            }
            var target = new IPEndPoint(IPAddress.Loopback, to);
            if (send != null)
            {
                using (var client = new UdpClient())
                {
                    byte[] data = Encoding.ASCII.GetBytes(send);
                    client.Send(data, data.Length, target);
                }
                return 0;
            }

            var server = new UdpClient(new IPEndPoint(IPAddress.Loopback, listen));
            Console.WriteLine("UDP peer on 127.0.0.1:{0}, sending typed lines to 127.0.0.1:{1}", listen, to);
            server.BeginReceive(Received, server);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                byte[] data = Encoding.ASCII.GetBytes(line);
                server.Send(data, data.Length, target);
            }
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            return 0;
        }

        static void Received(IAsyncResult ar)
        {
            var server = (UdpClient)ar.AsyncState;
            var from = new IPEndPoint(IPAddress.Any, 0);
            byte[] data = server.EndReceive(ar, ref from);
            Console.WriteLine("{0:HH:mm:ss.fff} {1}", DateTime.Now, Encoding.ASCII.GetString(data));
            server.BeginReceive(Received, server);
        }
    }
}
