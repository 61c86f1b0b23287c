// Stand-in for Unity's Netcode for GameObjects: a loopback network in which this process is the
// whole network. An RPC simply runs, as it runs on a host; the start connects remote clients and
// delivers their RPCs through ConnectClient and DeliverRpc.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Unity.Netcode
{
    public class ServerRpcAttribute : Attribute { public bool RequireOwnership = true; }

    public class ClientRpcAttribute : Attribute { }

    public class NetworkObject : MonoBehaviour { public ulong OwnerClientId; }

    public class NetworkBehaviour : MonoBehaviour
    {
        public NetworkObject NetworkObject => GetComponent<NetworkObject>();
        public ulong OwnerClientId => NetworkObject != null ? NetworkObject.OwnerClientId : NetworkManager.ServerClientId;
        public bool IsOwner => NetworkManager.Singleton != null && OwnerClientId == NetworkManager.Singleton.LocalClientId;
        public virtual void OnNetworkSpawn() { }
    }

    public abstract class NetworkTransport : MonoBehaviour
    {
        public abstract ulong GetCurrentRtt(ulong clientId);
    }

    public class NetworkConfig
    {
        public NetworkTransport NetworkTransport;
        public GameObject PlayerPrefab;
    }

    public class NetworkSceneManager
    {
        public void LoadScene(string sceneName, UnityEngine.SceneManagement.LoadSceneMode loadSceneMode) =>
            UnityEngine.SceneManagement.SceneManager.LoadScene(sceneName, loadSceneMode);
    }

    public class NetworkManager : MonoBehaviour
    {
        public const ulong ServerClientId = 0;
        public static NetworkManager Singleton;
        public NetworkConfig NetworkConfig = new NetworkConfig();
        public NetworkSceneManager SceneManager = new NetworkSceneManager();
        public ulong LocalClientId;
        public bool IsHost, IsClient;
        readonly List<GameObject> players = new List<GameObject>();

        void Awake() => Singleton = this;

        public bool StartHost()
        {
            IsHost = true;
            return Begin(ServerClientId);
        }

        // Joining a host, which hands this client the id 1.
        public bool StartClient() => Begin(1);

        bool Begin(ulong clientId)
        {
            IsClient = true;
            LocalClientId = clientId;
            ConnectClient(clientId);
            foreach (var inScene in FindObjectsOfType<NetworkObject>().Where(o => !players.Contains(o.gameObject)).ToList()) Spawned(inScene);
            return true;
        }

        // A client connects, and its player object spawns owned by it.
        public void ConnectClient(ulong clientId)
        {
            GameObject player = Instantiate(NetworkConfig.PlayerPrefab);
            player.GetComponent<NetworkObject>().OwnerClientId = clientId;
            players.Add(player);
            Spawned(player.GetComponent<NetworkObject>());
        }

        static void Spawned(NetworkObject networkObject)
        {
            foreach (var behaviour in networkObject.gameObject.components.OfType<NetworkBehaviour>().ToList()) behaviour.OnNetworkSpawn();
        }

        public void Shutdown()
        {
            foreach (var player in players) Destroy(player);
            players.Clear();
            IsHost = IsClient = false;
            LocalClientId = 0;
        }

        // An RPC from a remote peer: runs the named [ServerRpc] or [ClientRpc] method of the object's
        // NetworkBehaviours, with the arguments parsed by the parameters' types.
        public static void DeliverRpc(GameObject target, string method, string[] args)
        {
            foreach (var behaviour in target.components.OfType<NetworkBehaviour>())
            {
                MethodInfo rpc = behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (rpc == null || !rpc.IsDefined(typeof(ServerRpcAttribute)) && !rpc.IsDefined(typeof(ClientRpcAttribute))) continue;
                var parameters = rpc.GetParameters();
                if (parameters.Length != args.Length) throw new ArgumentException(method + " takes " + parameters.Length + " arguments");
                rpc.Invoke(behaviour, parameters.Select((p, i) => Convert.ChangeType(args[i], p.ParameterType, CultureInfo.InvariantCulture)).ToArray());
                return;
            }
            throw new ArgumentException("No RPC " + method + " on " + target.name);
        }
    }
}

namespace Unity.Netcode.Components { }

namespace Unity.Netcode.Transports.UTP
{
    public class UnityTransport : NetworkTransport
    {
        // Every peer is in this process, so a round trip takes no time.
        public override ulong GetCurrentRtt(ulong clientId) => 0;
    }
}
