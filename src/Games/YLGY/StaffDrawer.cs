/*
 * Holds a StaffProxy; SetUpProxy stores it and returns the drawer for chaining.
 */
using UnityEngine;

namespace EvlaLio.Games.YLGY
{
    public class StaffDrawer : MonoBehaviour
    {
        public StaffProxy proxy { get; set; }

        public StaffDrawer SetUpProxy(StaffProxy proxy)
        {
            this.proxy = proxy;

            return this;
        }
    } 
}
