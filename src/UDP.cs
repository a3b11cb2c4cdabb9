/*
 * Bridges the simulation to an external program over UDP. A background thread copies each incoming
 * datagram into ReceivedData. On the main thread, Update decodes it into ConvertedData and order
 * for SyncVars to read, while SendData sends the pedestrian position and speed every 0.1 s.
 * OnApplicationQuit stops the sending, the thread and the socket.
 */
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using System;

public class UDP : MonoBehaviour
{
    private Socket sock;
    private Thread ReceiveListern;

    private static IPEndPoint ipSelf = new IPEndPoint(IPAddress.Parse("127.0.0.1"), 100);
    private static IPEndPoint ipRemote = new IPEndPoint(IPAddress.Parse("127.0.0.1"), 200);
    private static EndPoint ipany = ipRemote;
    private byte[] ReceivedData = new byte[24];
    /// <summary>
    /// SyncVars reads only indices 1 to 4, which start at its initial vehicle positions. The order
    /// bytes start at 3, which means a grey light until a packet arrives.
    /// </summary>
    public float[] ConvertedData = { 0f, -50f, -100f, 50f, 100f };
    public byte[] order = { 0x03, 0x03 };
    public GameObject obj;
    private SyncVars mSync;
    // Start is called before the first frame update
    void Start()
    {
        mSync = obj.GetComponent<SyncVars>();

        sock = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
        sock.Bind(ipSelf);
        Debug.Log("server start...");
        ReceiveListern = new Thread(new ThreadStart(ReceiveData));

        ReceiveListern.Start();

        InvokeRepeating(nameof(SendData), 1f, 0.1f);


    }

    private void Update()
    {
        // The receive thread writes the buffer under the same lock, so the fields come from one packet.
        lock (ReceivedData)
        {
            // Layout: two header bytes, then five floats in the machine's byte order at offsets 2
            // to 18, then the two order bytes at 22 and 23. Data without this header changes
            // nothing.
            if ((ReceivedData[0] == 0xa5) && (ReceivedData[1] == 0x5a))
            {
                ConvertedData[0] = System.BitConverter.ToSingle(ReceivedData, 2);
                ConvertedData[1] = System.BitConverter.ToSingle(ReceivedData, 6);
                ConvertedData[2] = System.BitConverter.ToSingle(ReceivedData, 10);

                ConvertedData[3] = System.BitConverter.ToSingle(ReceivedData, 14);
                ConvertedData[4] = System.BitConverter.ToSingle(ReceivedData, 18);


                order[0] = ReceivedData[22];
                order[1] = ReceivedData[23];
            }
        }
    }

    private void ReceiveData()
    {
        try
        {

            byte[] packet = new byte[ReceivedData.Length];
            while (true)
            {
               
                    // Every datagram overwrites the same buffer, under its lock. Datagrams longer
                    // than 24 bytes throw here.
                    sock.ReceiveFrom(packet, ref ipany);
                    lock (ReceivedData)
                    {
                        // Copies all 24 bytes, so a shorter datagram keeps the previous datagram's
                        // trailing bytes.
                        Array.Copy(packet, ReceivedData, packet.Length);
                    }
            }


        }
        catch (Exception e)
        {
            // After a socket error, the receive loop restarts on a new thread. When OnApplicationQuit
            // aborts the thread or closes the socket, it ends.
            if (e is SocketException)
            {
                ReStartRec();

            }

        }

    }

    private void ReStartRec()
    {
        ReceiveListern = new Thread(new ThreadStart(ReceiveData));
        ReceiveListern.Start();
    }

    float lastPedPos = 4;
    void SendData()
    {

        // SendData runs every 0.1 s, so a move from 4 to 4.3 gives a speed of 3. lastPedPos starts
        // at the SyncVars PedPos default of 4.
        float speed = Mathf.Abs(mSync.PedPos - lastPedPos) / 0.1f;

        byte[] packet = new byte[8];

        // Packet: the negated position in bytes 0 to 3 and the speed in bytes 4 to 7.
        byte[] newdata = BitConverter.GetBytes(-mSync.PedPos);
        byte[] newdataspeed = BitConverter.GetBytes(speed);
        Array.Copy(newdata, packet, 4);
        Array.Copy(newdataspeed, 0, packet, 4, 4);
        sock.SendTo(packet, packet.Length, SocketFlags.None, ipRemote);
        lastPedPos = mSync.PedPos;
    }


    void OnApplicationQuit()
    {
        CancelInvoke();

        if (ReceiveListern != null)
        {
            ReceiveListern.Abort();
        }

        if (sock != null)
        {
            sock.Close();
        }
    }

}
