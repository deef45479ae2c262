/*
 * Stand-in for Photon Fusion: one peer in host mode, written for the game's scripts to run
 * without the network library. [Networked] properties are plain properties, an [Rpc] method is a
 * plain call (every target is this peer), and after each frame the runner calls the
 * [OnChangedRender] method of every networked property whose value changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Fusion
{
    [AttributeUsage(AttributeTargets.Property)]
    public class NetworkedAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class OnChangedRenderAttribute : Attribute
    {
        public OnChangedRenderAttribute(string methodName)
        {
            MethodName = methodName;
        }

        public string MethodName { get; }
    }

    public enum RpcSources
    {
        StateAuthority,
        InputAuthority,
        All
    }

    public enum RpcTargets
    {
        StateAuthority,
        InputAuthority,
        All
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class RpcAttribute : Attribute
    {
        public RpcAttribute(RpcSources sources, RpcTargets targets)
        {
        }
    }

    public struct _32
    {
    }

    public struct _64
    {
    }

    public struct NetworkString<TSize> where TSize : struct
    {
        private readonly string value;

        public NetworkString(string value)
        {
            this.value = value;
        }

        public static implicit operator NetworkString<TSize>(string value)
        {
            return new NetworkString<TSize>(value);
        }

        public override string ToString()
        {
            return value ?? "";
        }
    }

    public struct PlayerRef : IEquatable<PlayerRef>
    {
        private int index;

        public static PlayerRef None
        {
            get { return default(PlayerRef); }
        }

        public static PlayerRef FromIndex(int index)
        {
            return new PlayerRef { index = index };
        }

        public bool Equals(PlayerRef other) { return index == other.index; }
        public override bool Equals(object other) { return other is PlayerRef p && Equals(p); }
        public override int GetHashCode() { return index; }
        public static bool operator ==(PlayerRef a, PlayerRef b) { return a.index == b.index; }
        public static bool operator !=(PlayerRef a, PlayerRef b) { return a.index != b.index; }
        public override string ToString() { return $"[Player:{index}]"; }
    }

    public interface IPlayerJoined
    {
        void PlayerJoined(PlayerRef player);
    }

    public class SimulationBehaviour : MonoBehaviour
    {
        public NetworkRunner Runner { get; internal set; }
    }

    public class NetworkBehaviour : SimulationBehaviour
    {
        public NetworkObject Object { get; internal set; }

        public bool HasInputAuthority
        {
            get { return Object != null && Object.HasInputAuthority; }
        }

        public virtual void Spawned()
        {
        }
    }

    public class NetworkObject : MonoBehaviour
    {
        public NetworkRunner Runner { get; internal set; }
        public PlayerRef InputAuthority { get; internal set; }

        public bool HasInputAuthority
        {
            get { return Runner != null && InputAuthority == Runner.LocalPlayer; }
        }

        // The host holds the state of every object.
        public bool HasStateAuthority
        {
            get { return true; }
        }
    }

    public class NetworkTransform : NetworkBehaviour
    {
        public void Teleport(Vector3? position = null, Quaternion? rotation = null)
        {
            if (position.HasValue)
            {
                transform.position = position.Value;
            }
            if (rotation.HasValue)
            {
                transform.rotation = rotation.Value;
            }
        }
    }

    public class NetworkRunner : MonoBehaviour
    {
        private readonly List<Watch> watches = new List<Watch>();

        public delegate void OnBeforeSpawned(NetworkRunner runner, NetworkObject obj);

        private class Watch
        {
            public NetworkBehaviour behaviour;
            public PropertyInfo property;
            public string method;
            public object last;
        }

        public bool IsServer
        {
            get { return true; }
        }

        public bool IsRunning { get; private set; }

        public PlayerRef LocalPlayer
        {
            get { return PlayerRef.FromIndex(1); }
        }

        // Hosts the match: the scene's network objects join this runner, then the local player joins.
        public void StartGame()
        {
            IsRunning = true;
            foreach (NetworkObject sceneObject in FindObjectsOfType<NetworkObject>())
            {
                sceneObject.Runner = this;
            }
            SimulationBehaviour[] behaviours = FindObjectsOfType<SimulationBehaviour>();
            Attach(behaviours);
            foreach (IPlayerJoined joined in behaviours.OfType<IPlayerJoined>())
            {
                joined.PlayerJoined(LocalPlayer);
            }
        }

        public NetworkObject Spawn(NetworkObject prefab, Vector3? position = null, Quaternion? rotation = null, PlayerRef? inputAuthority = null)
        {
            return Spawn(prefab.gameObject, position, rotation, inputAuthority);
        }

        public NetworkObject Spawn(GameObject prefab, Vector3? position = null, Quaternion? rotation = null, PlayerRef? inputAuthority = null, OnBeforeSpawned onBeforeSpawned = null)
        {
            if (prefab == null || prefab.GetComponent<NetworkObject>() == null)
            {
                Debug.LogError("Spawn: the prefab is not a NetworkObject");
                return null;
            }
            return TakeIn(Instantiate(prefab, position ?? prefab.transform.position, rotation ?? prefab.transform.rotation), inputAuthority, onBeforeSpawned);
        }

        // Takes an object of the scene into the match as Spawn takes a prefab's copy (for the host).
        public NetworkObject TakeIn(GameObject instance, PlayerRef? inputAuthority = null, OnBeforeSpawned onBeforeSpawned = null)
        {
            NetworkObject networkObject = instance.GetComponent<NetworkObject>();
            networkObject.Runner = this;
            networkObject.InputAuthority = inputAuthority ?? PlayerRef.None;
            onBeforeSpawned?.Invoke(this, networkObject);
            Attach(instance.GetComponentsInChildren<SimulationBehaviour>(true));
            return networkObject;
        }

        public void Despawn(NetworkObject networkObject)
        {
            Destroy(networkObject.gameObject);
        }

        public void Shutdown()
        {
            IsRunning = false;
        }

        private void Attach(SimulationBehaviour[] behaviours)
        {
            foreach (SimulationBehaviour behaviour in behaviours)
            {
                behaviour.Runner = this;
            }
            foreach (NetworkBehaviour behaviour in behaviours.OfType<NetworkBehaviour>())
            {
                behaviour.Object = behaviour.GetComponentInParent<NetworkObject>();
                foreach (PropertyInfo property in behaviour.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    var changed = property.GetCustomAttribute<OnChangedRenderAttribute>();
                    if (changed != null)
                    {
                        watches.Add(new Watch { behaviour = behaviour, property = property, method = changed.MethodName, last = property.GetValue(behaviour) });
                    }
                }
                behaviour.Spawned();
            }
        }

        private void LateUpdate()
        {
            watches.RemoveAll(w => w.behaviour == null);
            foreach (Watch watch in watches.ToArray())
            {
                object now = watch.property.GetValue(watch.behaviour);
                if (IsRunning && !Equals(now, watch.last))
                {
                    watch.last = now;
                    Engine.Send(watch.behaviour, watch.method);
                }
            }
        }
    }
}
