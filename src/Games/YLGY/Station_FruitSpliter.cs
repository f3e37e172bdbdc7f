/*
 * Sealed StationBase subclass with no members of its own.
 */
using UnityEngine;

namespace EvlaLio.Games.YLGY
{
    public sealed class Station_FruitSpliter : StationBase { }
}
