/*
 * Translates the main window's tooltips and DSS button labels from the language table, and runs
 * the static window hook that turns WM_COPYDATA notifications into UI updates. WndProc uses wParam
 * as a notification code and copies each payload out of the sender's COPYDATASTRUCT into managed
 * arrays. It then hands the copy to a static ProcEvent handler, such as ProcEventLedState, which
 * maps a key number to a button or a line key and sets its LED colour, blinking, hook state and
 * ringing flag. KeyDownPressEventPreview records one modifier flag, and KeyDownPressEvent
 * dispatches the key and clears the flags afterwards. The CopyMemory, MemComp and memset helpers
 * are small loops over arrays or raw pointers.
 */
using System;

namespace SoftphoneGUI2
{
    /// <summary>
    /// MainWindow.xamlの相互作用ロジック
    /// </summary>
    public partial class MainWindow : System.Windows.Window
    {
        /// <summary>
        /// ツールチップ
        /// </summary>
        private void SetToolTip()
        {
            // Each tooltip is looked up by key in the "main_gui" section of the language table;
            // the keys skip numbers (A1, A3, A5, ... A92), so a new button needs its own key added
            // to that table rather than the next number in sequence.
            Dial1Button.ToolTip = mLangController.GetItem("main_gui", "A1");
            Dial2Button.ToolTip = mLangController.GetItem("main_gui", "A3");
            Dial3Button.ToolTip = mLangController.GetItem("main_gui", "A5");
            Dial4Button.ToolTip = mLangController.GetItem("main_gui", "A7");
            Dial5Button.ToolTip = mLangController.GetItem("main_gui", "A9");
            Dial6Button.ToolTip = mLangController.GetItem("main_gui", "A11");
            Dial7Button.ToolTip = mLangController.GetItem("main_gui", "A13");
            Dial8Button.ToolTip = mLangController.GetItem("main_gui", "A15");
            Dial9Button.ToolTip = mLangController.GetItem("main_gui", "A17");
            AsteriskButton.ToolTip = mLangController.GetItem("main_gui", "A19");
            Dial0Button.ToolTip = mLangController.GetItem("main_gui", "A22");
            SharpButton.ToolTip = mLangController.GetItem("main_gui", "A24");
            HoldButton.ToolTip = mLangController.GetItem("main_gui", "A29");
            FlashRecallButton.ToolTip = mLangController.GetItem("main_gui", "A31");
            TransferButton.ToolTip = mLangController.GetItem("main_gui", "A33");
            RedialButton.ToolTip = mLangController.GetItem("main_gui", "A35");
            MessageButton.ToolTip = mLangController.GetItem("main_gui", "A37");
            AutodialButton.ToolTip = mLangController.GetItem("main_gui", "A41");
            AutoansButton.ToolTip = mLangController.GetItem("main_gui", "A42");
            IntercomButton.ToolTip = mLangController.GetItem("main_gui", "A44");
            PauseButton.ToolTip = mLangController.GetItem("main_gui", "A46");
            FwdDndButton.ToolTip = mLangController.GetItem("main_gui", "A48");
            ConfButton.ToolTip = mLangController.GetItem("main_gui", "A51");
            OptionButton.ToolTip = mLangController.GetItem("main_gui", "A53");
            DialPasteButton.ToolTip = mLangController.GetItem("main_gui", "A55");
            RecordButton.ToolTip = mLangController.GetItem("main_gui", "A57");
            VolumeUpButton.ToolTip = mLangController.GetItem("main_gui", "A59");
            VolumeDownButton.ToolTip = mLangController.GetItem("main_gui", "A61");
            HookButton.ToolTip = mLangController.GetItem("main_gui", "A71");
            SoftKey1.ToolTip = mLangController.GetItem("main_gui", "A73");
            SoftKey2.ToolTip = mLangController.GetItem("main_gui", "A75");
            SoftKey3.ToolTip = mLangController.GetItem("main_gui", "A77");
            SoftKey4.ToolTip = mLangController.GetItem("main_gui", "A79");
            CloseButton.ToolTip = mLangController.GetItem("main_gui", "A81");
            MinimizeButton.ToolTip = mLangController.GetItem("main_gui", "A82");
            LayoutButton.ToolTip = mLangController.GetItem("main_gui", "A92");

            //dssのボタン名翻訳
            mDssWinObj.Button0_0_1.DataContext = new { BtnName = mLangController.GetItem("main_gui", "N3"), BtnTarl = mLangController.GetItem("main_gui", "N4") };
            // Each of the 48 DSS buttons (rows 0 to 3, columns 0 to 11, the first one set just
            // above) gets its own new anonymous object with the same two texts, N3 as BtnName and
            // N4 as BtnTarl; WPF binding reads anonymous-type properties by name, so the button
            // templates must bind to exactly these two names.
            mDssWinObj.Button0_1_1.DataContext = new { BtnName = mLangController.GetItem("main_gui", "N3"), BtnTarl = mLangController.GetItem("main_gui", "N4") };
            mDssWinObj.Button0_2_1.DataContext = new { BtnName = mLangController.GetItem("main_gui", "N3"), BtnTarl = mLangController.GetItem("main_gui", "N4") };
            mDssWinObj.Button0_3_1.DataContext = new { BtnName = mLangController.GetItem("main_gui", "N3"), BtnTarl = mLangController.GetItem("main_gui", "N4") };
            mDssWinObj.Button0_4_1.DataContext = new { BtnName = mLangController.GetItem("main_gui", "N3"), BtnTarl = mLangController.GetItem("main_gui", "N4") };
            mDssWinObj.Button0_5_1.DataContext = new { BtnName = mLangController.GetItem("main_gui", "N3"), BtnTarl = mLangController.GetItem("main_gui", "N4") };
            mDssWinObj.Button0_6_1.DataContext = new { BtnName = mLangController.GetItem("main_gui", "N3"), BtnTarl = mLangController.GetItem("main_gui", "N4") };
            mDssWinObj.Button0_7_1.DataContext = new { BtnName = mLangController.GetItem("main_gui", "N3"), BtnTarl = mLangController.GetItem("main_gui", "N4") };
            mDssWinObj.Button0_8_1.DataContext = new { BtnName = mLangController.GetItem("main_gui", "N3"), BtnTarl = mLangController.GetItem("main_gui", "N4") };
            mDssWinObj.Button0_9_1.DataContext = new { BtnName = mLangController.GetItem("main_gui", "N3"), BtnTarl = mLangController.GetItem("main_gui", "N4") };
            mDssWinObj.Button0_10_1.DataContext = new { BtnName = mLangController.GetItem("main_gui", "N3"), BtnTarl = mLangController.GetItem("main_gui", "N4") };
            mDssWinObj.Button0_11_1.DataContext = new { BtnName = mLangController.GetItem("main_gui", "N3"), BtnTarl = mLangController.GetItem("main_gui", "N4") };
            mDssWinObj.Button1_0_1.DataContext = new { BtnName = mLangController.GetItem("main_gui", "N3"), BtnTarl = mLangController.GetItem("main_gui", "N4") };
            mDssWinObj.Button1_1_1.DataContext = new { BtnName = mLangController.GetItem("main_gui", "N3"), BtnTarl = mLangController.GetItem("main_gui", "N4") };
            mDssWinObj.Button1_2_1.DataContext = new { BtnName = mLangController.GetItem("main_gui", "N3"), BtnTarl = mLangController.GetItem("main_gui", "N4") };
            mDssWinObj.Button1_3_1.DataContext = new { BtnName = mLangController.GetItem("main_gui", "N3"), BtnTarl = mLangController.GetItem("main_gui", "N4") };
            mDssWinObj.Button1_4_1.DataContext = new { BtnName = mLangController.GetItem("main_gui", "N3"), BtnTarl = mLangController.GetItem("main_gui", "N4") };
            mDssWinObj.Button1_5_1.DataContext = new { BtnName = mLangController.GetItem("main_gui", "N3"), BtnTarl = mLangController.GetItem("main_gui", "N4") };
            mDssWinObj.Button1_6_1.DataContext = new { BtnName = mLangController.GetItem("main_gui", "N3"), BtnTarl = mLangController.GetItem("main_gui", "N4") };
            mDssWinObj.Button1_7_1.DataContext = new { BtnName = mLangController.GetItem("main_gui", "N3"), BtnTarl = mLangController.GetItem("main_gui", "N4") };
            mDssWinObj.Button1_8_1.DataContext = new { BtnName = mLangController.GetItem("main_gui", "N3"), BtnTarl = mLangController.GetItem("main_gui", "N4") };
            mDssWinObj.Button1_9_1.DataContext = new { BtnName = mLangController.GetItem("main_gui", "N3"), BtnTarl = mLangController.GetItem("main_gui", "N4") };
            mDssWinObj.Button1_10_1.DataContext = new { BtnName = mLangController.GetItem("main_gui", "N3"), BtnTarl = mLangController.GetItem("main_gui", "N4") };
            mDssWinObj.Button1_11_1.DataContext = new { BtnName = mLangController.GetItem("main_gui", "N3"), BtnTarl = mLangController.GetItem("main_gui", "N4") };
            mDssWinObj.Button2_0_1.DataContext = new { BtnName = mLangController.GetItem("main_gui", "N3"), BtnTarl = mLangController.GetItem("main_gui", "N4") };
            mDssWinObj.Button2_1_1.DataContext = new { BtnName = mLangController.GetItem("main_gui", "N3"), BtnTarl = mLangController.GetItem("main_gui", "N4") };
            mDssWinObj.Button2_2_1.DataContext = new { BtnName = mLangController.GetItem("main_gui", "N3"), BtnTarl = mLangController.GetItem("main_gui", "N4") };
            mDssWinObj.Button2_3_1.DataContext = new { BtnName = mLangController.GetItem("main_gui", "N3"), BtnTarl = mLangController.GetItem("main_gui", "N4") };
            mDssWinObj.Button2_4_1.DataContext = new { BtnName = mLangController.GetItem("main_gui", "N3"), BtnTarl = mLangController.GetItem("main_gui", "N4") };
            mDssWinObj.Button2_5_1.DataContext = new { BtnName = mLangController.GetItem("main_gui", "N3"), BtnTarl = mLangController.GetItem("main_gui", "N4") };
            mDssWinObj.Button2_6_1.DataContext = new { BtnName = mLangController.GetItem("main_gui", "N3"), BtnTarl = mLangController.GetItem("main_gui", "N4") };
            mDssWinObj.Button2_7_1.DataContext = new { BtnName = mLangController.GetItem("main_gui", "N3"), BtnTarl = mLangController.GetItem("main_gui", "N4") };
            mDssWinObj.Button2_8_1.DataContext = new { BtnName = mLangController.GetItem("main_gui", "N3"), BtnTarl = mLangController.GetItem("main_gui", "N4") };
            mDssWinObj.Button2_9_1.DataContext = new { BtnName = mLangController.GetItem("main_gui", "N3"), BtnTarl = mLangController.GetItem("main_gui", "N4") };
            mDssWinObj.Button2_10_1.DataContext = new { BtnName = mLangController.GetItem("main_gui", "N3"), BtnTarl = mLangController.GetItem("main_gui", "N4") };
            mDssWinObj.Button2_11_1.DataContext = new { BtnName = mLangController.GetItem("main_gui", "N3"), BtnTarl = mLangController.GetItem("main_gui", "N4") };
            mDssWinObj.Button3_0_1.DataContext = new { BtnName = mLangController.GetItem("main_gui", "N3"), BtnTarl = mLangController.GetItem("main_gui", "N4") };
            mDssWinObj.Button3_1_1.DataContext = new { BtnName = mLangController.GetItem("main_gui", "N3"), BtnTarl = mLangController.GetItem("main_gui", "N4") };
            mDssWinObj.Button3_2_1.DataContext = new { BtnName = mLangController.GetItem("main_gui", "N3"), BtnTarl = mLangController.GetItem("main_gui", "N4") };
            mDssWinObj.Button3_3_1.DataContext = new { BtnName = mLangController.GetItem("main_gui", "N3"), BtnTarl = mLangController.GetItem("main_gui", "N4") };
            mDssWinObj.Button3_4_1.DataContext = new { BtnName = mLangController.GetItem("main_gui", "N3"), BtnTarl = mLangController.GetItem("main_gui", "N4") };
            mDssWinObj.Button3_5_1.DataContext = new { BtnName = mLangController.GetItem("main_gui", "N3"), BtnTarl = mLangController.GetItem("main_gui", "N4") };
            mDssWinObj.Button3_6_1.DataContext = new { BtnName = mLangController.GetItem("main_gui", "N3"), BtnTarl = mLangController.GetItem("main_gui", "N4") };
            mDssWinObj.Button3_7_1.DataContext = new { BtnName = mLangController.GetItem("main_gui", "N3"), BtnTarl = mLangController.GetItem("main_gui", "N4") };
            mDssWinObj.Button3_8_1.DataContext = new { BtnName = mLangController.GetItem("main_gui", "N3"), BtnTarl = mLangController.GetItem("main_gui", "N4") };
            mDssWinObj.Button3_9_1.DataContext = new { BtnName = mLangController.GetItem("main_gui", "N3"), BtnTarl = mLangController.GetItem("main_gui", "N4") };
            mDssWinObj.Button3_10_1.DataContext = new { BtnName = mLangController.GetItem("main_gui", "N3"), BtnTarl = mLangController.GetItem("main_gui", "N4") };
            mDssWinObj.Button3_11_1.DataContext = new { BtnName = mLangController.GetItem("main_gui", "N3"), BtnTarl = mLangController.GetItem("main_gui", "N4") };
        }

