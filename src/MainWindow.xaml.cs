/*
 * Sets up the softphone's main window and links it to the engine's native window. The constructor
 * keeps the App object; SetPWHandle then stores the engine window handle and creates this window's
 * native handle. Creating that handle runs OnSourceInitialized, which does nearly all of the
 * setup. It adjusts the window style, hooks messages into WndProc, shows the window off-screen and
 * opens the DSS window. It then builds the button objects, the watch timer, the LCD and language
 * objects and the background workers, sends this window's handle through SendProcCom and loads the
 * language data. logging is a static helper that appends to a file only while mLogMode is 1.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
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
        /// <summary>
        /// Takes the App object so that OnSourceInitialized can later call its StopAnimation; the
        /// window is not shown here.
        /// </summary>
        public MainWindow(App app)
        {
            // Stored before InitializeComponent so the field is already set if the native handle
            // is created during the rest of construction.
            mAppObj = app;
            InitializeComponent();
            InitializeDisplay();
        }

        /// <summary>
        /// Keeps the engine's window handle, the target of SendProcCom, then creates this window's
        /// handle, which runs OnSourceInitialized.
        /// </summary>
        public void SetPWHandle(IntPtr handle)
        {
            mHPWindow = handle;
            // mHPWindow is assigned first because OnSourceInitialized ends by calling SendProcCom,
            // which the summary above says targets that handle. EnsureHandle creates the handle
            // only if none exists yet, so calling this a second time does not run
            // OnSourceInitialized again.
            new WindowInteropHelper(this).EnsureHandle();
        }

        /// <summary>
        /// ログ出力 (mLogModeが1の時のみ、exeのフォルダのSoftphoneGUI2.logへ追記)
        /// </summary>
        public static void logging(string msg)
        {
            // Any value other than 1 turns logging off, including 0 and negative values.
            if (mLogMode != 1)
            {
                return;
            }
            try
            {
                // Built from the application's base directory, not the current working directory,
                // so the log sits next to the exe wherever the process was started from.
                string path = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SoftphoneGUI2.log");
                // Each call opens, appends and closes the file, creating it if missing. A line
                // reads year/month/day, then hours:minutes:seconds.milliseconds, a space and the
                // message.
                System.IO.File.AppendAllText(path, DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff ") + msg + Environment.NewLine);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Runs once, when the native window for this WPF window is created, normally from
        /// EnsureHandle in SetPWHandle. Every later step depends on what earlier steps create, so
        /// the order here matters.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            // The base call raises the SourceInitialized event before this override does its own
            // setup.
            base.OnSourceInitialized(e);

            // The native handle exists from this point; it is stored in mhandle and later sent out
            // through SendProcCom.
            mhandle = new WindowInteropHelper(this).Handle;

            // Gets the HwndSource that wraps this handle so a message hook can be attached.
            System.Windows.Interop.HwndSource hwndSource = System.Windows.Interop.HwndSource.FromHwnd(mhandle);

            int style = GetWindowLong(mhandle, GWL_STYLE);
            // Reads the current window style and writes it back with the 0x00080000 bit cleared;
            // all other style bits are kept.
            SetWindowLong(mhandle, GWL_STYLE, style & ~0x00080000);

            // Every message for this window passes through WndProc before WPF handles it.
            hwndSource.AddHook(new HwndSourceHook(WndProc));

            // 起動時始めは起動画面を出すため / Because the boot screen is displayed at the beginning of boot
            this.Top= -1000;
            this.Left = -1000;
            // Shown at -1000, -1000, which places it off the usual visible desktop while the boot
            // screen is up. Showing it here also loads the templates that the FindName call below
            // searches.
            this.Show();

            // The App's animation is stopped only after this window has been shown.
            mAppObj.StopAnimation();

            // The brushes of HookButton and VolumeDownButton are captured as they stand now,
            // before any code in this method changes them.
            this.DialBackground     = this.HookButton.Background;
            this.VolBackground      = this.VolumeDownButton.Background;
            this.VolBorder          = this.VolumeDownButton.BorderBrush;

            //初期表示は、退避処理 / Initial display is evacuation processing
            mDssWinObj = new DSSWindow(this);
            // Making this window the Owner keeps the DSS window above it and minimizes and closes
            // it together with this window. The DSS window must exist before the LED wiring
            // further down reads its Image fields.
            mDssWinObj.Owner = this;
            mDssWinObj.Show();

            //ここからボタン定義 / Button definition from here

            /*
             * ボタンは最低限の情報しか持っていないため、色々複雑な要素を埋め込んでいく。
             * MGCPKEYCLICKTABLE_ROWの中にenumのKEYCLICKSTYLEがまとまっている。
             * それらの情報のやり取りに使うのが数値(KEYCLICKSTYLEの値)である。
             */
            /*Needing them minimum information, we embed a lot of factors. 
             * KEYCLICKSTYLE enum are grouped together in MGCPKEYCLICKTABLE_ROW. 
             * It is the numerical value (value of KEYCLICKSTYLE) to be used for these exchange of information.
             */

            SpPhoneObj                  = new ButtonSub(this);
            // Each ButtonSub receives this window, a MGCPKEYCLICKTABLE_ROW style and two images,
            // one for SetPushImage and one for SetWaitImage. The same pattern repeats for every
            // key below.
            SpPhoneObj.SetStyle(MGCPKEYCLICKTABLE_ROW.SPPHONE);
            SpPhoneObj.SetPushImage(    new System.Windows.Media.Imaging.BitmapImage(new Uri("images\\11_12key_0_btn_push.png", UriKind.Relative)));
            SpPhoneObj.SetWaitImage(    new System.Windows.Media.Imaging.BitmapImage(new Uri("images\\11_12key_0_btn_wait.png", UriKind.Relative)));
            // The element is looked up by name in HookButton's applied template. The direct cast
            // throws InvalidCastException if the found element is not an Image.
            System.Windows.Controls.Image HookButtonImage = (System.Windows.Controls.Image)HookButton.Template.FindName("HookButtonImage", HookButton);
            // SpPhoneObj is the only button here bound to an on-screen Image; it reuses the 0-key
            // images that Dial0Obj also gets.
            SpPhoneObj.SetKeyImage(HookButtonImage);

            IntercomObj                 = new ButtonSub(this);
            IntercomObj.SetStyle(MGCPKEYCLICKTABLE_ROW.INTERCOM);
            IntercomObj.SetPushImage(   new System.Windows.Media.Imaging.BitmapImage(new Uri("images\\32_INTERCOM_btn_push.png", UriKind.Relative)));
            IntercomObj.SetWaitImage(   new System.Windows.Media.Imaging.BitmapImage(new Uri("images\\32_INTERCOM_btn_wait.png", UriKind.Relative)));

            MessageObj                  = new ButtonSub(this);
            MessageObj.SetStyle(MGCPKEYCLICKTABLE_ROW.MESSAGE);
            MessageObj.SetPushImage(    new System.Windows.Media.Imaging.BitmapImage(new Uri("images\\35_MESSAGE_btn_push.png", UriKind.Relative)));
            MessageObj.SetWaitImage(    new System.Windows.Media.Imaging.BitmapImage(new Uri("images\\35_MESSAGE_btn_wait.png", UriKind.Relative)));

            AutodialObj                 = new ButtonSub(this);
            AutodialObj.SetStyle(MGCPKEYCLICKTABLE_ROW.AUTODIAL);
            AutodialObj.SetPushImage(   new System.Windows.Media.Imaging.BitmapImage(new Uri("images\\34_AUTO_DIAL_btn_push.png", UriKind.Relative)));
            AutodialObj.SetWaitImage(   new System.Windows.Media.Imaging.BitmapImage(new Uri("images\\34_AUTO_DIAL_btn_wait.png", UriKind.Relative)));

            AutoansObj                  = new ButtonSub(this);
            AutoansObj.SetStyle(MGCPKEYCLICKTABLE_ROW.AUTOANS);
            AutoansObj.SetPushImage(    new System.Windows.Media.Imaging.BitmapImage(new Uri("images\\33_AUTO_ANS_btn_push.png", UriKind.Relative)));
            AutoansObj.SetWaitImage(    new System.Windows.Media.Imaging.BitmapImage(new Uri("images\\33_AUTO_ANS_btn_wait.png", UriKind.Relative)));

            FwdDndObj                   = new ButtonSub(this);
            FwdDndObj.SetStyle(MGCPKEYCLICKTABLE_ROW.FWDDND);
            FwdDndObj.SetPushImage(     new System.Windows.Media.Imaging.BitmapImage(new Uri("images\\30_FWD_DND_btn_push.png", UriKind.Relative)));
            FwdDndObj.SetWaitImage(     new System.Windows.Media.Imaging.BitmapImage(new Uri("images\\30_FWD_DND_btn_wait.png", UriKind.Relative)));

            ConfObj                     = new ButtonSub(this);
            ConfObj.SetStyle(MGCPKEYCLICKTABLE_ROW.CONF);
            ConfObj.SetPushImage(       new System.Windows.Media.Imaging.BitmapImage(new Uri("images\\29_CONF_btn_push.png", UriKind.Relative)));
            ConfObj.SetWaitImage(       new System.Windows.Media.Imaging.BitmapImage(new Uri("images\\29_CONF_btn_wait.png", UriKind.Relative)));

            RecordObj                   = new ButtonSub(this);
            RecordObj.SetStyle(MGCPKEYCLICKTABLE_ROW.RECORD);
            RecordObj.SetPushImage(     new System.Windows.Media.Imaging.BitmapImage(new Uri("images\\40_RECORD_btn_push.png", UriKind.Relative)));
            RecordObj.SetWaitImage(     new System.Windows.Media.Imaging.BitmapImage(new Uri("images\\40_RECORD_btn_wait.png", UriKind.Relative)));

            PauseObj                    = new ButtonSub(this);
            PauseObj.SetStyle(MGCPKEYCLICKTABLE_ROW.PAUSE);
            PauseObj.SetPushImage(      new System.Windows.Media.Imaging.BitmapImage(new Uri("images\\31_PAUSE_btn_push.png", UriKind.Relative)));
            PauseObj.SetWaitImage(      new System.Windows.Media.Imaging.BitmapImage(new Uri("images\\31_PAUSE_btn_wait.png", UriKind.Relative)));

            RedialObj                   = new ButtonSub(this);
            RedialObj.SetStyle(MGCPKEYCLICKTABLE_ROW.REDIAL);
            RedialObj.SetPushImage(     new System.Windows.Media.Imaging.BitmapImage(new Uri("images\\36_REDIAL_btn_push.png", UriKind.Relative)));
            RedialObj.SetWaitImage(     new System.Windows.Media.Imaging.BitmapImage(new Uri("images\\36_REDIAL_btn_wait.png", UriKind.Relative)));

            TransferObj                 = new ButtonSub(this);
            TransferObj.SetStyle(MGCPKEYCLICKTABLE_ROW.TRANSFER);
            TransferObj.SetPushImage(   new System.Windows.Media.Imaging.BitmapImage(new Uri("images\\37_TRANSFER_btn_push.png", UriKind.Relative)));
            TransferObj.SetWaitImage(   new System.Windows.Media.Imaging.BitmapImage(new Uri("images\\37_TRANSFER_btn_wait.png", UriKind.Relative)));

            FlashRecallObj              = new ButtonSub(this);
            FlashRecallObj.SetStyle(MGCPKEYCLICKTABLE_ROW.FLASHRECALL);
            FlashRecallObj.SetPushImage(new System.Windows.Media.Imaging.BitmapImage(new Uri("images\\38_FLASH_RECALL_btn_push.png", UriKind.Relative)));
            FlashRecallObj.SetWaitImage(new System.Windows.Media.Imaging.BitmapImage(new Uri("images\\38_FLASH_RECALL_btn_wait.png", UriKind.Relative)));

            HoldObj                     = new ButtonSub(this);
            HoldObj.SetStyle(MGCPKEYCLICKTABLE_ROW.HOLD);
            HoldObj.SetPushImage(       new System.Windows.Media.Imaging.BitmapImage(new Uri("images\\39_HOLD_btn_push.png", UriKind.Relative)));
            HoldObj.SetWaitImage(       new System.Windows.Media.Imaging.BitmapImage(new Uri("images\\39_HOLD_btn_wait.png", UriKind.Relative)));

            VolumeDownObj               = new ButtonSub(this);
            // Volume down gets the LEFT style and volume up gets RIGHT; both share the one wait
            // image.
            VolumeDownObj.SetStyle(MGCPKEYCLICKTABLE_ROW.LEFT);
            VolumeDownObj.SetPushImage( new System.Windows.Media.Imaging.BitmapImage(new Uri("images\\44_volume_minus_btn_push.png", UriKind.Relative)));
            VolumeDownObj.SetWaitImage( new System.Windows.Media.Imaging.BitmapImage(new Uri("images\\44_volume_plus_minus_btn_wait.png", UriKind.Relative)));

            VolumeUpObj                 = new ButtonSub(this);
            VolumeUpObj.SetStyle(MGCPKEYCLICKTABLE_ROW.RIGHT);
            VolumeUpObj.SetPushImage(   new System.Windows.Media.Imaging.BitmapImage(new Uri("images\\44_volume_plus_btn_push.png", UriKind.Relative)));
            VolumeUpObj.SetWaitImage(   new System.Windows.Media.Imaging.BitmapImage(new Uri("images\\44_volume_plus_minus_btn_wait.png", UriKind.Relative)));

            DialPasteObj                = new ButtonSub(this);
            DialPasteObj.SetStyle(MGCPKEYCLICKTABLE_ROW.DIALPASTE);
            DialPasteObj.SetPushImage(  new System.Windows.Media.Imaging.BitmapImage(new Uri("images\\41_DIAL_PASTE_btn_push.png", UriKind.Relative)));
            DialPasteObj.SetWaitImage(  new System.Windows.Media.Imaging.BitmapImage(new Uri("images\\41_DIAL_PASTE_btn_wait.png", UriKind.Relative)));

            OptionObj                   = new ButtonSub(this);
            OptionObj.SetStyle(MGCPKEYCLICKTABLE_ROW.OPTIONS);
            OptionObj.SetPushImage(     new System.Windows.Media.Imaging.BitmapImage(new Uri("images\\42_OPTION_btn_push.png", UriKind.Relative)));
            OptionObj.SetWaitImage(     new System.Windows.Media.Imaging.BitmapImage(new Uri("images\\42_OPTION_btn_wait.png", UriKind.Relative)));

            DssObj                      = new ButtonSub(this);
            DssObj.SetStyle(MGCPKEYCLICKTABLE_ROW.DSS);
            DssObj.SetPushImage(        new System.Windows.Media.Imaging.BitmapImage(new Uri("images\\43_DSS_key_display_push.png", UriKind.Relative)));
            DssObj.SetWaitImage(        new System.Windows.Media.Imaging.BitmapImage(new Uri("images\\43_DSS_key_display_wait.png", UriKind.Relative)));

            // The twelve dial keys follow: digits 0 to 9, then AsteriskObj with DIALAST and
            // SharpObj with DIALHASH.
            Dial0Obj                    = new ButtonSub(this);
            Dial0Obj.SetStyle(MGCPKEYCLICKTABLE_ROW.DIAL0);
            Dial0Obj.SetPushImage(      new System.Windows.Media.Imaging.BitmapImage(new Uri("images\\11_12key_0_btn_push.png", UriKind.Relative)));
            Dial0Obj.SetWaitImage(      new System.Windows.Media.Imaging.BitmapImage(new Uri("images\\11_12key_0_btn_wait.png", UriKind.Relative)));

            Dial1Obj                    = new ButtonSub(this);
            Dial1Obj.SetStyle(MGCPKEYCLICKTABLE_ROW.DIAL1);
            Dial1Obj.SetPushImage(      new System.Windows.Media.Imaging.BitmapImage(new Uri("images\\1_12key_1_btn_push.png", UriKind.Relative)));
            Dial1Obj.SetWaitImage(      new System.Windows.Media.Imaging.BitmapImage(new Uri("images\\1_12key_1_btn_wait.png", UriKind.Relative)));

            Dial2Obj                    = new ButtonSub(this);
            Dial2Obj.SetStyle(MGCPKEYCLICKTABLE_ROW.DIAL2);
            Dial2Obj.SetPushImage(      new System.Windows.Media.Imaging.BitmapImage(new Uri("images\\2_12key_2_btn_push.png", UriKind.Relative)));
            Dial2Obj.SetWaitImage(      new System.Windows.Media.Imaging.BitmapImage(new Uri("images\\2_12key_2_btn_wait.png", UriKind.Relative)));

            Dial3Obj                    = new ButtonSub(this);
            Dial3Obj.SetStyle(MGCPKEYCLICKTABLE_ROW.DIAL3);
            Dial3Obj.SetPushImage(      new System.Windows.Media.Imaging.BitmapImage(new Uri("images\\3_12key_3_btn_push.png", UriKind.Relative)));
            Dial3Obj.SetWaitImage(      new System.Windows.Media.Imaging.BitmapImage(new Uri("images\\3_12key_3_btn_wait.png", UriKind.Relative)));

            Dial4Obj                    = new ButtonSub(this);
            Dial4Obj.SetStyle(MGCPKEYCLICKTABLE_ROW.DIAL4);
            Dial4Obj.SetPushImage(      new System.Windows.Media.Imaging.BitmapImage(new Uri("images\\4_12key_4_btn_push.png", UriKind.Relative)));
            Dial4Obj.SetWaitImage(      new System.Windows.Media.Imaging.BitmapImage(new Uri("images\\4_12key_4_btn_wait.png", UriKind.Relative)));

            Dial5Obj                    = new ButtonSub(this);
            Dial5Obj.SetStyle(MGCPKEYCLICKTABLE_ROW.DIAL5);
            Dial5Obj.SetPushImage(      new System.Windows.Media.Imaging.BitmapImage(new Uri("images\\5_12key_5_btn_push.png", UriKind.Relative)));
            Dial5Obj.SetWaitImage(      new System.Windows.Media.Imaging.BitmapImage(new Uri("images\\5_12key_5_btn_wait.png", UriKind.Relative)));

            Dial6Obj                    = new ButtonSub(this);
            Dial6Obj.SetStyle(MGCPKEYCLICKTABLE_ROW.DIAL6);
            Dial6Obj.SetPushImage(      new System.Windows.Media.Imaging.BitmapImage(new Uri("images\\6_12key_6_btn_push.png", UriKind.Relative)));
            Dial6Obj.SetWaitImage(      new System.Windows.Media.Imaging.BitmapImage(new Uri("images\\6_12key_6_btn_wait.png", UriKind.Relative)));

            Dial7Obj                    = new ButtonSub(this);
            Dial7Obj.SetStyle(MGCPKEYCLICKTABLE_ROW.DIAL7);
            Dial7Obj.SetPushImage(      new System.Windows.Media.Imaging.BitmapImage(new Uri("images\\7_12key_7_btn_push.png", UriKind.Relative)));
            Dial7Obj.SetWaitImage(      new System.Windows.Media.Imaging.BitmapImage(new Uri("images\\7_12key_7_btn_wait.png", UriKind.Relative)));

            Dial8Obj                    = new ButtonSub(this);
            Dial8Obj.SetStyle(MGCPKEYCLICKTABLE_ROW.DIAL8);
            Dial8Obj.SetPushImage(      new System.Windows.Media.Imaging.BitmapImage(new Uri("images\\8_12key_8_btn_push.png", UriKind.Relative)));
            Dial8Obj.SetWaitImage(      new System.Windows.Media.Imaging.BitmapImage(new Uri("images\\8_12key_8_btn_wait.png", UriKind.Relative)));

            Dial9Obj                    = new ButtonSub(this);
            Dial9Obj.SetStyle(MGCPKEYCLICKTABLE_ROW.DIAL9);
            Dial9Obj.SetPushImage(      new System.Windows.Media.Imaging.BitmapImage(new Uri("images\\9_12key_9_btn_push.png", UriKind.Relative)));
            Dial9Obj.SetWaitImage(      new System.Windows.Media.Imaging.BitmapImage(new Uri("images\\9_12key_9_btn_wait.png", UriKind.Relative)));

            AsteriskObj                 = new ButtonSub(this);
            AsteriskObj.SetStyle(MGCPKEYCLICKTABLE_ROW.DIALAST);
            AsteriskObj.SetPushImage(   new System.Windows.Media.Imaging.BitmapImage(new Uri("images\\10_12key_star_btn_push.png", UriKind.Relative)));
            AsteriskObj.SetWaitImage(   new System.Windows.Media.Imaging.BitmapImage(new Uri("images\\10_12key_star_btn_wait.png", UriKind.Relative)));

            SharpObj                    = new ButtonSub(this);
            SharpObj.SetStyle(MGCPKEYCLICKTABLE_ROW.DIALHASH);
            SharpObj.SetPushImage(      new System.Windows.Media.Imaging.BitmapImage(new Uri("images\\12_12key_igeta_btn_push.png", UriKind.Relative)));
            SharpObj.SetWaitImage(      new System.Windows.Media.Imaging.BitmapImage(new Uri("images\\12_12key_igeta_btn_wait.png", UriKind.Relative)));

            int i;

            // The bound is inclusive, so this makes 4 * DSS_KEYS_PER_TAB objects, indexed from 0
            // to 4 * DSS_KEYS_PER_TAB - 1. With 12 keys per tab that is 48 objects, 0 to 47.
            for (i = 0; i <= (4 * DSS_KEYS_PER_TAB - 1); i++)
            {
                // オブジェクトの器を作る       / Make a vessel of the object
                FlexibleObj[i]      = new ButtonSub(this);
                // Each object keeps its own array index, so key 30 knows it is key 30 even though
                // all of them share one style.
                FlexibleObj[i].SetFlexibleNo(i);
                // オブジェクトへの情報を埋め込む/ Embed information to object
                FlexibleObj[i].SetStyle(MGCPKEYCLICKTABLE_ROW.FLEXIBLECO);
                // Every flexible key uses the same pair of images; what tells them apart is the
                // number from SetFlexibleNo.
                FlexibleObj[i].SetPushImage(    new System.Windows.Media.Imaging.BitmapImage(new Uri("images\\45_DSSkey_01_push.png", UriKind.Relative)));
                FlexibleObj[i].SetWaitImage(    new System.Windows.Media.Imaging.BitmapImage(new Uri("images\\45_DSSkey_01_wait.png", UriKind.Relative)));
            }

            // Each flexible key is tied to one LED image in the DSS window, named
            // Image{tab}_{key}_2, where the index is tab * 12 + key. For example, FlexibleObj[26]
            // is tab 2, key 2, so Image2_2_2. Index 47 is reached, so this needs the loop above to
            // have made at least 48 objects.
            FlexibleObj[0].SetFlexibleLedImage(mDssWinObj.Image0_0_2);
            FlexibleObj[1].SetFlexibleLedImage(mDssWinObj.Image0_1_2);
            FlexibleObj[2].SetFlexibleLedImage(mDssWinObj.Image0_2_2);
            FlexibleObj[3].SetFlexibleLedImage(mDssWinObj.Image0_3_2);
            FlexibleObj[4].SetFlexibleLedImage(mDssWinObj.Image0_4_2);
            FlexibleObj[5].SetFlexibleLedImage(mDssWinObj.Image0_5_2);
            FlexibleObj[6].SetFlexibleLedImage(mDssWinObj.Image0_6_2);
            FlexibleObj[7].SetFlexibleLedImage(mDssWinObj.Image0_7_2);
            FlexibleObj[8].SetFlexibleLedImage(mDssWinObj.Image0_8_2);
            FlexibleObj[9].SetFlexibleLedImage(mDssWinObj.Image0_9_2);
            FlexibleObj[10].SetFlexibleLedImage(mDssWinObj.Image0_10_2);
            FlexibleObj[11].SetFlexibleLedImage(mDssWinObj.Image0_11_2);

            // Tab 1 covers indices 12 to 23.
            FlexibleObj[12].SetFlexibleLedImage(mDssWinObj.Image1_0_2);
            FlexibleObj[13].SetFlexibleLedImage(mDssWinObj.Image1_1_2);
            FlexibleObj[14].SetFlexibleLedImage(mDssWinObj.Image1_2_2);
            FlexibleObj[15].SetFlexibleLedImage(mDssWinObj.Image1_3_2);
            FlexibleObj[16].SetFlexibleLedImage(mDssWinObj.Image1_4_2);
            FlexibleObj[17].SetFlexibleLedImage(mDssWinObj.Image1_5_2);
            FlexibleObj[18].SetFlexibleLedImage(mDssWinObj.Image1_6_2);
            FlexibleObj[19].SetFlexibleLedImage(mDssWinObj.Image1_7_2);
            FlexibleObj[20].SetFlexibleLedImage(mDssWinObj.Image1_8_2);
            FlexibleObj[21].SetFlexibleLedImage(mDssWinObj.Image1_9_2);
            FlexibleObj[22].SetFlexibleLedImage(mDssWinObj.Image1_10_2);
            FlexibleObj[23].SetFlexibleLedImage(mDssWinObj.Image1_11_2);

            // Tab 2 covers indices 24 to 35.
            FlexibleObj[24].SetFlexibleLedImage(mDssWinObj.Image2_0_2);
            FlexibleObj[25].SetFlexibleLedImage(mDssWinObj.Image2_1_2);
            FlexibleObj[26].SetFlexibleLedImage(mDssWinObj.Image2_2_2);
            FlexibleObj[27].SetFlexibleLedImage(mDssWinObj.Image2_3_2);
            FlexibleObj[28].SetFlexibleLedImage(mDssWinObj.Image2_4_2);
            FlexibleObj[29].SetFlexibleLedImage(mDssWinObj.Image2_5_2);
            FlexibleObj[30].SetFlexibleLedImage(mDssWinObj.Image2_6_2);
            FlexibleObj[31].SetFlexibleLedImage(mDssWinObj.Image2_7_2);
            FlexibleObj[32].SetFlexibleLedImage(mDssWinObj.Image2_8_2);
            FlexibleObj[33].SetFlexibleLedImage(mDssWinObj.Image2_9_2);
            FlexibleObj[34].SetFlexibleLedImage(mDssWinObj.Image2_10_2);
            FlexibleObj[35].SetFlexibleLedImage(mDssWinObj.Image2_11_2);

            // Tab 3 covers indices 36 to 47.
            FlexibleObj[36].SetFlexibleLedImage(mDssWinObj.Image3_0_2);
            FlexibleObj[37].SetFlexibleLedImage(mDssWinObj.Image3_1_2);
            FlexibleObj[38].SetFlexibleLedImage(mDssWinObj.Image3_2_2);
            FlexibleObj[39].SetFlexibleLedImage(mDssWinObj.Image3_3_2);
            FlexibleObj[40].SetFlexibleLedImage(mDssWinObj.Image3_4_2);
            FlexibleObj[41].SetFlexibleLedImage(mDssWinObj.Image3_5_2);
            FlexibleObj[42].SetFlexibleLedImage(mDssWinObj.Image3_6_2);
            FlexibleObj[43].SetFlexibleLedImage(mDssWinObj.Image3_7_2);
            FlexibleObj[44].SetFlexibleLedImage(mDssWinObj.Image3_8_2);
            FlexibleObj[45].SetFlexibleLedImage(mDssWinObj.Image3_9_2);
            FlexibleObj[46].SetFlexibleLedImage(mDssWinObj.Image3_10_2);
            FlexibleObj[47].SetFlexibleLedImage(mDssWinObj.Image3_11_2);

            //ここからタイマー定義 / Timer definition from here

            // ウォッチドッグ
            mWatchTimer         = new System.Windows.Threading.DispatcherTimer(System.Windows.Threading.DispatcherPriority.Normal);
            // The timer runs on this window's dispatcher thread, so WatchTimerTick may touch UI
            // elements directly.
            mWatchTimer.Tick    += new EventHandler(this.WatchTimerTick);
            // TimeSpan ticks are 100 ns each, so 2,500,000 ticks is 0.25 s, four ticks a second.
            mWatchTimer.Interval = new TimeSpan(2500000);
            // The timer starts now, but a tick is handled only once the dispatcher is free. Unless
            // something below runs a nested message loop, the first tick therefore comes after
            // this method returns, when the fields set below are ready.
            mWatchTimer.IsEnabled = true;

            if (mLcdNavigation == null)
            {
                // The navigation state and LCD buffer are made only when none exists yet, so any
                // navigation state set before this point is kept. The digit buffer has
                // GENERIC_BUFFER_SIZE_2 characters.
                mLcdNavigation = new CNavState();
                mLcdCursor = 32;
                mLcdDigits = new char[GENERIC_BUFFER_SIZE_2];
            }

            // backgBlink
            backgBlink                      = new BackgroundWorker();
            // LcdBlink_DoWork runs on a thread-pool thread only when RunWorkerAsync is called;
            // nothing here starts it.
            backgBlink.WorkerReportsProgress = true;
            backgBlink.WorkerSupportsCancellation = true;
            backgBlink.DoWork               += new DoWorkEventHandler(LcdBlink_DoWork);

            // The LCD matrix must exist before the SetText call near the end of this method.
            mLcdMatrix                      = new LcdMatrix(this);
            mLcdCapture                     = new LcdCaptureComponent();

            backgMsgCopy                    = new BackgroundWorker();
            backgMsgCopy.WorkerReportsProgress = true;
            backgMsgCopy.WorkerSupportsCancellation = true;

            backgMsgCopyInt = new BackgroundWorker();
            backgMsgCopyInt.WorkerReportsProgress = true;
            backgMsgCopyInt.WorkerSupportsCancellation = true;
            // Event_DoWork_Int is attached here; like the blink worker, it runs only when it is
            // started elsewhere.
            backgMsgCopyInt.DoWork += new DoWorkEventHandler(this.Event_DoWork_Int);

            // The language controller is created here but is only usable after Initialize loads
            // default.lang further down.
            mLangController = new CLangController();

            //スペシャルメニューの初期化 / Initialization of the special menu
            InitSpecialMenuPattern();

            //ドライバへメインウィンドウのハンドルを送っている
            //UICallback関数にメインウィンドウのハンドルを送る役目 mhandle
            SendProcCom((int)EV_INIT.WINDOW_HDL, (int)mhandle, IntPtr.Zero, 0);

            // The keep-alive counter starts at zero once the window handle has been sent.
            mKeepAliveSCount                = 0;

            // The dictionary expander starts collapsed.
            DicExpander.IsExpanded          = false;

            // expander button init
            expanderButton[0] = this.ExpanderButton0;
            // Each expander array holds five entries, 0 to 4, in the same order, so index n in one
            // array matches index n in the others.
            expanderButton[1] = this.ExpanderButton1;
            expanderButton[2] = this.ExpanderButton2;
            expanderButton[3] = this.ExpanderButton3;
            expanderButton[4] = this.ExpanderButton4;

            expanderToolTip[0] = this.ExpanderTip0;
            expanderToolTip[1] = this.ExpanderTip1;
            expanderToolTip[2] = this.ExpanderTip2;
            expanderToolTip[3] = this.ExpanderTip3;
            expanderToolTip[4] = this.ExpanderTip4;

            expanderText[0] = this.ExpanderText0;
            expanderText[1] = this.ExpanderText1;
            expanderText[2] = this.ExpanderText2;
            expanderText[3] = this.ExpanderText3;
            expanderText[4] = this.ExpanderText4;

            expanderTextSub[0] = this.ExpanderTextSub0;
            expanderTextSub[1] = this.ExpanderTextSub1;
            expanderTextSub[2] = this.ExpanderTextSub2;
            expanderTextSub[3] = this.ExpanderTextSub3;
            expanderTextSub[4] = this.ExpanderTextSub4;

            for (int n = 0; n < 10; n++)
            {
                // The first ten InLogData entries start as empty strings rather than null, so the
                // array must hold at least ten entries.
                InLogData[n] = "";
            }

            // Indices 0 to 3 are filled, so GENERIC_BUFFER_SIZE_2 / 16 must be at least 4, meaning
            // GENERIC_BUFFER_SIZE_2 must be at least 64.
            SoftKeyButton = new Button[GENERIC_BUFFER_SIZE_2/16];
            SoftKeyButton[0] = SoftKey1;
            SoftKeyButton[1] = SoftKey2;
            SoftKeyButton[2] = SoftKey3;
            SoftKeyButton[3] = SoftKey4;
            
            // One lock flag per soft key, matched by index to SoftKeyButton; all four start
            // unlocked.
            SoftKeyShortCutRock[0] = false;
            SoftKeyShortCutRock[1] = false;
            SoftKeyShortCutRock[2] = false;
            SoftKeyShortCutRock[3] = false;

            //ここから初期化処理 / Initialization process from here

            //エンジン開始状態 / Engine start state
            mIsEngineReady = true;

            /** default.langは言語ファイルの初期値を出してきてるファイル。
                PCに保存されているだけである。 */

            //Initial value file. This file is saved to the PC only.
            mLangController.Initialize("default.lang");

            // Writes the M1 text from the main_gui section onto the LCD. This needs both
            // mLcdMatrix and the initialized language controller.
            mLcdMatrix.SetText(mLangController.GetItem("main_gui", "M1"), 0, 1);

            //ビルドしたフォルダのパスを得ている(exeがあるフォルダ)
            string ePass = System.Reflection.Assembly.GetExecutingAssembly().Location;
            //余計な記述を取り除いたみたいな感じ
            mExePass = ePass.Replace(EXE_NAME, "");

            //言語ファイルのセット
            mLangController.LcdChackWordRead(mExePass);


            Process p = Process.GetCurrentProcess();
            // The process priority is set to Normal as the last step of setup.
            p.PriorityClass = ProcessPriorityClass.Normal;
        }
    }
}
