/*
 * Lists three passerby states, declared from Passerby through Leave.
 */
namespace EvlaLio.Games.YLGY
{
    public enum PasserbyState
    {
        Passerby,
        Ordering,
        Leave
    }
}
