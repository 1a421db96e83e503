/*
 * Turns byte messages from a separate engine process into what the window's simulated 24-column
 * LCD, navigation state and expander list show, and maps keys to phone actions. The static
 * ProcEvent* handlers decode each message and write to shared static state such as mLcdMatrix,
 * mLcdDigits and mLcdNavigation. Requests that need the window instance (close, activation,
 * language change) are left as flags, which WatchTimerTick applies on its slow cycle.
 * WatchTimerTick also sends keep-alives and ends expander loads that time out. Blinking runs on
 * the backgBlink BackgroundWorker, which must be idle before each restart. Events_CommonKeyDown
 * handles navigation keys and any-key answering first, and Events_CommonKeyPress maps the
 * remaining keys, the two sharing the mAnyKeyAnswer flag.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Media.Imaging;
using System.Drawing.Text;
using System.Text;
using System;
using System.Windows.Interop;
using System.ComponentModel;
using System.Threading;
using System.Windows.Controls;

namespace SoftphoneGUI2 {
    public partial class MainWindow : Window {

        #region プロセス間通信
        /// <summary>
        /// Matches the message's ASCII text against the LCD_* tags in a fixed order, so a message
        /// that matches an earlier tag never reaches a later test. Single-byte coordinates here are
        /// one-based and have 1 subtracted; a byte value of 3 becomes index 2. Anything that
        /// matches no tag is expander list data when expenderFlg is set, and otherwise a plain
        /// screen write with an 8-byte header. Any exception is logged and the expander timer is
        /// ended, so a failed frame also stops a list load.
        /// </summary>
        private static void ProcEventLcdState(byte[] pdata) {
            try {
                // Once shutdown has been signalled, incoming screen updates are dropped.
                if (mIsReadyToShutdown) {

                    return;
                }
                // Encoding.ASCII turns bytes above 127 into '?', so this string is used only for
                // tag matching and lengths; expander text is rebuilt from the raw bytes further
                // down.
                string result = System.Text.Encoding.ASCII.GetString(pdata);

                // The LCD_DTM_* tags are accepted and ignored so they never fall through to the
                // generic screen write at the end.
                if (result == LCD_DTM_START || result == LCD_DTM_PAUSE || result == LCD_DTM_RESTART || result == LCD_DTM_STOP) {
                    // Nop (clean Lint Error)
                } else if (0 == result.CompareTo(LCD_NAV_END)) {
                    mLcdNavigation.SetNavState(CNavState.CON_NAV.END);
                } else if (result == LCD_CLEAR_SCREEN) {
                    // Clearing the screen also ends dial-input mode and resets mLcdDigits with
                    // '\0', so the next key update starts from an empty number.
                    mDialInputState = false;
                    mLcdMatrix.ClearAll();
                    memset(ref mLcdDigits, 0, GENERIC_BUFFER_SIZE_2, '\0');
                    // Type 0 makes LcdBlink call BlinkStop, so blinking stops together with the
                    // clear.
                    uint iType = 0;
                    uint[] iParam = { iType, 0, 0, 0 };
                    // A BackgroundWorker throws if RunWorkerAsync is called while it is busy. The
                    // running job is cancelled and given a short pause to finish before the new
                    // one starts; IsBusy clears only when its completion has run on this thread,
                    // so the dispatcher runs it first.
                    if (backgBlink.IsBusy) {
                        backgBlink.CancelAsync();
                        System.Threading.Thread.Sleep(13);
                        while (backgBlink.IsBusy) {
                            Dispatcher.CurrentDispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate { }));
                        }
                    }
                    backgBlink.RunWorkerAsync(iParam);
                } else if (result.Length > 2 && result.Substring(0, 3) == LCD_CLEAR_LINE) {
                    mDialInputState = false;
                    // The fourth character carries the one-based line number; a byte value of 2
                    // clears line index 1.
                    mLcdMatrix.Clear(result[3] - 1, true);

                } else if (result.Length > 7 && result.Substring(0, 3) == LCD_PARTIAL_CLEARNESS) {
                    // Characters 5, 6 and 7 hold column, row and size, each one-based; bytes 1, 1
                    // and 4 give column 0, row 0 and size 3.
                    int iCol = result[5] - 1;
                    int iRow = result[6] - 1;
                    int iSize = result[7] - 1;

                    mLcdMatrix.Clear(iCol, iRow, iSize, true);

                } else if (result.Length > 2 && result.Substring(0, 3) == LCD_KEY_UPDATEL) {
                    mDialInputState = true;

                    // The digit buffer keeps its length: as many characters as the new value adds
                    // are dropped from its left, so the digits scroll leftwards. With a
                    // 4-character buffer "  12" and the new value "3", the result is " 123".
                    string stackedString = new string(mLcdDigits);
                    string newValue = result.Substring(4);
                    stackedString = stackedString.Substring(newValue.Length) + newValue;
                    mLcdDigits = stackedString.ToCharArray();
                    int stackedLength = stackedString.Length;
                    // While mLcdReturnFlg is set, updates are not drawn as long as
                    // mIncomingReturnCnt is above 0; each such update still changes the buffer and
                    // lowers the count. The update that finds the count at 0 ends the expander
                    // timer and is drawn.
                    if (mLcdReturnFlg) {
                        if (mIncomingReturnCnt == 0) {
                            EndExpanderTimer();
                        } else {
                            mIncomingReturnCnt--;
                            return;
                        }
                    }
                    // The dial line is 24 columns wide and right-aligned. A 30-character buffer
                    // shows its last 24 characters from column 0, and a 10-character buffer starts
                    // at column 14.
                    if (stackedLength > 24) {
                        string tmp = stackedString.Substring(stackedLength - 24, 24);
                        mLcdMatrix.SetText(tmp, 0, 0);
                    } else {
                        mLcdMatrix.SetText(stackedString, (24 - stackedLength), 0);
                    }
                } else if (result == LCD_KEY_UPDATER) {

                    // Deletes from the right: the last character is dropped and a space is added
                    // on the left, keeping the length, so " 123" becomes "  12".
                    string top_line = new string(mLcdDigits);
                    if (top_line.Length > 0) {
                        top_line = " " + top_line.Substring(0, top_line.Length - 1);
                        mLcdDigits = top_line.ToCharArray();
                    }

                    int stackedLength = top_line.Length;
                    if (stackedLength > 24) {
                        string tmp = top_line.Substring(stackedLength - 24, 24);

                        mLcdMatrix.Clear(0, true);
                        mLcdMatrix.Clear(1, true);
                        mLcdMatrix.SetText(tmp, 0, 0);
                    } else {
                        // Otherwise only the one cell just left of the text is blanked before the
                        // text is redrawn. With a 10-character buffer that cell is column 13, and
                        // the text starts at column 14.
                        int col = (24 - stackedLength) - 1;
                        mLcdMatrix.Clear(col, 0, 1, true);
                        mLcdMatrix.SetText(top_line, (24 - stackedLength), 0);
                    }
                } else if (result.Length > 3 && result.Substring(0, 4) == LCD_BLINK_TAG) {
                    uint iType = 0;
                    uint Col = 0;
                    uint Row = 0;
                    uint Size = 0;

                    // Begin carries a one-based column, row and size; line and stop-line carry
                    // only a row. A prefix that matches none of the four leaves type 0, which
                    // stops blinking.
                    if (result.Substring(0, 5) == LCD_BLINK_BEGIN) {
                        iType = 1;
                        Col = (uint)result[5] - 1;
                        Row = (uint)result[6] - 1;
                        Size = (uint)result[7] - 1;
                    } else if (result.Substring(0, 5) == LCD_BLINK_STOP) {
                        iType = 0;
                    } else if (result.Substring(0, 5) == LCD_BLINK_LINE) {
                        iType = 2;
                        Row = (uint)result[5] - 1;
                    } else if (result.Substring(0, 5) == LCD_BLINK_STOPLINE) {
                        iType = 3;
                        Row = (uint)result[5] - 1;
                    }
                    uint[] iParam = { iType, Col, Row, Size };
                    // Same wait-for-idle sequence as in the clear-screen branch above.
                    if (backgBlink.IsBusy) {
                        backgBlink.CancelAsync();
                        System.Threading.Thread.Sleep(13);
                        while (backgBlink.IsBusy) {
                            Dispatcher.CurrentDispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate { }));
                        }
                    }
                    backgBlink.RunWorkerAsync(iParam);
                } else if (expenderFlg) {
                    mDialInputState = false;

                    string tmp_result = "";
                    // Text is rebuilt byte by byte with mLcdCapture.SPCharToUnicode instead of
                    // taken from the ASCII decode.
                    for (int i = 0; i < pdata.Length; i++) {
                        tmp_result += mLcdCapture.SPCharToUnicode(pdata[i]);
                    }
                    mLcdStackCnt = tmp_result.Length;
                    // Drop overflow data.
                    if (mLcdStackCnt >= 148) {
                        CopyMemory(ref mLcdStack, 0, ref pdata, 8, mLcdStackCnt - 8);
                        return;
                    }
                    // タイムアウト監視
                    if (mLcdReturnFlg) {
                        if (expenderNo == 4) {
                            if (mLcdReturnCntStartFlg) {
                                mLcdReturnCnt = 6;
                                mLcdReturnCntStartFlg = false;
                            }
                        } else {
                            mLcdReturnCnt = 2;
                        }
                    }
                    // A '~' in header byte 7 marks a navigation-only frame. Byte 2 is applied as
                    // the navigation state, and the value 0x20 there instead means the load is
                    // finished.
                    if (result.Length > 7 && pdata[7] == '~') {
                        int Str_Nav = (0xff & pdata[2]);
                        if (Str_Nav != 0x20) {
                            mLcdNavigation.SetNavState((CNavState.CON_NAV)Str_Nav);
                            return;
                        } else {
                            EndExpanderTimer();
                        }
                        return;
                    }
                    // ヘッダ表示抑止
                    if (pdata[0] == 0x06) {
                        return;
                    }
                    // Main, Menu画面データ無し用の簡易チェック
                    if (tmp_result.Length >= 32) {
                        if (tmp_result.Substring(10, 22).Length != 0) {
                            if (mLangController.LcdChackWord(tmp_result.Substring(10, 22)) >= 0) {
                                return;
                            }
                        }
                        // When NoEntriesChack matches, list 4 records an empty slot and ends only
                        // after five slots, while the other lists end at once.
                        if (mLangController.NoEntriesChack(tmp_result)) {
                            if (expenderNo == 4) {
                                InLogData[InLogDataCnt] = "";
                                InLogDataCnt++;
                                if (InLogDataCnt >= 5) {
                                    EndExpanderTimer();
                                }
                            } else {
                                EndExpanderTimer();
                            }
                            return;
                        }
                    }
                    // Lists 1 to 3 need at least 32 characters. The buttons are reset with
                    // ExpanderButtonDel, then DataDiv with width 24 supplies up to five names.
                    // Each non-null name is shown indented by two spaces, and the text of null
                    // entries is blanked.
                    if (1 == expenderNo || 2 == expenderNo || 3 == expenderNo) {
                        if (tmp_result.Length >= 32) {
                            expenderdName = DataDiv(tmp_result, 24);
                            ExpanderButtonDel();
                            if (expenderdName != null) {
                                for (int Index = 0; Index < 5; Index++) {
                                    if (expenderdName[Index] != null) {
                                        string name = "  " + expenderdName[Index];
                                        expanderButton[Index].Visibility = Visibility.Visible;
                                        expanderText[Index].Text = name;
                                    } else {
                                        expanderText[Index].Text = "";
                                    }
                                }
                            }
                        }
                    } else if (4 == expenderNo) {
                        // List 4 accepts only 128-byte frames, one record per frame. The first 8
                        // characters are dropped and the rest is later read as five 24-character
                        // fields. If the conversion gives one character per byte, that leaves
                        // exactly 120 characters.
                        if (result.Length == 128) {
                            // Until mLcdDelDataCnt reaches 0, each arriving frame is discarded and
                            // the count lowered.
                            if (mLcdDelDataCnt > 0) {
                                mLcdDelDataCnt--;
                                return;
                            }
                            // A frame that is all spaces is ignored and does not take a slot.
                            if (tmp_result.Replace(" ", "").Length == 0) {
                                return;
                            }
                            InLogData[InLogDataCnt] = tmp_result.Substring(8);
                            InLogDataCnt++;
                            // After the fifth record, all five buttons are rebuilt together and
                            // the load ends. Slots holding an empty string are skipped.
                            if (InLogDataCnt >= 5) {
                                string[] logData = new string[5];
                                ExpanderButtonDel();
                                for (int InLogCnt = 0; InLogCnt < 5; InLogCnt++) {
                                    int point = 0;
                                    if (InLogData[InLogCnt] != "") {
                                        for (int j = 0; j < 5; j++) {
                                            logData[j] = InLogData[InLogCnt].Substring(point, 24);
                                            logData[j] = logData[j].TrimStart(' ');
                                            logData[j] = logData[j].TrimEnd(' ');
                                            point = point + 24;
                                        }
                                        // A record under 48 characters shows fields 0 and 1 joined
                                        // on one line. A longer record shows field 0 with a
                                        // two-space indent, field 1 plus "..." on the sub-line,
                                        // and all five fields in the tooltip.
                                        if (InLogData[InLogCnt].Length < 48) {
                                            expanderButton[InLogCnt].Visibility = Visibility.Visible;
                                            expanderText[InLogCnt].Text = logData[0] + logData[1];
                                        } else {
                                            expanderButton[InLogCnt].Visibility = Visibility.Visible;
                                            expanderText[InLogCnt].Text = "  " + logData[0];
                                            expanderTextSub[InLogCnt].Text = logData[1] + "...";
                                            expanderToolTip[InLogCnt].Visibility = Visibility.Visible;
                                            expanderToolTip[InLogCnt].Content = logData[0] + " " + logData[1] + " " + logData[2] + " " + logData[3] + " " + logData[4];
                                        }
                                        // The slot is emptied after display so the next batch
                                        // starts clean.
                                        InLogData[InLogCnt] = "";
                                    }
                                }
                                EndExpanderTimer();
                            }
                        }
                    } else if (5 == expenderNo) {
                        // List 5 removes every space from each 24-wide entry and shows only
                        // entries that are not blank, so " A B " appears as "  AB".
                        if (tmp_result.Length >= 24) {
                            expenderdName = DataDiv(tmp_result, 24);
                            ExpanderButtonDel();
                            if (expenderdName != null) {
                                for (int Index = 0; Index < 5; Index++) {
                                    if (expenderdName[Index] != null && expenderdName[Index].Replace(" ", "").Length != 0) {
                                        string name = "  " + expenderdName[Index].Replace(" ", "");
                                        expanderButton[Index].Visibility = Visibility.Visible;
                                        expanderText[Index].Text = name;
                                    }
                                }
                            }
                        }
                    }
                } else if (result.Length > 0) {
                    int col, iRow, iNavState, iDataCount, iLineCount, iLineNumber, iLineOffset = 0;
                    byte[] pdata_lcd = new byte[result.Length];
                    ParseLcdBuffer(pdata, out col, out iRow, out iNavState, out iDataCount, out iLineCount, out iLineOffset, out iLineNumber, ref pdata_lcd);
                    // The decoded text and the byte array are both passed to SetText below.
                    string tmp_result = System.Text.Encoding.ASCII.GetString(pdata_lcd); //変換後の文字列
                    CopyMemory(ref pdata_lcd, 0, ref pdata, 8, result.Length - 8);
                    // Same deferral as for key updates: while mIncomingReturnCnt is above 0 the
                    // frame is counted down and not drawn.
                    if (mLcdReturnFlg) {
                        if (mIncomingReturnCnt == 0) {
                            EndExpanderTimer();
                        } else {
                            mIncomingReturnCnt--;
                            return;
                        }
                    }
                    mLcdMatrix.SetText(tmp_result, col, iRow, pdata_lcd);
                    // In header bytes 2 to 4, the value 32 (a space) means no change, so only
                    // other values update the navigation state and the counts.
                    if (iNavState != 32) {
                        mLcdNavigation.SetNavState((CNavState.CON_NAV)iNavState);
                    }
                    if (iLineCount != 32) {
                        mLcdNavigation.SetLineCount(iLineCount);
                    }
                    if (iDataCount != 32) {
                        mLcdNavigation.SetDataCount(iDataCount);
                    }
                    // Cursor and offset apply only to menu screens in the START state. Offset and
                    // line number were already reduced by 1, so adding 1 back tests the raw byte:
                    // a raw 0x20 gives 31, plus 1 is 32, and is skipped.
                    if (iNavState == (int)CNavState.CON_NAV.START) {               // Menu系画面
                        if (iLineNumber + 1 != 32) {
                            mLcdNavigation.SetCurPos(iLineNumber);
                            SetLcdCursorPos(ref iLineNumber);
                        }
                        if (iLineOffset + 1 != 32) {
                            mLcdNavigation.SetOffset(iLineOffset);
                        }
                    }
                }
            } catch (Exception ex) {
                logging("[ERROR] MainWindow ProcEventLcdState Exception" + ex);
                EndExpanderTimer();
            }
        }

        /// <summary>
        /// Handles the second LCD message form, whose column and row bytes at indexes 2 and 3 are
        /// used as they are, zero-based, unlike in ProcEventLcdState. State 0 clears the screen and
        /// the digits. State 1 clears the screen, closes any open expander and writes one of two
        /// language-table texts. State 2 writes text or a single character. Other states and
        /// sub-types do nothing.
        /// </summary>
        private static void ProcEventLcd2State(byte[] pdata, int state) {
            try {
                switch (state) {
                    case 0:
                        mLcdMatrix.ClearAll();
                        memset(ref mLcdDigits, 0, GENERIC_BUFFER_SIZE_2, '\0');
                        break;
                    case 1: {
                            int iCol = pdata[2];
                            int iRow = pdata[3];

                            mLcdMatrix.ClearAll();
                            // Resetting TopFlg re-enables the F1 shortcut, which
                            // Events_CommonKeyDown ignores while TopFlg is set.
                            TopFlg = false;
                            MenuFlg = false;
                            if (expenderFlg) {
                                mAppObj.ExpanderClose(false);
                            }
                            // pdata[0] selects the text: 0 uses item M1 and 1 uses item L1 of the
                            // main_gui section. Other values leave the screen cleared.
                            switch (pdata[0]) {
                                case 0:
                                    mLcdMatrix.SetText(mLangController.GetItem("main_gui", "M1"), iCol, iRow);
                                    break;
                                case 1:
                                    mLcdMatrix.SetText(mLangController.GetItem("main_gui", "L1"), iCol, iRow);
                                    break;
                            }
                            break;
                        }
                    case 2: {
                            int iCol = pdata[2];
                            int iRow = pdata[3];
                            // Text starts at byte 4. For sub-type 4, that byte alone is passed as
                            // one character.
                            string iStringData = System.Text.Encoding.ASCII.GetString(pdata, 4, (pdata.Length - 4));

                            switch (pdata[0]) {
                                case 3:
                                    mLcdMatrix.SetText(iStringData, iCol, iRow);
                                    break;
                                case 4:
                                    mLcdMatrix.SetText(pdata[4], iCol, iRow, true);
                                    break;
                            }
                            break;
                        }
                }
            } catch (Exception ex) {
                logging("[ERROR] MainWindow ProcEventLcd2State Exception" + ex);
            }
        }

        /// <summary>
        /// Passes the text and the index no to mLcdMatrix.SetLable, with 0 as the first argument;
        /// failures are only logged.
        /// </summary>
        private static void ProcEventFlaxState(string pdata, int no) {
            try {
                mLcdMatrix.SetLable(0, no, pdata);

            } catch (Exception ex) {
                logging("[ERROR] MainWindow ProcEventFlaxState Exception" + ex);
            }
        }
        /// <summary>
        /// Static handlers cannot reach instance members, so a successful language load only raises
        /// mLangChange and records langNo. WatchTimerTick later applies the tooltips and dial
        /// image. When Initialize fails, both are left unchanged.
        /// </summary>
        private static void ProcEventLangState(char[] pdata, int langNo) {
            try {
                string source = new string(pdata);
                if (mLangController.Initialize(source)) {
                    logging("[INFO]ProcEventLangState");
                    mLangChange = true;
                    mLangPicNum = langNo;
                }

            } catch (Exception ex) {
                logging("[ERROR] MainWindow ProcEventLangState Exception" + ex);
            }
        }
        /// <summary>
        /// Only codes 2 and 3 have an effect, by setting flags that WatchTimerTick applies to the
        /// window. The other listed codes are accepted and ignored.
        /// </summary>
        private static void ProcEventWindState(int ctrl) {
            try {
                switch (ctrl) {
                    case 0:						/*Puts the window at the back of the Z order*/
                        break;
                    case 1:						/*Puts the window at the top of the Z order. */
                        break;
                    case 2:						/*Active */
                        mActivate = true;
                        break;
                    case 3:						/*Deactive */
                        mDeactivate = true;
                        break;
                    case 4:						/*Top position */
                        break;
                    case 5:						/*Bottom position */
                        break;
                }
            } catch (Exception ex) {
                logging("[ERROR] MainWindow ProcEventWindState Exception" + ex);
            }
        }
        /// <summary>
        /// Only code 3 acts, by setting mClose so that WatchTimerTick closes the window on its next
        /// slow cycle.
        /// </summary>
        private static void ProcEventError(int err) {
            try {
                switch (err) {
                    case 0:						/*No error */
                        break;
                    case 1:						/*BootCode Error */
                        break;
                    case 2:						/*MicOff Error */
                        break;
                    case 3:						/*Close Form Reqest */
                        mClose = true;
                        break;
                    case 4:						/*User Update Reqest */
                        break;
                    case 5:						/*Plug-off Lan Cable */
                        break;
                }
            } catch (Exception ex) {
                logging("[ERROR] MainWindow ProcEventError Exception" + ex);
            }
        }
        /// <summary>
        /// Header layout: byte 0 row, 1 column, 2 navigation state, 3 data count, 4 line count, 5
        /// line offset, 6 line number, 7 cursor, text from byte 8. Row, column, offset and line
        /// number are one-based and reduced by 1; bytes 2 and 5 give row 1, column 4. Bytes 0 to 2
        /// are read without a length check. Counts, offset and line number missing from a short
        /// message default to 0.
        /// </summary>
        private static void ParseLcdBuffer(byte[] buffer, out int iCol, out int iRow, out int iNavState, out int iDataCount, out int iLineCount, out int iLineOffset, out int iLineNumber, ref byte[] pData) {
            string buf = System.Text.Encoding.ASCII.GetString(buffer);
            int bufLength = buf.Length;

            iRow = (0xff & buffer[0]) - 1;
            iCol = (0xff & buffer[1]) - 1;
            iNavState = (0xff & buffer[2]);
            if (bufLength > 3) {
                iDataCount = (0xff & buffer[3]);
            } else {
                iDataCount = 0;
            }
            if (bufLength > 4) {
                iLineCount = (0xff & buffer[4]);
            } else {
                iLineCount = 0;
            }
            if (bufLength > 5) {
                iLineOffset = (0xff & buffer[5]) - 1;
                iLineNumber = (0xff & buffer[6]) - 1;
            } else {
                iLineOffset = 0;
                iLineNumber = 0;
            }
            if (bufLength - 8 > 0) {
                CopyMemory(ref pData, 0, ref buffer, 8, bufLength - 8);
            }
            // A cursor byte other than 0x20 is stored in mLcdCursor, and the '~' marker is redrawn
            // at the line mLcdNavigation currently holds.
            if (bufLength > 7) {
                if (buffer[7] != 0x20) {
                    mLcdCursor = buffer[7];
                    int iPos = mLcdNavigation.GetCurPos();
                    SetLcdCursorPos(ref iPos);
                }
            }
        }

        /// <summary>
        /// Draws the '~' selection marker in column 0 of the given line, on START screens only.
        /// iPreviousValue holds the last marked line so its marker can be blanked first, and a
        /// negative value means there is nothing to erase.
        /// </summary>
        private static void SetLcdCursorPos(ref int in_newLine) {
            if (mLcdNavigation.GetNavState() != CNavState.CON_NAV.START) {
                return;
            }
            if (iPreviousValue >= 0) {
                mLcdMatrix.SetText(" ", 0, iPreviousValue);
            }
            mLcdMatrix.SetText("~", 0, in_newLine);
            iPreviousValue = in_newLine;
        }
        /// <summary>
        /// Runs on the BackgroundWorker's pool thread. Cancellation is checked only before
        /// starting, and a blink already running inside LcdBlink is not interrupted here.
        /// </summary>
        private static void LcdBlink_DoWork(object sender, DoWorkEventArgs e) {
            if (backgBlink.CancellationPending) {
                e.Cancel = true;
                return;
            }
            uint[] iParam = e.Argument as uint[];
            LcdBlink(iParam[0], iParam[1], iParam[2], iParam[3]);
        }

        /// <summary>
        /// Type 0 stops all blinking; type 1 blinks using column, row and size; type 2 blinks line
        /// param2; type 3 stops blinking on line param2. Other types do nothing.
        /// </summary>
        private static void LcdBlink(uint type, uint param1, uint param2, uint param3) {
            switch (type) {
                case 0://CLEAR
                    mLcdMatrix.BlinkStop();
                    break;
                case 1://SET
                    mLcdMatrix.Blink((int)param1, (int)param2, (int)param3);
                    break;
                case 2://LINE
                    mLcdMatrix.Blink((int)param2);
                    break;
                case 3://STOP LINE
                    mLcdMatrix.BlinkStop((int)param2);
                    break;
            }
        }
        #endregion

        #region ウォッチタイマ、ウィンドウ同期
        /// <summary>
        /// mWatchCnt counts 1, 2, 3; on reaching 3 it resets and the slow cycle runs, so the
        /// periodic work happens every third tick. All the counters below are measured in slow
        /// cycles. The initial window placement at the end is checked on every tick.
        /// </summary>
        private void WatchTimerTick(object sender, EventArgs e) {
            mWatchCnt++;
            if (mWatchCnt > 2) {
                mWatchCnt = 0;
                if (mClose)
                {
                    this.Close();
                }
 
                if (mLangChange) {
                    SetToolTip();
                    BitmapImage imgSrc;
                    // mLangPicNum picks the localized dial background; numbers without a case
                    // reach the default label and use the English image.
                    switch (mLangPicNum) {
                        default:
                        case 0:
                            imgSrc = new BitmapImage(new Uri(@"images\bkImage_dial_en.png", UriKind.Relative));
                            break;
                        case 1:
                            imgSrc = new BitmapImage(new Uri(@"images\bkImage_dial_es.png", UriKind.Relative));
                            break;
                        case 2:
                            imgSrc = new BitmapImage(new Uri(@"images\bkImage_dial_fr.png", UriKind.Relative));
                            break;
                        case 3:
                            imgSrc = new BitmapImage(new Uri(@"images\bkImage_dial_pt.png", UriKind.Relative));
                            break;
                        case 4:
                            imgSrc = new BitmapImage(new Uri(@"images\bkImage_dial_de.png", UriKind.Relative));
                            break;
                        case 5:
                            imgSrc = new BitmapImage(new Uri(@"images\bkImage_dial_it.png", UriKind.Relative));
                            break;
                        case 6:
                            imgSrc = new BitmapImage(new Uri(@"images\bkImage_dial_ru.png", UriKind.Relative));
                            break;
                        case 7:
                            imgSrc = new BitmapImage(new Uri(@"images\bkImage_dial_uk.png", UriKind.Relative));
                            break;
                        case 8:
                            imgSrc = new BitmapImage(new Uri(@"images\bkImage_dial_zh-CHS.png", UriKind.Relative));
                            break;
                    }
                    DialButtonBase.Source = imgSrc;
                    mLangChange = false;
                }
                // The keep-alive (type 31, carrying the mProcNotify flags) goes out when the count
                // is 0. The count is then set to 6 and lowered once per slow cycle, so sends
                // repeat every seventh slow cycle, which is every 21 ticks.
                if (mKeepAliveSCount == 0) {
                    mKeepAliveSCount = 6;
                    SendProcCom(31, (int)mProcNotify, IntPtr.Zero, 0);
                } else {
                    mKeepAliveSCount--;
                }
                // Expander load timeout: when the count set in ProcEventLcdState runs out, list 4
                // shows the records that have arrived so far, each in the two-line form with a
                // tooltip, and the load is ended.
                if (mLcdReturnCnt > 0) {
                    mLcdReturnCnt--;
                    if (mLcdReturnCnt == 0) {
                        logging("time out:" + mLcdReturnCnt);
                        if (4 == expenderNo) {
                            for (int InLogCnt = 0; InLogCnt < 5; InLogCnt++) {
                                if (InLogData[InLogCnt] != "")//log
                                {
                                    int point = 0;
                                    string[] logData = new string[5];
                                    for (int j = 0; j < 5; j++) {
                                        logData[j] = InLogData[InLogCnt].Substring(point, 24);
                                        logData[j] = logData[j].TrimStart(' ');
                                        logData[j] = logData[j].TrimEnd(' ');
                                        point = point + 24;
                                    }
                                    expanderButton[InLogCnt].Visibility = Visibility.Visible;
                                    expanderText[InLogCnt].Text = "  " + logData[0];
                                    expanderTextSub[InLogCnt].Text = logData[1] + "...";
                                    expanderToolTip[InLogCnt].Visibility = Visibility.Visible;
                                    expanderToolTip[InLogCnt].Content = logData[0] + " " + logData[1] + " " + logData[2] + " " + logData[3] + " " + logData[4];
                                    // mExpanderInLogDataCnt counts the records shown by this
                                    // timeout path.
                                    mExpanderInLogDataCnt++;
                                }
                            }
                        }
                        EndExpanderTimer();
                    }
                }
                if (mActivate) {
                    mActivate = false;
                    // Setting Topmost on and off again brings the window to the front without
                    // leaving it always on top, before Activate gives it focus.
                    this.Topmost = true;
                    this.Topmost = false;
                    this.Activate();
                }
                if (mDeactivate) {
                    // Removes always-on-top, stops the window from taking activation when shown,
                    // and turns off manipulation events.
                    this.Topmost = false;
                    this.ShowActivated = false;
                    this.IsManipulationEnabled = false;
                }
                // A pending window event is sent once as type 30 and then cleared.
                if (mGUI2WindowEvent != 0) {
                    SendProcCom(30, mGUI2WindowEvent, IntPtr.Zero, 0);
                    logging("WatchTimerTick: TYPE_WIND_EVENT");
                    mGUI2WindowEvent = 0;
                }
                // Only the engine's keep-alive answer (31) resets this count. Once it passes 11
                // slow ticks, the window closes.
                mKeepAliveRCount++;
                if (mKeepAliveRCount > 11) {
                    logging("WatchTimerTick: this.Close");
                    this.Close();
                }
            }
            // When mInitReceive is set, the window is moved once to a fixed position, with Topmost
            // toggled so it comes forward as it moves.
            if (mInitReceive) {
                this.Topmost = true;
                this.Top = 139;
                this.Left = 319;
                this.Topmost = false;
                mInitReceive = false;
            }
        }
        #endregion

        #region キーボード共通
        /// <summary>
        /// Maps key presses to dial, function and status buttons. Nothing happens while mDc,
        /// mIsReadyToShutdown, mConnecting or mKeyBlock is set.
        /// </summary>
        private void Events_CommonKeyPress(object sender, System.Windows.Input.Key keycode) {
            if (mDc || mIsReadyToShutdown || mConnecting || mKeyBlock) {
                logging("Events_CommonKeyPress:block!!");
                return;
            }

            // When Events_CommonKeyDown has just answered a ringing call with this key, the press
            // is swallowed once so it does not also dial or trigger a function.
            if (mAnyKeyAnswer) {
                mAnyKeyAnswer = false;
                return;
            }

            // Main-row and keypad digits map to the same dial buttons, and letters act as
            // shortcuts for function and status buttons.
            switch (keycode) {
                case Key.D0:
                case Key.NumPad0:
                    Dial0ButtonLeftUp(null, null);
                    break;

                case Key.D1:
                case Key.NumPad1:
                    Dial1ButtonLeftUp(null, null);
                    break;

                case Key.D2:
                case Key.NumPad2:
                    Dial2ButtonLeftUp(null, null);
                    break;

                case Key.D3:
                case Key.NumPad3:
                    Dial3ButtonLeftUp(null, null);
                    break;

                case Key.D4:
                case Key.NumPad4:
                    Dial4ButtonLeftUp(null, null);
                    break;

                case Key.D5:
                case Key.NumPad5:
                    Dial5ButtonLeftUp(null, null);
                    break;

                case Key.D6:
                case Key.NumPad6:
                    Dial6ButtonLeftUp(null, null);
                    break;

                case Key.D7:
                case Key.NumPad7:
                    Dial7ButtonLeftUp(null, null);
                    break;

                case Key.D8:
                case Key.NumPad8:
                    Dial8ButtonLeftUp(null, null);
                    break;

                case Key.D9:
                case Key.NumPad9:
                    Dial9ButtonLeftUp(null, null);
                    break;

                case Key.Multiply:
                    DialAsteriskButtonLeftUp(null, null);
                    break;

                case Key.T:
                    EventsCommon_FuncClick(TransferButton, null);
                    break;

                case Key.H:
                    // H, Escape and Return act only when SetWaitTimer returns true; otherwise the
                    // key is dropped.
                    if (!SetWaitTimer()) {
                        break;
                    }
                    SendProcCom(TYPE_MGCP_EVENT, PBX_EVENT_HOLD, IntPtr.Zero, 0);
                    break;
                case Key.Escape:
                    if (!SetWaitTimer()) {
                        break;
                    }
                    EventsCommon_NavClick_Key((int)FKEY.CANCEL);//Home
                    break;
                case Key.Return:
                    if (!SetWaitTimer()) {
                        break;
                    }
                    // Return is also disabled when soft-key shortcut lock 3 is set, the same lock
                    // that disables plain F4.
                    if (SoftKeyShortCutRock[3]) {
                        break;
                    }
                    EventsCommon_NavClick_Key((int)FKEY.ENTER);//Menu
                    break;

                case Key.Space:
                    EventsCommon_FuncClick(HookButton, null);
                    break;
                case Key.F:
                    EventsCommon_FuncClick(FlashRecallButton, null);
                    break;
                case Key.R:
                    EventsCommon_FuncClick(RedialButton, null);
                    break;
                case Key.S:
                    Dictionary2Button_Click(null, null);
                    break;
                case Key.A:
                    EventsCommon_StatClick(PBX_EVENT_AUTOANS);
                    break;
                case Key.I:
                    EventsCommon_StatClick((int)MGCPKEYCLICKTABLE_ROW.INTERCOM);
                    break;
                case Key.P:
                case Key.W:
                    EventsCommon_StatClick(PBX_EVENT_PAUSE);
                    break;
                case Key.D:
                    EventsCommon_StatClick(PBX_EVENT_FWDDND);
                    break;
                case Key.C:
                    EventsCommon_StatClick(PBX_EVENT_CONF);
                    break;
                case Key.O:
                    OptionButtonLeftUp(null, null);
                    break;
            }
        }


        /// <summary>
        /// With Shift, Alt or Ctrl held, only digits and letters count as valid keys. Without them,
        /// every key counts except print-screen, the lock keys, pause, the Windows keys and the
        /// menu key. The range tests rely on the WPF Key enum listing D0 to D9, NumPad0 to NumPad9
        /// and A to Z consecutively.
        /// </summary>
        private bool CheckValidKey(Key keycode) {
            if (mShiftFlg || mAltFlg || mCtrlFlg) {
                if (keycode >= Key.D0 && keycode <= Key.D9) {
                    return true;
                }
                if (keycode >= Key.NumPad0 && keycode <= Key.NumPad9) {
                    return true;
                }
                if (keycode >= Key.A && keycode <= Key.Z) {
                    return true;
                }
            } else if (keycode != Key.Snapshot &&
                keycode != Key.Capital &&
                keycode != Key.NumLock &&
                keycode != Key.Scroll &&
                keycode != Key.Pause &&
                keycode != Key.LWin &&
                keycode != Key.RWin &&
                keycode != Key.Apps) {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Returns true when the key was handled here. It returns false when keys are blocked, when
        /// a key is not valid for answering, or when the key is not one of those below. It clears
        /// mAnyKeyAnswer, which Events_CommonKeyPress checks afterwards.
        /// </summary>
        private bool Events_CommonKeyDown(object sender, System.Windows.Input.Key keycode)
        {
            if (mDc || mIsReadyToShutdown || mConnecting || mKeyBlock) {
                logging("Events_CommonKeyDown:block!!");
                return false;
            }
            mAnyKeyAnswer = false;
            // Any-key answer applies when the mode is on, the hook button is enabled, the LED is
            // red and mPhoneRing is set. Any valid key then presses the hook button and sets
            // mAnyKeyAnswer so the matching key press is swallowed.
            if (mKeyAnswerMode != 0 && HookButton.IsEnabled && SpPhoneObj.LedColor == ButtonSub.ELedColors.LED_RED && mPhoneRing) {
                if (!CheckValidKey(keycode)) {
                    return false;
                }
                mAnyKeyAnswer = true;
                EventsCommon_FuncClick(HookButton, null);
                mPhoneRing = false;
                return true;
            }
            switch (keycode) {
                case Key.Up:
                    EventsCommon_NavClick_Key((int)FKEY.UP);
                    return true;
                case Key.Down:
                    EventsCommon_NavClick_Key((int)FKEY.DOWN);
                    return true;
                // Left and Right are consumed with no action.
                case Key.Left:
                    return true;
                case Key.Right:
                    return true;
                case Key.Delete:
                    EventsCommon_FuncClick(TransferButton, null);
                    return true;
                case Key.F1:
                    if (SoftKeyShortCutRock[0]) {
                        return true;
                    }
                    // F1 is ignored while TopFlg is set, as well as when its shortcut lock is set.
                    if (TopFlg) {
                        return true;
                    }
                    EventsCommon_NavClick_Key((int)FKEY.SOFTKEY_0);//Main
                    return true;
                case Key.F2:
                    if (SoftKeyShortCutRock[1]) {
                        return true;
                    }
                    EventsCommon_NavClick_Key((int)FKEY.SOFTKEY_1);//Search
                    return true;
                case Key.F3:
                    if (SoftKeyShortCutRock[2]) {
                        return true;
                    }
                    EventsCommon_NavClick_Key((int)FKEY.SOFTKEY_2);//Menu
                    return true;
                case Key.F4:
                    // Alt+F4 first tries TerminatProc. If that returns false, option 0 runs and,
                    // on success, KEY_BLOCK is added to mProcNotify, which the next keep-alive
                    // carries.
                    if (mAltFlg) {
                        if (TerminatProc()) {
                            return true;
                        }
                        if (Events_OptionClick(0)) {
                            mProcNotify |= (uint)PROC_NOTIFY.KEY_BLOCK;
                        }
                    } else {
                        if (SoftKeyShortCutRock[3]) {
                            return true;
                        }
                        EventsCommon_NavClick_Key((int)FKEY.SOFTKEY_3);//End
                    }
                    return true;
                case Key.F5:
                    EventsCommon_NavClick_Key((int)FKEY.D_ASTERIX);//2nd_Soft1
                    return true;
                case Key.F6:
                    EventsCommon_NavClick_Key((int)FKEY.D_HASH);//Call2
                    return true;
                // Ctrl+V runs option 2 and plain V runs option 3, each adding KEY_BLOCK on
                // success. Ctrl+G runs option 1 without adding it.
                case Key.V:
                    if (mCtrlFlg) {
                        if (Events_OptionClick(2)) {
                            mProcNotify |= (uint)PROC_NOTIFY.KEY_BLOCK;
                        }
                    } else {
                        if (Events_OptionClick(3)) {
                            mProcNotify |= (uint)PROC_NOTIFY.KEY_BLOCK;
                        }
                    }
                    return true;
                case Key.G:
                    if (mCtrlFlg) {
                        Events_OptionClick(1);
                    }
                    return true;
                case Key.M:
                    if (mAltFlg) {
                        MiniClick(null, null);
                    } else {
                        EventsCommon_FuncClick(MessageButton, null);
                    }
                    return true;
                // Shift+3 presses '#' and Shift+Oem1 presses '*'. Without Shift these keys fall
                // through and return false, leaving them unhandled here.
                case Key.D3:
                    if (mShiftFlg) {
                        SharpButtonLeftUp(null, null);
                        return true;
                    }
                    break;
                case Key.Oem1:
                    if (mShiftFlg) {
                        DialAsteriskButtonLeftUp(null, null);
                        return true;
                    }
                    break;
            }
            return false;
        }

        #endregion
    }
}
