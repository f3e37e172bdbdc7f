/*
 * Sealed StationBase subclass; all of its fields and behaviour come from StationBase.
 */
using UnityEngine;

namespace EvlaLio.Games.YLGY
{
    public sealed class Station_Waiter : StationBase { }
}
