/*
 * Turns key and mouse presses in the softphone window into SendProcCom events. Most handlers first
 * pass SetWaitTimer, which lets one press through and closes a shared gate until a worker thread
 * reopens it after a short sleep. Shared flags such as mHook, mKeyBlock, mLcdReturnFlg and
 * expenderFlg decide whether a press sends an event, only beeps, or opens or closes the expander
 * view for one of five directory and call log tabs. DisplayMenuButton parses the soft key labels
 * and sets TopFlg, MenuFlg, StoreFlg, mDssReadyFlg and per-key locks, and those results steer what
 * the tabs, Autodial, the DSS button and the soft keys do later. DSS key labels arrive through
 * DssAllLable, and DssButton_Click re-requests unanswered keys on delayed threads.
 */
using System;
using System.Diagnostics;
using System.Media;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace SoftphoneGUI2
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
//-----------------------------------------------------------------------
// Operation
//-----------------------------------------------------------------------
/*---------------------------------------------- 共通動作 */
        private void PauseButtonLeftUp(object sender, MouseButtonEventArgs e)
        {
            // Pause does not pass through SetWaitTimer. It sends its event only while at least one
            // thing is active: the handset is off hook, SpPhoneObj's LED is not inactive, the
            // return animation is running, or dial input is in progress. With all four idle the
            // press does nothing.
            if (mHook || (SpPhoneObj.LedColor != ButtonSub.ELedColors.LED_INACTIVE) || mAppObj.ReturnAnimationFlg() || mDialInputState)
            {
                SendProcCom(TYPE_MGCP_EVENT, PBX_EVENT_PAUSE, IntPtr.Zero, 0);
            }
        }
        private void AutoansButtonLeftUp(object sender, MouseButtonEventArgs e)
        {
            // The gate comes first, so a press that arrives while another key's timer is running
            // is dropped before any event goes out.
            if(!SetWaitTimer())
                return;

            SendProcCom(TYPE_MGCP_EVENT, PBX_EVENT_AUTOANS, IntPtr.Zero, 0);
        }
        private void AutodialButtonLeftUp(object sender, MouseButtonEventArgs e)
        {
            // Autodial is refused while the phone is busy, when no PROG label has set TopFlg, or
            // when a STORE label has set StoreFlg. Otherwise it acts as a press of the system
            // directory tab, and SetWaitTimer is used up there rather than here.
            if (mHook || (SpPhoneObj.LedColor != ButtonSub.ELedColors.LED_INACTIVE) || mAppObj.ReturnAnimationFlg() || TopFlg != true || StoreFlg == true)
                return;
            Dictionary2Button_Click(null, null);
        }
        private void IntercomButtonLeftUp(object sender, MouseButtonEventArgs e)
        {
            if(!SetWaitTimer())
                return;
            // Intercom and Record send an MGCPKEYCLICKTABLE_ROW value as the event number, while
            // the other keys here send PBX_EVENT constants.
            SendProcCom(TYPE_MGCP_EVENT, (int)MGCPKEYCLICKTABLE_ROW.INTERCOM, IntPtr.Zero, 0);
        }
        private void MessageButtonLeftUp(object sender, MouseButtonEventArgs e)
        {
            if(!SetWaitTimer())
                return;
            SendProcCom(TYPE_MGCP_EVENT, PBX_EVENT_MESSAGE, IntPtr.Zero, 0);
        }
        private void RecordButtonLeftUp(object sender, MouseButtonEventArgs e)
        {
            if(!SetWaitTimer())
                return;
            // KEY_BLOCK is added with an OR, so any other bits already set in mProcNotify are
            // kept. Record, DialPaste and Option all set this bit before their event is sent.
            mProcNotify |= (uint)PROC_NOTIFY.KEY_BLOCK;   //設定画面閉じる通知

            SendProcCom(TYPE_MGCP_EVENT, (int)MGCPKEYCLICKTABLE_ROW.RECORD, IntPtr.Zero, 0);
        }
        private void DialPasteButtonLeftUp(object sender, MouseButtonEventArgs e)
        {
            if (!SetWaitTimer())
                return;
            mProcNotify |= (uint)PROC_NOTIFY.KEY_BLOCK;   //設定画面閉じる通知

            SendProcCom(TYPE_MGCP_EVENT, PBX_EVENT_DIALPASTE, IntPtr.Zero, 0);
        }
        private void OptionButtonLeftUp(object sender, MouseButtonEventArgs e)
        {
            if (!SetWaitTimer())
                return;
            mProcNotify |= (uint)PROC_NOTIFY.KEY_BLOCK;   //設定画面閉じる通知

            SendProcCom(TYPE_MGCP_EVENT, PBX_EVENT_OPTIONS, IntPtr.Zero, 0);
        }

        /***********************/
        /*   受話器の戻り判定  */
        /***********************/
        private bool SetWaitTimer()
        {
            // This is the single gate shared by every key handler. Only the call that finds the
            // state at WAIT gets true and starts the timer thread. Every other call is logged and
            // returns false until the timer thread sets the state back to WAIT.
            if (sThreadState == ThreadState.WAIT)
            {
                // The state is switched to RUNNING before the thread starts, so the gate is
                // already closed even if the thread has not run yet.
                sThreadState = ThreadState.RUNNING;
                Thread td = new Thread(ThreadFunctionWaitTimer);
                logging("SetWaitTimer start");
                td.Start();
                return true;
            }
            else
            {
                logging("SetWaitTimer block!!");
            }
            return false;
        }
        private void ThreadFunctionWaitTimer()
        {
            try
            {
                // The gate stays closed only for this short sleep plus thread start-up, so presses
                // repeated inside that window are dropped.
                Thread.Sleep(13);
                // Setting the state back to WAIT reopens the gate for the next press.
                sThreadState = ThreadState.WAIT;
                logging("SetWaitTimer end");
            }
            catch (Exception e)
            {
                logging("[ERROR] MainWindow ThreadFunctionWaitTimer Exception" + e);
            }
        }
        /***********************/
        /*   エクスパンダー     */
        /***********************/
        private static void EndExpanderTimer()
        {
            logging("expande key block end");
            // Clearing mLcdReturnFlg reopens the tab and expander page handlers, which beep and
            // return while it is set. The counters are zeroed so the next expander session starts
            // counting from zero.
            mLcdReturnFlg = false;
            mLcdReturnCntStartFlg = false;
            mLcdReturnCnt = 0;
            InLogDataCnt = 0;
        }

        /// <summary>
        /// DSS状態問い合わせ用ﾀｲﾏのセット
        /// </summary>
        private void SetDssTimer()
        {
            // Each call starts its own thread with no de-duplication. Several requests can be
            // pending at the same time, so each thread takes the key number set for it now.
            int no = DssRequestNo;
            Thread td = new Thread(() => ThreadFunctionDssTimer(no));
            td.Start();
        }
        /// <summary>
        /// DSS状態問い合わせ用ﾀｲﾏのｽﾚｯﾄﾞの実行
        /// </summary>
        private void ThreadFunctionDssTimer(int no)
        {
            try
            {
                // The request is sent two seconds after the timer is set, for the key number
                // taken when the timer was set.
                Thread.Sleep(2000);
                SendProcCom(TYPE_FLEXIBLEREQ_EVENT, no, IntPtr.Zero, 0);
            }
            catch (Exception e)
            {
                logging("[ERROR] MainWindow ThreadFunctionDssTimer Exception" + e);
            }
        }
        /// <summary>
        /// 受話器ボタンMouseDown
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HookButtonLeftDown(object sender, MouseButtonEventArgs e)
        {
            // Only the press goes through the gate. HookButtonLeftUp does not call SetWaitTimer,
            // so the release is handled whatever the gate state is.
            if(!SetWaitTimer())
                return;
            // When the handset is down and idle, ExpanderChack(true) decides whether lifting is
            // allowed. A refused check sets ExpanderChackSubFlg so that the matching release in
            // HookButtonLeftUp is swallowed instead of toggling the hook, and no push image is
            // shown.
            if (!mHook && SpPhoneObj.LedColor == ButtonSub.ELedColors.LED_INACTIVE && !mAppObj.ReturnAnimationFlg() && !ExpanderChack(true))
            {
                ExpanderChackSubFlg = true; //エクスパンダー画面チャック結果NG
                return;
            }


            BitmapImage hookSn;
            // The push image matches the current state: the off-hook image while mHook is true
            // (lifted), the on-hook image while it is false.
            if (mHook)
                hookSn = new BitmapImage(new Uri(@"images\13_Off_hook_btn_push.png", UriKind.Relative));
            else
                hookSn = new BitmapImage(new Uri(@"images\13_On_hook_btn_push.png", UriKind.Relative));

            Image hookImage = (Image)HookButton.Template.FindName("HookButtonImage", HookButton);
            hookImage.Source = hookSn;
        }

        /// <summary>
        /// ボタンMouseUp処理: 選択ボタンを灰色のままにする
        /// </summary> 
        /// <param name="sender">Buttonコントロール</param>
        /// <param name="e">MouseButtonEventArgs</param>
        /// <remarks></remarks>
        private void HookButtonLeftUp(object sender, MouseButtonEventArgs e)
        {
            // This is the same idle test as the press. If a refused press set ExpanderChackSubFlg,
            // the flag is cleared and this release sends nothing, so each refused press absorbs
            // one release.
            if (!mHook && SpPhoneObj.LedColor == ButtonSub.ELedColors.LED_INACTIVE && !mAppObj.ReturnAnimationFlg() && ExpanderChackSubFlg)
            {
                ExpanderChackSubFlg = false;    //エクスパンダー画面チャックOK
                return;
            }
            BitmapImage hookSn;

            // The hook event goes out on every release that gets past the check, before the local
            // state is updated. Whether mHook then toggles depends only on mKeyBlock.
            SendProcCom(TYPE_MGCP_EVENT, PBX_EVENT_SPPHONE, IntPtr.Zero, 0);
            if (mKeyBlock) //受話器アニメーション中も電話着信中もLogic全体のロック
            {
                // While mKeyBlock is set, mHook is left as it is and the wait image for the
                // current state is shown, so the window does not change hook state by itself.
                if (mHook)
                    hookSn = new BitmapImage(new Uri(@"images\13_Off_hook_btn_wait.png", UriKind.Relative));
                else
                    hookSn = new BitmapImage(new Uri(@"images\13_On_hook_btn_wait.png", UriKind.Relative));
            }
            else 
            {
                // Otherwise the flag toggles. For example, mHook false gives the off-hook wait
                // image, mHook true, and TopFlg and mPhoneRing false. mHook true gives the on-hook
                // wait image and mHook false.
                if (mHook)
                {
                    hookSn = new BitmapImage(new Uri(@"images\13_On_hook_btn_wait.png", UriKind.Relative));
                    mHook = false;

                }
                else
                {
                    hookSn = new BitmapImage(new Uri(@"images\13_Off_hook_btn_wait.png", UriKind.Relative));
                    mHook = true;
                    // Clearing TopFlg on lift keeps Autodial and the tabs from opening until
                    // DisplayMenuButton sees a PROG label again.
                    TopFlg = false;
                    mPhoneRing = false; //受話器を上げる前に着信数方向の整理が出来る様に
                }
            }

            // FindName searches inside the button's template, so the template must hold an Image
            // named HookButtonImage. Otherwise hookImage is null here.
            Image hookImage = (Image)HookButton.Template.FindName("HookButtonImage", HookButton);
            hookImage.Source = hookSn;
        }
        private void Dictionary1Button_Click(object sender, MouseButtonEventArgs e)
        {
if (!SetWaitTimer())
                return;
            // All five tab handlers keep the same order: the gate, then a beep while mKeyBlock or
            // mLcdReturnFlg is set, then action only while the handset is down and idle, closing
            // an open expander or opening this tab. Opening sets mLcdReturnFlg, so a second press
            // beeps until that flag is cleared, and only after that can the close branch run.
            if (mKeyBlock || mLcdReturnFlg) //受話器アニメーション中orエクスパンダー表示中であれば
            {
                SystemSounds.Beep.Play();
                logging("block!!" + mKeyBlock + ":" + mLcdReturnFlg + "\n");
                return;
            }
            if (!mHook && SpPhoneObj.LedColor == ButtonSub.ELedColors.LED_INACTIVE && !mAppObj.ReturnAnimationFlg())
            {
                if (expenderFlg == true)
                {
                    // The count is set first, so it is already in place when ExpanderClose runs.
                    mLcdReturnCnt = 2;              //デフォルトを5秒切る形にから2の0.4に変更
                    ExpanderClose(true);            //画面戻す
                }
                else
                {
                    // Opening needs both TopFlg and MenuFlg from DisplayMenuButton, which means
                    // the current soft key labels passed CheckPROG and CheckMENU. Otherwise the
                    // press only beeps and logs.
                    if (TopFlg==true && MenuFlg==true)
                    {

                        HideSoftKey();
                        ExpanderButtonDel();        //エクスパンダーボタン削除

                        expenderFlg = true;         //エクスパンダー起動状態
                        ExpanderNoChackFlg = true;  //エクスパンダー画面チャック結果NG
                        // expenderNo records which tab opened the view: 1 personal directory, 2
                        // system directory, 3 extension directory, 4 incoming call log, 5 outgoing
                        // call log. Expander_Button_Next, Expander_Button_Prev and SoftKey3 branch
                        // on it.
                        expenderNo = 1;             //エクスパンダーNo

                        ExpanderButton.Visibility = Visibility.Visible;
                        ExpanderButtonImage.Visibility = Visibility.Visible;
                        // Command type 33 carries this tab's navi open event. The tab image below
                        // then marks which tab is active.
                        SendProcCom(33, (int)NAVI_OPEM_EVENT.PROCCOM_NAVI_PER, IntPtr.Zero, 0);
                        ExpanderModeSet(3);
                        BitmapImage Dictionary1ButtonSn = new BitmapImage(new Uri(@"images\14_Personal_Directory_tab_push.png", UriKind.Relative));
                        DictionaryButtonImage.Source = Dictionary1ButtonSn;
                        ExpanderControl();
                        mProcNotify |= (uint)PROC_NOTIFY.KEY_BLOCK;//設定画面閉じる通知
                        // mLcdReturnFlg is set last, after the view is built. From then on every
                        // tab and page handler beeps until it is cleared.
                        mLcdReturnFlg = true;
                    }
                    else
                    {
                        SystemSounds.Beep.Play();
                        logging("block!!" + mKeyBlock + ":" + mLcdReturnFlg);
                    }


                }
            }
        }
        private void Dictionary2Button_Click(object sender, MouseButtonEventArgs e)
        {
if (!SetWaitTimer())
                return;
            if (mKeyBlock || mLcdReturnFlg)     //受話器アニメーション中orエクスパンダー表示中であれば
            {
                SystemSounds.Beep.Play();
                logging("block!!" + mKeyBlock + ":" + mLcdReturnFlg);
                return;
            }
            if (!mHook && SpPhoneObj.LedColor == ButtonSub.ELedColors.LED_INACTIVE && !mAppObj.ReturnAnimationFlg())
            {
                if (expenderFlg == true)
                {
                    mLcdReturnCnt = 2;              //デフォルトを5秒切る形にから2の0.4に変更
                    ExpanderClose(true);            //画面戻す

                }
                else
                {
                    if (TopFlg == true && MenuFlg==true)
                    {
                        HideSoftKey();
                        ExpanderButtonDel();        //エクスパンダーボタン削除

                        expenderFlg = true;         //エクスパンダー起動状態
                        ExpanderNoChackFlg = true;  //エクスパンダー画面チャック結果NG
                        // The steps are the same as for the personal directory tab, but with
                        // expenderNo 2 and the system navi event. Autodial also ends up on this
                        // path.
                        expenderNo = 2;             //エクスパンダーNo

                        ExpanderButton.Visibility = Visibility.Visible;
                        ExpanderButtonImage.Visibility = Visibility.Visible;
                        SendProcCom(33, (int)NAVI_OPEM_EVENT.PROCCOM_NAVI_SYS, IntPtr.Zero, 0);
                        ExpanderModeSet(3);
                        BitmapImage Dictionary1ButtonSn = new BitmapImage(new Uri(@"images\15_System_Directory_tab_push.png", UriKind.Relative));
                        DictionaryButtonImage.Source = Dictionary1ButtonSn;

                        ExpanderControl();
                        mProcNotify |= (uint)PROC_NOTIFY.KEY_BLOCK;//設定画面閉じる通知
                        mLcdReturnFlg = true;
                    }
                    else
                    {
                        SystemSounds.Beep.Play();
                        logging("block!!" + mKeyBlock + ":" + mLcdReturnFlg);
                    }

                }
            }
        }
        private void Dictionary3Button_Click(object sender, MouseButtonEventArgs e)
        {
if (!SetWaitTimer())
                return;
            if (mKeyBlock || mLcdReturnFlg)  //受話器アニメーション中orエクスパンダー表示中であれば
            {
                SystemSounds.Beep.Play();
                logging("block!!" + mKeyBlock + ":" + mLcdReturnFlg);
                return;
            }
            if (!mHook && SpPhoneObj.LedColor == ButtonSub.ELedColors.LED_INACTIVE && !mAppObj.ReturnAnimationFlg())
            {
                if (expenderFlg == true)
                {
                    mLcdReturnCnt = 2;              //デフォルトを5秒切る形にから2の0.4に変更
                    ExpanderClose(true);            //画面戻す

                }
                else
                {
                    if (TopFlg == true && MenuFlg == true)
                    {
                        // Here the expander flags are set before HideSoftKey and
                        // ExpanderButtonDel, the reverse of tabs 1 and 2. The same set of calls
                        // runs either way.
                        expenderFlg = true;         //エクスパンダー起動状態
                        ExpanderNoChackFlg = true;  //エクスパンダー画面チャック結果NG
                        expenderNo = 3;             //エクスパンダーNo

                        ExpanderButton.Visibility = Visibility.Visible;
                        ExpanderButtonImage.Visibility = Visibility.Visible;
                        HideSoftKey();
                        ExpanderButtonDel();        //エクスパンダーボタン削除
                        SendProcCom(33, (int)NAVI_OPEM_EVENT.PROCCOM_NAVI_EXT, IntPtr.Zero, 0);

                        ExpanderModeSet(3);
                        BitmapImage Dictionary1ButtonSn = new BitmapImage(new Uri(@"images\16_Extension_Directory_tab_push.png", UriKind.Relative));
                        DictionaryButtonImage.Source = Dictionary1ButtonSn;
                        ExpanderControl();
                        mProcNotify |= (uint)PROC_NOTIFY.KEY_BLOCK;//設定画面閉じる通知
                        mLcdReturnFlg = true;
                    }
                    else
                    {
                        SystemSounds.Beep.Play();
                        logging("block!!" + mKeyBlock + ":" + mLcdReturnFlg);
                    }
                }
            }
        }
        private void IncomCallLogButton_Click(object sender, MouseButtonEventArgs e)
        {
            if (!SetWaitTimer())
                return;
            if (mKeyBlock || mLcdReturnFlg) //受話器アニメーション中orエクスパンダー表示中であれば
            {
                SystemSounds.Beep.Play();
                logging("block!!" + mKeyBlock + ":" + mLcdReturnFlg);
                return;
            }
            if (!mHook && SpPhoneObj.LedColor == ButtonSub.ELedColors.LED_INACTIVE && !mAppObj.ReturnAnimationFlg())
            {
                if (expenderFlg == true)
                {
                    mLcdReturnCnt = 2;              //デフォルトを5秒切る形にから2の0.4に変更
                    ExpanderClose(true);            //画面戻す

                }
                else
                {
                    if (TopFlg == true && MenuFlg == true)
                    {
                        expenderFlg = true;         //エクスパンダー起動状態
                        ExpanderNoChackFlg = true;  //エクスパンダー画面チャック結果NG
                        // Only the incoming call log sets mLcdReturnCntStartFlg when it opens.
                        // SoftKey3 sets it again when it sends the incoming log menu event for
                        // expenderNo 4.
                        mLcdReturnCntStartFlg = true;

                        expenderNo = 4;             //エクスパンダーNo

                        ExpanderButton.Visibility = Visibility.Visible;
                        ExpanderButtonImage.Visibility = Visibility.Visible;
                        HideSoftKey();
                        ExpanderButtonDel();        //エクスパンダーボタン削除
                        SendProcCom(33, (int)NAVI_OPEM_EVENT.PROCCOM_NAVI_IN, IntPtr.Zero, 0);

                        ExpanderModeSet(3);
                        BitmapImage Dictionary1ButtonSn = new BitmapImage(new Uri(@"images\17_Incoming_CallLog_tab_push.png", UriKind.Relative));
                        DictionaryButtonImage.Source = Dictionary1ButtonSn;


                        
                        ExpanderControl();

                        mProcNotify |= (uint)PROC_NOTIFY.KEY_BLOCK;//設定画面閉じる通知
                        mLcdReturnFlg = true;
                    }
                    else
                    {
                        SystemSounds.Beep.Play();
                        logging("block!!" + mKeyBlock + ":" + mLcdReturnFlg);
                    }
                }
            }
        }
        private void OutgoCallLogButton_Click(object sender, MouseButtonEventArgs e)
        {
            if (!SetWaitTimer())
                return;
            if (mKeyBlock || mLcdReturnFlg)  //受話器アニメーション中orエクスパンダー表示中であれば
            {
                SystemSounds.Beep.Play();
                logging("block!!" + mKeyBlock + ":" + mLcdReturnFlg);
                return;
            }
            if (!mHook && SpPhoneObj.LedColor == ButtonSub.ELedColors.LED_INACTIVE && !mAppObj.ReturnAnimationFlg())
            {
                if (expenderFlg == true)
                {
                    mLcdReturnCnt = 2;              //デフォルトを5秒切る形にから2の0.4に変更
                    ExpanderClose(true);            //画面戻す

                }
                else
                {
                    if (TopFlg == true && MenuFlg == true)
                    {
                        expenderFlg = true;         //エクスパンダー起動状態
                        ExpanderNoChackFlg = true;  //エクスパンダー画面チャック結果NG
                        // expenderNo 5 makes the expander page buttons send the OUT next and prev
                        // events on command type 37 instead of soft key events.
                        expenderNo = 5;             //エクスパンダーNo

                        ExpanderButton.Visibility = Visibility.Visible;
                        ExpanderButtonImage.Visibility = Visibility.Visible;
                        HideSoftKey();
                        ExpanderButtonDel();        //エクスパンダーボタン削除
                        SendProcCom(33, (int)NAVI_OPEM_EVENT.PROCCOM_NAVI_OUT, IntPtr.Zero, 0);

                        ExpanderModeSet(3);
                        BitmapImage Dictionary1ButtonSn = new BitmapImage(new Uri(@"images\18_Outgoing_CallLog_tab_push.png", UriKind.Relative));
                        DictionaryButtonImage.Source = Dictionary1ButtonSn;
                        ExpanderControl();
                        mProcNotify |= (uint)PROC_NOTIFY.KEY_BLOCK;//設定画面閉じる通知
                        mLcdReturnFlg = true;
                    }
                    else
                    {
                        SystemSounds.Beep.Play();
                        logging("block!!" + mKeyBlock + ":" + mLcdReturnFlg);
                    }
                }
            }
        }
