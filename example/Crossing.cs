// The start: does the host's part for the scripts in src/. It lays out the scene as Unity would load it,
// starts the server in the place of the NetworkManager's own HUD and runs the frames in real time. The
// headset's stand-in is standard input (each line a number, the camera's x; an empty line or the end of
// input quits), and the renderer's is a line printed twice a second.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using Mirror;
using UnityEngine;

public static class Crossing
{
    static readonly string[] Vehicles = { "CAV1", "CAV2", "CAV3", "CAV4" };
    public static readonly string[] Lights = { "Signal", "Signal1", "Signal2", "Signal3" };

    public static NetworkManager BuildScene()
    {
        UDP udp = new GameObject("UDP").AddComponent<UDP>();
        GameObject sync = new GameObject("SyncVars");
        sync.AddComponent<SyncVars>();
        udp.obj = sync;

        NetworkManager manager = new GameObject("NetworkManager").AddComponent<NetworkManager>();
        manager.gameObject.AddComponent<MirrorStart>();
        new GameObject("Player").AddComponent<EmptyPlayer>().isLocalPlayer = true;
        new GameObject("Main Camera").tag = "MainCamera";

        Place<CAV1Move>(Vehicles[0], -6).obj = sync;
        Place<CAV2Move>(Vehicles[1], -2).obj = sync;
        Place<CAV3Move>(Vehicles[2], 2).obj = sync;
        Place<CAV4Move>(Vehicles[3], 6).obj = sync;
        Place<PedSim>("Pedestrian", 4).obj = sync;

        SignalSetting light = Place<SignalSetting>(Lights[0], -8);
        light.obj = sync;
        Paint(light.gameObject, out light.MatStop, out light.MatCross, out light.MatGrey);
        SignalSetting1 light1 = Place<SignalSetting1>(Lights[1], 8);
        light1.obj = sync;
        Paint(light1.gameObject, out light1.MatStop, out light1.MatCross, out light1.MatGrey);
        SignalSetting2 light2 = Place<SignalSetting2>(Lights[2], -8);
        light2.obj = sync;
        Paint(light2.gameObject, out light2.MatStop, out light2.MatCross, out light2.MatGrey);
        SignalSetting3 light3 = Place<SignalSetting3>(Lights[3], 8);
        light3.obj = sync;
        Paint(light3.gameObject, out light3.MatStop, out light3.MatCross, out light3.MatGrey);
        return manager;
    }

    static T Place<T>(string name, float x) where T : MonoBehaviour, new()
    {
        GameObject placed = new GameObject(name);
        placed.transform.position = new Vector3(x, 0, 0);
        return placed.AddComponent<T>();
    }

    // Each light gets its own materials: the blink flips the materials it is given.
    static void Paint(GameObject light, out Material stop, out Material cross, out Material grey)
    {
        stop = new Material { name = "stop" };
        cross = new Material { name = "cross" };
        grey = new Material { name = "grey" };
        light.AddComponent<Renderer>().material = grey;
    }

    public static void Main()
    {
        BuildScene().StartServer();
        Transform headset = GameObject.FindGameObjectWithTag("MainCamera").transform;
        BlockingCollection<string> typed = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while (!string.IsNullOrEmpty(line = Console.ReadLine()))
            {
                typed.Add(line);
            }
            typed.CompleteAdding();
        }).Start();

        Stopwatch clock = Stopwatch.StartNew();
        float printed = 0;
        while (!typed.IsCompleted)
        {
            string line;
            float x;
            while (typed.TryTake(out line))
            {
                if (float.TryParse(line, NumberStyles.Float, CultureInfo.InvariantCulture, out x))
                {
                    headset.position = new Vector3(x, 0, 0);
                }
            }
            Thread.Sleep(16);
            Engine.Frame((float)clock.Elapsed.TotalSeconds - Time.time);
            if (Time.time - printed >= 0.5f)
            {
                printed = Time.time;
                Print();
            }
        }
        Application.Quit();
    }

    static void Print()
    {
        Console.WriteLine("vehicles z {0} | pedestrian x {1:0.00} | lights {2}",
            string.Join(" ", Vehicles.Select(v => GameObject.Find(v).transform.position.z.ToString("0.00"))),
            GameObject.Find("Pedestrian").transform.position.x,
            string.Join(", ", Lights.Select(l => GameObject.Find(l).GetComponent<Renderer>().sharedMaterial).Select(m => m.name + " " + m.GetFloat("_Cutoff"))));
    }
}
