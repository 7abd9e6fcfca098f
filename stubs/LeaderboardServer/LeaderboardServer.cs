// Stand-in for the game's leaderboard server (not its code): serves SocketTCP's frames on
// 127.0.0.1, one type byte, a four-byte length in BitConverter's order, then the protobuf
// payload; it gives ids, keeps each id's best score of the day in memory, and sends the day's
// best ten with yesterday's best.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Google.Protobuf;
using Model;

public class LeaderboardServer
{
    readonly TcpListener listener;
    // Each day's scores, the best one per id.
    readonly Dictionary<DateTime, Dictionary<string, ScoreMessage>> days = new Dictionary<DateTime, Dictionary<string, ScoreMessage>>();

    public static void Main(string[] args)
    {
        LeaderboardServer server = new LeaderboardServer(args.Length > 0 ? int.Parse(args[0]) : 8450);
        Console.WriteLine("Leaderboard server on " + server.listener.LocalEndpoint);
        server.Run();
    }

    public LeaderboardServer(int port)
    {
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
    }

    /// <summary>Accepts clients until Stop, serving each on its own thread.</summary>
    public void Run()
    {
        try
        {
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }
        catch (SocketException)
        {
        }
    }

    public void Stop() => listener.Stop();

    void Serve(TcpClient client)
    {
        using (client)
        {
            Stream stream = client.GetStream();
            try
            {
                int type;
                while ((type = stream.ReadByte()) >= 0)
                {
                    if (type == 255)
                    {
                        Console.WriteLine("heartbeat");
                        continue;
                    }
                    byte[] payload = Read(stream, BitConverter.ToInt32(Read(stream, 4), 0));
                    byte[] reply = Handle(type, payload);
                    if (reply != null) stream.Write(reply, 0, reply.Length);
                }
            }
            catch (IOException)
            {
            }
        }
    }

    static byte[] Read(Stream stream, int count)
    {
        byte[] bytes = new byte[count];
        for (int read = 0, n; read < count; read += n)
            if ((n = stream.Read(bytes, read, count - read)) == 0) throw new IOException("closed");
        return bytes;
    }

    /// <summary>Handles one frame; returns the whole reply frame, or null when none is due.</summary>
    byte[] Handle(int type, byte[] payload)
    {
        lock (days)
        {
            Dictionary<string, ScoreMessage> today = Day(DateTime.Today);
            switch (type)
            {
                case 1:
                    GetIdResponseMessage id = new GetIdResponseMessage { Id = Guid.NewGuid().ToString("N") };
                    Console.WriteLine("id request: gave " + id.Id);
                    return Frame(2, id);
                case 3:
                    ScoreMessage score = ScoreMessage.Parser.ParseFrom(payload);
                    Console.WriteLine("score: " + score.Name + " " + score.Score);
                    if (!today.TryGetValue(score.Id, out ScoreMessage best) || best.Score < score.Score)
                        today[score.Id] = score;
                    return null;
                case 4:
                    LeaderboardMessage leaderboard = new LeaderboardMessage();
                    leaderboard.LeaderboardScores.AddRange(today.Values.OrderByDescending(s => s.Score).Take(10));
                    leaderboard.YesterdayBestScore = Day(DateTime.Today.AddDays(-1)).Values.OrderByDescending(s => s.Score).FirstOrDefault();
                    Console.WriteLine("leaderboard request: sent " + leaderboard.LeaderboardScores.Count + " scores");
                    return Frame(5, leaderboard);
                default:
                    Console.WriteLine("unknown frame type " + type);
                    return null;
            }
        }
    }

    Dictionary<string, ScoreMessage> Day(DateTime day)
    {
        if (!days.ContainsKey(day)) days[day] = new Dictionary<string, ScoreMessage>();
        return days[day];
    }

    static byte[] Frame(byte type, IMessage message)
    {
        byte[] payload = message.ToByteArray();
        return new[] { type }.Concat(BitConverter.GetBytes(payload.Length)).Concat(payload).ToArray();
    }
}