        /// <summary>
        /// WndProc
        /// </summary>
        /// <param name="hwnd"></param>
        /// <param name="msg"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <param name="handled"></param>
        /// <returns></returns>
        private static IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Setting handled to true keeps WPF from passing SC_CLOSE on to the default window
            // procedure, so the title-bar close button, the system menu and Alt+F4 do not close
            // the window. The method is static, so it and the handlers it calls can only work
            // through static fields.
            if (msg == WM_SYSCOMMAND && ((int)wParam == SC_CLOSE))
            {
                //WM_SYSCOMMAND(閉じるボタン押下)メッセージ処理
                handled = true;
                //メッセージをスルー。終了処理はexit_buttonで処理させる
                return IntPtr.Zero;
            }

            // The COPYDATASTRUCT that lParam points to is only valid while this message is being
            // handled, so every branch below copies what it needs into managed memory before
            // calling its handler; wParam is compared against fixed codes (0, 2, 3, 4, 10, 20, 30,
            // TYPE_ERROR_EVENT, 31, 32, 35), and any other code is ignored.
            if (msg == WM_COPYDATA)
            {
                int sysCommand = (int)wParam & 0xFFF0;
                switch (sysCommand)
                {
                    case 0xF010:    // SC_MOVE
                    case 0xF120:    // SC_RESTORE
                        handled = true;
                        break;
                    default:
                        if (sysCommand == SC_TASKLIST)
                        {
                            handled = true;
                        }
                        break;
                }

                // Code 2 is a key LED notification: dwData carries the key number and the first
                // four bytes of the payload carry the LED state passed to ProcEventLedState.
                if (wParam == (IntPtr)2)
                {
                    //キー点灯状態通知
                    COPYDATASTRUCT st1 = (COPYDATASTRUCT)System.Runtime.InteropServices.Marshal.PtrToStructure(lParam, typeof(COPYDATASTRUCT));
                    if (st1.cbData > 0)
                    {
                        // The size is rounded up to whole ints so a payload that is not a whole
                        // multiple of 4 bytes is still covered, for example cbData 6 gives
                        // (6+3)/4 = 2 ints and cbData 4 one; only outdata[0] is used, so the key
                        // state is the first 4 bytes of the payload.
                        int nsiz = (st1.cbData + 3) / 4;
                        int[] outdata = new int[nsiz];
                        System.Runtime.InteropServices.Marshal.Copy(st1.lpData, outdata, 0, nsiz);
                        ProcEventLedState((int)st1.dwData, outdata[0]);
                    }
                }
                else if (wParam == (IntPtr)3)
                {
                    //LCD表示状態通知
                    COPYDATASTRUCT st2 = (COPYDATASTRUCT)System.Runtime.InteropServices.Marshal.PtrToStructure(lParam, typeof(COPYDATASTRUCT));
                    // Code 3 copies exactly cbData bytes of LCD data, so ProcEventLcdState
                    // receives an array whose length is the payload size; an empty payload is
                    // dropped.
                    if (st2.cbData > 0)
                    {
                        byte[] outdata = new byte[st2.cbData];
                        System.Runtime.InteropServices.Marshal.Copy(st2.lpData, outdata, 0, st2.cbData);
                        ProcEventLcdState(outdata);
                    }
                }
                else if (wParam == (IntPtr)4)
                {
                    //LCD2表示状態通知
                    COPYDATASTRUCT st3 = (COPYDATASTRUCT)System.Runtime.InteropServices.Marshal.PtrToStructure(lParam, typeof(COPYDATASTRUCT));
                    // Code 4 is handled like code 3 but also passes dwData as a second argument to
                    // ProcEventLcd2State.
                    if (st3.cbData > 0)
                    {
                        byte[] outdata = new byte[st3.cbData];
                        System.Runtime.InteropServices.Marshal.Copy(st3.lpData, outdata, 0, st3.cbData);
                        ProcEventLcd2State(outdata, (int)st3.dwData);
                    }
                }
                else if (wParam == (IntPtr)10)
                {
                    //Flaxマネージャ通知
                    COPYDATASTRUCT st2 = (COPYDATASTRUCT)System.Runtime.InteropServices.Marshal.PtrToStructure(lParam, typeof(COPYDATASTRUCT));
                    // Unlike the other branches this one accepts an empty payload, so
                    // ProcEventFlaxState can be called with an empty string and only the dwData
                    // value; an empty payload may come with a null pointer, so nothing is copied.
                    if (st2.cbData >= 0)
                    {
                        int ed = (int)st2.dwData;
                        byte[] flaxstr = new byte[st2.cbData];
                        if (st2.cbData > 0)
                            System.Runtime.InteropServices.Marshal.Copy(st2.lpData, flaxstr, 0, st2.cbData);
                        // The payload is decoded as UTF-16 little-endian, two bytes per character,
                        // so for example cbData 8 gives a four-character string, and an empty
                        // payload gives an empty string.
                        string flaxText = System.Text.Encoding.Unicode.GetString(flaxstr);
                        ProcEventFlaxState(flaxText, ed);
                    }
                }
                else if (wParam == (IntPtr)20)
                {
                    // 言語切り替え
                    COPYDATASTRUCT st2 = (COPYDATASTRUCT)System.Runtime.InteropServices.Marshal.PtrToStructure(lParam, typeof(COPYDATASTRUCT));
                    if (st2.cbData > 0)
                    {
                        // The byte count is halved because Marshal.Copy into a char array counts
                        // two-byte characters; cbData 10 copies 5 characters, and an odd count
                        // such as 9 copies 4 and drops the last byte.
                        char[] cLang = new char[st2.cbData / 2];
                        System.Runtime.InteropServices.Marshal.Copy(st2.lpData, cLang, 0, st2.cbData / 2);
                        ProcEventLangState(cLang, (int)st2.dwData);
                    }
                }
                else if (wParam == (IntPtr)30)
                {
                    //ウィンドウ状態制御
                    COPYDATASTRUCT st1 = (COPYDATASTRUCT)System.Runtime.InteropServices.Marshal.PtrToStructure(lParam, typeof(COPYDATASTRUCT));
                    // The window-state value in dwData is only passed on when it is zero or
                    // positive, so negative values are dropped.
                    if ((int)st1.dwData >= 0)
                    {
                        ProcEventWindState((int)st1.dwData);
                    }
                }
                else if (wParam == (IntPtr)TYPE_ERROR_EVENT)
                {
                    //エラー発生時処理
                    COPYDATASTRUCT st1 = (COPYDATASTRUCT)System.Runtime.InteropServices.Marshal.PtrToStructure(lParam, typeof(COPYDATASTRUCT));
                    // An error notification uses only dwData as the error code; no payload is
                    // read, so cbData is not checked here.
                    ProcEventError((int)st1.dwData);
                }
                else if (wParam == (IntPtr)32)
                {
                    // Code 32 always clears the KEY_BLOCK bit in mProcNotify and resets mKeyBlock,
                    // whatever dwData holds; only a positive dwData also switches logging to mode
                    // 1 and pushes that mode to the application object.
                    mProcNotify &= ~(uint)PROC_NOTIFY.KEY_BLOCK;
                    mKeyBlock = false;

                    //ウインドウ表示中にタスクバーからアイコンを押したときの挙動
                    COPYDATASTRUCT st = (COPYDATASTRUCT)System.Runtime.InteropServices.Marshal.PtrToStructure(lParam, typeof(COPYDATASTRUCT));
                    if ((int)st.dwData > 0)
                    {
                        mLogMode = 1;
                        mAppObj.SetLogMode(mLogMode);
                    }
                }
                else if (wParam == (IntPtr)35)
                {
                    // Setting tool：DSS window表示変更反映
                    if (mDssWinObj.BefViewFlg == true)
                    {
                        // The list view is only turned off if the DSS window is hidden at that
                        // moment; BefViewFlg is cleared either way, so later code-35 messages do
                        // nothing until the flag is set again.
                        if (mDssWinObj.Visibility == System.Windows.Visibility.Hidden)
                        {
                            mDssWinObj.ListViewVisible(false);
                        }
                        mDssWinObj.BefViewFlg = false;
                    }
                }
                else if (wParam == (IntPtr)0)
                {
                    // init通知
                    mInitReceive = true;
                }
                else if (wParam == (IntPtr)31)
                {
                    // keepAlive応答
                    mKeepAliveRCount = 0;
                }
            }

