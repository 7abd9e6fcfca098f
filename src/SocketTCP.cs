/*
 * Keeps a TCP connection to the leaderboard server and exchanges protobuf messages with it.
 * Connecting runs on a background thread. Once connected, a second thread reads the stream and
 * hands each read buffer to the main thread through UnityMainThreadDispatcher, where OnRecMsg
 * parses it and passes responses to ServerLeaderboardManager. Outgoing messages get a type byte
 * and a four-byte length before the payload. Any read, write or connect error calls
 * CloseConnection, after which Update reconnects.
 */
using System.Collections.Generic;
using System.Text;
using System;
using UnityEngine;
using System.Net.Sockets;
using System.Threading;
using Google.Protobuf;
using Model;

public class SocketTCP : MonoBehaviour
{
    Thread connectionThread,receiveThread;
    TcpClient client;
    [HideInInspector]
    public bool connected;
    public static SocketTCP Instance;

    //for read/receive purposes
    private NetworkStream ns;

    
    /// <summary>
    /// Counts consecutive zero-byte reads: reaching MAX_ZERO_READ closes the connection, and any
    /// nonzero read resets the count.
    /// </summary>
    private int zeroReadCounter;
    
    public string server = "203.0.113.10";
    
    private int port = 8450;

    private float reconnection_timer = 6f;
    

    private readonly int MAX_ZERO_READ = 100;


	// Use this for initialization
	private void Start ()
    {
        Instance = this;
        connected = false;
        StartConnection();
    }

    /// <summary>
    /// Connects on a new background thread so the blocking connect never stalls the frame; any
    /// failure just leaves connected false for Update to retry. Only one attempt runs at a time, as a
    /// connect can block longer than the six seconds between retries.
    /// </summary>
    public void StartConnection()
    {
        if (connectionThread != null && connectionThread.IsAlive) return;
        connectionThread = new Thread(() => {
            try
            {
                Thread.CurrentThread.IsBackground = true;
                client = new TcpClient();
                Connect();
            }
            catch (Exception e)
            {
                CloseConnection();
            }
        });
        connectionThread.Start();
    }


    public void Update()
    {
        // Every 6 seconds a new connection attempt starts while connected is false, unless the last
        // one is still running.
        reconnection_timer -= Time.deltaTime;
        if (reconnection_timer <= 0)
        {
            reconnection_timer = 6f;
            if (!connected)
            {
                Debug.Log(" $$$ Trying to reconnect.");
                StartConnection();
            }
            
        }
    }

    internal void sendGetIdRequestMessage()
    {
        sendMessageToServer(new GetIdRequestMessage());
    }

    internal void sendScoreMessage(String id, String name,int score)
    {
        ScoreMessage scrMsg = new ScoreMessage();
        scrMsg.Id = id;
        scrMsg.Name = name;
        scrMsg.Score = score;
        sendMessageToServer(scrMsg);
    }

    internal void sendGetLeaderboardRequestMessage()
    {
        sendMessageToServer(new GetLeaderboardRequestMessage());
    }

    void Connect()
    {
        try
        {


            // Socket connection
            client.Connect(server, port);

            ns = client.GetStream();

            receiveThread = new Thread(ReceiveData);
            receiveThread.IsBackground = true;
            receiveThread.Start();
            // Set only after the receive thread is running, so sendBytes writes nothing before the
            // stream exists; the leaderboard request that follows is the first message sent after
            // each connect.
            connected = true;

            sendGetLeaderboardRequestMessage();
        }
        catch (Exception e)
        {
            CloseConnection();
        }
    }


    void ReceiveData()
    {
        while (true)
        {
            try
            {
                //for recieve
                Byte[] data = new Byte[1024];
                // A new 1024-byte buffer per read matters because the queued lambda captures it
                // and runs on a later frame, so a shared buffer would be overwritten by the next
                // read. The whole buffer, not just ReadByteCount bytes, goes to OnRecMsg.
                int ReadByteCount = ns.Read(data, 0, data.Length);
                if(ReadByteCount==0)
                {
                    zeroReadCounter++;
                }
                else
                {

                    zeroReadCounter = 0;
                    UnityMainThreadDispatcher.Instance().Enqueue(() => {
                        OnRecMsg(data);
                    });
                }
                if (zeroReadCounter >= MAX_ZERO_READ)
                {
                    Debug.Log(" $$$ Exiting from while loop1.");
                    CloseConnection();
                    break;
                }
            }
            catch(Exception e)
            {
                Debug.Log(" $$$ Exiting from while loop2.");
                CloseConnection();
                
                break;
            }
        }
    }

