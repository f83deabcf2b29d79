// A STAND-IN for the shop's licence server (check_activation.php), which can't be had here.
// It ALWAYS REFUSES: it computes no key and knows no email, and answers every request with the
// body "0", which is never the value the program expects. It logs each request line.
// Start: mono LicenceServer.exe PORT   (listens on 127.0.0.1:PORT only)
// The program reaches it unchanged when started with http_proxy=http://127.0.0.1:PORT.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

static class Program
{
    static void Main(string[] args)
    {
        var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
        listener.Start();
        Console.WriteLine("Licence server stand-in listening on 127.0.0.1:" + args[0]);
        while (true)
        {
            using (TcpClient client = listener.AcceptTcpClient())
            using (NetworkStream stream = client.GetStream())
            {
                var reader = new StreamReader(stream, Encoding.ASCII);
                Console.WriteLine(reader.ReadLine());
                while (!string.IsNullOrEmpty(reader.ReadLine())) { }

                byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: text/plain\r\n" +
                    "Content-Length: 1\r\nConnection: close\r\n\r\n0");
                stream.Write(answer, 0, answer.Length);
            }
        }
    }
}