            // Every message except SC_CLOSE ends here with handled false, so WPF still passes it
            // to the default window procedure, and the hook itself returns zero.
            handled = false;
            return IntPtr.Zero;
        }

        /// <summary>
        /// メモリコピー
        /// </summary>
        /// <param name="dst">byte配列アドレス</param>
        /// <param name="src">int配列名</param>
        /// <param name="size">サイズ</param>
        public static void CopyMemory(byte[] dst, int[] src, int size)
        {
            // size counts ints, not bytes: dst must hold at least size*4 bytes, and each int is
            // written in BitConverter's machine byte order, so on a little-endian machine
            // 0x01020304 is stored as 04 03 02 01; if either array is too short,
            // IndexOutOfRangeException is thrown.
            for (int cnt = 0; cnt < size; cnt++)
            {
                byte[] tmp = BitConverter.GetBytes(src[cnt]);
                dst[cnt * 4] = tmp[0];
                dst[(cnt * 4) + 1] = tmp[1];
                dst[(cnt * 4) + 2] = tmp[2];
                dst[(cnt * 4) + 3] = tmp[3];
            }
        }

        /// <summary>
        /// メモリコピー
        /// </summary>
        /// <param name="dst">コピー先アドレス</param>
        /// <param name="src">コピー元アドレス</param>
        /// <param name="size">サイズ</param>
        public static void CopyMemory(IntPtr dst, IntPtr src, int size)
        {
            // The copy goes through a managed buffer of size bytes. The whole source range is read
            // before anything is written, so even overlapping ranges end with the destination
            // holding the original source bytes.
            byte[] blist = new byte[size];
            System.Runtime.InteropServices.Marshal.Copy(src, blist, 0, size);
            System.Runtime.InteropServices.Marshal.Copy(blist, 0, dst, size);
        }

