/*
 * Runs the game against a LeaderboardServer on a background thread, and talks to that server over
 * raw TCP with protobuf messages. Each message travels as one type byte, a four-byte length and
 * the serialized body: Frame builds this layout and the last test reads a reply back in the same
 * layout. One test uses a listener with a full backlog instead of a server, to show the game
 * starts no second connect while one is still pending.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Google.Protobuf;
using Model;
using Xunit;

public class LeaderboardTests : SceneTest
{
    /// <summary>
    /// Run goes on a background thread so it cannot keep the test process alive, and each test
    /// stops the server in finally.
    /// </summary>
    static LeaderboardServer Serve(int port)
    {
        LeaderboardServer server = new LeaderboardServer(port);
        new Thread(server.Run) { IsBackground = true }.Start();
        return server;
    }

    [Fact]
    public void GameOverSendsTheScoreAndShowsTheFreshLeaderboard()
    {
        LeaderboardServer server = Serve(8450);
        try
        {
            Frames(6f); // SocketTCP retries every six seconds
            // Until steps frames until the server has given the game a user id.
            Until(() => ServerLeaderboardManager.Instance.USER_ID != "");
            GameManager.Instance.StartGame();
            ScoreManager.instance.Scored();
            ScoreManager.instance.Scored();
            GameManager.Instance.GameOver();
            // Two clean baskets give 2 + 4 = 6, and the first row of both boards shows the
            // player's name in the given color markup.
            Until(() => UIManager.instance.bigRowList[0].score.text == "6");
            Assert.Equal("<color=#DE4D4EFF>Player</color>", UIManager.instance.bigRowList[0].nameTxt.text);
            Assert.Equal("<color=#DE4D4EFF>Player</color>", UIManager.instance.smallRowList[0].nameTxt.text);
            Assert.Equal("6", UIManager.instance.smallRowList[0].score.text);
        }
        finally
        {
            server.Stop();
        }
    }

    [Fact]
    public void NoRetryWhileAConnectStillBlocks()
    {
        Thread.Sleep(200); // the launch's attempt is refused first
        // A listener with a full queue drops new connects, so the game's connect blocks.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 8450);
        // The backlog is one, and the two clients below fill the queue, so the game's own connect
        // neither completes nor fails.
        listener.Start(1);
        try
        {
            TcpClient[] queued = { new TcpClient("127.0.0.1", 8450), new TcpClient("127.0.0.1", 8450) };
            // Two six-second retry periods pass while the game's connect is blocked.
            Frames(6f);
            Thread.Sleep(200);
            Frames(6f);
            // Draining the queued clients lets the game's pending connect through, and exactly one
            // connect within the next 2.5 s shows that no extra attempt was made.
            foreach (TcpClient c in queued) listener.AcceptTcpClient().Close();
            int connects = 0;
            for (DateTime end = DateTime.Now.AddSeconds(2.5); DateTime.Now < end; Thread.Sleep(10))
                if (listener.Pending()) { listener.AcceptTcpClient(); connects++; }
            Assert.Equal(1, connects);
        }
        finally
        {
            listener.Stop();
        }
    }

    /// <summary>
    /// The length is CalculateSize as four bytes in the machine's byte order, and the reply below
    /// is read back with ReadInt32 in the same layout.
    /// </summary>
    static IEnumerable<byte> Frame(byte type, IMessage message) =>
        new[] { type }.Concat(BitConverter.GetBytes(message.CalculateSize())).Concat(message.ToByteArray());

    [Fact]
    public void ServerKeepsEachIdsBestAndSendsTheBestTenInOrder()
    {
        LeaderboardServer server = Serve(8451);
        try
        {
            using (TcpClient client = new TcpClient("127.0.0.1", 8451))
            {
                // Every frame in one write, so the server reads them together.
                List<byte> frames = new List<byte>();
                // Ids p0 to p11 score 0 to 110, then p11 sends a lower 1, which is not kept, and
                // p0 raises its 0 to 500.
                for (int i = 0; i < 12; i++)
                    frames.AddRange(Frame(3, new ScoreMessage { Id = "p" + i, Name = "n" + i, Score = i * 10 }));
                frames.AddRange(Frame(3, new ScoreMessage { Id = "p11", Name = "n11", Score = 1 }));
                frames.AddRange(Frame(3, new ScoreMessage { Id = "p0", Name = "n0", Score = 500 }));
                frames.AddRange(Frame(4, new GetLeaderboardRequestMessage()));
                Stream stream = client.GetStream();
                stream.Write(frames.ToArray(), 0, frames.Count);

                BinaryReader reader = new BinaryReader(stream);
                // Reply type 5 carries the best ten in descending order, so p1 and p2, with 10 and
                // 20, fall outside the list.
                Assert.Equal(5, reader.ReadByte());
                LeaderboardMessage leaderboard = LeaderboardMessage.Parser.ParseFrom(reader.ReadBytes(reader.ReadInt32()));
                Assert.Equal(new[] { 500, 110, 100, 90, 80, 70, 60, 50, 40, 30 }, leaderboard.LeaderboardScores.Select(s => s.Score));
                // A fresh server reports no best score for yesterday.
                Assert.Null(leaderboard.YesterdayBestScore);
            }
        }
        finally
        {
            server.Stop();
        }
    }
}
