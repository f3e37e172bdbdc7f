/*
 * Base for game managers: Init once, an optional per-frame Update, and access to the GameManager
 * singleton.
 */
using UnityEngine;

namespace EvlaLio.Games.YLGY
{
    public abstract class MgrBase
    {
        public GameManager gm => GameManager.instance;
        public abstract void Init();
        public virtual void Update() { }

    }
}