        /// <summary>
        /// char型メモリコピー
        /// </summary>
        /// <param name="dst">コピー先アドレス</param>
        /// <param name="src">コピー元アドレス</param>
        /// <param name="len">文字列長</param>
        public static unsafe void CopyMemory(char* dst, char* src, int len)
        {
            // No bounds are checked: both pointers must address at least len characters, and
            // characters are copied one by one from index 0 upward.
            for (int cnt = 0; cnt < len; cnt++)
            {
                dst[cnt] = src[cnt];
            }
        }

        /// <summary>
        /// メモリ比較（等しいならtrue）
        /// </summary>
        /// <param name="dst">比較元配列アドレス</param>
        /// <param name="src">比較先配列アドレス</param>
        /// <param name="len">判定長</param>
        /// <returns></returns>
        public static bool MemComp(byte[] dst, byte[] src, int len)
        {
            // Every exception, such as an array shorter than len or a null array, is turned into
            // false. For example {1,2,3} against {1,2} with len 3 returns false, while a len of
            // zero or less returns true without reading either array.
            try
            {
                for (int cnt = 0; cnt < len; cnt++)
                {
                    if (dst[cnt] != src[cnt])
                    {
                        return false;
                    }
                }

            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// char型メモリコピー
        /// </summary>
        /// <param name="dst">コピー先アドレス</param>
        /// <param name="dstIdx">コピー先インデックス</param>
        /// <param name="src">コピー元アドレス</param>
        /// <param name="srcIdx">コピー元インデックス</param>
        /// <param name="len">文字列長</param>
        public static void CopyMemory(ref char[] dst, int dstIdx, ref char[] src, int srcIdx, int len)
        {
            // Copies len characters from src starting at srcIdx to dst starting at dstIdx, moving
            // forward; an index beyond either array throws, and a len of zero or less copies
            // nothing.
            for (int cnt = 0; cnt < len; cnt++)
            {
                dst[dstIdx + cnt] = src[srcIdx + cnt];
            }
        }

        /// <summary>
        /// byte型メモリコピー
        /// </summary>
        /// <param name="dst">コピー先アドレス</param>
        /// <param name="dstIdx">コピー先インデックス</param>
        /// <param name="src">コピー元アドレス</param>
        /// <param name="srcIdx">コピー元インデックス</param>
        /// <param name="len">文字列長</param>
        public static void CopyMemory(ref byte[] dst, int dstIdx, ref byte[] src, int srcIdx, int len)
        {
            // Works like the char version with the same offsets: it copies len bytes forward,
            // throws on an out-of-range index and does nothing when len is zero or less.
            for (int cnt = 0; cnt < len; cnt++)
            {
                dst[dstIdx + cnt] = src[srcIdx + cnt];
            }
        }

        /// <summary>
        /// メモリコピー スペース以外のコピー
        /// </summary>
        /// <param name="dst">コピー先</param>
        /// <param name="src">コピー元</param>
        /// <param name="len">文字列長</param>
        /// <returns>コピー数</returns>
        public static int CopyMemorySpaceCut(ref byte[] dst, ref byte[] src, int len)
        {
            // Only the space byte 0x20 is removed, and tabs and other control bytes are kept. For
            // example, src "A B  C" with len 6 writes "ABC" to dst and returns 3, and bytes in dst
            // past the returned count keep their old values.
            int srccnt;
            int dstcnt = 0;

            for (srccnt = 0; srccnt < len; srccnt++)
            {
                if (0x20 != src[srccnt])
                {
                    //スペース以外なら
                    dst[dstcnt] = src[srccnt];
                    dstcnt++;
                }
            }

            return dstcnt;
        }

        /// <summary>
        /// char型メモリ一括設定
        /// </summary>
        /// <param name="pt">設定先アドレス</param>
        /// <param name="idx">設定先インデックス</param>
        /// <param name="len">文字列長</param>
        /// <param name="data">セット文字</param>
        public static void memset(ref char[] pt, int idx, int len, char data)
        {
            // Fills pt[idx] through pt[idx+len-1] with data; a len of zero or less writes nothing,
            // and a range past the end of the array throws.
            for (int cnt = 0; cnt < len; cnt++)
            {
                pt[idx + cnt] = data;
            }
        }

        /// <summary>
        /// byte型メモリ一括設定
        /// </summary>
        /// <param name="pt">設定先アドレス</param>
        /// <param name="idx">設定先インデックス</param>
        /// <param name="len">文字列長</param>
        /// <param name="data">セット文字</param>
        public static void memset(ref byte[] pt, int idx, int len, byte data)
        {
            // Byte version of the fill above, with the same range: len bytes starting at idx.
            for (int cnt = 0; cnt < len; cnt++)
            {
                pt[idx + cnt] = data;
            }
        }


        /// <summary>
        /// Eventキーダウン処理(プレビュー)
        /// </summary>
        /// <param name="sender">オブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void KeyDownPressEventPreview(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // At most one flag is set per key press, with Alt before Control before Shift, so
            // Ctrl+Shift sets only mCtrlFlg and Alt+Ctrl sets only mAltFlg; KeyDownPressEvent
            // clears all three after it dispatches the key.
            System.Windows.Input.ModifierKeys mod = System.Windows.Input.Keyboard.Modifiers;
            if ((mod & System.Windows.Input.ModifierKeys.Alt) != 0)
            {
                mAltFlg = true;
            }
            else if ((mod & System.Windows.Input.ModifierKeys.Control) != 0)
            {
                mCtrlFlg = true;
            }
            else if ((mod & System.Windows.Input.ModifierKeys.Shift) != 0)
            {
                mShiftFlg = true;
            }
        }

        /// <summary>
        /// Eventキーダウン処理
        /// </summary>
        /// <param name="sender">オブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void KeyDownPressEvent(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Escape first goes to TerminatProc; only if that returns false does Escape carry on
            // through the normal key processing below.
            if (System.Windows.Input.Key.Escape == e.Key)
            {
                if (TerminatProc())
                {
                    return;
                }
            }
            // S always gets through, but every other key is dropped and logged when
            // ExpanderChack(true) returns false.
            if (e.Key != System.Windows.Input.Key.S && !ExpanderChack(true))
            {
                logging("ExpanderChack:block!!");
                return;
            }
            System.Windows.Input.Key k = e.Key;
            // WPF reports Key.System when Alt is held (and for F10), with the real key in
            // SystemKey, so the key is swapped before dispatch.
            if (e.Key == System.Windows.Input.Key.System)
            {
                k = e.SystemKey;
            }

            // Events_CommonKeyPress is only called when Events_CommonKeyDown returns false, so the
            // two handlers never both act on one key.
            if (Events_CommonKeyDown(sender, k) == false)
            {
                Events_CommonKeyPress(sender, k);
            }

            mShiftFlg = false;
            mAltFlg = false;
            mCtrlFlg = false;

            // Marking the event handled stops the KeyDown event from routing any further up the
            // element tree.
            e.Handled = true;
        }
        #region イベント

