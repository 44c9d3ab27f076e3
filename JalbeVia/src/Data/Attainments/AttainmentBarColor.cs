/*
 * Names three bar colours, numbered 0 to 2, with Green the default.
 */
namespace JalbeVia.Data.Attainments
{
    public enum AttainmentBarColor
    {
        Green,
        Orange,
        Purple
    }
}
