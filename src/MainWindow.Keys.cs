/*
 * Turns mouse clicks, wheel turns, function-key codes and on-screen button releases into numbered
 * events, and sends them to the call-processing window through SendProcCom. It also swaps LED
 * images and draws characters into the simulated display grid. The navigation, key, status and
 * function handlers return early while mDc, mIsReadyToShutdown or mConnecting is set, and act only
 * when mIsEngineReady is set; call-feature buttons must also pass SetWaitTimer. Cursor moves go
 * through mLcdNavigation: a handler first changes its current position, then, by navigation mode,
 * either redraws the cursor with SetLcdCursorPos or sends UP or DOWN to the processor instead.
 * SendProcCom lets one send run at a time through the mSendProcSem flag, and turns on mKeyBlock
 * once the KEY_BLOCK bit of mProcNotify is set; after that, gated events beep instead of being
 * sent.
 */
using System;
using System.Media;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Threading;

namespace SoftphoneGUI2
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Sends one event to the call-processing window as WM_COPYDATA: type travels in wParam,
        /// sData in dwData, and the optional block as lpData/cbData. Types 31 and 38 skip every
        /// gate. Every other type must pass the expander check and the key block, except an MGCP
        /// cancel, which passes both, and MGCP event 46, which skips only the expander check.
        /// </summary>
        public void SendProcCom(int type, int sData, IntPtr sBlockPtr, uint sBlockLen)
        {

            // cds is filled only on the path that has a window handle, and it is read only there.
            COPYDATASTRUCT cds;
            // The gates, the wait and the send all sit inside this try, so an exception is logged
            // and mSendProcSem is still cleared at the end. The gate returns leave before the flag
            // is taken, so they have nothing to release.
            try
            {

            // Send to processor if in ready state or EVENT_OK
            switch (type)
            {
	        // Types 31 and 38 go straight to the send, even while mKeyBlock is set or the expander
	        // check would refuse them.
	        case 31:	
			        break;
            case 38:
                break;
	        default:
                // MGCP Cancel is allowed
                if ((type != TYPE_MGCP_EVENT) || (sData != PBX_EVENT_CANCEL))
                {
                	// MGCP_EVENT_RECIVE is allowed
                	if ((type != TYPE_MGCP_EVENT) || (sData != (int)MGCPKEYCLICKTABLE_ROW.CLOSE)) {
                		// A false result from ExpanderChack(true) drops the event silently. This
                		// method gives no beep and writes no log line for it.
                		if (!ExpanderChack(true)) {
                			return;
                		}
                	}
                	// Keyblock
                    if (mKeyBlock)
                    {
                        // A blocked event is answered with the system beep and then dropped. It is
                        // not queued or retried later.
                        SystemSounds.Beep.Play();
                        return;
                    }
                }
                // Reached by every event that passed the gates. Each of them then waits for its
                // turn at the send below.
                break;
            }

            // Existence check of data transmission semaphore
            while (mSendProcSem == true)
            {
                // Another send holds the flag until its own last line runs. This loop polls every
                // 50 ms, logs each pass and has no timeout, so it waits as long as that send
                // takes.
                logging("Send: SemON");
                Thread.Sleep(50);
            }
            // Setting data transmission semaphore
            mSendProcSem = true;
            // Once bit 0 (KEY_BLOCK) is set, each later send sets mKeyBlock before sending. That
            // send still goes out, but the next gated call beeps and returns. This method never
            // clears mKeyBlock or bit 0.
            if ((mProcNotify & (uint)PROC_NOTIFY.KEY_BLOCK) != 0)
            {
                mKeyBlock = true;
            }

            // The handle is read once, so the zero check and the SendMessage call use the same
            // value.
            IntPtr hWnd = mHPWindow;
            if (hWnd != IntPtr.Zero)
            {
                // Every caller in this file passes IntPtr.Zero and 0 for the block, so only the
                // type and the event number carry information to the processor.
                cds.dwData = new IntPtr(sData);
                cds.lpData = sBlockPtr;
                cds.cbData = (int)sBlockLen;

                // mSendProcSem stays set while SendMessage runs and is cleared only after it
                // returns or throws.
                SendMessage(hWnd, WM_COPYDATA, new IntPtr(type), ref cds);
            }
            else
            {
                // Send nothing
                logging("[ERROR] MainWindow SendProcCom handle error");
            }
            }
            catch (Exception e)
            {
                logging("[ERROR] MainWindow SendProcCom Exception" + e);
            }
            // Runs after a send, after a missing handle and after a caught exception, so one
            // failed send does not leave later calls stuck in the wait loop.
            mSendProcSem = false;
        }

        /// <summary>
        /// EventsCommon_NavClick
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EventsCommon_NavClick(object sender, RoutedEventArgs e)
        {
            // The three blocking flags are checked first, in this order. The handler then acts
            // only when mIsEngineReady is set.
            if (mDc)
            {
                return;
            }

            if (mIsReadyToShutdown)
            {
                return;
            }
            if (mConnecting)
            {
                return;
            }
            if (mIsEngineReady)
            {
                // The runtime type name must match exactly, so only plain Image cells of the
                // display count. A class derived from Image would not match.
                string tcName = e.Source.GetType().ToString();
                if ((mLcdNavigation.GetNavState() == CNavState.CON_NAV.START) &&
                    (tcName.Equals("System.Windows.Controls.Image")))
                {
                    Image tImage = (Image)e.Source;
                    // The Tag holds the cell index as text. int.Parse throws if the Tag is null or
                    // not a number, and nothing in this handler catches that.
                    string tagNo = (string)tImage.Tag;
	                int pageNo = int.Parse(tagNo);
		            int line = pageNo / 24;
		            // Only the first five rows, tags 0 to 119, select a line. Clicks on the sixth
		            // row, and any click while expenderFlg is set, are ignored.
		            if ((line >= 5) || (expenderFlg)){
			            // Not processed
			            return;
		            }

                    int lineCount = mLcdNavigation.GetLineCount();
                    // diff is taken before the position changes. A value of 0 or more means the
                    // click was on or below the old cursor row.
                    int diff = line - mLcdNavigation.GetCurPos();

                    // The position and the cursor drawing are both updated before the mode switch,
                    // so every mode, mode 0 included, has already called SetLcdCursorPos once.
                    mLcdNavigation.SetCurPos(line);
                    SetLcdCursorPos(ref line);

                    int mode = mLcdNavigation.GetNavMode();
                    switch (mode)
                    {
                        case 0:
                            // Not display
                            break;
                        case 1:
			                // All Unselect State
			                // Cursor display
	                        SetLcdCursorPos(ref line);
                            break;
                        case 2:
			                // Selected state
			                // Cursor display
			                line = mLcdNavigation.GetOffset() + lineCount - 1;
			                mLcdNavigation.SetCurPos(line);

			                SetLcdCursorPos(ref line);
                            break;
                        case 3:
                            // Mode 3 leaves line selection to the processor and sends only a
                            // direction. A click on the current row (diff 0) counts as DOWN.
                            if (diff >= 0)
                            {
		                        SendProcCom(TYPE_MGCP_EVENT, (int)MGCPKEYCLICKTABLE_ROW.DOWN, IntPtr.Zero, 0);
                            }
                            else
                            {
		                        SendProcCom(TYPE_MGCP_EVENT, (int)MGCPKEYCLICKTABLE_ROW.UP, IntPtr.Zero, 0);
                            }
                            break;
                    }
                }
            }
        }
        private void EventsCommon_NavClickWheel(object sender, MouseWheelEventArgs e)
        {
            // Same guards and order as EventsCommon_NavClick.
            if (mDc)
            {
                return;
            }

            if (mIsReadyToShutdown)
            {
                return;
            }
            if (mConnecting)
            {
                return;
            }
            if (mIsEngineReady)
            {

                bool lineUp = false;
                bool lineDown = false;

                // A positive Delta moves the cursor up and a negative one moves it down. A Delta
                // of 0, or any navigation state other than START, changes nothing.
                if (mLcdNavigation.GetNavState() == CNavState.CON_NAV.START)
                {
                    if (e.Delta > 0)
                    {
                        lineUp = true;
                    }
                    else if (e.Delta < 0)
                    {
                        lineDown = true;
                    }
                }

                if (lineUp)
                {
                    // This repeats the START check above, so it cannot fail here, because lineUp
                    // is only set after that check passed.
                    if (mLcdNavigation.GetNavState() != CNavState.CON_NAV.START)
                    {
                        return;
                    }

                    int index = mLcdNavigation.GetCurPos();
                    int lineCount = mLcdNavigation.GetLineCount();
                    // This method applies no range limit. Scrolling up from row 0 passes -1 to
                    // SetCurPos.
                    index--;
                    mLcdNavigation.SetCurPos(index);
                    int tiNavMode = mLcdNavigation.GetNavMode();
                    switch (tiNavMode)
                    {
                        case 0:
                            // Not display
                            break;
                        case 1:
			                // All Unselect State
			                // Cursor display
                            SetLcdCursorPos(ref index);
                            break;
                        case 2:
			                // Selected state
			                // Cursor display
			                index = mLcdNavigation.GetOffset() + lineCount - 1;
			                mLcdNavigation.SetCurPos(index);

			                SetLcdCursorPos(ref index);
                            break;
                        case 3:
	                        // Mode 3 only reports the direction. The stored position has still
	                        // moved by one above.
	                        SendProcCom(TYPE_MGCP_EVENT, (int)MGCPKEYCLICKTABLE_ROW.UP, IntPtr.Zero, 0);
                            break;
                    }
                }
                else if (lineDown)
                {
                    if (mLcdNavigation.GetNavState() == CNavState.CON_NAV.START)
                    {
                        int index = mLcdNavigation.GetCurPos();
                        int lineCount = mLcdNavigation.GetLineCount();
                        // Scrolling down applies no range limit here either. The position grows by
                        // one on each wheel step.
                        index++;
                        mLcdNavigation.SetCurPos(index);
                        int tiNavMode = mLcdNavigation.GetNavMode();
                        switch (tiNavMode)
                        {
                            case 0:
                                // Not display
                                break;
                            case 1:
				                // All Unselect State
				                // Cursor Display
                                SetLcdCursorPos(ref index);
                                break;
                            case 2:
				                // Selected state
				                // Cursor display
				                index = mLcdNavigation.GetOffset();
				                mLcdNavigation.SetCurPos(index);

				                SetLcdCursorPos(ref index);
                                break;
                            case 3:
	                            // Mode 3 sends DOWN to the processor after the local position has
	                            // already moved by one.
	                            SendProcCom(TYPE_MGCP_EVENT, (int)MGCPKEYCLICKTABLE_ROW.DOWN, IntPtr.Zero, 0);
                                break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// EventsCommon_NavClick_Key
        /// </summary>
        /// <param name="key"></param>
        private void EventsCommon_NavClick_Key(int key)
        {
            // index is only used by the UP/DOWN branch.
            int index = 0;
            if (mDc)
            {
                return;
            }

            if (mIsReadyToShutdown)
            {
                return;
            }
            if (mConnecting)
            {
                return;
            }
            // Any key code that matches no case below is ignored.
            if (mIsEngineReady)
            {
                // Maps key codes to events. FKEY.UP moves the cursor up and FKEY.DOWN moves it
                // down; the wheel uses the same direction rules.
                switch (key)
                {
                    case (int)FKEY.UP:
                    case (int)FKEY.DOWN:	// GroupUp,Down
                        // In START state the key moves the local cursor like the wheel does. In
                        // any other state it goes straight to the processor as an MGCP UP or DOWN,
                        // with no local cursor change.
                        if (mLcdNavigation.GetNavState() == CNavState.CON_NAV.START)
			            {
				            index = mLcdNavigation.GetCurPos();
				            if (key == (int)FKEY.DOWN) {
					            index++;
				            } else {
					            index--;
				            }

                            mLcdNavigation.SetCurPos(index);

				            int lineCount = mLcdNavigation.GetLineCount();
                            int mode = mLcdNavigation.GetNavMode();
                            switch (mode)
                            {
                                case 0:
                                    // Not display
				                    break;
                                case 1:
					                // All Unselect State
					                // Cursor display
                                    SetLcdCursorPos(ref index);
					                break;
                                case 2:
					                // Select State
					                // Cursor display
					                if (key == (int)FKEY.DOWN) {
					                    // For DOWN, mode 2 lands on the page's first line, the
					                    // offset. For UP it lands on the last line, offset +
					                    // lineCount - 1.
					                    index = mLcdNavigation.GetOffset();
					                } else {
					                    index = mLcdNavigation.GetOffset() + lineCount -1;
					                }
					                mLcdNavigation.SetCurPos(index);

					                SetLcdCursorPos(ref index);
					                break;
                                case 3:
		                            // Mode 3 reports only the direction. The stored position has
		                            // already moved by one.
		                            if(key == (int)FKEY.DOWN) {
		                                SendProcCom(TYPE_MGCP_EVENT, (int)MGCPKEYCLICKTABLE_ROW.DOWN, IntPtr.Zero, 0);
		                            } else {
		                                SendProcCom(TYPE_MGCP_EVENT, (int)MGCPKEYCLICKTABLE_ROW.UP, IntPtr.Zero, 0);
		                            }
                                    break;
                            }
                        }
                        else
                        {
		                    if(key == (int)FKEY.DOWN){
	                            SendProcCom(TYPE_MGCP_EVENT, (int)MGCPKEYCLICKTABLE_ROW.DOWN, IntPtr.Zero, 0);
		                    } else {
	                            SendProcCom(TYPE_MGCP_EVENT, (int)MGCPKEYCLICKTABLE_ROW.UP, IntPtr.Zero, 0);
		                    }

                        }
                        break;
                    case (int)FKEY.RIGHT:
                        // Right and left switch the expander to mode 0x02 before they forward the
                        // key-down.
                        ExpanderModeSet(0x02);
                        // Forwarded as a keyboard event, so the processor receives the FKEY code
                        // itself rather than an MGCP event number.
                        SendProcCom(TYPE_KEYBOARD_EVENT, (int)FKEY.RIGHT, IntPtr.Zero, 0);
                        break;
                    case (int)FKEY.LEFT:
                        ExpanderModeSet(0x02);
                        SendProcCom(TYPE_KEYBOARD_EVENT, (int)FKEY.LEFT, IntPtr.Zero, 0);
                        break;
                    // Enter may step the expander mode when NaviMode is 1 or 2. In START state
                    // it also sends the event for the selected line, PBX_EVENT_LINE0 + cursor row.
                    case (int)FKEY.ENTER:
			            // Together the two checks admit only NaviMode 1 or 2. A value of 0, 3 or
			            // more, or below 0 skips ExpanderModeUp.
			            if(NaviMode != 0) {
			                if((NaviMode > 0) && (NaviMode < 0x03)) {
					            ExpanderModeUp();
			                }
			            }
                        if (mLcdNavigation.GetNavState() == CNavState.CON_NAV.START)
                        {
			                // ExpanderNoChackFlg is set before the line send and set again after
			                // it, in both branches.
			                ExpanderNoChackFlg = true;
			                // With expander 0x04, type 33 data 5 is sent next and bit 0 of
			                // mProcNotify is set. Every later SendProcCom then turns on the key
			                // block. The break also skips the enter event.
			                if(expenderNo == 0x04) {
					            // The selected line is sent as an offset from PBX_EVENT_LINE0. For
					            // example, cursor row 2 sends PBX_EVENT_LINE0 + 2.
					            SendProcCom(TYPE_MGCP_EVENT, PBX_EVENT_LINE0 + mLcdNavigation.GetCurPos(), IntPtr.Zero, 0);
					            ExpanderNoChackFlg = true;
					            SendProcCom(33, (int)NAVI_OPEM_EVENT.PROCCOM_NAVI_IN_MENU, IntPtr.Zero, 0);
                                mProcNotify |= (uint)PROC_NOTIFY.KEY_BLOCK;
                                break;
			                } else {
						        // For any expander number other than 0x04, Enter sends the line
						        // and then falls through to the enter event below.
						        SendProcCom(TYPE_MGCP_EVENT, PBX_EVENT_LINE0 + mLcdNavigation.GetCurPos(), IntPtr.Zero, 0);
						        ExpanderNoChackFlg = true;
			                }
                        }
                        // This is also the only send when the navigation state is not START.
                        SendProcCom(TYPE_MGCP_EVENT, PBX_EVENT_ENTER, IntPtr.Zero, 0);
                        break;
                    case (int)FKEY.CANCEL:
			            // Cancel steps the expander mode only for a positive NaviMode, then
			            // always sends cancel. SendProcCom lets cancel through even when
			            // keys are blocked.
			            if(NaviMode > 0) {
					        ExpanderModeDown();
			            }
                        SendProcCom(TYPE_MGCP_EVENT, PBX_EVENT_CANCEL, IntPtr.Zero, 0);
                        break;
                    case (int)FKEY.SOFTKEY_0:
	                    // The soft keys reuse the on-screen click handlers and pass null for both
	                    // sender and event arguments, so those handlers must not read them.
	                    SoftKey0_Click(null, null);
	                    break;
                    case (int)FKEY.SOFTKEY_1:
	                    SoftKey1_Click(null, null);
	                    break;
                    case (int)FKEY.SOFTKEY_2:
	                    SoftKey2_Click(null, null);
	                    break;
                    case (int)FKEY.SOFTKEY_3:
	                    SoftKey3_Click(null, null);
	                    break;
                    case (int)FKEY.D_ASTERIX:	// '*'
                        // '*' and '#' send the same events as the on-screen asterisk and pound
                        // buttons, which have no SetWaitTimer check.
                        SendProcCom(TYPE_MGCP_EVENT, PBX_EVENT_ASTERISK, IntPtr.Zero, 0);
                        break;
                    case (int)FKEY.D_HASH:	// '#'
                        SendProcCom(TYPE_MGCP_EVENT, PBX_EVENT_POUND, IntPtr.Zero, 0);
                        break;
                }
            }
        }

        /// <summary>
        /// Handles status-key events by number. Each branch must pass SetWaitTimer first, except
        /// PBX_EVENT_PAUSE.
        /// </summary>
        private void EventsCommon_StatClick(int no)
        {
            // Same guards and order as the other handlers in this file.
            if (mDc)
            {
                return;
            }

            if (mIsReadyToShutdown)
            {
                return;
            }
            if (mConnecting)
            {
                return;
            }
            if (mIsEngineReady)
            {
                // no is compared with PBX_EVENT constants and with one MGCPKEYCLICKTABLE_ROW
                // value. A number that matches none of them does nothing.
                if (no == PBX_EVENT_CONF)
                {
			        // A false result from SetWaitTimer drops the press before anything is sent.
			        if(SetWaitTimer() == false) {
				        return;
			        }
                    SendProcCom(TYPE_MGCP_EVENT, PBX_EVENT_CONF, IntPtr.Zero, 0);
                }
                else if (no == (int)MGCPKEYCLICKTABLE_ROW.INTERCOM)
                {
			        if(SetWaitTimer() == false) {
				        return;
			        }
                    // In START state Intercom first selects the cursor line, then sends the
                    // intercom event. The processor therefore receives the line before the
                    // feature.
                    if (mLcdNavigation.GetNavState() == CNavState.CON_NAV.START)
                    {
                        int index = mLcdNavigation.GetCurPos();
                        SendProcCom(TYPE_MGCP_EVENT, PBX_EVENT_LINE0 + index, IntPtr.Zero, 0);
                    }
                    // Outside START state only the intercom event is sent.
                    SendProcCom(TYPE_MGCP_EVENT, (int)MGCPKEYCLICKTABLE_ROW.INTERCOM, IntPtr.Zero, 0);
                }
                else if (no == PBX_EVENT_FWDDND)
                {
			        if(SetWaitTimer() == false) {
				        return;
			        }
                    SendProcCom(TYPE_MGCP_EVENT, PBX_EVENT_FWDDND, IntPtr.Zero, 0);
                }
                else if (no == PBX_EVENT_AUTOANS)
                {
			        if(SetWaitTimer() == false) {
				        return;
			        }
                    SendProcCom(TYPE_MGCP_EVENT, PBX_EVENT_AUTOANS, IntPtr.Zero, 0);
                }
                else if (no == PBX_EVENT_PAUSE)
                {
	                // Pause is forwarded only if the handset is off-hook, the lamp is lit, an
	                // animation is running or dial input is in progress. Otherwise it is silently
	                // dropped.
	                if ((mHook == true) ||
                        (SpPhoneObj.LedColor != ButtonSub.ELedColors.LED_INACTIVE) ||
		                (mAppObj.ReturnAnimationFlg() != false) ||
			            (mDialInputState != false)) {
			                SendProcCom(TYPE_MGCP_EVENT, PBX_EVENT_PAUSE, IntPtr.Zero, 0);
	                }
                }
            }
        }
        private void EventsCommon_FuncClick(object sender, MouseEventArgs e)
        {
            if (mDc)
            {
                return;
            }

            if (mIsReadyToShutdown)
            {
                return;
            }
            if (mConnecting)
            {
                return;
            }
            if (mIsEngineReady)
            {
                // Each button branch ends in a return, so one call handles at most one button. A
                // sender that matches none of them is ignored.
                if (sender.Equals(this.HookButton)) {
			        if(SetWaitTimer() == false) {
				        return;
			        }
	                // When mHook is set, only HookButtonLeftUp runs.
	                if (mHook){
	                    HookButtonLeftUp(null, null);
	                } else {
                        if (mLcdNavigation.GetNavState() == CNavState.CON_NAV.START)
                        {
                            int index = mLcdNavigation.GetCurPos();
                            // When mHook is clear and the state is START, the cursor line is
                            // selected before the hook handler runs.
                            SendProcCom(TYPE_MGCP_EVENT, PBX_EVENT_LINE0 + index, IntPtr.Zero, 0);
                        }
		                HookButtonLeftUp(null, null);
		                // Events_OptionClick calls SetWaitTimer a second time. If that call
		                // refuses, the OFF_HOOK key event is not sent, although the line send and
		                // HookButtonLeftUp have already run.
		                Events_OptionClick((int)(PROCEVENTSOPTIONTABLE_ROW.HOOK));
	                }
                    
                    return;
                }
                if (sender.Equals(this.MessageButton))
                {
			        if(SetWaitTimer() == false) {
				        return;
			        }
                    // The remaining buttons each pass SetWaitTimer and send one MGCP event. They
                    // are the same events the matching LeftUp handlers below send.
                    SendProcCom(TYPE_MGCP_EVENT, PBX_EVENT_MESSAGE, IntPtr.Zero, 0);
                    return;
                }
                if (sender.Equals(this.FlashRecallButton))
                {
			        if(SetWaitTimer() == false) {
				        return;
			        }
                    SendProcCom(TYPE_MGCP_EVENT, PBX_EVENT_FLASHRECALL, IntPtr.Zero, 0);
                    return;
                }
                if (sender.Equals(this.RedialButton))
                {
			        if(SetWaitTimer() == false) {
				        return;
			        }
                    SendProcCom(TYPE_MGCP_EVENT, PBX_EVENT_REDIAL, IntPtr.Zero, 0);
                    return;
                }
                if (sender.Equals(this.HoldButton))
                {
			        if(SetWaitTimer() == false) {
				        return;
			        }
                    SendProcCom(TYPE_MGCP_EVENT, PBX_EVENT_HOLD, IntPtr.Zero, 0);
                    return;
                }
                if (sender.Equals(this.TransferButton))
                {
			        if(SetWaitTimer() == false) {
				        return;
			        }
                    SendProcCom(TYPE_MGCP_EVENT, PBX_EVENT_TRANSFER, IntPtr.Zero, 0);
                    return;
                }
            }
        }
        private bool Events_OptionClick(int evt)
        {

		    // The method returns false only when SetWaitTimer refuses. An unknown evt still
		    // returns true without sending anything.
		    if(SetWaitTimer() == false) {
			    return false;
		    }
            switch (evt)
            {
                case (int)PROCEVENTSOPTIONTABLE_ROW.MIKEOFF:
                    // Mic off is sent as MGCP CLOSE. SendProcCom exempts that event from the
                    // expander check but not from the key block.
                    SendProcCom(TYPE_MGCP_EVENT, (int)MGCPKEYCLICKTABLE_ROW.CLOSE, IntPtr.Zero, 0);
                    break;
                case (int)PROCEVENTSOPTIONTABLE_ROW.SCROLLUP:
                    // The other options are forwarded as keyboard events that carry FKEY codes,
                    // the same path the Right and Left keys use.
                    SendProcCom(TYPE_KEYBOARD_EVENT, (int)FKEY.UP, IntPtr.Zero, 0);
                    break;
                case (int)PROCEVENTSOPTIONTABLE_ROW.SCROLLDOWN:
                    SendProcCom(TYPE_KEYBOARD_EVENT, (int)FKEY.DOWN, IntPtr.Zero, 0);
                    break;
                case (int)PROCEVENTSOPTIONTABLE_ROW.ENTER:
                    SendProcCom(TYPE_KEYBOARD_EVENT, (int)FKEY.ENTER, IntPtr.Zero, 0);
                    break;
                case (int)PROCEVENTSOPTIONTABLE_ROW.HOOK:
                    SendProcCom(TYPE_KEYBOARD_EVENT, (int)FKEY.OFF_HOOK, IntPtr.Zero, 0);
                    break;
                case (int)PROCEVENTSOPTIONTABLE_ROW.CANCEL:
                    SendProcCom(TYPE_KEYBOARD_EVENT, (int)FKEY.CANCEL, IntPtr.Zero, 0);
                    break;
                case (int)PROCEVENTSOPTIONTABLE_ROW.RIGHT:
                    SendProcCom(TYPE_KEYBOARD_EVENT, (int)FKEY.RIGHT, IntPtr.Zero, 0);
                    break;
                case (int)PROCEVENTSOPTIONTABLE_ROW.LEFT:
                    SendProcCom(TYPE_KEYBOARD_EVENT, (int)FKEY.LEFT, IntPtr.Zero, 0);
                    break;
                default:
                    break;
            }
            return true;
        }

        public void SetButtonStyleGreen(MGCPKEYCLICKTABLE_ROW style)
        {
            // Only the seven buttons that have an LED image change. The listed rows, and any other
            // value, reach the default branch and do nothing.
            switch (style)
            {
                case MGCPKEYCLICKTABLE_ROW.MESSAGE:
                    GreenLed(ImageMessageLed);				// Message
                    break;
                case MGCPKEYCLICKTABLE_ROW.AUTODIAL:
                    GreenLed(ImageAutoDialLed);				// AutoDial
                    break;
                case MGCPKEYCLICKTABLE_ROW.AUTOANS:
                    GreenLed(ImageAutoansLed);
                    break;
                case MGCPKEYCLICKTABLE_ROW.RECORD:
                    GreenLed(ImageRecordLed);
                    break;
                case MGCPKEYCLICKTABLE_ROW.FWDDND:
                    GreenLed(ImageFwdDndLed);				// FWD/DND
                    break;			
                case MGCPKEYCLICKTABLE_ROW.CONF:
                    GreenLed(ImageConfLed);				// Conf
                    break;
                case MGCPKEYCLICKTABLE_ROW.INTERCOM:
                    GreenLed(ImageIntercomLed);				// Interphone
                    break;
                case MGCPKEYCLICKTABLE_ROW.PAUSE:
                case MGCPKEYCLICKTABLE_ROW.ENTER:
                case MGCPKEYCLICKTABLE_ROW.CANCEL:
                case MGCPKEYCLICKTABLE_ROW.SPPHONE:
                case MGCPKEYCLICKTABLE_ROW.FLASHRECALL:
                case MGCPKEYCLICKTABLE_ROW.FLEXIBLECO:
                default:
                    break;
            }
        }

        public void SetButtonStyleRed(MGCPKEYCLICKTABLE_ROW style)
        {
            // This style uses the same orange image as SetButtonLedOrange, so the two methods have
            // the same effect.
            switch (style)
            {
                case MGCPKEYCLICKTABLE_ROW.MESSAGE:
                    OrangeLed(ImageMessageLed);				// Message
                    break;
                case MGCPKEYCLICKTABLE_ROW.AUTODIAL:
                    OrangeLed(ImageAutoDialLed);				// AutoDial
                    break;
                case MGCPKEYCLICKTABLE_ROW.AUTOANS:
                    OrangeLed(ImageAutoansLed);
                    break;
                case MGCPKEYCLICKTABLE_ROW.RECORD:
                    OrangeLed(ImageRecordLed);
                    break;
                case MGCPKEYCLICKTABLE_ROW.FWDDND:
                    OrangeLed(ImageFwdDndLed);				// FWD/DND
                    break;				
                case MGCPKEYCLICKTABLE_ROW.CONF:
                    OrangeLed(ImageConfLed);				// Conf
                    break;
                case MGCPKEYCLICKTABLE_ROW.INTERCOM:
                    OrangeLed(ImageIntercomLed);				// Interphone
                    break;
                case MGCPKEYCLICKTABLE_ROW.PAUSE:
                case MGCPKEYCLICKTABLE_ROW.ENTER:
                case MGCPKEYCLICKTABLE_ROW.CANCEL:
                case MGCPKEYCLICKTABLE_ROW.SPPHONE:
                case MGCPKEYCLICKTABLE_ROW.FLASHRECALL:
                default:
                    break;
            }
        }
        public void SetButtonStyleNormal(MGCPKEYCLICKTABLE_ROW style)
        {
            // This style uses the gray image, the same result as SetButtonLedGray.
            switch (style)
            {
                case MGCPKEYCLICKTABLE_ROW.MESSAGE:
                    GrayLed(ImageMessageLed);				// Message
                    break;
                case MGCPKEYCLICKTABLE_ROW.AUTODIAL:
                    GrayLed(ImageAutoDialLed);				// AutoDial
                    break;
                case MGCPKEYCLICKTABLE_ROW.AUTOANS:
                    GrayLed(ImageAutoansLed);
                    break;
                case MGCPKEYCLICKTABLE_ROW.RECORD:
                    GrayLed(ImageRecordLed);
                    break;
                case MGCPKEYCLICKTABLE_ROW.FWDDND:
                    GrayLed(ImageFwdDndLed);				// FWD/DND
                    break;			
                case MGCPKEYCLICKTABLE_ROW.CONF:
                    GrayLed(ImageConfLed);				// Conf
                    break;
                case MGCPKEYCLICKTABLE_ROW.INTERCOM:
                    GrayLed(ImageIntercomLed);				// Interphone
                    break;
                case MGCPKEYCLICKTABLE_ROW.PAUSE:
                case MGCPKEYCLICKTABLE_ROW.ENTER:
                case MGCPKEYCLICKTABLE_ROW.CANCEL:
                case MGCPKEYCLICKTABLE_ROW.SPPHONE:
                case MGCPKEYCLICKTABLE_ROW.FLASHRECALL:
                    break;
                default:
                    break;
            }
        }

        public void SetButtonLedOrange(MGCPKEYCLICKTABLE_ROW style)
        {
            // The same seven LED images are covered. All other rows are left unchanged.
            switch (style)
            {
                case MGCPKEYCLICKTABLE_ROW.MESSAGE:
                    OrangeLed(ImageMessageLed);				// Message
                    break;
                case MGCPKEYCLICKTABLE_ROW.AUTODIAL:
                    OrangeLed(ImageAutoDialLed);				// AutoDial
                    break;
                case MGCPKEYCLICKTABLE_ROW.AUTOANS:
                    OrangeLed(ImageAutoansLed);
                    break;
                case MGCPKEYCLICKTABLE_ROW.RECORD:
                    OrangeLed(ImageRecordLed);
                    break;
                case MGCPKEYCLICKTABLE_ROW.FWDDND:
                    OrangeLed(ImageFwdDndLed);				// FWD/DND
                    break;				
                case MGCPKEYCLICKTABLE_ROW.CONF:
                    OrangeLed(ImageConfLed);				// Conf
                    break;
                case MGCPKEYCLICKTABLE_ROW.INTERCOM:
                    OrangeLed(ImageIntercomLed);				// Interphone
                    break;
                case MGCPKEYCLICKTABLE_ROW.PAUSE:
                case MGCPKEYCLICKTABLE_ROW.ENTER:
                case MGCPKEYCLICKTABLE_ROW.CANCEL:
                case MGCPKEYCLICKTABLE_ROW.SPPHONE:
                case MGCPKEYCLICKTABLE_ROW.FLASHRECALL:
                default:
                    break;
            }
        }

        public void SetButtonLedGray(MGCPKEYCLICKTABLE_ROW style)
        {
            // The same seven LED images are covered. All other rows are left unchanged.
            switch (style)
            {
                case MGCPKEYCLICKTABLE_ROW.MESSAGE:
                    GrayLed(ImageMessageLed);				// Message
                    break;
                case MGCPKEYCLICKTABLE_ROW.AUTODIAL:
                    GrayLed(ImageAutoDialLed);				// AutoDial
                    break;
                case MGCPKEYCLICKTABLE_ROW.AUTOANS:
                    GrayLed(ImageAutoansLed);
                    break;
                case MGCPKEYCLICKTABLE_ROW.RECORD:
                    GrayLed(ImageRecordLed);
                    break;
                case MGCPKEYCLICKTABLE_ROW.FWDDND:
                    GrayLed(ImageFwdDndLed);				// FWD/DND
                    break;			
                case MGCPKEYCLICKTABLE_ROW.CONF:
                    GrayLed(ImageConfLed);				// Conf
                    break;
                case MGCPKEYCLICKTABLE_ROW.INTERCOM:
                    GrayLed(ImageIntercomLed);				// Interphone
                    break;
                case MGCPKEYCLICKTABLE_ROW.PAUSE:
                case MGCPKEYCLICKTABLE_ROW.ENTER:
                case MGCPKEYCLICKTABLE_ROW.CANCEL:
                case MGCPKEYCLICKTABLE_ROW.SPPHONE:
                case MGCPKEYCLICKTABLE_ROW.FLASHRECALL:
                default:
                    break;
            }
        }
        /// <summary>
        /// LED OrangeLed
        /// </summary>
        /// <param name="button"></param>
        private void OrangeLed(Image button)
        {

            // Each call builds a new BitmapImage from the relative path, and the given Image shows
            // it from then on.
            BitmapImage bi = new BitmapImage(new Uri("images\\29_btn_light_1.png", UriKind.Relative));

            button.Source = bi;
        }
        /// <summary>
        /// LED GrayLed
        /// </summary>
        /// <param name="button"></param>
        private void GrayLed(Image button)
        {
            // Same pattern as OrangeLed, with a different image file.
            BitmapImage bi = new BitmapImage(new Uri("images\\29_btn_light_2.png", UriKind.Relative));

            button.Source = bi;
        }
        /// <summary>
        /// LED GreenLed
        /// </summary>
        /// <param name="button"></param>
        private void GreenLed(Image button)
        {
            // Same pattern as OrangeLed, with a different image file.
            BitmapImage bi = new BitmapImage(new Uri("images\\29_btn_light_3.png", UriKind.Relative));

            button.Source = bi;
        }
        public Brush GetLcdForeColor()
        {
            // Both colour getters return Blue. The setters below change nothing, so the getters
            // never reflect a value passed to them.
            return Brushes.Blue;
        }
        public void SetLcdForeColor(Brush fColor)
        {
            // 変更する段取りの可能性を考慮して空メソッドを作成しておく
        }

        public Brush GetLcdBackColor()
        {
            return Brushes.Blue;
        }
        public void SetLcdBackColor(Brush bColor)
        {
            // 変更する段取りの可能性を考慮して空メソッドを作成しておく
        }

        public void DebugGUI2()
        {
            // Only shows a fixed message box. It touches no state.
            MessageBox.Show("Check!! : DebugGUI2");
        }

        /// <summary>
        /// The two overloads differ only in their event argument type, and neither does anything.
        /// </summary>
        private void DisplayGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }
        private void DisplayGrid_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {

        }
        public void DisplayStrImage(char tDigit, int inCol, int inRow)
        {
            try
            {
                // A NUL character leaves the cell's current glyph unchanged.
                if (tDigit == '\0')
                {
                    // Not treated
                    return;
                }

                // Cells are stored row by row, 24 to a row, so row 2, column 5 is child 53. A
                // position outside the grid, or a child that is not an Image, throws and is logged
                // below.
                Image img = (Image)DisplayGrid.Children[inRow * 24 + inCol];
                // A new anonymous object replaces the DataContext, with Column and Row as strings.
                // The resource key is src_ followed by the character code as four uppercase hex
                // digits, so 'A' (0x41) gives src_0041.
                img.DataContext = new
                {
                    Column = String.Format("{0}", inCol),
                    Row = String.Format("{0}", inRow),
                    ImageSrc = this.Resources[String.Format("src_{0:X4}", (int)tDigit)],
                };
            }
            catch (Exception e)
            {
                logging("[ERROR] MainWindow DisplayStrImage Exception" + e);
            }
        }
        private void InitializeDisplay()
        {
            // Fills all 6 rows of 24 cells, 144 in all, with the resource for character code 0x20.
            // That is the key DisplayStrImage builds for a space. Unlike DisplayStrImage there is
            // no try here, so a grid with fewer Image children throws to the caller.
            for (int r = 0; r < 6; r++)
            {
                for (int c = 0; c < 24; c++)
                {
                    Image img = (Image)DisplayGrid.Children[r * 24 + c];
                    img.DataContext = new
                    {
                        Column = String.Format("{0}", c),
                        Row = String.Format("{0}", r),
                        ImageSrc = this.Resources["src_0020"],
                    };
                }
            }
        }
        #region イベント領域

        #region Dial0ボタン 720,890
        private void Dial0ButtonLeftUp(object sender, MouseButtonEventArgs e)
        {
            // The digit buttons send directly, with no engine-state guard and no SetWaitTimer.
            // Only the expander check and the key block in SendProcCom can stop them.
            SendProcCom(TYPE_MGCP_EVENT, PBX_EVENT_0, IntPtr.Zero, 0);
        }
        #endregion

        #region Dial1ボタン 620,790
        private void Dial1ButtonLeftUp(object sender, MouseButtonEventArgs e)
        {
            SendProcCom(TYPE_MGCP_EVENT, PBX_EVENT_1, IntPtr.Zero, 0);
        }
        #endregion
        #region Dial2ボタン 720,790
        private void Dial2ButtonLeftUp(object sender, MouseButtonEventArgs e)
        {
            SendProcCom(TYPE_MGCP_EVENT, PBX_EVENT_2, IntPtr.Zero, 0);

        }
        #endregion

        #region Dial3ボタン 820,790
        private void Dial3ButtonLeftUp(object sender, MouseButtonEventArgs e)
        {
            SendProcCom(TYPE_MGCP_EVENT, PBX_EVENT_3, IntPtr.Zero, 0);
        }
        #endregion

        #region Dial4ボタン 620,840
        private void Dial4ButtonLeftUp(object sender, MouseButtonEventArgs e)
        {
            SendProcCom(TYPE_MGCP_EVENT, PBX_EVENT_4, IntPtr.Zero, 0);
        }
        #endregion

        #region Dial5ボタン 720,840
        private void Dial5ButtonLeftUp(object sender, MouseButtonEventArgs e)
        {
            SendProcCom(TYPE_MGCP_EVENT, PBX_EVENT_5, IntPtr.Zero, 0);
        }
        #endregion

        #region Dial6ボタン 820,840
        private void Dial6ButtonLeftUp(object sender, MouseButtonEventArgs e)
        {
            SendProcCom(TYPE_MGCP_EVENT, PBX_EVENT_6, IntPtr.Zero, 0);
        }
        #endregion

        #region Dial7ボタン 620,890
        private void Dial7ButtonLeftUp(object sender, MouseButtonEventArgs e)
        {
            SendProcCom(TYPE_MGCP_EVENT, PBX_EVENT_7, IntPtr.Zero, 0);
        }
        #endregion

        #region Dial8ボタン 720,890
        private void Dial8ButtonLeftUp(object sender, MouseButtonEventArgs e)
        {
            SendProcCom(TYPE_MGCP_EVENT, PBX_EVENT_8, IntPtr.Zero, 0);
        }
        #endregion

        #region Dial9ボタン 820,890
        private void Dial9ButtonLeftUp(object sender, MouseButtonEventArgs e)
        {
            SendProcCom(TYPE_MGCP_EVENT, PBX_EVENT_9, IntPtr.Zero, 0);
        }
        #endregion

        #region DialAsteriskボタン 620,940
        private void DialAsteriskButtonLeftUp(object sender, MouseButtonEventArgs e)
        {
            SendProcCom(TYPE_MGCP_EVENT, PBX_EVENT_ASTERISK, IntPtr.Zero, 0);
        }
        #endregion

        #region 井ボタン 820,940
        private void SharpButtonLeftUp(object sender, MouseButtonEventArgs e)
        {
            SendProcCom(TYPE_MGCP_EVENT, PBX_EVENT_POUND, IntPtr.Zero, 0);
        }
        #endregion
        #region Redialボタン 270,730
        private void RedialButtonLeftUp(object sender, MouseButtonEventArgs e)
        {
            // The feature buttons must pass SetWaitTimer first, like the same buttons in
            // EventsCommon_FuncClick.
            if (SetWaitTimer() == false)
            {
                return;
            }
            SendProcCom(TYPE_MGCP_EVENT, PBX_EVENT_REDIAL, IntPtr.Zero, 0);
        }
        #endregion
        #region Transferボタン 420,730
        private void TransferButtonLeftUp(object sender, MouseButtonEventArgs e)
        {
            if (SetWaitTimer() == false)
            {
                return;
            }
            SendProcCom(TYPE_MGCP_EVENT, PBX_EVENT_TRANSFER, IntPtr.Zero, 0);
        }
        #endregion
        #region FlashRecallボタン 270,780
        private void FlashRecallButtonLeftUp(object sender, MouseButtonEventArgs e)
        {
            if (SetWaitTimer() == false)
            {
                return;
            }
            SendProcCom(TYPE_MGCP_EVENT, PBX_EVENT_FLASHRECALL, IntPtr.Zero, 0);
        }
        #endregion
        #region Holdボタン 430,780
        private void HoldButtonLeftUp(object sender, MouseButtonEventArgs e)
        {
            if (SetWaitTimer() == false)
            {
                return;
            }
            SendProcCom(TYPE_MGCP_EVENT, PBX_EVENT_HOLD, IntPtr.Zero, 0);
        }
        #endregion
        #region VolumeDownボタン 100,620
        private void VolumeDownButtonLeftDown(object sender, MouseButtonEventArgs e)
        {
            // Pressing only swaps in the pushed image. The event is sent on release.
            VolumeButtonImage.Source = VolumeDownObj.GetPushImage();
        }

        private void VolumeDownButtonLeftUp(object sender, MouseButtonEventArgs e)
        {

            // Volume down sends the same MGCP DOWN event that cursor navigation uses, then
            // restores the idle image.
            SendProcCom(TYPE_MGCP_EVENT, (int)MGCPKEYCLICKTABLE_ROW.DOWN, IntPtr.Zero, 0);
            VolumeButtonImage.Source = VolumeDownObj.GetWaitImage();
        }
        #endregion

        #region VolumeUpボタン 100,525
        private void VolumeUpButtonLeftDown(object sender, MouseButtonEventArgs e)
        {
            VolumeButtonImage.Source = VolumeUpObj.GetPushImage();

        }

        private void VolumeUpButtonLeftUp(object sender, MouseButtonEventArgs e)
        {

            // Volume up sends the same MGCP UP event that cursor navigation uses, then restores
            // the idle image.
            SendProcCom(TYPE_MGCP_EVENT, (int)MGCPKEYCLICKTABLE_ROW.UP, IntPtr.Zero, 0);
            VolumeButtonImage.Source = VolumeUpObj.GetWaitImage();
        }
        #endregion

        #region Confボタン 300,606
        private void ConfButtonLeftUp(object sender, MouseButtonEventArgs e)
        {
            if (SetWaitTimer() == false)
            {
                return;
            }
            SendProcCom(TYPE_MGCP_EVENT, PBX_EVENT_CONF, IntPtr.Zero, 0);
        }
        #endregion
        #region FwdDndボタン 400,606
        private void FwdDndButtonLeftUp(object sender, MouseButtonEventArgs e)
        {
            if (SetWaitTimer() == false)
            {
                return;
            }
            SendProcCom(TYPE_MGCP_EVENT, PBX_EVENT_FWDDND, IntPtr.Zero, 0);
        }
        #endregion

        private void ExpanderButton_Click(object sender, RoutedEventArgs e)
        {
            // expenderNo picks the handler: 1 to 3 call the Dictionary handlers, 4 calls
            // IncomCallLogButton_Click and 5 calls OutgoCallLogButton_Click. A value of 0, or any
            // other value, does nothing.
            switch (expenderNo)
            {
                case 0x00:
                    return;
                case 0x01:
                    this.Dictionary1Button_Click(null, null);
                    return;
                case 0x02:
                    this.Dictionary2Button_Click(null, null);
                    return;
                case 0x03:
                    this.Dictionary3Button_Click(null, null);
                    return;
                case 0x04:
                    this.IncomCallLogButton_Click(null, null);
                    return;
                case 0x05:
                    this.OutgoCallLogButton_Click(null, null);
                    return;
                default:
                    return;
            }
        }
        private void ExpanderControl()
        {
            // The window height follows the expander by 154 device-independent pixels. Expanding
            // and then collapsing returns the window to its starting height, as long as nothing
            // else resizes it in between.
            if (this.DicExpander.IsExpanded == true)
            {
                this.GUIMainWindow.Height -= 154;
                this.DicExpander.IsExpanded = false;
            }
            else
            {
                this.DicExpander.IsExpanded = true;
                this.GUIMainWindow.Height += 154;
            }
        }
        #endregion

    }
}