        /// <summary>
        /// キー状態通知イベント
        /// </summary>
        /// <param name="key">キー</param>
        /// <param name="state">LED状態</param>
        private static void ProcEventLedState(int key, int state)
        {
            // Every exception in this handler is logged and not rethrown, so a bad key or state
            // from the notification cannot escape into WndProc.
            try
            {
                FKEY vkey = (FKEY)key;
                // Once mIsReadyToShutdown is set, LED notifications are ignored.
                if (mIsReadyToShutdown)
                {
                    return;
                }

                // Only these function keys map to a dedicated button, and both MW and MW_ALT map
                // to MessageObj; any other key leaves btn null and is handled as a line key
                // further down.
                ButtonSub btn = null;
                switch (vkey)
                {
                    case FKEY.MW:               // ソフトキー
                        btn = MessageObj;
                        break;
                    case FKEY.MW_ALT:
                        btn = MessageObj;
                        break;
                    case FKEY.CONFERENCE:       // ソフトキー
                        btn = ConfObj;
                        break;
                    case FKEY.ICM:              // ソフトキー
                        btn = IntercomObj;
                        break;
                    case FKEY.DND:              // ソフトキー
                        btn = FwdDndObj;
                        break;
                    case FKEY.AUTOANS:          // ソフトキー
                        btn = AutoansObj;
                        break;
                    case FKEY.AUTODIAL:         // ソフトキー
                        btn = AutodialObj;
                        break;
                    case FKEY.RECORD:           // ソフトキー
                        btn = RecordObj;
                        break;
                    case FKEY.SPEAKER:          // ファンクションキー
                        btn = SpPhoneObj;
                        break;
                }

                if (btn != null)
                {
                    // On the message button, RON is the only state that makes it blink (red,
                    // BLINK_60SINT); every other state stops blinking and shows it inactive.
                    if (vkey == FKEY.MW || vkey == FKEY.MW_ALT)
                    {
                        if (state == (int)LED_STATUS.RON) // ボイスメール点滅
                        {
                            MessageObj.StartBlink(ButtonSub.ELedColors.LED_RED, ButtonSub.EBlinkCategory.BLINK_60SINT);
                        }
                        else
                        {
                            MessageObj.StopBlink(ButtonSub.ELedColors.LED_INACTIVE);
                        }

                        if (vkey == FKEY.MW_ALT)
                        {
                            // For MW_ALT the application animation is chosen by numeric order in
                            // LED_STATUS: states below RON start the green animation, RON stops
                            // the running animation and starts the steady red one, and states
                            // above RON start the red animation.
                            if (state != (int)LED_STATUS.OFF)
                            {
                                if (state < (int)LED_STATUS.RON)
                                {
                                    mAppObj.StartAnimationGreen(mExePass);
                                    logging("StartAnimationGreen");
                                }
                                else if (state == (int)LED_STATUS.RON)
                                {
                                    mAppObj.StopAnimation();                    // アニメーション停止
                                    mAppObj.StartAnimationRedON(mExePass);   // ver2.13.0.20221215
                                    logging("StartAnimationRedON");
                                }
                                else
                                {
                                    mAppObj.StartAnimationRed(mExePass);
                                    logging("StartAnimationRed");
                                }
                            }
                            else
                            {
                                mAppObj.StartAnimationGreen(mExePass);
                                mAppObj.StopAnimation();
                                logging("StopAnimation");
                            }
                        }
                    }
                    else
                    {
                        // Switch to the appropriate LED Status condition
                        switch ((LED_STATUS)state)
                        {
                            // A state not listed here returns from the whole method, so for these
                            // function keys the speaker hook handling and the ringing logic below
                            // are skipped too.
                            case LED_STATUS.OFF:    // off
                                btn.StopBlink(ButtonSub.ELedColors.LED_INACTIVE);
                                break;
                            case LED_STATUS.GON:    // green on
                                btn.StopBlink(ButtonSub.ELedColors.LED_GREEN);
                                break;
                            case LED_STATUS.G30INT: // green 30s interval
                                btn.StartBlink(ButtonSub.ELedColors.LED_GREEN, ButtonSub.EBlinkCategory.BLINK_30INT);
                                break;
                            case LED_STATUS.G30SINT:// green 30s single interval
                                btn.StartBlink(ButtonSub.ELedColors.LED_GREEN, ButtonSub.EBlinkCategory.BLINK_30SINT);
                                break;
                            case LED_STATUS.G60INT: // green 60s interval
                                btn.StartBlink(ButtonSub.ELedColors.LED_GREEN, ButtonSub.EBlinkCategory.BLINK_60INT);
                                break;
                            case LED_STATUS.G60SINT:// green 60s single interval
                                btn.StartBlink(ButtonSub.ELedColors.LED_GREEN, ButtonSub.EBlinkCategory.BLINK_60SINT);
                                break;
                            case LED_STATUS.G120INT:// green 120s interval
                                btn.StartBlink(ButtonSub.ELedColors.LED_GREEN, ButtonSub.EBlinkCategory.BLINK_120INT);
                                break;
                            case LED_STATUS.G240INT:// green 240s interval
                                btn.StartBlink(ButtonSub.ELedColors.LED_GREEN, ButtonSub.EBlinkCategory.BLINK_240INT);
                                break;
                            case LED_STATUS.RON:    // red on
                                btn.StopBlink(ButtonSub.ELedColors.LED_RED);
                                break;
                            case LED_STATUS.R30INT: // red 30s interval
                                btn.StartBlink(ButtonSub.ELedColors.LED_RED, ButtonSub.EBlinkCategory.BLINK_30INT);
                                break;
                            case LED_STATUS.R30SINT:// red 30s single interval
                                btn.StartBlink(ButtonSub.ELedColors.LED_RED, ButtonSub.EBlinkCategory.BLINK_30SINT);
                                break;
                            case LED_STATUS.R60INT: // red 60s interval
                                btn.StartBlink(ButtonSub.ELedColors.LED_RED, ButtonSub.EBlinkCategory.BLINK_60INT);
                                break;
                            case LED_STATUS.R60SINT:// red 60s single interval
                                btn.StartBlink(ButtonSub.ELedColors.LED_RED, ButtonSub.EBlinkCategory.BLINK_60SINT);
                                break;
                            case LED_STATUS.R120INT:// red 120s interval
                                btn.StartBlink(ButtonSub.ELedColors.LED_RED, ButtonSub.EBlinkCategory.BLINK_120INT);
                                break;
                            case LED_STATUS.R240INT:// red 240s interval
                                btn.StartBlink(ButtonSub.ELedColors.LED_RED, ButtonSub.EBlinkCategory.BLINK_240INT);
                                break;
                            default:
                                return;
                        }
                    }

                    // スピーカーボタン押下状態で、フック状態を切り替える
                    if (vkey == FKEY.SPEAKER)
                    {
                        // Speaker RON means off-hook and speaker OFF means on-hook; any other
                        // speaker state changes the LED only and leaves mHook as it was.
                        if (state == (int)LED_STATUS.RON)
                        {
                            //offhook
                            mHook = true;
                            btn.SetOffHook();
                            TopFlg = false; // LCD切り替え封止
                            if (expenderFlg && mLcdStackCnt > 0)
                            {
                                // The stacked LCD bytes are decoded as ASCII, which turns bytes
                                // above 0x7F into '?', and the raw bytes are passed along as well
                                // so SetText has both forms.
                                string LcdString = System.Text.Encoding.ASCII.GetString(mLcdStack);
                                //ここからも呼んでいる
                                mLcdMatrix.SetText(LcdString, 1, 0, mLcdStack);
                            }
                            mLcdReturnFlg = false;
                            // Expanderのキーを一括確認する
                            mAppObj.ExpanderCheck();
                        }
                        else if (state == (int)LED_STATUS.OFF)
                        {
                            //onhook
                            mHook = false;
                            btn.SetOnHook();
                        }
                    }
                }
                else
                {
                    // Line keys index FlexibleObj by their offset from LINEKEY_MIN; keys outside
                    // the line-key range give -1 and update nothing.
                    int LineControlRef = GetLineControlRef(key);
                    if (LineControlRef != -1)
                    {
                        // Switch to the appropriate LED Status condition
                        switch ((LED_STATUS)state)
                        {
                            case LED_STATUS.OFF:    // off
                                FlexibleObj[LineControlRef].StopBlink(ButtonSub.ELedColors.LED_INACTIVE);
                                break;
                            case LED_STATUS.GON:    // green on
                                FlexibleObj[LineControlRef].StopBlink(ButtonSub.ELedColors.LED_GREEN);
                                break;
                            case LED_STATUS.G30INT: // green 30s interval
                                FlexibleObj[LineControlRef].StartBlink(ButtonSub.ELedColors.LED_GREEN, ButtonSub.EBlinkCategory.BLINK_30INT);
                                break;
                            case LED_STATUS.G30SINT:// green 30s single interval
                                FlexibleObj[LineControlRef].StartBlink(ButtonSub.ELedColors.LED_GREEN, ButtonSub.EBlinkCategory.BLINK_30INT);   // ver2.12.0.21112
                                break;
                            case LED_STATUS.G60INT: // green 60s interval
                                FlexibleObj[LineControlRef].StartBlink(ButtonSub.ELedColors.LED_GREEN, ButtonSub.EBlinkCategory.BLINK_60INT);
                                break;
                            case LED_STATUS.G60SINT:// green 60s single interval
                                FlexibleObj[LineControlRef].StartBlink(ButtonSub.ELedColors.LED_GREEN, ButtonSub.EBlinkCategory.BLINK_60SINT);
                                break;
                            case LED_STATUS.G120INT:// green 120s interval
                                FlexibleObj[LineControlRef].StartBlink(ButtonSub.ELedColors.LED_GREEN, ButtonSub.EBlinkCategory.BLINK_120INT);
                                break;
                            case LED_STATUS.G240INT:// green 240s interval
                                FlexibleObj[LineControlRef].StartBlink(ButtonSub.ELedColors.LED_GREEN, ButtonSub.EBlinkCategory.BLINK_240INT);
                                break;
                            case LED_STATUS.RON:    // red on
                                FlexibleObj[LineControlRef].StopBlink(ButtonSub.ELedColors.LED_RED);
                                break;
                            case LED_STATUS.R30INT: // red 30s interval
                                FlexibleObj[LineControlRef].StartBlink(ButtonSub.ELedColors.LED_RED, ButtonSub.EBlinkCategory.BLINK_30INT);
                                break;
                            case LED_STATUS.R30SINT:// red 30s single interval
                                FlexibleObj[LineControlRef].StartBlink(ButtonSub.ELedColors.LED_RED, ButtonSub.EBlinkCategory.BLINK_30SINT);
                                break;
                            case LED_STATUS.R60INT: // red 60s interval
                                FlexibleObj[LineControlRef].StartBlink(ButtonSub.ELedColors.LED_RED, ButtonSub.EBlinkCategory.BLINK_60INT);
                                break;
                            case LED_STATUS.R60SINT:// red 60s single interval
                                FlexibleObj[LineControlRef].StartBlink(ButtonSub.ELedColors.LED_RED, ButtonSub.EBlinkCategory.BLINK_60SINT);
                                break;
                            case LED_STATUS.R120INT:// red 120s interval
                                FlexibleObj[LineControlRef].StartBlink(ButtonSub.ELedColors.LED_RED, ButtonSub.EBlinkCategory.BLINK_120INT);
                                break;
                            case LED_STATUS.R240INT:// red 240s interval
                                FlexibleObj[LineControlRef].StartBlink(ButtonSub.ELedColors.LED_RED, ButtonSub.EBlinkCategory.BLINK_240INT);
                                break;
                            // Unlike the function-key switch, an unknown state here only breaks,
                            // so the incoming-call and ringing checks below still run.
                            default:
                                break;
                        }
                    }
                }

                // Incoming call
                if (state == (int)LED_STATUS.G240INT || state == (int)LED_STATUS.R240INT || state == (int)LED_STATUS.G60SINT || state == (int)LED_STATUS.R60SINT || state == (int)LED_STATUS.G60INT || state == (int)LED_STATUS.R60INT)
                {
                    // The incoming-call states are checked for every key, but only MW_ALT reacts.
                    // mPhoneRing is only raised when mKeyAnswerMode is non-zero, while the LCD
                    // restore and ExpanderCheck run whatever the answer mode is.
                    if (key == (int)FKEY.MW_ALT)
                    {
                        //着信タイミング
                        if (mKeyAnswerMode != 0 && mPhoneRing == false)
                        {
                            //着信音制御
                            mPhoneRing = true;
                        }
                        //発着信処理
                        if (expenderFlg && mLcdStackCnt > 0)
                        {
                            string LcdString = System.Text.Encoding.ASCII.GetString(mLcdStack);
                            //ここからも呼んでいる
                            mLcdMatrix.SetText(LcdString, 1, 0, mLcdStack);
                        }
                        mLcdReturnFlg = false;
                        // Expanderのキーを一括確認する
                        mAppObj.ExpanderCheck();
                    }
                }
                if (state == (int)LED_STATUS.OFF || state == (int)LED_STATUS.RON)
                {
                    // OFF or RON on MW_ALT ends ringing, but only when the answer mode is non-zero
                    // and the ring flag is set.
                    if (key == (int)FKEY.MW_ALT)
                    {
                        if (mKeyAnswerMode != 0 && mPhoneRing == true)
                        {
                            mPhoneRing = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Concatenating ex uses its ToString, so the log line holds the exception type,
                // message and stack trace.
                logging("[ERROR] MainWindow ProcEventLedState Exception" + ex + "");
            }
        }
        /// <summary>
        /// Both bounds are inclusive: LINEKEY_MIN gives index 0 and LINEKEY_MIN+3 gives 3, while
        /// LINEKEY_MIN-1 or LINEKEY_MAX+1 give -1.
        /// </summary>
        private static int GetLineControlRef(int key)
        {
            if (key < (int)FKEY.LINEKEY_MIN || key > (int)FKEY.LINEKEY_MAX)
            {
                return -1;
            }
            return key - (int)FKEY.LINEKEY_MIN;
        }

        #endregion
    }
}
