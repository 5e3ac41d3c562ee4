/*
 * Names three combat elements as an enum numbered from zero.
 */
namespace LANREVO.Combat
{
    public enum Elements
    {
        Fart,
        Cheese,
        Emo
    }
}
