/*
 * Lists five order stages, declared from Creating through Done.
 */
namespace EvlaLio.Games.YLGY
{
    public enum OrderState
    {
        Creating,
        Spliting,
        Making,
        Pop,
        Done
    }
}
