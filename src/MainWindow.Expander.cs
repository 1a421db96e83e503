/*
 * Handles the main window's expander panel, soft-key locks and several button clicks, turning user
 * actions into numbered commands sent through SendProcCom. Click handlers first pass SetWaitTimer,
 * and most then call TerminatProc, which clears any pending key-block, open-panel or
 * awaiting-return state and swallows that click. ExpanderOpen and ExpanderClose toggle the panel
 * through expenderFlg and swap tab images for the selected expenderNo, while ExpanderModeUp and
 * ExpanderModeDown step the static NaviMode through the navigation levels. NaviModeChack fills
 * NaviNo from LCD lines, and ExpanderModeUp later reads it at the cursor position.
 * SpecialMenuPattern and the Check functions compare LCD byte buffers with fixed byte patterns.
 */
using System;                       
using System.IO;                    
using System.Windows;
using System.Windows.Interop;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

using System.ComponentModel;

namespace SoftphoneGUI2
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// スペシャルメニューの初期化: "PROG ... END" の画面では、END キーを消して封止する
        /// (ウィンドウは自身の閉じるボタンで閉じる)。
        /// </summary>
        private void InitSpecialMenuPattern()
        {
            // Holds a single entry, so SpecialMenuPattern tests exactly one screen; MaxSpMenuInfo
            // below is taken from this array's length.
            menuInfo = new SpecialMenuInfo[1];
            // This literal is 24 bytes long: PROG fills columns 0–3, spaces run to column 17, and
            // END plus three spaces fill columns 18–23, matching the 24 bytes SpecialMenuPattern
            // compares.
            menuInfo[0].menu = System.Text.Encoding.ASCII.GetBytes("PROG              END   ");
            // Per soft-key slot 0–3: a nonzero value marks that slot's label to be blanked and its
            // key locked, here only slot 3.
            menuInfo[0].DelMenu = new byte[] { 0, 0, 0, 1 };
            // Start column of each slot's label; 0xff means the slot is left alone, so slots 1 and
            // 2 keep whatever lock state they had.
            menuInfo[0].Index = new byte[] { 0, 0xff, 0xff, 18 };
            // Label widths: slot 3 starts at 18 with length 6 and so covers columns 18–23, the END
            // label and its trailing spaces.
            menuInfo[0].Len = new byte[] { 6, 0, 0, 6 };
            MaxSpMenuInfo = menuInfo.Length;
        }

        /// <summary>
        /// Returns true on the first entry whose 24 bytes match chr, after editing chr in place
        /// through ref. With the one entry: slot 0 is unlocked, slots 1–2 are untouched, and slot 3
        /// is blanked and locked.
        /// </summary>
        private Boolean SpecialMenuPattern(ref byte[] chr, ref int[] RetCnt)
        {

            for (int i = 0; i < MaxSpMenuInfo; i++)
            {

                // Only the first 24 bytes are compared, so chr must hold at least 24 bytes.
                if (MemComp(chr, menuInfo[i].menu, 24) == true)
                {
                    //システムモード
                    for (int i2 = 0; i2 < 4; i2++)
                    {
                        if (menuInfo[i].DelMenu[i2] != 0)
                        {
                            //除外
                            memset(ref chr, menuInfo[i].Index[i2], menuInfo[i].Len[i2], 0x20);
                            // A true entry locks the matching soft-key shortcut; SoftKeyClear,
                            // HideSoftKey and ExpanderOpen set the same flags.
                            this.SoftKeyShortCutRock[i2] = true;
                        }
                        else
                        {
                            // A slot that is neither deleted nor marked 0xff has its lock
                            // released, so that key works again on this screen.
                            if (menuInfo[i].Index[i2] != 0xff)
                            {
                                this.SoftKeyShortCutRock[i2] = false;
                            }
                        }
                    }
                    return (true);
                }

            }
            // No entry matched: chr and every lock flag are left unchanged.
            return (false);

        }
        /// <summary>
        /// Returns true when the area_len bytes of chr, copied by CopyMemorySpaceCut, match one of
        /// six fixed byte patterns exactly.
        /// </summary>
        private Boolean CheckPROG(byte[] chr, int area_len, int data_len)
        {

			byte[] pattern1 = new byte[]{0x50, 0x52, 0x4f, 0x47};

			byte[] pattern2 = new byte[]{0x9d, 0x50, 0x4f, 0x8b, 0x50};

			byte[] pattern3 = new byte[]{0x50, 0x72, 0x6f, 0x67};

			byte[] pattern4 = new byte[]{0x8d, 0x50, 0x4f, 0x8b};

			byte[] pattern5 = new byte[]{0x4f, 0x48, 0x4a, 0x2e};

			byte[] pattern6 = new byte[]{0x50, 0x72, 0x6f, 0x67, 0x2e};

			byte[] chr_bak = new byte[area_len];
			// cmplen is the length CopyMemorySpaceCut returns for the copy; every pattern test
			// below compares only that many bytes of chr_bak.
			int cmplen = CopyMemorySpaceCut(ref chr_bak, ref chr, area_len);

			// The length test comes first and && short-circuits, so MemComp runs only for patterns
			// of exactly cmplen bytes. For example, a cmplen of 5 can match only pattern2 or
			// pattern6.
			if((cmplen == pattern1.Length) && (MemComp(pattern1, chr_bak, cmplen) == true))
				return (true);
			else if((cmplen == pattern2.Length) && (MemComp(pattern2, chr_bak, cmplen) == true))
				return (true);
			else if((cmplen == pattern3.Length) && (MemComp(pattern3, chr_bak, cmplen) == true))
				return (true);
			else if ((cmplen == pattern4.Length) && (MemComp(pattern4, chr_bak, cmplen) == true))
				return (true);
			else if ((cmplen == pattern5.Length) && (MemComp(pattern5, chr_bak, cmplen) == true))
				return (true);
			else if ((cmplen == pattern6.Length) && (MemComp(pattern6, chr_bak, cmplen) == true))
				return (true);
			else
				return false;

        }


        /// <summary>
        /// Same scheme as CheckPROG with 23 patterns of 4 to 7 bytes; the first pattern whose
        /// length and bytes both match returns true.
        /// </summary>
        private Boolean CheckSTORE(byte[] chr, int area_len, int data_len)
        {

			byte[] pattern1 = new byte[]{0x53, 0x54, 0x4f, 0x52, 0x45};

			byte[] pattern2 = new byte[]{0x53, 0x61, 0x76, 0x65};

			byte[] pattern3 = new byte[]{0x4d, 0x45, 0x4d, 0x2e};

			byte[] pattern4 = new byte[]{0x4d, 0x45, 0x4d, 0x4f};

			byte[] pattern5 = new byte[]{0x4f, 0x50, 0x53, 0x4c, 0x4e};

			byte[] pattern6 = new byte[]{0x53, 0x50, 0x41, 0x52, 0x41};

			byte[] pattern7 = new byte[]{0x54, 0x41, 0x4c, 0x4c};

			byte[] pattern8 = new byte[]{0x4c, 0x41, 0x47, 0x52, 0x45};

			byte[] pattern9 = new byte[]{0x47, 0x45, 0x4d, 0x54};

			byte[] pattern10 = new byte[]{0x4d, 0x45, 0x4d, 0x4f, 0x52};

			byte[] pattern11 = new byte[]{0x4b, 0x41, 0x54, 0x41, 0x58};

			byte[] pattern12 = new byte[]{0x48, 0x46, 0x5a, 0x41};

			byte[] pattern13 = new byte[]{0x99, 0x96, 0x45, 0x50};

			byte[] pattern14 = new byte[]{0x43, 0x4f, 0x58, 0x50};

			byte[] pattern15 = new byte[]{0x5a, 0x41, 0x50, 0x49, 0x53};

			byte[] pattern16 = new byte[]{0x55, 0x6c, 0x6f, 0xf7};

			byte[] pattern17 = new byte[]{0x55, 0x4c, 0x4f, 0xf7};

			byte[] pattern18 = new byte[]{0x54, 0xd2, 0x52, 0x4f, 0x4c};

			byte[] pattern19 = new byte[]{0x53, 0x4c, 0x56, 0x53, 0x54};

			byte[] pattern20 = new byte[]{0x53, 0x41, 0x47, 0x4c};

			byte[] pattern21 = new byte[]{0x41, 0x54, 0x4d, 0x49, 0x4e, 0x54, 0xb7};

			byte[] pattern22 = new byte[]{0x53, 0x68, 0x72, 0x61, 0x6e, 0x69};

			byte[] pattern23 = new byte[]{0x53, 0x50, 0x52, 0x45, 0x4d, 0x49};

			byte[] chr_bak = new byte[area_len];
			// A cmplen of 0 or of a length no pattern has, such as 3, skips every MemComp call and
			// ends in false.
			int cmplen = CopyMemorySpaceCut(ref chr_bak, ref chr, area_len);

			// Each test returns as soon as it matches, so the order of patterns does not change
			// the result, only how many compares run.
			if((cmplen == pattern1.Length) && (MemComp(pattern1, chr_bak, cmplen) == true))
				return (true);
			if((cmplen == pattern2.Length) && (MemComp(pattern2, chr_bak, cmplen) == true))
				return (true);
			if((cmplen == pattern3.Length) && (MemComp(pattern3, chr_bak, cmplen) == true))
				return (true);
			if((cmplen == pattern4.Length) && (MemComp(pattern4, chr_bak, cmplen) == true))
				return (true);
			if((cmplen == pattern5.Length) && (MemComp(pattern5, chr_bak, cmplen) == true))
				return (true);
			if((cmplen == pattern6.Length) && (MemComp(pattern6, chr_bak, cmplen) == true))
				return (true);
			if((cmplen == pattern7.Length) && (MemComp(pattern7, chr_bak, cmplen) == true))
				return (true);
			if((cmplen == pattern8.Length) && (MemComp(pattern8, chr_bak, cmplen) == true))
				return (true);
			if((cmplen == pattern9.Length) && (MemComp(pattern9, chr_bak, cmplen) == true))
				return (true);
			if((cmplen == pattern10.Length) && (MemComp(pattern10, chr_bak, cmplen) == true))
				return (true);
			if((cmplen == pattern11.Length) && (MemComp(pattern11, chr_bak, cmplen) == true))
				return (true);
			if((cmplen == pattern12.Length) && (MemComp(pattern12, chr_bak, cmplen) == true))
				return (true);
			if((cmplen == pattern13.Length) && (MemComp(pattern13, chr_bak, cmplen) == true))
				return (true);
			if((cmplen == pattern14.Length) && (MemComp(pattern14, chr_bak, cmplen) == true))
				return (true);
			if((cmplen == pattern15.Length) && (MemComp(pattern15, chr_bak, cmplen) == true))
				return (true);
			if((cmplen == pattern16.Length) && (MemComp(pattern16, chr_bak, cmplen) == true))
				return (true);
			if((cmplen == pattern17.Length) && (MemComp(pattern17, chr_bak, cmplen) == true))
				return (true);
			if((cmplen == pattern18.Length) && (MemComp(pattern18, chr_bak, cmplen) == true))
				return (true);
			if((cmplen == pattern19.Length) && (MemComp(pattern19, chr_bak, cmplen) == true))
				return (true);
			if((cmplen == pattern20.Length) && (MemComp(pattern20, chr_bak, cmplen) == true))
				return (true);
			if((cmplen == pattern21.Length) && (MemComp(pattern21, chr_bak, cmplen) == true))
				return (true);
			if((cmplen == pattern22.Length) && (MemComp(pattern22, chr_bak, cmplen) == true))
				return (true);
			if((cmplen == pattern23.Length) && (MemComp(pattern23, chr_bak, cmplen) == true))
				return (true);
			else
				return (false);
        }

        /// <summary>
        /// Same scheme as CheckPROG with 14 patterns of 3 to 5 bytes; pattern6 is the only 3-byte
        /// one, so a cmplen of 3 can match nothing else.
        /// </summary>
        private Boolean CheckMENU(byte[] chr, int area_len, int data_len)
        {

			byte[] pattern1 = new byte[]{0x4d, 0x45, 0x4e, 0x55};

			byte[] pattern2 = new byte[]{0x4d, 0x65, 0x6e, 0xf5};

			byte[] pattern3 = new byte[]{0x4d, 0x45, 0x4e, 0x59};

			byte[] pattern4 = new byte[]{0x4d, 0x45, 0x4e, 0x4f, 0x59};

			byte[] pattern5 = new byte[]{0x4d, 0x45, 0x4e, 0x86};

			byte[] pattern6 = new byte[]{0x49, 0x5a, 0x42};

			byte[] pattern7 = new byte[]{0x4d, 0x45, 0x48, 0xaa};

			byte[] pattern8 = new byte[]{0x4d, 0x45, 0x4e, 0x49, 0x55};

			byte[] pattern9 = new byte[]{0x4d, 0x65, 0x6e, 0x75};

			byte[] pattern10 = new byte[]{0x4d, 0x45, 0x4e, 0x86, 0x86};

			byte[] pattern11 = new byte[]{0x49, 0x5a, 0x56, 0xc1, 0x4c};

			byte[] pattern12 = new byte[]{0x4d, 0x45, 0x4e, 0x87};

			byte[] pattern13 = new byte[]{0x4d, 0x45, 0x4e, 0x49};

			byte[] pattern14 = new byte[]{0x4d, 0x45, 0x4e, 0xf5};

			byte[] chr_bak = new byte[area_len];
			// chr_bak is sized from area_len, which the caller sets to the width of the field
			// being checked.
			int cmplen = CopyMemorySpaceCut(ref chr_bak, ref chr, area_len);

			if((cmplen == pattern1.Length) && (MemComp(pattern1, chr_bak, cmplen) == true))
				return (true);
			if((cmplen == pattern2.Length) && (MemComp(pattern2, chr_bak, cmplen) == true))
				return (true);
			if((cmplen == pattern3.Length) && (MemComp(pattern3, chr_bak, cmplen) == true))
				return (true);
			if((cmplen == pattern4.Length) && (MemComp(pattern4, chr_bak, cmplen) == true))
				return (true);
			if((cmplen == pattern5.Length) && (MemComp(pattern5, chr_bak, cmplen) == true))
				return (true);
			if((cmplen == pattern6.Length) && (MemComp(pattern6, chr_bak, cmplen) == true))
				return (true);
			if((cmplen == pattern7.Length) && (MemComp(pattern7, chr_bak, cmplen) == true))
				return (true);
			if((cmplen == pattern8.Length) && (MemComp(pattern8, chr_bak, cmplen) == true))
				return (true);
			if((cmplen == pattern9.Length) && (MemComp(pattern9, chr_bak, cmplen) == true))
				return (true);
			if((cmplen == pattern10.Length) && (MemComp(pattern10, chr_bak, cmplen) == true))
				return (true);
			if((cmplen == pattern11.Length) && (MemComp(pattern11, chr_bak, cmplen) == true))
				return (true);
			if((cmplen == pattern12.Length) && (MemComp(pattern12, chr_bak, cmplen) == true))
				return (true);
			if((cmplen == pattern13.Length) && (MemComp(pattern13, chr_bak, cmplen) == true))
				return (true);
			if((cmplen == pattern14.Length) && (MemComp(pattern14, chr_bak, cmplen) == true))
				return (true);
			else
				return false;

        }

        /// <summary>
        /// DSSキーボタン処理
        /// </summary>
        /// <param name="index">DSSキー番号</param>
        public void DssKeyButtonClick(int index)
        {
			// When SetWaitTimer returns false the press is dropped and nothing is sent.
			if (!SetWaitTimer())	return;
			SendProcCom(TYPE_FLEXIBLECO_EVENT, index, IntPtr.Zero, 0);
        }


        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // The handler does not check the source, so a left press that reaches the window
            // starts a drag of the whole window.
            DragMove();
        }

        private void CloseClick(object sender, RoutedEventArgs e)
        {
			// A click first cancels any pending state through TerminatProc; only a click made
			// while no such state exists sends CLOSE.
			if (!SetWaitTimer())	return;
			if (TerminatProc() == true)	return;
			// Sets the KEY_BLOCK bit before sending, so the block is already recorded when the
			// command goes out.
			mProcNotify |= (uint)PROC_NOTIFY.KEY_BLOCK;
			SendProcCom(TYPE_MGCP_EVENT, (int)MGCPKEYCLICKTABLE_ROW.CLOSE, IntPtr.Zero, 0);
        }

        private void ChangeWndModeClick(object sender, RoutedEventArgs e)
        {
			// Same gating as CloseClick: a click that only clears a pending state does nothing
			// else.
			if (!SetWaitTimer())	return;
			if (TerminatProc() == true)	return;
			// DBG 専用 ( 制限付き LCD 表示 ) 
			if (File.Exists("v4.dbg") == true)
			{
				// The debug display starts at the next character of dbg_word and fills columns 0
				// to 15 with consecutive characters. The remaining columns up to 23
				// are filled with spaces.
				Char c = dbg_word[dbg_word_cnt];
				// Example: if dbg_word_cnt is 0 and dbg_word[0] is 'A', columns 0–15 show 'A'
				// through 'P'. Incrementing a Char moves it to the next UTF-16 code unit.
				for (int idx=0; idx<24; idx++)
				{
					if (idx <= 15)
					{
						DisplayStrImage(c, idx, 5);
						c++;
					}
					else
					{
						DisplayStrImage(' ', idx, 5);
					}
				}
				// Each click moves the start character one step along dbg_word and wraps to its
				// first character after the last.
				dbg_word_cnt++;
                if (dbg_word_cnt >= dbg_word.Length)
                {
                    dbg_word_cnt = 0;
                }
			}
			else
			{
				// Records a visible list in BefViewFlg before ListViewVisible runs; it is set only
				// to true here and is never cleared.
				if (mDssWinObj.ViewFlg == true){
					mDssWinObj.BefViewFlg = true;
				}
				mDssWinObj.ListViewVisible(true);
				SendProcCom(TYPE_MGCP_EVENT, (int)MGCPKEYCLICKTABLE_ROW.LAYOUT, IntPtr.Zero, 0);
			}
        }

        /// <summary>
        /// Same sequence as the layout branch of ChangeWndModeClick, but sends MINIMIZE.
        /// </summary>
        private void MiniClick(object sender, RoutedEventArgs e)
        {
			if (!SetWaitTimer())	return;
			if (TerminatProc() == true)	return;
			if (mDssWinObj.ViewFlg == true){
				mDssWinObj.BefViewFlg = true;
			}
			mDssWinObj.ListViewVisible(true);
			SendProcCom(TYPE_MGCP_EVENT, (int)MGCPKEYCLICKTABLE_ROW.MINIMIZE, IntPtr.Zero, 0);
        }

        private void ExpanderDown(object sender, RoutedEventArgs e)
        {
			if (!SetWaitTimer())	return;

			// The button's Tag must hold an integer string: a missing Tag throws
			// NullReferenceException and a non-numeric one throws FormatException.
			int No = Int32.Parse(((System.Windows.Controls.Button)sender).Tag.ToString());
			// While keys are blocked or a return is awaited, the press gives only a beep.
			if (mKeyBlock == true || mLcdReturnFlg == true)
			{
				System.Media.SystemSounds.Beep.Play();
			}
			else
			{
				if (No != -1 && !mLcdReturnFlg)
				{
                    // With incoming-log data present, the index is mirrored: a tag of 1 becomes 3
                    // and 3 becomes 1. This must run before ExpanderClose, which sets
                    // mExpanderInLogDataCnt back to 0.
                    if (MainWindow.mExpanderInLogDataCnt > 0)
                    {
                        No = 4 - No;
                    }
					// Closes the panel without sending; expenderNo is kept, and the branch below
					// still reads it.
					ExpanderClose(false);
					// Lets the next ExpanderChack call return true once, without beeping or
					// closing anything.
					ExpanderNoChackFlg = true;
					if (expenderNo == 4)
					{
                        // Uses the mirrored No: a tag of 1 with log data gives No 3, so this count
                        // becomes 1.
                        mIncomingReturnCnt = 4 - No;
                        mProcNotify |= (uint)PROC_NOTIFY.KEY_BLOCK;
		    	        SendProcCom(36, No, IntPtr.Zero, 0);
						mLcdReturnFlg = true;
					}
					else
					{
                        mIncomingReturnCnt = 0;
						// Line events are PBX_EVENT_LINE0 offset by the panel index, so No 2 sends
						// PBX_EVENT_LINE0 + 2.
						SendProcCom(TYPE_MGCP_EVENT, PBX_EVENT_LINE0 + No, IntPtr.Zero, 0);
						ExpanderNoChackFlg = true;
						mLcdReturnFlg = true;
						// Runs the hook button's release handler directly, with null sender and
						// arguments, after the line event is sent.
						HookButtonLeftUp(null, null);
					}

				}
			}
        }

        private void MouseEnterHookButton(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Only sets the background on mouse entry; nothing in this code sets it back.
            HookButton.Background = DialBackground;

        }
        private void HideSoftKey()
        {
            // Loops over SoftKeyButton.Length but writes SoftKeyShortCutRock, so the lock array
            // must be at least as long as the button array.
            for (int i = 0; i < this.SoftKeyButton.Length; i++)
            {
                SoftKeyShortCutRock[i] = true;
            }
        }

        private void MouseEnterVolumeDownButton(object sender, System.Windows.Input.MouseEventArgs e)
        {
            VolumeDownButton.Background = VolBackground;
            // Of these hover handlers, only the volume-down one also changes the border, using a
            // brush of its own.
            VolumeDownButton.BorderBrush = VolBorder;

        }

        private void MouseEnterVolumeUpButton(object sender, System.Windows.Input.MouseEventArgs e)
        {
            VolumeUpButton.Background = DialBackground;
        }

        private void MouseEnterDictionary1Button(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Dictionary1Button.Background = DialBackground;
        }

        private void MouseEnterDictionary2Button(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Dictionary2Button.Background = DialBackground;
 
        }

        private void MouseEnterDictionary3Button(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Dictionary3Button.Background = DialBackground;
        }

        private void MouseEnterIncomCallLogButton(object sender, System.Windows.Input.MouseEventArgs e)
        {
            IncomCallLogButton.Background = DialBackground;
        }

        private void MouseEnterOutgoCallLogButton(object sender, System.Windows.Input.MouseEventArgs e)
        {
            OutgoCallLogButton.Background = DialBackground;
        }

        /// <summary>
        /// DSS編集処理
        /// </summary>
        /// <param name="SelectDssNo">DSSキー番号</param>
        public void DSSEditClick(int SelectDssNo)
        {
			if (!SetWaitTimer())	return;
			// Edit and delete both set KEY_BLOCK before sending their command, like CloseClick.
			mProcNotify |= (uint)PROC_NOTIFY.KEY_BLOCK;
			SendProcCom(TYPE_FLEXIBLEEDIT_EVENT, SelectDssNo, IntPtr.Zero, 0);
        }

        /// <summary>
        /// DSS削除処理
        /// </summary>
        /// <param name="SelectDssNo">DSSキー番号</param>
        public void DSSDelClick(int SelectDssNo)
        {
			if (!SetWaitTimer())	return;
			mProcNotify |= (uint)PROC_NOTIFY.KEY_BLOCK;
			SendProcCom(TYPE_FLEXIBLEDEL_EVENT, SelectDssNo, IntPtr.Zero, 0);
        }

        private void Event_DoWork_Int(object sender, DoWorkEventArgs e)
        {
            // The argument must be an int array; type 2 reads indexes 2 and 3, so its array needs
            // at least four elements.
            int[] tmpargs = (int[])e.Argument;
			
			// e.Argument == arr[0]:タイプ arr[1]:Data1 arr[2]:Data2 arr[3]:Data3
            switch (tmpargs[0])
			{
				case 0:		////リモートイベント
					break;
				case 1:		////プロセスからのメッセージ
					break;
				case 2:		////EventRemoteLedState
					// Only type 2 does any work, passing Data2 and Data3 to ProcEventLedState;
					// Data1 is not read, and every other type returns at once.
					ProcEventLedState(tmpargs[2], tmpargs[3]);
					break;
				case 3:		////プロセスからのLCD表示
					break;
				case 4:		////リモートからのDSS情報取得
					break;
				case 5:		////リモートからのDSS情報取得クリア
					break;
				default:
					break;
			}
        }

        private void PreviewLostKeyEvent(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            // Marking the keyboard-focus change handled stops it from routing any further.
            e.Handled = true;

        }
        /// <summary>
        /// Steps the navigation level down once; nothing happens while mHook is set. NaviMode is
        /// static, so every window shares it.
        /// </summary>
        private void ExpanderModeDown()
        {

            if (mHook)
            {
                return;
            }
            if (expenderNo <= 3)//外線No保持
            {
                
                // From level 2 the level drops twice, here and after the if, so it ends at 0 with
                // expenderNo cleared.
                if (MainWindow.NaviMode == 2)
                {
                    NaviMode -= 1;
                    expenderNo = 0;
                }
                else  if (MainWindow.NaviMode == 3 && expenderFlg)
                {
                    // Sets the return count to 2 before closing the open panel.
                    mLcdReturnCnt = 2;
                    ExpanderClose(false);
                }
                // Plain case: level 1 goes to 0.
                NaviMode -= 1;
               
            }
            else if (expenderNo > 3)//局線No保持
            {
                // Levels up to 3 jump straight to 0 and clear expenderNo; higher levels drop by
                // one, so 4 becomes 3.
                if (NaviMode <= 3)
                {
                    //メニュー,発信ログ
                    NaviMode = 0;
                    expenderNo = 0;
                    if (expenderFlg)
                    {
                        mLcdReturnCnt = 2;
                        ExpanderClose(false);
                    }
                }
                else
                {
                    NaviMode -= 1;

                }
                
            }
        }
        private void ExpanderModeUp()
        {

            if (mHook)
            {
                return;
            }
            if (MainWindow.NaviMode == 1)//外線No保持
            {
                // The cursor position indexes NaviNo, which NaviModeChack fills, so it must lie
                // within NaviNo's bounds. The entry found there decides the branch below.
                expenderNo = NaviNo[mLcdNavigation.GetCurPos()];
            }
            if (NaviMode < 3 && expenderNo <= 3)//外線
            {
                // For expenderNo 0–3, the panel opens only when stepping up from level 2, so 1
                // becomes 2, then 2 opens the panel and becomes 3.
                if (NaviMode == 2 && !expenderFlg)
                {
                    mLcdReturnCnt = 2;
                    ExpanderOpen();
                }
                NaviMode += 1;
            }
            else if (NaviMode < 4 && expenderNo > 3)//発信
            {
                // Entry 6 never opens the panel, but its level still rises.
                if (!expenderFlg && expenderNo!=6)
                {
                    mLcdReturnCnt = 2;
                    ExpanderOpen();
                }
                NaviMode += 1;
                // Levels below 3 are raised to 3: from 1 with expenderNo 4 the panel opens and
                // NaviMode becomes 3, not 2.
                if (NaviMode <= 2)
                {
                    NaviMode = 3;
                }
                
            }
        }
        private void ExpanderModeSet(int mode)
        {
            NaviMode = mode;
            
        }
        /// <summary>
        /// Records words from up to five 24-column LCD lines into NaviNo while NaviMode is 1.
        /// Shorter strings, later lines and other modes are ignored without advancing the count.
        /// </summary>
        public void NaviModeChack(string str)
        {
            if (str.Length < 24)
                return;
            if (NaviModeChackNo >= 5)
                return;
            
            
            if (MainWindow.NaviMode == 1)
            {
                // Reads the 22 characters from column 2 to the end of the line. When no
                // word is recognised the slot is left as it was, but the count still advances.
                int chackNo = mLangController.LcdChackWord(str.Substring(2, 22));
                if (chackNo != -1)
                {
                    // The slot index is the number of lines counted since the last reset, so line
                    // k of a screen fills NaviNo[k].
                    NaviNo[NaviModeChackNo] = chackNo;

                }
            }
            else
            {
                return;
            }
            NaviModeChackNo++;
        }

        /// <summary>
        /// Must be called before a new screen's lines arrive; otherwise NaviModeChack stops
        /// recording after five lines.
        /// </summary>
        public void NaviModeChackNoReset()
        {
            NaviModeChackNo = 0;
        }
        public void SoftKeyClear()
        {
            // Locks exactly four soft keys, indexes 0–3, whatever the length of SoftKeyButton.
            SoftKeyShortCutRock[0] = true;
            SoftKeyShortCutRock[1] = true;
            SoftKeyShortCutRock[2] = true;
            SoftKeyShortCutRock[3] = true;
        }

        public void ExpanderOpen()
        {
            // expenderFlg is the open flag read by ExpanderChack, TerminatProc and the mode-step
            // methods.
            expenderFlg = true;

            ExpanderButton.Visibility = System.Windows.Visibility.Hidden;
            ExpanderButtonImage.Visibility = System.Windows.Visibility.Hidden;

            ExpanderControl();

            // All four soft-key shortcuts are locked while the panel is open.
            SoftKeyShortCutRock[0] = true;
            SoftKeyShortCutRock[1] = true;
            SoftKeyShortCutRock[2] = true;
            SoftKeyShortCutRock[3] = true;

            // Only values 1–5 have a tab image; any other expenderNo leaves the current image in
            // place.
            switch (expenderNo)
            {
                case 1:
                    BitmapImage myBitmapImage_1 = new BitmapImage();
                    myBitmapImage_1.BeginInit();
                    // The image is loaded from a relative path under the images folder.
                    myBitmapImage_1.UriSource = new Uri(@"images\14_Personal_Directory_tab_push.png", UriKind.Relative);
                    myBitmapImage_1.EndInit();
                    DictionaryButtonImage.Source = myBitmapImage_1;
                    break;

                case 2:

                    BitmapImage myBitmapImage_2 = new BitmapImage();
                    myBitmapImage_2.BeginInit();
                    myBitmapImage_2.UriSource = new Uri(@"images\15_System_Directory_tab_push.png", UriKind.Relative);
                    myBitmapImage_2.EndInit();
                    DictionaryButtonImage.Source = myBitmapImage_2;
                    break;

                case 3:

                    BitmapImage myBitmapImage_3 = new BitmapImage();
                    myBitmapImage_3.BeginInit();
                    myBitmapImage_3.UriSource = new Uri(@"images\16_Extension_Directory_tab_push.png", UriKind.Relative);
                    myBitmapImage_3.EndInit();
                    DictionaryButtonImage.Source = myBitmapImage_3;

                    break;

                case 4:

                    BitmapImage myBitmapImage_4 = new BitmapImage();
                    myBitmapImage_4.BeginInit();
                    myBitmapImage_4.UriSource = new Uri(@"images\17_Incoming_CallLog_tab_push.png", UriKind.Relative);
                    myBitmapImage_4.EndInit();
                    DictionaryButtonImage.Source = myBitmapImage_4;

                    break;

                case 5:

                    BitmapImage myBitmapImage_5 = new BitmapImage();
                    myBitmapImage_5.BeginInit();
                    myBitmapImage_5.UriSource = new Uri(@"images\18_Outgoing_CallLog_tab_push.png", UriKind.Relative);
                    myBitmapImage_5.EndInit();
                    DictionaryButtonImage.Source = myBitmapImage_5;
                    break;
                 default:
                break;
            }


        }
        /// <summary>
        /// Closes the panel; with SendFlg it also sends command 34 for the current tab and marks
        /// keys blocked and a return pending. expenderNo itself is not cleared here.
        /// </summary>
        public void ExpanderClose(bool SendFlg)
        {
            expenderFlg = false;
            ExpanderButton.Visibility = System.Windows.Visibility.Visible;
            ExpanderButtonImage.Visibility = System.Windows.Visibility.Visible;
            ExpanderButtonDel();

            if (SendFlg)
            {
				ExpanderNoChackFlg = true;
				// An expenderNo outside 1–5 sends nothing, but the block and return flags below
				// are still set.
				switch (expenderNo)
				{
					case 1:
						SendProcCom(34, (int)NAVI_OPEM_EVENT.PROCCOM_NAVI_PER, IntPtr.Zero, 0);
						break;
					case 2:
						SendProcCom(34, (int)NAVI_OPEM_EVENT.PROCCOM_NAVI_SYS, IntPtr.Zero, 0);
						break;
					case 3:
						SendProcCom(34, (int)NAVI_OPEM_EVENT.PROCCOM_NAVI_EXT, IntPtr.Zero, 0);
						break;
					case 4:
						SendProcCom(34, (int)NAVI_OPEM_EVENT.PROCCOM_NAVI_IN, IntPtr.Zero, 0);
						break;
					case 5:
						SendProcCom(34, (int)NAVI_OPEM_EVENT.PROCCOM_NAVI_OUT, IntPtr.Zero, 0);
						break;
				}
			    mProcNotify |= (uint)PROC_NOTIFY.KEY_BLOCK;
				mLcdReturnFlg = true;
            }
			// These counters reset on every close, sent or not; TerminatProc must read
			// mLcdStackCnt before calling this method.
			mLcdStackCnt =0;
			mIncomingReturnCnt = 0;
			mExpanderInLogDataCnt = 0;
			ExpanderControl();
			BitmapImage myBitmapImage = new BitmapImage();

			myBitmapImage.BeginInit();
			myBitmapImage.UriSource = new Uri(@"images\18_tab_background.png", UriKind.Relative);
			myBitmapImage.EndInit();
			DictionaryButtonImage.Source = myBitmapImage;
			BitmapImage NextButtonImg = new BitmapImage();
			NextButtonImg.BeginInit();
			NextButtonImg.UriSource = new Uri(@"images\22_tab_base_Prev_Next_wait.png", UriKind.Relative);
			NextButtonImg.EndInit();
			PrevNextImg.Source = NextButtonImg;
			// Leaves NaviMode at 0, so callers that change NaviMode after closing start from 0.
			ExpanderModeSet(0);

        }

        /// <summary>
        /// Returns whether the caller may go on. A pending ExpanderNoChackFlg is used up and gives
        /// true once; an open panel gives a beep and false, and is closed unless a return is
        /// awaited.
        /// </summary>
        public Boolean ExpanderChack(Boolean UseSendProc)
        {
			if(ExpanderNoChackFlg == true)//内線発信タイマー設定　次の表示強制出力
			{
				ExpanderNoChackFlg = false;
				return (true);
			}
			else if (expenderFlg)
            {
                System.Media.SystemSounds.Beep.Play();
				if(mLcdReturnFlg == false)
				{
                    // UseSendProc decides whether closing also sends command 34 for the open tab.
                    ExpanderClose(UseSendProc);
				}
                return (false);

            }
            else
            {

                return (true);
            }
        }
        /// <summary>
        /// Static, and indexes 0–4 of the static tooltip, text and button arrays, so each must hold
        /// at least five entries.
        /// </summary>
        private static void ExpanderButtonDel()
        {

            for (int i = 0; i < 5; i++)
            {
				expanderToolTip[i].Content="";
				expanderToolTip[i].Visibility = System.Windows.Visibility.Hidden;
                expanderText[i].Text = "";
                expanderTextSub[i].Text = "";
                expanderButton[i].Visibility = System.Windows.Visibility.Hidden;
            }


        }

		/// <summary>
		/// Returns true and resets state when keys are blocked, the panel is open or a return is
		/// awaited; callers treat true as a click already spent. Returns false with no change
		/// otherwise.
		/// </summary>
		public Boolean TerminatProc()
		{
			if(mKeyBlock == true || expenderFlg == true || mLcdReturnFlg == true)
			{
				mKeyBlock = false;
				// Checks expenderFlg before ExpanderClose clears it and before ExpanderClose
				// zeroes mLcdStackCnt; both are needed to restore the saved LCD text.
				if(expenderFlg == true)
				{
					if(mLcdStackCnt > 0)
					{
						// Decodes the saved bytes as ASCII, passing both the string and the raw
						// bytes to SetText.
						String tmpstr = System.Text.Encoding.ASCII.GetString(mLcdStack);
						mLcdMatrix.SetText(tmpstr, 1, 0, mLcdStack);
					}
				}
				mLcdReturnFlg = false;
				mLcdReturnCnt = 0;
				if(expenderFlg)
				{
					ExpanderClose(false);
				}
				// Command 38 is sent only when some state was cleared, after the panel has closed
				// without sending its own command.
				SendProcCom(38, 0, IntPtr.Zero, 0);
				return true;
			}

			return false;
		 }

    }
}