/*---------------------------------------------- ラベル編集 */
        // DSS(E417×2+PF21釦)画面からの割り込み用(DSS画面用Dll)
        public void DssAllLable(int tab, int no, string label)  
        {
            try
            {
                // no2 is the flat index across tabs. For example, tab 1 and key 3 give no2 = 3 +
                // DSS_KEYS_PER_TAB. Tab 0 maps straight to no.
                int no2 = no;

                if (tab > 0)
                    no2 += (tab * DSS_KEYS_PER_TAB);

                // Setting the flag stops DssButton_Click from requesting this key again. The flag
                // is indexed by the flat number no2, and DssButton_Click scans indexes 0 to 47.
                DssRequestChkFlg[no2] = true;   //表示要求に対する回答を受けた証の為

                // NUL characters are removed wherever they appear, so a label made only of NULs
                // counts as empty and hides the tooltip below.
                string str = label.Replace("\0", "");   //$00入れてくるから

                // Controls are found by names built from tab and no. For example, tab 1 and no 3
                // give ListView_1, Button1_3_1, DssTip1_3_1 and text1_3_1. A missing canvas leaves
                // cvs null, and the exception that follows is caught and logged.
                Canvas cvs = (Canvas)mDssWinObj.DSSmanager.FindName(String.Format("ListView_{0}", tab));
                object obj = cvs.FindName(String.Format("Button{0}_{1}_1", tab, no));
                
                if (obj is System.Windows.Controls.Button)
                {
                    System.Windows.Controls.Button btn = obj as System.Windows.Controls.Button;
                    object obj2 = btn.FindName(String.Format("DssTip{0}_{1}_1", tab, no));
                    if (obj2 is ToolTip)
                    {
                        ToolTip tp = obj2 as ToolTip;

                        if (str == "")
                        {
                            tp.Visibility = Visibility.Hidden;
                            tp.Content = "";
                        }
                        else
                        {
                            tp.Visibility = Visibility.Visible;
                            tp.Content = str;
                        }
                    }
   

                    // Truncation runs after the tooltip is filled, so the tooltip keeps the full
                    // label while the button shows at most 10 characters plus three dots. For
                    // example, "ABCDEFGHIJKLM" shows as "ABCDEFGHIJ...".
                    if (str.Length > 10)
                        str = str.Substring(0, 10) + "...";
                    btn.Content = str;
                }

                obj = cvs.FindName(String.Format("text{0}_{1}_1", tab, no));
                if (obj is TextBlock)
                {
                    TextBlock tb = obj as TextBlock;
                    // This shows the key number as 1-based with two digits. For example, tab 0 and
                    // no 0 show "01", and tab 1 and no 0 show DSS_KEYS_PER_TAB + 1.
                    tb.Text = String.Format("{0:00}", no + 1 + (tab * DSS_KEYS_PER_TAB));
                }
            }
            catch (Exception ex)
            {
                logging("[ERROR] MainWindow DssAllLable Exception" + ex);
            }
        }
        private void DssButton_Click(object sender, RoutedEventArgs e)
        {
            if (!SetWaitTimer())
                return;
            // DisplayMenuButton sets mDssReadyFlg once it sees a PROG label. Before that the press
            // is dropped, though it has already used up the gate.
            if (mDssReadyFlg == false)
            {
                return;
            }
            // Each index whose label answer has not arrived gets its own delayed request thread.
            // DssRequestNo is set just before SetDssTimer so that call copies the right number.
            // For example, if only keys 5 and 20 are unanswered, two threads send requests for 5
            // and 20 about two seconds later.
            for (int no3 = 0; no3 < 48; no3++)
            {
                if (DssRequestChkFlg[no3] == false)
                {
                    DssRequestNo = no3;

                    SetDssTimer();
                }
            }
            // ListViewVisible receives the DSS window's current visibility. The requests above
            // start whether or not the list is shown.
            mDssWinObj.ListViewVisible(mDssWinObj.IsVisible);
        }

        private void SoftKey0_Click(object sender, RoutedEventArgs e)
        {
            // The shortcut lock is checked before the gate, so a key whose label is PROG, STORE or
            // MENU returns without using up the gate.
            if (SoftKeyShortCutRock[0])
                return;
            if (!SetWaitTimer())
                return;
            // While navigation is in the START state, the cursor line is sent first as
            // PBX_EVENT_LINE0 plus the position, then the soft key event. For example, position 2
            // sends PBX_EVENT_LINE0 + 2.
            if(mLcdNavigation.GetNavState() == CNavState.CON_NAV.START )
            {
                SendProcCom(TYPE_MGCP_EVENT, PBX_EVENT_LINE0 + mLcdNavigation.GetCurPos(), IntPtr.Zero, 0);
            }
            SendProcCom(TYPE_MGCP_EVENT, (int)MGCPKEYCLICKTABLE_ROW.SOFT0, IntPtr.Zero, 0);
        }
        private void SoftKey1_Click(object sender, RoutedEventArgs e)
        {
            if (SoftKeyShortCutRock[1])
                return;
            if (!SetWaitTimer())
                return;
             // While NaviMode is above 0, soft key 1 calls ExpanderModeDown before sending
             // anything.
             if (NaviMode > 0)
             {
                ExpanderModeDown();
                ExpanderNoChackFlg = true;  //エクスパンダー画面チャック結果OK
            }
            if(mLcdNavigation.GetNavState() == CNavState.CON_NAV.START )
            {
                ExpanderNoChackFlg = true;              //エクスパンダー画面チャック結果OK
                SendProcCom(TYPE_MGCP_EVENT, PBX_EVENT_LINE0 + mLcdNavigation.GetCurPos(), IntPtr.Zero, 0);
                ExpanderNoChackFlg = true;              //エクスパンダー画面チャック結果OK
            }
            SendProcCom(TYPE_MGCP_EVENT, (int)MGCPKEYCLICKTABLE_ROW.SOFT1, IntPtr.Zero, 0);
        }
        private void SoftKey2_Click(object sender, RoutedEventArgs e)
        {
            if (SoftKeyShortCutRock[2])
                return;
            if (!SetWaitTimer())
                return;
            if(mLcdNavigation.GetNavState() == CNavState.CON_NAV.START )
            {
                SendProcCom(TYPE_MGCP_EVENT, PBX_EVENT_LINE0 + mLcdNavigation.GetCurPos(), IntPtr.Zero, 0);
            }
            SendProcCom(TYPE_MGCP_EVENT, (int)MGCPKEYCLICKTABLE_ROW.SOFT2, IntPtr.Zero, 0);
        }
        private void SoftKey3_Click(object sender, RoutedEventArgs e)
        {
            if (SoftKeyShortCutRock[3])
                return;
            if (!SetWaitTimer())
                return;
            /* ラベルがメニューだったら、発声させる  */
            if (MenuFlg == true)
            {
                NaviMode = 1;
            }
            /* ラベルがメニュー以外*/
            else
            {
                /*      エクスパンダー手順発声中？      */
                if (NaviMode > 0)
                {
                    // mHook is forced false around ExpanderModeUp and then restored, so
                    // ExpanderModeUp runs as if the handset were down. The real hook state is
                    // unchanged when the handler continues.
                    if (mHook == true)
                    {
                        mHook = false;
                        ExpanderModeUp();
                        mHook = true;
                    }
                    else
                    {
                        ExpanderModeUp();
                    }
                    ExpanderNoChackFlg = true;  //エクスパンダー画面チャック結果NG
                }
            }
            if(mLcdNavigation.GetNavState() == CNavState.CON_NAV.START )
            {
                ExpanderNoChackFlg = true;              //エクスパンダー画面チャック結果NG

                // For the incoming call log (expenderNo 4), the press sends the line event and
                // then the incoming log menu event on command 33, sets the return count start
                // flag, and returns without the SOFT3 event. Other views send the line event and
                // fall through to SOFT3.
                if (expenderNo == 4)
                {
                    SendProcCom(TYPE_MGCP_EVENT, PBX_EVENT_LINE0 + mLcdNavigation.GetCurPos(), IntPtr.Zero, 0);
                    ExpanderNoChackFlg = true;              //エクスパンダー画面チャック結果OK
                    mProcNotify |= (uint)PROC_NOTIFY.KEY_BLOCK;//設定画面閉じる通知
                    SendProcCom(33, (int)NAVI_OPEM_EVENT.PROCCOM_NAVI_IN_MENU, IntPtr.Zero, 0);
                    mLcdReturnCntStartFlg = true;
                    return;
                }
                else
                {
                    SendProcCom(TYPE_MGCP_EVENT, PBX_EVENT_LINE0 + mLcdNavigation.GetCurPos(), IntPtr.Zero, 0);
                    ExpanderNoChackFlg = true;              //エクスパンダー画面チャック結果OK
                }
            }
            SendProcCom(TYPE_MGCP_EVENT, (int)MGCPKEYCLICKTABLE_ROW.SOFT3, IntPtr.Zero, 0);
        }
        //引数は文字列,切りたい文字数
        private static String[] DataDiv(string str, int CutLen)
        {
            string[] DataArray;
            String buf;
            // Splitting starts at index 9, so the first 9 characters are skipped. For example,
            // with 25 characters and CutLen 8, the loop takes characters 9 to 16 because 17 < 25,
            // then the remainder 17 to 24 fills index 1. Entries 0 and 1 hold 8 characters each
            // and the rest stay null.
            int Start = 9; //文字列の切り始め

            // A string shorter than 9 returns null. Exactly 9 characters returns an array whose
            // first entry is an empty string.
            if (str.Length < Start)
            {
                return null;
            }

            //配列確保
            DataArray = new String[6];

            int ry = 0;
            while ((Start + CutLen) < str.Length)
            {
                //切り出し
                buf = str.Substring(Start, CutLen);
                //もしnullだったらそして配列に代入
                if (buf.Length != 0)
                {
                    DataArray[ry] = buf;
                    ry++;
                }
                Start += CutLen;
            }
            // The remainder goes into the next free entry whatever its length.
            buf = str.Substring(Start);
            DataArray[ry] = buf;
            return DataArray;
        }
        private void Expander_Button_Next(object sender, RoutedEventArgs e) //ボタンの文字設定
        {
            if (!SetWaitTimer())
                return;
            // Next also refuses while mExpanderInLogDataCnt is not zero. Prev checks only
            // mKeyBlock and mLcdReturnFlg.
            if (mKeyBlock || mLcdReturnFlg || mExpanderInLogDataCnt != 0)
            {
                SystemSounds.Beep.Play();
                return;
            }
            ExpanderNoChackFlg = true;
            // Directory views 1 to 3 page with soft key events, SOFT2 for next and SOFT3 for
            // previous. The outgoing log (5) uses command 37 with its OUT event and leaves the
            // return flags alone.
            if (expenderNo == 1 || expenderNo == 2 || expenderNo == 3)
            {
                SendProcCom(TYPE_MGCP_EVENT, (int)MGCPKEYCLICKTABLE_ROW.SOFT2, IntPtr.Zero, 0);
                return;
            }
            if (expenderNo == 5)
            {
                SendProcCom(37, (int)NAVI_NEXT_PREV_EVENT.PROCCOM_NAVI_NEXT_OUT, IntPtr.Zero, 0);
                return;
            }
            // Any other expenderNo, 4 included, takes the incoming path. It sets mLcdReturnCnt to
            // 6 and sets mLcdReturnFlg, which blocks further page and tab presses until the flag
            // is cleared, for example by EndExpanderTimer.
            mLcdReturnCnt = 6;
            SendProcCom(37, (int)NAVI_NEXT_PREV_EVENT.PROCCOM_NAVI_NEXT_IN, IntPtr.Zero, 0);

            mLcdReturnFlg = true;       //二重操作防止用
            mLcdReturnCntStartFlg = true;

            // Only Next sets mLcdDelDataCnt. Prev leaves it as it is.
            mLcdDelDataCnt = 8;         //添付画像削除しきらないくらい減らせ
            mProcNotify |= (uint)PROC_NOTIFY.KEY_BLOCK;//設定画面閉じる通知
        }
        private void Expander_Button_Prev(object sender, RoutedEventArgs e)
        {
            if (!SetWaitTimer())
                return;
            if (mKeyBlock || mLcdReturnFlg)
            {
                SystemSounds.Beep.Play();
                return;
            }
            ExpanderNoChackFlg = true;
            if (expenderNo == 1 || expenderNo == 2 || expenderNo == 3)
            {
                SendProcCom(TYPE_MGCP_EVENT, (int)MGCPKEYCLICKTABLE_ROW.SOFT3, IntPtr.Zero, 0);
                return;
            }
            if (expenderNo == 5)
            {
                SendProcCom(37, (int)NAVI_NEXT_PREV_EVENT.PROCCOM_NAVI_PREV_OUT, IntPtr.Zero, 0);
                return;
            }
            // Prev follows Next's incoming path, with the PREV event and the same count of 6.
            mLcdReturnCnt = 6;
            SendProcCom(37, (int)NAVI_NEXT_PREV_EVENT.PROCCOM_NAVI_PREV_IN, IntPtr.Zero, 0);

            mLcdReturnFlg = true;       //二重操作防止用
            mLcdReturnCntStartFlg = true;

            mProcNotify |= (uint)PROC_NOTIFY.KEY_BLOCK;//設定画面閉じる通知
        }
        /// <summary>
        /// メニューボタンの名称を設定
        /// </summary>
        /// <param name="str">名称文字列</param>
        public int[] DisplayMenuButton(string str,byte[]chr)
        {
            int arycnt = 0;
            int i;
            // The result has one entry per soft key slot. An entry holds slot index + 1 when the
            // slot is blank or carries a PROG, STORE or MENU label, and 0 for any other label.
            int[] SoftKeyRetValue = new int[4] { 0, 0, 0, 0 };  //戻り値

            byte[] tmp = new byte[chr.Length];
            // All three label flags are cleared first, so they reflect only the labels parsed in
            // this call. The per-key locks are reset only inside the loop below, which an empty
            // str or a matching SpecialMenuPattern skips.
            TopFlg = false;
            StoreFlg = false;
            MenuFlg =false ;

            // A str made only of NUL characters counts as empty, and every entry of the result
            // stays 0.
            if (str.Replace("\0", "").Length == 0)
                return SoftKeyRetValue;

            // When SpecialMenuPattern returns true, the values it wrote into SoftKeyRetValue are
            // returned and the label loop is skipped.
            if (SpecialMenuPattern(ref chr, ref SoftKeyRetValue))
                return SoftKeyRetValue;

            // str is read in 6-character slots and chr at the same offsets; for example, slot 2
            // covers characters 12 to 17. Spaces are removed before the blank test, so an
            // all-space slot counts as blank.
            for (i = 0; i < str.Length; i += 6)
            {
                string buf = str.Substring(i, 6).Replace(" ", "");
                SoftKeyShortCutRock[arycnt] = false;

                // CopyMemory is called with the slot offset i and a width of 6, the same slot
                // width used for str, before the Check calls read tmp.
                CopyMemory(ref tmp, 0, ref chr, i, 6);

                if (buf.Length == 0)
                {
                    // A blank slot reports its number without locking the key, so that soft key
                    // still sends its event.
                    SoftKeyRetValue[arycnt] = arycnt + 1;
                }
                else if (CheckPROG(tmp, 6, buf.Length))
                {
                    TopFlg = true;
                    // A PROG label also sets mDssReadyFlg, which lets DssButton_Click start its
                    // requests. TopFlg lets the tabs and Autodial act.
                    mDssReadyFlg = true; //DSS準備完了フラグ
                    
                    // A locked key makes its SoftKey handler return at once, and its slot number
                    // is passed back to the caller.
                    SoftKeyShortCutRock[arycnt] = true;
                    SoftKeyRetValue[arycnt] = arycnt + 1;
                }
                /*  ラベルがSTORE   */
                else if (CheckSTORE(tmp, 6, buf.Length))
                {
                    // StoreFlg makes Autodial return without acting.
                    StoreFlg = true;

                    SoftKeyShortCutRock[arycnt] = true;
                    SoftKeyRetValue[arycnt] = arycnt + 1;
                }
                /*  ラベルがメニュー*/
                else if(CheckMENU(tmp, 6, buf.Length))
                {
                    // MenuFlg lets the directory tabs open and makes SoftKey3 set NaviMode.
                    MenuFlg = true;

                    SoftKeyShortCutRock[arycnt] = true;
                    SoftKeyRetValue[arycnt] = arycnt + 1;
                }
                arycnt++;
                // The loop stops after the fourth slot, matching the four return entries and the
                // four SoftKey handlers, even if str is longer.
                if (arycnt > 3)
                    break;
            }
            return SoftKeyRetValue;
        }
    }
}
