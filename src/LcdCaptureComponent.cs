using System;

namespace SoftphoneGUI2
{
    /// <summary>
    /// Turns the phone's LCD codes into characters, one character per byte.
    /// </summary>
    class LcdCaptureComponent
    {
        public char SPCharToUnicode(byte code)
        {
            // Control codes show as a space; every other code is the Latin-1 character of the
            // same value.
            if (code < 0x20)
            {
                return ' ';
            }
            return (char)code;
        }
    }
}
