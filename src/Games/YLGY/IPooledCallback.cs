/*
 * Contract for pooled objects: each one holds its PooledObject and receives callbacks when
 * instantiated, spawned, despawned and released.
 */
using UnityEngine;


namespace EvlaLio.Games.YLGY
{
    public interface IPooledCallback
    {
        PooledObject pobj { get; set; }

        void OnInstantiated();

        void OnSpawned();

        void OnDespawned();

        void OnRelesed();
    }
}
