/*
 * Base for pooled UI screens: pool callbacks are routed to abstract hooks, so OnInit runs on
 * instantiation, OnShow on each spawn and OnHide on each despawn, with isShow following the
 * spawned state. The generic subclass also records one static instance per screen type.
 */
using UnityEngine;

namespace EvlaLio.Games.YLGY
{
    // 界面基类
    public abstract class ScreenBase : MonoBehaviour, IPooledCallback
    {
        public abstract void OnInit();
        public abstract void OnRelased();
        public abstract void OnShow();
        public abstract void OnHide();


        protected static GameManager gm => GameManager.instance;

        public PooledObject pobj { get; set; }
        public bool isShow { get; set; }

        public virtual void Hide()
        {
            // Hiding means despawning through the pool manager, so pobj must already be set.
            gm.mgr_pool.Despawn(pobj);
        }

        void IPooledCallback.OnDespawned()
        {
            this.isShow = false;
            OnHide();
        }

        void IPooledCallback.OnInstantiated()
        {
            Internal_Init();
        }

        void IPooledCallback.OnRelesed()
        {
            OnRelased();
        }

        void IPooledCallback.OnSpawned()
        {
            this.isShow = true;
            OnShow();
        }

        protected virtual void Internal_Init()
        {
            OnInit();
        }
    }

    public abstract class ScreenBase<T> : ScreenBase where T : ScreenBase<T>
    {
        public static T instance { get; private set; }
        protected override void Internal_Init()
        {
            // Each instantiation overwrites the per-type instance before OnInit runs, so OnInit
            // can already use instance.
            ScreenBase<T>.instance = this as T;
            base.Internal_Init();
        }
    }
}
