/*
 * Declares a callback type that receives progress as one double value.
 */
namespace evreNia.LCD.CSharp.LCD4.Core
{
    public delegate void LCD4A_UploadImageProgressFunc(double value);
}
