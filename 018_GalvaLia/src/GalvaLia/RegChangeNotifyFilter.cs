/*
 * Values are distinct bits, so combining them works: Key | Value is 5.
 */
namespace GalvaLia
{
    [System.Flags]
    public enum RegChangeNotifyFilter : int
    {
        Key = 1,
        Attribute = 2,
        Value = 4,
        Security = 8,
    }
}
