/*
 * Holds one timer-display record decoded from a byte message. ParseDtmData reads the start and end
 * times, a row, column and offset, action and format codes and trailing text, and the current time
 * begins at the start value. Increment advances the current time by one. GetFormattedTime renders
 * it as hours, minutes and seconds through the C runtime's vsprintf into a caller buffer, and
 * GetPositionalData returns the decoded position.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace SoftphoneGUI2
{
    class CDtmState
    {
        private UInt32 mTimeStart;
        private UInt32 mTimeEnd;
        private UInt32 mTimeCurrent;

        private UInt32 mPosRow;
        private UInt32 mPosColumn;
        private UInt32 mPosOffset;

        private UInt32 mInfoAction;
        private UInt32 mInfoFormat;

        private DTM_TIMERFORMAT mpDtmFormats = new DTM_TIMERFORMAT();

        private UInt32 mDtmFormatCount;

        private string mDtmString;

        [DllImport("msvcrt", EntryPoint = "vsprintf", CallingConvention = CallingConvention.Cdecl)]
        static extern int vsprintf([In, Out] char[] str, string format, System.IntPtr args);

        public CDtmState()
        {
            mTimeStart = (0);
            mTimeEnd = (0);
            mTimeCurrent = (0);
            mPosRow = (0);
            mPosColumn = (0);
            mPosOffset = (0);
            mInfoAction = (0);
            mInfoFormat = (0);
            // One format is known: the "%d:%02d'%02d" timer text of GetFormattedTime.
            mDtmFormatCount = (1);
        }

        // デストラクター（古い）
        ~CDtmState()
        {
        }

        public void ParseDtmData(byte[] inp)
        {
            // Fields reach up to byte 18 and the text starts at byte 19, hence the minimum length.
            if (inp.Length < 19)
            {
                throw new ArgumentOutOfRangeException("inp");
            }

            unsafe
            {
                fixed(byte *p1 = inp)
                {

                    // Each time is four big-endian bytes after a mask byte: the start time uses
                    // the mask at 9 and bytes 10–13, and the end time uses the mask at 14 and
                    // bytes 15–18.
                    this.mTimeStart = ParseDword(p1 + 10);
                    this.mTimeEnd = ParseDword(p1 + 15);

                    this.mTimeCurrent = this.mTimeStart;

                    // Bytes 4–8 arrive 1-based and are made 0-based; a 0 byte wraps to
                    // UInt32.MaxValue because the subtraction is unchecked.
                    this.mPosRow = (UInt32)(*(p1 + 4)) - 1;
                    this.mPosColumn = (UInt32)(*(p1 + 5)) - 1;
                    this.mPosOffset = (UInt32)(*(p1 + 6)) - 1;

                    this.mInfoAction = (UInt32)(*(p1 + 8)) - 1;
                    this.mInfoFormat = (UInt32)(*(p1 + 7)) - 1;

                    // The whole array is decoded as ASCII and the 19-byte header is dropped; an
                    // input of exactly 19 bytes leaves an empty string.
                    this.mDtmString = Encoding.ASCII.GetString(inp).Substring(19);

                }
            }
        }

        public void GetFormattedTime(ref char[] out_data)
        {
            if (PTR_ISINVALID(out_data))
            {
                return;
            }

            // Only format code 0, sent as byte 1 at offset 7, produces text; any other code leaves
            // out_data unchanged.
            if (this.mInfoFormat < 0 || this.mInfoFormat >= this.mDtmFormatCount)
            {
                return;
            }

            UInt32 hour = 0;
            UInt32 min = 0;
            UInt32 sec = 0;
            UInt32 temp = this.mTimeCurrent;

            // Example: 3725 s gives sec 5, then temp 3720, min (3720 % 3600) / 60 = 2 and hour 1,
            // printed as 1:02'05.
            sec = temp % 60;
            temp -= sec;

            min = (temp % (60 * 60)) / 60;
            hour = temp / (60 * 60);

            char[] tempChar = new char[255];
            IntPtr[] iArray = new IntPtr[3];
            iArray[0] = new IntPtr(hour);
            iArray[1] = new IntPtr(min);
            iArray[2] = new IntPtr(sec);
            // The three ints are stored in the order the format string consumes them, each in a
            // pointer-sized slot as a va_list holds them (8 bytes in a 64-bit process).
            IntPtr buf = Marshal.AllocCoTaskMem(IntPtr.Size * 3);
            Marshal.Copy(iArray, 0, buf, 3);
            vsprintf(tempChar, "%d:%02d'%02d", buf);
            Marshal.FreeCoTaskMem(buf);
            // The whole 255-character buffer is copied, its padding included.
            MainWindow.CopyMemory(ref out_data, 0, ref tempChar, 0, tempChar.Length);
        }

        public void GetPositionalData(out UInt32 out_col, out UInt32 out_row, out UInt32 out_offset)
        {
            out_col = this.mPosColumn;
            out_row = this.mPosRow;
            out_offset = this.mPosOffset;
        }

        /// <summary>
        /// Bit 3 - i of the mask byte before inp marks byte i as sent one higher, so 1 is
        /// subtracted before the byte is shifted into place. Example: mask 0x08 with bytes 01 01 02
        /// 03 gives 0, 1, 2, 3 and the value 0x00010203, which is 66051.
        /// </summary>
        private unsafe uint ParseDword(byte* inp)
        {
            byte* p1 = inp;
            UInt32 mask = *(p1 - 1);
            UInt32 data = 0;
            UInt32 x = 0;

            for (int i = 0; i < 4; i++)
            {
                x = *(p1 + i);
                if ((mask & (1u << (3 - i))) != 0)
                {
                    x -= 1;
                }

                data += x << 8 * (3 - i);
            }

            return data;
        }

        public bool GetDtmString(ref string out_string)
        {
            out_string = null;
            return false;
        }

        public void Increment()
        {
            // Advances the displayed time by one unit, which GetFormattedTime treats as a second.
            mTimeCurrent++;
        }

        public bool PTR_ISINVALID(char[] p)
        {
            if (p == null)
            {
                return true;
            }

            return false;
        }

        public bool PTR_ISVALID(char[] p)
        {
            if (p != null)
            {
                return true;
            }

            return false;
        }

        private struct DTM_TIMERFORMAT
        {
            char[] format;
            byte myParams;
        }
    }

}
