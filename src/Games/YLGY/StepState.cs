/*
 * Lists three step states: Waiting, Doing and Done.
 */
namespace EvlaLio.Games.YLGY
{
    public enum StepState
    {
        Waiting,
        Doing,
        Done
    }
}
