// Stand-in for the socket.io plug-in's SocketIOComponent, SocketIOEvent and JSONObject, handing
// on to the NuGet package SocketIOClient. Events arrive on pool threads; they are queued and the
// game's handlers run in Update, on the main thread, as the plug-in does.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace SocketIO
{
    /// <summary>
    /// Only a flat map of strings is kept; the plug-in's JSONObject can hold nested JSON of any
    /// type.
    /// </summary>
    public class JSONObject
    {
        readonly Dictionary<string, string> values;

        public JSONObject(Dictionary<string, string> values)
        {
            this.values = new Dictionary<string, string>(values);
        }

        public Dictionary<string, string> ToDictionary()
        {
            return new Dictionary<string, string>(values);
        }
    }

    public class SocketIOEvent
    {
        public string name;
        public JSONObject data;

        public SocketIOEvent(string name, JSONObject data)
        {
            this.name = name;
            this.data = data;
        }
    }

    public class SocketIOComponent : MonoBehaviour
    {
        public string url = "http://127.0.0.1:4567";
        SocketIOClient.SocketIO client;
        readonly Dictionary<string, List<Action<SocketIOEvent>>> handlers = new Dictionary<string, List<Action<SocketIOEvent>>>();
        readonly ConcurrentQueue<SocketIOEvent> received = new ConcurrentQueue<SocketIOEvent>();
        Task sending = Task.CompletedTask;

        public bool IsConnected
        {
            get { return client != null && client.Connected; }
        }

        void Awake()
        {
            client = new SocketIOClient.SocketIO(new Uri(url), new SocketIOClient.SocketIOOptions { Reconnection = false });
            foreach (string name in handlers.Keys)
            {
                Listen(name);
            }
        }

        void Start()
        {
            Connect();
        }

        async void Connect()
        {
            try
            {
                await client.ConnectAsync();
                Debug.Log("[socket] connected to " + url);
            }
            catch (Exception e)
            {
                Debug.Log("[socket] connection to " + url + " failed: " + e.Message);
            }
        }

        void Listen(string name)
        {
            client.On(name, ctx =>
            {
                // Only the first argument of an event is read, and it is read as a flat string
                // map.
                received.Enqueue(new SocketIOEvent(name, new JSONObject(ctx.GetValue<Dictionary<string, string>>(0))));
                return Task.CompletedTask;
            });
        }

        public void On(string name, Action<SocketIOEvent> handler)
        {
            if (!handlers.ContainsKey(name))
            {
                handlers[name] = new List<Action<SocketIOEvent>>();
                if (client != null)
                {
                    Listen(name);
                }
            }
            handlers[name].Add(handler);
        }

        public void Emit(string name, JSONObject data)
        {
            if (!IsConnected)
            {
                Debug.Log("[socket] not connected: " + name + " not sent");
                return;
            }
            object[] payload = { data.ToDictionary() };
            // Sent one after another, in the order the game emits them.
            sending = sending.ContinueWith(_ => client.EmitAsync(name, payload)).Unwrap();
        }

        void Update()
        {
            while (received.TryDequeue(out SocketIOEvent e))
            {
                foreach (Action<SocketIOEvent> handler in handlers[e.name].ToArray())
                {
                    try
                    {
                        handler(e);
                    }
                    catch (Exception ex)
                    {
                        Debug.Log(ex.ToString());
                    }
                }
            }
        }

        public void Close()
        {
            if (client != null)
            {
                client.Dispose();
                client = null;
            }
        }

        void OnDestroy()
        {
            Close();
        }

        void OnApplicationQuit()
        {
            Close();
        }
    }
}
