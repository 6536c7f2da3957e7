/*
 * Levels 0 to 3; Green, Yellow and Red reuse the values of Min, Medium and Max.
 */
namespace evreNia.Contracts.LED
{
    public enum StatusDisplayType
    {
        None = 0,

        Min = 1,

        Medium = 2,

        Max = 3,

        Green = Min,
        Yellow = Medium,
        Red = Max
    }
}
