/*
 * Drives the crossing scene under xUnit on a stepped clock. The constructor builds the scene and
 * starts the server for each test, and Dispose calls Application.Quit, which empties the engine's
 * objects, invokes, materials and clock so the next test starts clean. Run advances the scene in
 * whole 1/60-second frames. Send delivers vehicle data as real loopback packets to port 100, so
 * tests that wait on it sleep and step frames until the result shows.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

// One class, so that no two tests bind ports 100 and 200 at once.
public class CrossingTests : IDisposable
{
    const float Frame = 1 / 60f;
    readonly UDP udp;
    readonly SyncVars sync;

    public CrossingTests()
    {
        Crossing.BuildScene().StartServer();
        udp = GameObject.Find("UDP").GetComponent<UDP>();
        sync = GameObject.Find("SyncVars").GetComponent<SyncVars>();
    }

    public void Dispose()
    {
        Application.Quit();
    }

    static void Run(float seconds)
    {
        // The loop adds float steps, so rounding can add or drop the last frame; a duration is met
        // only to within one frame.
        for (float t = 0; t < seconds; t += Frame)
        {
            Engine.Frame(Frame);
        }
    }

    static void Send(byte header, byte order1, byte order2, params float[] values)
    {
        byte[] packet = new byte[24];
        packet[0] = header;
        // The second header byte is fixed, so a caller changes only the first, as 0xa4 does in
        // PacketWithAnotherHeaderChangesNothing.
        packet[1] = 0x5a;
        for (int i = 0; i < 5; i++)
        {
            // The five floats fill bytes 2 to 21, in this machine's byte order, at offsets 2, 6,
            // 10, 14 and 18; values needs at least five entries, or this throws.
            BitConverter.GetBytes(values[i]).CopyTo(packet, 2 + 4 * i);
        }
        packet[22] = order1;
        packet[23] = order2;
        using (UdpClient service = new UdpClient())
        {
            service.Send(packet, 24, new IPEndPoint(IPAddress.Loopback, 100));
        }
    }

    [Fact]
    public void VehiclePacketMovesTheVehiclesAndSetsTheOrders()
    {
        Run(Frame);
        Send(0xa5, 1, 2, 9, 10, 20, -30, 40);
        // The packet arrives on another thread, so this polls for up to 200 rounds of 10 ms, one
        // frame each, until order 1 shows it was taken.
        for (int i = 0; i < 200 && udp.order[0] != 1; i++)
        {
            Thread.Sleep(10);
            Run(Frame);
        }
        Assert.Equal(new[] { 9f, 10, 20, -30, 40 }, udp.ConvertedData);

        float before = sync.CAV3Pos;
        Run(Frame);
        // The test expects a fifth of the gap each frame: from 50 toward -30, CAV3Pos would go to
        // 50 + 0.2 × (-80) = 34.
        Assert.Equal(before + 0.2f * (-30 - before), sync.CAV3Pos, 4);
        Assert.Equal(1, sync.order1);
        Assert.Equal(2, sync.order2);
        Vector3 cav3 = GameObject.Find("CAV3").transform.position;
        Assert.Equal(new[] { 2, 0, sync.CAV3Pos }, new[] { cav3.x, cav3.y, cav3.z });
    }

    [Fact]
    public void PacketWithAnotherHeaderChangesNothing()
    {
        Run(Frame);
        Send(0xa4, 1, 2, 9, 10, 20, -30, 40);
        Thread.Sleep(200);
        Run(Frame);
        // Expected starting values, unchanged because the header did not match.
        Assert.Equal(new[] { 0f, -50, -100, 50, 100 }, udp.ConvertedData);
        Assert.Equal(new byte[] { 3, 3 }, udp.order);
    }

    [Fact]
    public void HeadsetXReachesPedPosAndGoesOutOnPort200()
    {
        using (UdpClient service = new UdpClient(new IPEndPoint(IPAddress.Loopback, 200)))
        {
            GameObject.FindGameObjectWithTag("MainCamera").transform.position = new Vector3(2.5f, 0, 0);
            Run(0.25f);
            // Expects PedPos to keep 4 after 0.25 s and to take the headset's 2.5 after another
            // 0.1 s.
            Assert.Equal(4f, sync.PedPos);
            Run(0.1f);
            Assert.Equal(2.5f, sync.PedPos);

            Run(0.7f);
            service.Client.ReceiveTimeout = 1000;
            IPEndPoint from = null;
            byte[] packet = service.Receive(ref from);
            Assert.Equal(8, packet.Length);
            // Expects the negated x, so 2.5 goes out as -2.5.
            Assert.Equal(-2.5f, BitConverter.ToSingle(packet, 0));
            Assert.Equal(15f, BitConverter.ToSingle(packet, 4), 4);
        }
    }

    [Fact]
    public void PedestrianMovesHalfwayToPedPosEachFrame()
    {
        Transform pedestrian = GameObject.Find("Pedestrian").transform;
        sync.PedPos = -2;
        Run(Frame);
        // From x = 4 toward -2, a halfway step gives 1, and the next gives 1 + (-2 - 1) / 2 =
        // -0.5.
        Assert.Equal(new[] { 1, 0.35f }, new[] { pedestrian.position.x, pedestrian.position.y });
        Run(Frame);
        Assert.Equal(-0.5f, pedestrian.position.x);
    }

    // ahead puts CAV1 and CAV2 at +ahead and CAV3 and CAV4 at -ahead.
    [Theory]
    [InlineData(3, 0, 20, "grey")]
    [InlineData(0, 0, 0, "cross")]
    [InlineData(0, 2, 0, "stop")]
    [InlineData(1, 1, 20, "cross")]
    [InlineData(1, 0, 0, "stop")]
    [InlineData(2, 2, 20, "cross")]
    [InlineData(2, 0, 0, "stop")]
    [InlineData(4, 0, 20, "stop")]
    public void LightsShowLightSelectsChoiceAndBlink(byte order1, byte order2, float ahead, string shown)
    {
        udp.ConvertedData = new[] { 0, ahead, ahead, -ahead, -ahead };
        udp.order = new[] { order1, order2 };
        Run(1.05f);
        Material[] materials = Array.ConvertAll(Crossing.Lights, name => GameObject.Find(name).GetComponent<Renderer>().sharedMaterial);
        Assert.All(materials, material => Assert.Equal(shown, material.name));
        Assert.All(materials, material => Assert.Equal(shown == "grey" ? 0 : 1, material.GetFloat("_Cutoff")));
        Run(0.3f);
        Assert.All(materials, material => Assert.Equal(shown == "grey" ? 0 : 0.128f, material.GetFloat("_Cutoff")));
        // Paint makes three materials for each of the four lights, so 12 means the blinking made
        // no copies.
        Assert.Equal(12, Resources.FindObjectsOfTypeAll<Material>().Length);
    }

    [Fact]
    public void QuitEndsTheReceiveLoopAndFreesThePort()
    {
        Run(Frame);
        Application.Quit();
        Thread.Sleep(500);
        FieldInfo receiver = typeof(UDP).GetField("ReceiveListern", BindingFlags.Instance | BindingFlags.NonPublic);
        Thread last = (Thread)receiver.GetValue(udp);
        Thread.Sleep(100);
        // The receive field must not be replaced after the quit, and its thread must have ended;
        // binding port 100 again throws if the socket is still held.
        Assert.Same(last, receiver.GetValue(udp));
        Assert.False(last.IsAlive);
        new UdpClient(new IPEndPoint(IPAddress.Loopback, 100)).Close();
    }
}