    private void sendBytes( int action,byte[] data, int format=1)
    {
        // While disconnected, messages are dropped rather than queued.
        if (!connected) return;
        
        try
        {
            ns.Write(data, 0, data.Length);
            ns.Flush();
        }
        catch (Exception e)
        {
            CloseConnection();
        }
    }

    public void SendHeartBeatMessage()
    {
        // The heartbeat is a single 255 byte with no length prefix.
        byte[] gm = new byte[1] { 255 };
        sendBytes(0, gm);
    }

    public void sendMessageToServer(IMessage objectToSent)
    {
        //before serialize
        byte[] serialized_message = MessageSerializer(objectToSent);


        // Type codes 1, 3 and 4 match the three request classes; any other message goes out with
        // type 0.
        byte messageType = 0;
        if (objectToSent is GetIdRequestMessage)
        {
            messageType = 1;
        }
        else if (objectToSent is ScoreMessage)
        {
            messageType = 3;
        }
        else if(objectToSent is GetLeaderboardRequestMessage)
        {
            messageType = 4;
        }


        List<byte> byte_data_as_list_to_send = new List<byte>();
        byte_data_as_list_to_send.AddRange(serialized_message);

        byte[] messageLength = BitConverter.GetBytes(serialized_message.Length);

        // The length goes in first and the type byte then goes in front of it, giving type,
        // length, payload. A 10-byte ScoreMessage becomes 15 bytes: 3, then the length in the
        // machine's byte order (0A 00 00 00 on little-endian hardware), then the payload.
        byte_data_as_list_to_send.InsertRange(0, messageLength);

        byte_data_as_list_to_send.Insert(0,messageType);

        serialized_message = byte_data_as_list_to_send.ToArray();

        //send
        sendBytes(0, serialized_message);
    }

    private object OnRecMsg(Byte[]msg)
    {
        {
            if (msg == null || msg.Length < 5)
            {
                return String.Empty;
            }

            byte[] messageLength = new byte[] { msg[1], msg[2], msg[3], msg[4] };

            // A length above int.MaxValue turns negative in the cast and is rejected below. So is
            // one longer than the bytes after the 5-byte header, which is at most 1019 for a
            // received buffer.
            int wanted_receive_bytes_count = (int)BitConverter.ToUInt32(messageLength, 0);

            if (wanted_receive_bytes_count < 0 || wanted_receive_bytes_count > msg.Length - 5)
            {
                return String.Empty;
            }


            // Type 2 and type 5 buffers are parsed from exactly the stated length, so trailing
            // zeros in the buffer are ignored; other types are skipped.
            if (msg[0] == 2)
            {
                // this is GetIdResponse 
                GetIdResponseMessage message = Model.GetIdResponseMessage.Parser.ParseFrom(SubArray(msg, 5, wanted_receive_bytes_count));
                ServerLeaderboardManager.Instance.receivedIdResponseMessage(message);


            }
            else if (msg[0] == 5)
            {
                //this is leaderboardmessage
                LeaderboardMessage message = Model.LeaderboardMessage.Parser.ParseFrom(SubArray(msg, 5, wanted_receive_bytes_count));

                ServerLeaderboardManager.Instance.receivedLeaderboardMessage(message);
            }


        }
        

        return String.Empty;
    }


    public T[] SubArray<T>(T[] data, int index, int length)
    {
        T[] result = new T[length];
        Array.Copy(data, index, result, 0, length);
        return result;
    }

    private byte[] MessageSerializer(IMessage gm)
    {
        // The buffer is sized from CalculateSize, and CheckNoSpaceLeft throws if WriteTo did not
        // fill it exactly.
        byte[] bytes = new byte[gm.CalculateSize()];
        CodedOutputStream cos = new CodedOutputStream(bytes);
        gm.WriteTo(cos);
        cos.CheckNoSpaceLeft();
        return bytes;
    }

    public void CloseConnection()
    {
        // Cleared first so sendBytes stops writing and the next tick of Update's timer starts a
        // reconnect.
        connected = false;

        if (client != null)
        {
            client.Close();
        }

        if (receiveThread != null)
        {
            receiveThread.Abort();
        }
    }

    void OnApplicationPause(bool pause)
    {
        // Pausing drops the connection; after resume, Update reconnects on its six-second timer.
        if(pause)
            CloseConnection();
    }

    void OnApplicationQuit()
    {
        CloseConnection();
    }
}
