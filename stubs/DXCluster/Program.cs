// Stand-in for a DX cluster (a telnet server on the internet), on loopback: asks each user's login,
// sends "DX <kHz> <call> <comment>" from any user to all as "DX de <login>: ... <HHmm>Z".
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

List<StreamWriter> users = new List<StreamWriter>();
TcpListener listener = new TcpListener(IPAddress.Loopback, args.Length > 0 ? int.Parse(args[0]) : 7300);
listener.Start();
Console.WriteLine("DX cluster stand-in on " + listener.LocalEndpoint);
while (true)
{
    TcpClient client = listener.AcceptTcpClient();
    new Thread(() =>
    {
        StreamReader reader = new StreamReader(client.GetStream());
        StreamWriter writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\r\n" };
        try
        {
            writer.Write("login: ");
            string login = reader.ReadLine()?.Trim().ToUpper();
            lock (users) { users.Add(writer); }
            for (string line; (line = reader.ReadLine()) != null;)
            {
                string[] p = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
                if (p.Length < 3 || p[0].ToUpper() != "DX") { continue; }
                string spot = "DX de " + login + ": " + p[1] + " " + p[2] + " " + DateTime.UtcNow.ToString("HHmm") + "Z";
                lock (users) { users.ForEach(u => { try { u.WriteLine(spot); } catch (IOException) { } }); }
            }
        }
        catch (IOException)
        {
            // The user left.
        }
        lock (users) { users.Remove(writer); }
        client.Close();
    }).Start();
}
