/*
 * Holds MainWindow's shared constants, key and event code tables, Win32 interop declarations and
 * static state, and builds the whole window in code. InitializeComponent makes a borderless, fixed
 * 460×500 window with one root Grid and fills it through CreateButton, CreateImage and
 * CreateExpanderItem, each of which appends to a parent panel, so the order of creation is also
 * the drawing order. Place then pins each element by its top-left margin and a fixed size. The
 * display is a 6×24 grid of image cells bound to ImageSrc, where cell n sits at column n % 24 and
 * row n / 24, 18×24 pixels each, so cell 30 lands at (108, 24). For each character code 0x20–0xFF,
 * one glyph drawing is stored in the window's Resources under keys such as src_0041. Each glyph is
 * drawn over a transparent 18×24 rectangle so every image has the full cell size, and it is
 * centred by its width including trailing whitespace so that even the space character is placed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Globalization;
using System.Windows.Threading;
using System.Diagnostics;
using System.Threading;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Windows.Interop;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting.Messaging;
using System.Runtime.InteropServices.ComTypes;
using MessageBox = System.Windows.MessageBox;
using System.Net.NetworkInformation;
using System.Security.Cryptography;

namespace SoftphoneGUI2
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
    /********************************************************
     * 定数一覧
     *******************************************************/
        // 関数設定用メッセージ
        public enum MESSAGE_EVT : int
        {
            /// <summary>
            /// With no explicit values the members count up from 0: CLOSE_EVT is 0, RECONNECT_EVT
            /// 1, DIAL_EVT 2, and so on to NAVI_R at 7, so inserting a member shifts every later
            /// value.
            /// </summary>
            CLOSE_EVT,
            RECONNECT_EVT,

            DIAL_EVT,
            RECORD_EVT,
            AUDIO_EVT,
            OPTION_EVT,

            NAVI_L,
            NAVI_R,

        };

        //ファンクションキー定義
        private enum FKEY : int
        {
            ON_HOOK = 0x00000100,	/*!< オンフック */
            OFF_HOOK = 0x00000200,	/*!< オフフック */
            FLASH_OFF = 0x00000300,	/*!< フラッシュKEY OFFサイン */
            FLASH_ON = 0x00000301,	/*!< フラッシュKEY ONサイン */

            /* DIALKEY */
            D_0 = 0x00000730,	/*!< 0 キー */
            D_1 = 0x00000731,	/*!< 1 キー */
            D_2 = 0x00000732,	/*!< 2 キー */
            D_3 = 0x00000733,	/*!< 3 キー */
            D_4 = 0x00000734,	/*!< 4 キー */
            D_5 = 0x00000735,	/*!< 5 キー */
            D_6 = 0x00000736,	/*!< 6 キー */
            D_7 = 0x00000737,	/*!< 7 キー */
            D_8 = 0x00000738,	/*!< 8 キー */
            D_9 = 0x00000739,	/*!< 9 キー */

            /// <summary>
            /// As with the digits, each dial key is 0x700 plus the key's ASCII character code: D_7
            /// is 0x700 + 0x37 ('7'), D_ASTERIX is 0x700 + 0x2A ('*') and D_HASH is 0x700 + 0x23
            /// ('#').
            /// </summary>
            D_ASTERIX = 0x0000072a,	/*!< * キー */
            D_HASH = 0x00000723,	/*!< # キー */

            /* FUNCTIONKEY */
            AUTOANS = 0x0000A00,	/*!< オートアンサー */
            SPEAKER = 0x0000A01,	/*!< スピーカー切替 */
            CONFERENCE = 0x0000A02,	/*!< 会議キー */
            DND = 0x0000A03,	/*!< 着信拒否キー */
            AUTODIAL = 0x0000A04,	/*!< オートダイアル */
            ICM = 0x0000A05,	/*!< 同報キー */
            MW = 0x0000A06,	/*!< メッセージウェイティング */

            TRANSFER = 0x00000B00,	/*!< 転送キー */
            REDIAL = 0x00000B01,	/*!< リダイアル */

            UP = 0x00000B03,	/*!< 上矢印 */
            DOWN = 0x00000B04,	/*!< 下矢印 */
            LEFT = 0x00000B05,	/*!< 左矢印 */
            RIGHT = 0x00000B06,	/*!< 右矢印 */

            HOLD = 0x00000B07,	/*!< ホールドキー */
            PAUSE = 0x00000B08,	/*!< ポーズキー */
            ENTER = 0x00000B09,	/*!< エンターキー */
            CANCEL = 0x00000B0A,	/*!< 無効キー */

            PAGE = 0x00000B10,	/*!< ページキー  */
            /// <summary>
            /// RECORD stands apart from the 0x0A00 and 0x0B00 function key groups at 0x10000, above
            /// every other code in this enum.
            /// </summary>
            RECORD = 0x00010000,	/*!< レコードキー */
            /* LINEKEY */
            LINEKEY_MIN = 0x00000C00,
            /// <summary>
            /// The line key range is inclusive, 0x0C00 to 0x0C2F, which is 48 codes, the same count
            /// as the FlexibleObj and DssRequestChkFlg arrays; a code k in range gives the offset k
            /// - LINEKEY_MIN, so 0x0C05 gives 5.
            /// </summary>
            LINEKEY_MAX = 0x00000C2F,

            SOFTKEY_0 = 0x00000D00,	/*!< ソフトキー0 */
            SOFTKEY_1 = 0x00000D01,	/*!< ソフトキー1 */
            SOFTKEY_2 = 0x00000D02,	/*!< ソフトキー2 */
            SOFTKEY_3 = 0x00000D03,	/*!< ソフトキー3 */

            MW_ALT = 0x00000E00, 	/*!< メッセージwaitingロングプレス */

            /// <summary>
            /// LINE0 to LINE4 are consecutive, so line n has the code 0x1000 + n.
            /// </summary>
            LINE0 = 0x00001000,	/*!< LINE0 */
            LINE1 = 0x00001001,	/*!< LINE1 */
            LINE2 = 0x00001002,	/*!< LINE2 */
            LINE3 = 0x00001003,	/*!< LINE3 */
            LINE4 = 0x00001004,	/*!< LINE4 */

            SPPHONE_TIMEOUT = 0x00001100
        };
        /// <summary>
        /// Rows count up from 0, so each digit row equals its digit (DIAL7 is 7), DIALAST is 10,
        /// DIALHASH 11, HOLD 12, LINE0 36, LINE4 40 and LAYOUT 48; the PBX_EVENT constants below
        /// copy these values, so inserting or reordering a member changes them all.
        /// </summary>
        public enum MGCPKEYCLICKTABLE_ROW
        {
            DIAL0 = 0,
            DIAL1,
            DIAL2,
            DIAL3,
            DIAL4,
            DIAL5,
            DIAL6,
            DIAL7,
            DIAL8,
            DIAL9,

            DIALAST,
            DIALHASH,

            HOLD,
            TRANSFER,
            REDIAL,
            MESSAGE,
            AUTODIAL,
            AUTOANS,
            PAUSE,
            FWDDND,
            CONF,
            ENTER,
            CANCEL,
            SPPHONE,
            FLASHRECALL,
            INTERCOM,
            FLEXIBLECO,
            NAVIGATION,
            OPTIONS,
            DIALPASTE,
            RECORD,
            SOFT0,
            SOFT1,
            SOFT2,
            SOFT3,
            MW_ALT,
            LINE0,
            LINE1,
            LINE2,
            LINE3,
            LINE4,
            UP,
            DOWN,
            LEFT,
            RIGHT,
            DSS,
            CLOSE,
            MINIMIZE,
            LAYOUT,

            /// <summary>
            /// NONE is set explicitly to -1, so it does not move the counted values and lies
            /// outside the 0 to 48 range of the real rows.
            /// </summary>
            NONE = -1,
        };
        //Windowメッセージ定義
        private struct Message
        {
            public int HWnd;
            public int Msg;
            public int WParam;
            public int LParam;
            public int Time;
            public POINTAPI Pt;
        };
        //座標定義
        private struct POINTAPI
        {
            public int x;
            public int y;
        };
        //lineキー機能処理区分
        private enum PROC_NOTIFY : uint
        {
            /// <summary>
            /// Each member is a single bit meant to be tested with &amp; against a uint such as
            /// mProcNotify; only bit 1 has a named use, and the uint base is what lets RSV32 hold
            /// 0x80000000, which does not fit a signed int.
            /// </summary>
            KEY_BLOCK = 0x00000001,	//キー受付拒否指示 
            RSV2 = 0x00000002,	//予約bit2 
            RSV3 = 0x00000004,	//予約bit3 
            RSV4 = 0x00000008,	//予約bit4 
            RSV5 = 0x00000010,	//予約bit5 
            RSV6 = 0x00000020,	//予約bit6 
            RSV7 = 0x00000040,	//予約bit7 
            RSV8 = 0x00000080,	//予約bit8 
            RSV9 = 0x00000100,	//予約bit9 
            RSV10 = 0x00000200,	//予約bit10 
            RSV11 = 0x00000400,	//予約bit11 
            RSV12 = 0x00000800,	//予約bit12 
            RSV13 = 0x00001000,	//予約bit13 
            RSV14 = 0x00002000,	//予約bit14 
            RSV15 = 0x00004000,	//予約bit15 
            RSV16 = 0x00008000,	//予約bit16 
            RSV17 = 0x00010000,	//予約bit17 
            RSV18 = 0x00020000,	//予約bit18 
            RSV19 = 0x00040000,	//予約bit19 
            RSV20 = 0x00080000,	//予約bit20 
            RSV21 = 0x00100000,	//予約bit21 
            RSV22 = 0x00200000,	//予約bit22 
            RSV23 = 0x00400000,	//予約bit23 
            RSV24 = 0x00800000,	//予約bit24 
            RSV25 = 0x01000000,	//予約bit25 
            RSV26 = 0x02000000,	//予約bit26 
            RSV27 = 0x04000000,	//予約bit27 
            RSV28 = 0x08000000,	//予約bit28 
            RSV29 = 0x10000000,	//予約bit29 
            RSV30 = 0x20000000,	//予約bit30 
            RSV31 = 0x40000000,	//予約bit31 
            RSV32 = 0x80000000,	//予約bit32 
        };

        //ナビゲートイベント処理
        public enum NAVI_OPEM_EVENT
        {
            PROCCOM_NAVI_PER = 0,	//メニューキー
            PROCCOM_NAVI_SYS = 1,	//GROUPキー
            PROCCOM_NAVI_EXT = 2,	//EXTEN登録キー
            PROCCOM_NAVI_IN = 3,	//INMORYメニュー
            PROCCOM_NAVI_OUT = 4,	//OUTMORYメニュー
            PROCCOM_NAVI_IN_MENU = 5	//着信履歴メニュー
        };

        //Enderボタン処理状態
        private enum Expender_State
        {
            NONE = 0,
            DIC1 = 1,   //個人電話帳
            DIC2 = 2,   //全体電話帳
            DIC3 = 3,   //共有電話帳
            LOGIN = 4,  //ログイン
            LOGOUT = 5, //ログアウト
            FEATURE = 6,//機能
        }

        private enum Navi_State
        {
            NONE = 0,
            MENU = 1,
            NAME = 2,
            SELECT = 3,
            VIEW_STORE = 4
        }

        public enum NAVI_NEXT_PREV_EVENT
        {
            PROCCOM_NAVI_NEXT_IN = 0,   //方向指示NEXTボタンIN
            PROCCOM_NAVI_PREV_IN = 1,   //方向指示PREVボタンIN
            PROCCOM_NAVI_NEXT_OUT = 2,   //方向指示NEXTボタンOUT
            PROCCOM_NAVI_PREV_OUT = 3,   //方向指示PREVボタンOUT
        };

        //メッセージ識別
        private enum EV_INIT
        {
            WINDOW_HDL = 0
        }

        //スレッド状態
        private enum ThreadState
        {
            WAIT = 0,
            RUNNING,
        };

        //LEDパターン
        public enum LED_STATUS
        {
            /// <summary>
            /// Green patterns run from 1 to 7 and orange patterns from 8 to 14 in the same order,
            /// so an orange value is its green counterpart plus 7: G60INT 4 becomes R60INT 11.
            /// </summary>
            OFF = 0, //消灯
            GON = 1, //緑点灯
            G30INT = 2, //緑30間欠1:3
            G30SINT = 3,  //緑30短間欠3:1
            G60INT = 4,  //緑60間欠1:3
            G60SINT = 5,  //緑60短間欠3:1
            G120INT = 6,  //緑120短間欠 1:1
            G240INT = 7,  //緑240短間欠 1:1
            RON = 8, //橙点灯
            R30INT = 9,  //橙30間欠1:3
            R30SINT = 10, //橙30短間欠3:1
            R60INT = 11, //橙60間欠1:3
            R60SINT = 12, //橙60短間欠3:1
            R120INT = 13, //橙120短間欠 1:1
            R240INT = 14, //橙240短間欠 1:1
        };

        //各機能キー検索行の設定（スペシャルファンクション)
        private struct SpecialMenuInfo
        {
            /// <summary>
            /// As a struct holding array references, copying an entry copies only the references,
            /// so both copies share and edit the same byte arrays; each array is null until
            /// assigned.
            /// </summary>
            public byte[] menu;
            public byte[] DelMenu;
            public byte[] SoftKey;
            public byte[] Index;
            public byte[] Len;
        };

        //WM_COPYDATA送受信構造定義
        private struct COPYDATASTRUCT
        {
            /// <summary>
            /// The field order and sizes follow the Win32 COPYDATASTRUCT: dwData is pointer-sized,
            /// cbData is the byte count of the buffer at lpData, and that buffer must stay valid
            /// until SendMessage returns.
            /// </summary>
            public IntPtr dwData;
            public Int32 cbData;
            public IntPtr lpData;
        };
        //WM_COPYDATA送受信構造定義
        private struct COPYDATASTRUCT2
        {
            public IntPtr dwData;
            public UInt32 cbData;
            /// <summary>
            /// ByValTStr stores the text inline in a fixed 512-character buffer instead of as a
            /// pointer, so this layout differs from COPYDATASTRUCT, and longer strings are cut to
            /// fit when marshalled.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 512)]
            public String lpData;
        };

        //ウィンドウメッセージ・Win32定義
        public const int WM_SYSCOMMAND = 0x0112;
        public const int SC_CLOSE = 0xF060;
        public const int SC_TASKLIST = 0xF130;
        public const int WM_COPYDATA = 0x004A;
        public const int GWL_STYLE = -16;

        /// <summary>
        /// GetWindowLong and SetWindowLong read and write 32-bit window data; used with GWL_STYLE
        /// (-16), they get and set the window style bits.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);
        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);
        /// <summary>
        /// SendMessage is synchronous and passes the struct by reference as a pointer, which is
        /// what WM_COPYDATA needs, because the receiver may only read the data while the call is in
        /// progress.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, ref COPYDATASTRUCT lParam);

        //メッセージ種別 (WM_COPYDATAのwParam)
        public const int TYPE_MGCP_EVENT = 1;
        /// <summary>
        /// These are the wParam values of WM_COPYDATA; each message kind needs its own distinct
        /// value, so a new type must not reuse 1, 11 to 15 or 40.
        /// </summary>
        public const int TYPE_KEYBOARD_EVENT = 11;
        public const int TYPE_FLEXIBLECO_EVENT = 12;
        public const int TYPE_FLEXIBLEREQ_EVENT = 13;
        public const int TYPE_FLEXIBLEEDIT_EVENT = 14;
        public const int TYPE_FLEXIBLEDEL_EVENT = 15;
        public const int TYPE_ERROR_EVENT = 40;

        //MGCPイベント (MGCPKEYCLICKTABLE_ROWの値)
        public const int PBX_EVENT_0 = (int)MGCPKEYCLICKTABLE_ROW.DIAL0;
        /// <summary>
        /// Because each digit row equals its digit, a digit character c maps to PBX_EVENT_0 + (c -
        /// '0'), so '7' gives 7; ASTERISK is 10 and POUND is 11.
        /// </summary>
        public const int PBX_EVENT_1 = (int)MGCPKEYCLICKTABLE_ROW.DIAL1;
        public const int PBX_EVENT_2 = (int)MGCPKEYCLICKTABLE_ROW.DIAL2;
        public const int PBX_EVENT_3 = (int)MGCPKEYCLICKTABLE_ROW.DIAL3;
        public const int PBX_EVENT_4 = (int)MGCPKEYCLICKTABLE_ROW.DIAL4;
        public const int PBX_EVENT_5 = (int)MGCPKEYCLICKTABLE_ROW.DIAL5;
        public const int PBX_EVENT_6 = (int)MGCPKEYCLICKTABLE_ROW.DIAL6;
        public const int PBX_EVENT_7 = (int)MGCPKEYCLICKTABLE_ROW.DIAL7;
        public const int PBX_EVENT_8 = (int)MGCPKEYCLICKTABLE_ROW.DIAL8;
        public const int PBX_EVENT_9 = (int)MGCPKEYCLICKTABLE_ROW.DIAL9;
        public const int PBX_EVENT_ASTERISK = (int)MGCPKEYCLICKTABLE_ROW.DIALAST;
        public const int PBX_EVENT_POUND = (int)MGCPKEYCLICKTABLE_ROW.DIALHASH;
        public const int PBX_EVENT_HOLD = (int)MGCPKEYCLICKTABLE_ROW.HOLD;
        public const int PBX_EVENT_TRANSFER = (int)MGCPKEYCLICKTABLE_ROW.TRANSFER;
        public const int PBX_EVENT_REDIAL = (int)MGCPKEYCLICKTABLE_ROW.REDIAL;
        public const int PBX_EVENT_MESSAGE = (int)MGCPKEYCLICKTABLE_ROW.MESSAGE;
        public const int PBX_EVENT_AUTOANS = (int)MGCPKEYCLICKTABLE_ROW.AUTOANS;
        public const int PBX_EVENT_PAUSE = (int)MGCPKEYCLICKTABLE_ROW.PAUSE;
        public const int PBX_EVENT_FWDDND = (int)MGCPKEYCLICKTABLE_ROW.FWDDND;
        public const int PBX_EVENT_CONF = (int)MGCPKEYCLICKTABLE_ROW.CONF;
        public const int PBX_EVENT_ENTER = (int)MGCPKEYCLICKTABLE_ROW.ENTER;
        public const int PBX_EVENT_CANCEL = (int)MGCPKEYCLICKTABLE_ROW.CANCEL;
        public const int PBX_EVENT_SPPHONE = (int)MGCPKEYCLICKTABLE_ROW.SPPHONE;
        public const int PBX_EVENT_FLASHRECALL = (int)MGCPKEYCLICKTABLE_ROW.FLASHRECALL;
        public const int PBX_EVENT_OPTIONS = (int)MGCPKEYCLICKTABLE_ROW.OPTIONS;
        public const int PBX_EVENT_DIALPASTE = (int)MGCPKEYCLICKTABLE_ROW.DIALPASTE;
        /// <summary>
        /// PBX_EVENT_LINE0 is 36, and since LINE1 to LINE4 follow at 37 to 40, line n is
        /// PBX_EVENT_LINE0 + n.
        /// </summary>
        public const int PBX_EVENT_LINE0 = (int)MGCPKEYCLICKTABLE_ROW.LINE0;

        //LCDコマンド (ESC + 文字列)
        public const string LCD_CLEAR_SCREEN = "\u001bCS";
        public const string LCD_CLEAR_LINE = "\u001bCL";
        public const string LCD_PARTIAL_CLEARNESS = "\u001bCP";
        public const string LCD_KEY_UPDATEL = "\u001bKL";
        public const string LCD_KEY_UPDATER = "\u001bKR";
        public const string LCD_BLINK_TAG = "\u001bBLK";
        /// <summary>
        /// These four commands share LCD_BLINK_TAG and differ only in the trailing digit: 1 begins,
        /// 0 stops, 2 is the line form and 3 stops the line form; concatenating const strings keeps
        /// them compile-time constants.
        /// </summary>
        public const string LCD_BLINK_BEGIN = LCD_BLINK_TAG + "1";
        public const string LCD_BLINK_STOP = LCD_BLINK_TAG + "0";
        public const string LCD_BLINK_LINE = LCD_BLINK_TAG + "2";
        public const string LCD_BLINK_STOPLINE = LCD_BLINK_TAG + "3";
        public const string LCD_NAV_END = "\u001bNE";
        /// <summary>
        /// The DTM commands use the same scheme with a trailing digit: 1 starts, 2 pauses, 3
        /// restarts and 0 stops.
        /// </summary>
        public const string LCD_DTM_START = "\u001bDT1";
        public const string LCD_DTM_PAUSE = "\u001bDT2";
        public const string LCD_DTM_RESTART = "\u001bDT3";
        public const string LCD_DTM_STOP = "\u001bDT0";

        /// <summary>
        /// 64 is the same length as the mLcdDigits buffer.
        /// </summary>
        public const int GENERIC_BUFFER_SIZE_2 = 64;
        public const int DSS_KEYS_PER_TAB = 12;
        /// <summary>
        /// The leading backslash lets this be appended straight onto a directory path with no
        /// separator between them.
        /// </summary>
        public const string EXE_NAME = "\\SoftphoneGUI2.exe";

        //オプションイベント
        private enum PROCEVENTSOPTIONTABLE_ROW
        {
            MIKEOFF,
            SCROLLUP,
            SCROLLDOWN,
            ENTER,
            HOOK,
            CANCEL,
            RIGHT,
            LEFT,
        };

        //Static Variables
        private static MainWindow.ThreadState sThreadState = MainWindow.ThreadState.WAIT;
        private static CNavState mLcdNavigation = null;
        private static char[] mLcdDigits = new char[64];
        private static DispatcherTimer mWatchTimer = null;
        private static int mWatchCnt = 0;
        private static int iPreviousValue = -1;
        /// <summary>
        /// 144 is 6 × 24, the number of LCD cells that InitializeComponent lays out in DisplayGrid.
        /// </summary>
        private static byte[] mLcdStack = new byte[144];
        private static int mLcdStackCnt = 0;
        private static bool mDc = false;
        private static bool mDialInputState = false;
        public static string mExePass = "";
        private static bool mConnecting = false;
        private static bool mClose = false;
        private static bool mDisconnected = false;
        private static bool mLangChange = false;
        private static int mLangPicNum = 0;
        private static IntPtr mhandle = IntPtr.Zero;
        private static bool mIsReadyToShutdown = false;
        /// <summary>
        /// The 48 slots match the LINEKEY_MIN to LINEKEY_MAX range; each element is null until a
        /// ButtonSub is stored there.
        /// </summary>
        private static ButtonSub[] FlexibleObj = new ButtonSub[48];
        private static bool mHook = false;
        private static bool mDssReadyFlg = false;
        private static bool[] DssRequestChkFlg = new bool[48];
        private static int DssRequestNo = 0;
        //Navigation
        public static int NaviMode = 0;
        /// <summary>
        /// These four arrays have five slots, one for each expander row 0 to 4 that
        /// CreateExpanderItem builds; each element starts out null.
        /// </summary>
        private static System.Windows.Controls.Button[] expanderButton = new System.Windows.Controls.Button[5];
        private static System.Windows.Controls.ToolTip[] expanderToolTip = new System.Windows.Controls.ToolTip[5];
        private static System.Windows.Controls.TextBlock[] expanderText = new System.Windows.Controls.TextBlock[5];
        private static System.Windows.Controls.TextBlock[] expanderTextSub = new System.Windows.Controls.TextBlock[5];
        public static bool expenderFlg = false;
        public static int expenderNo = 0;
        public static int mLcdReturnCnt = 0;
        public static int mIncomingReturnCnt = 0;
        public static bool mLcdReturnFlg = false;
        public static bool mLcdReturnCntStartFlg = false;
        public static int mLcdDelDataCnt = 0;
        public static int mExpanderInLogDataCnt = 0;
        public static bool ExpanderNoChackFlg = false;
        public static bool ExpanderChackSubFlg = false;
        /// <summary>
        /// There are four entries, valid indices 0 to 3: index 1 maps to FLASHRECALL and the others
        /// to SOFT3; an index of 4 or more throws IndexOutOfRangeException.
        /// </summary>
        private static MGCPKEYCLICKTABLE_ROW[] ExpenderMsg = new MGCPKEYCLICKTABLE_ROW[]
        {
            MGCPKEYCLICKTABLE_ROW.SOFT3,
            MGCPKEYCLICKTABLE_ROW.FLASHRECALL,
            MGCPKEYCLICKTABLE_ROW.SOFT3,
            MGCPKEYCLICKTABLE_ROW.SOFT3
        };
        /// <summary>
        /// Holds up to 10 strings, with InLogDataCnt giving how many are in use; writing at index
        /// 10 or above throws.
        /// </summary>
        private static string[] InLogData = new string[10];
        private static int InLogDataCnt = 0;
        private static bool TopFlg = false;
        private static bool StoreFlg = false;
        private static bool MenuFlg = false;
        private static bool mKeyBlock = false;
        private static bool mSendProcSem = false;
        private static uint mProcNotify = 0u;
        private static bool mInitReceive = false;
        private static bool mActivate = false;
        private static bool mDeactivate = false;
        private static int mGUI2WindowEvent = 0;
        private static int mKeepAliveSCount = 0;
        private static int mKeepAliveRCount = 0;
        private static char[] dbg_word = new char[]
        {
            ' ', '0', '@', 'P', '`', 'p',
            '\u0080', '\u0090', '\u00A0', '\u00B0', '\u00C0', '\u00D0', '\u00E0', '\u00F0'
        };
        private static int mLogMode = 0;
        private static App mAppObj = null;
        private static DSSWindow mDssWinObj = null;
        private static CLangController mLangController = null;
        private static LcdMatrix mLcdMatrix = null;
        private static LcdCaptureComponent mLcdCapture = null;
        private static System.ComponentModel.BackgroundWorker backgBlink = null;
        private static bool mPhoneRing = false;
        private static int mKeyAnswerMode = 1;     // 0以外: 着信中は任意のキーで応答
        private static string[] expenderdName = null;
        private static int mLcdCursor = 0;
        private static ButtonSub SpPhoneObj = null;
        private static ButtonSub IntercomObj = null;
        private static ButtonSub MessageObj = null;
        private static ButtonSub AutodialObj = null;
        private static ButtonSub AutoansObj = null;
        private static ButtonSub FwdDndObj = null;
        private static ButtonSub ConfObj = null;
        private static ButtonSub RecordObj = null;
        private static ButtonSub PauseObj = null;
        private static ButtonSub RedialObj = null;
        private static ButtonSub TransferObj = null;
        private static ButtonSub FlashRecallObj = null;
        private static ButtonSub HoldObj = null;
        private static ButtonSub VolumeDownObj = null;
        private static ButtonSub VolumeUpObj = null;
        private static ButtonSub DialPasteObj = null;
        private static ButtonSub OptionObj = null;
        private static ButtonSub DssObj = null;
        private static ButtonSub Dial0Obj = null;
        private static ButtonSub Dial1Obj = null;
        private static ButtonSub Dial2Obj = null;
        private static ButtonSub Dial3Obj = null;
        private static ButtonSub Dial4Obj = null;
        private static ButtonSub Dial5Obj = null;
        private static ButtonSub Dial6Obj = null;
        private static ButtonSub Dial7Obj = null;
        private static ButtonSub Dial8Obj = null;
        private static ButtonSub Dial9Obj = null;
        private static ButtonSub AsteriskObj = null;
        private static ButtonSub SharpObj = null;

        //Instance Variables
        private IntPtr mHPWindow = IntPtr.Zero;
        /// <summary>
        /// Unlike the static block above, the fields from here on belong to one window instance.
        /// </summary>
        private bool mIsEngineReady = false;
        private bool mShiftFlg = false;
        private bool mAltFlg = false;
        private bool mCtrlFlg = false;
        private bool mAnyKeyAnswer = false;
        private int dbg_word_cnt = 0;
        private SpecialMenuInfo[] menuInfo = null;
        private int MaxSpMenuInfo = 0;
        private int[] NaviNo = new int[5];
        private int NaviModeChackNo = 0;
        /// <summary>
        /// One flag for each of the four soft keys, SoftKey1 to SoftKey4; each starts out false.
        /// </summary>
        private bool[] SoftKeyShortCutRock = new bool[4];
        internal System.Windows.Controls.Button[] SoftKeyButton = null;
        private System.Windows.Media.Brush DialBackground = null;
        private System.Windows.Media.Brush VolBackground = null;
        private System.Windows.Media.Brush VolBorder = null;
        private System.ComponentModel.BackgroundWorker backgMsgCopy = null;
        private System.ComponentModel.BackgroundWorker backgMsgCopyInt = null;

        // Nested Types
        public class ListBoxStyleSelector : StyleSelector
        {
            public Style EvenStyle { get; set; }

            public Style OddStyle { get; set; }

            /// <summary>
            /// Styles alternate by the item's position in the owning ItemsControl: index 0, 2, 4…
            /// (rows 1, 3, 5… counting from one) get OddStyle and the rest get EvenStyle; since
            /// IndexOf finds the first match, equal items share the first one's style.
            /// </summary>
            public override Style SelectStyle(object item, DependencyObject container)
            {
                ItemsControl itemsControl = ItemsControl.ItemsControlFromItemContainer(container);
                // If the item is not found, IndexOf returns -1 and -1 % 2 is -1 in C#, so the test
                // fails and EvenStyle is returned.
                if (itemsControl.Items.IndexOf(item) % 2 == 0)
                {
                    return OddStyle;
                }
                return EvenStyle;
            }
        }

    /********************************************************
     * 画面レイアウト
     *******************************************************/
        internal MainWindow GUIMainWindow;
        /// <summary>
        /// Each of these fields stays null until InitializeComponent assigns it, so nothing may
        /// read them before it has run.
        /// </summary>
        internal Expander DicExpander;
        internal TextBlock ExpanderText0;
        internal TextBlock ExpanderTextSub0;
        internal Button ExpanderButton0;
        internal ToolTip ExpanderTip0;
        internal TextBlock ExpanderText1;
        internal TextBlock ExpanderTextSub1;
        internal Button ExpanderButton1;
        internal ToolTip ExpanderTip1;
        internal TextBlock ExpanderText2;
        internal TextBlock ExpanderTextSub2;
        internal Button ExpanderButton2;
        internal ToolTip ExpanderTip2;
        internal TextBlock ExpanderText3;
        internal TextBlock ExpanderTextSub3;
        internal Button ExpanderButton3;
        internal ToolTip ExpanderTip3;
        internal TextBlock ExpanderText4;
        internal TextBlock ExpanderTextSub4;
        internal Button ExpanderButton4;
        internal ToolTip ExpanderTip4;
        internal Image PrevNextImg;
        internal Image DialButtonBase;
        internal Button HookButton;
        internal Button Dial0Button;
        internal Button Dial1Button;
        internal Button Dial2Button;
        internal Button Dial3Button;
        internal Button Dial4Button;
        internal Button Dial5Button;
        internal Button Dial6Button;
        internal Button Dial7Button;
        internal Button Dial8Button;
        internal Button Dial9Button;
        internal Button AsteriskButton;
        internal Button SharpButton;
        internal Button RedialButton;
        internal Button TransferButton;
        internal Button FlashRecallButton;
        internal Button HoldButton;
        internal Image VolumeButtonImage;
        internal Button VolumeDownButton;
        internal Button VolumeUpButton;
        internal Button ConfButton;
        internal Image ImageConfLed;
        internal Button FwdDndButton;
        internal Image ImageFwdDndLed;
        internal Button PauseButton;
        internal Button AutoansButton;
        internal Image ImageAutoansLed;
        internal Button AutodialButton;
        internal Image ImageAutoDialLed;
        internal Button IntercomButton;
        internal Image ImageIntercomLed;
        internal Button MessageButton;
        internal Image ImageMessageLed;
        internal Button RecordButton;
        internal Image ImageRecordLed;
        internal Button DialPasteButton;
        internal Button OptionButton;
        internal Button DssButton;
        internal Image DictionaryButtonImage;
        internal Button Dictionary1Button;
        internal Button Dictionary2Button;
        internal Button Dictionary3Button;
        internal Button IncomCallLogButton;
        internal Button OutgoCallLogButton;
        internal Image ExpanderButtonImage;
        internal Button ExpanderButton;
        internal Image LogoBackGndImage;
        internal Button CloseButton;
        internal Button LayoutButton;
        internal Button MinimizeButton;
        internal Image IndicatorStopImage;
        internal Image IndicatorImage;
        internal Grid DisplayGrid;
        internal Button SoftKey1;
        internal Button SoftKey2;
        internal Button SoftKey3;
        internal Button SoftKey4;

        /// <summary>
        /// Builds the whole window in one pass and must run before any field above is read. All
        /// controls share the root Grid's single cell and are positioned by Place, so later
        /// children draw on top. The dial and volume buttons lie above their base images. The four
        /// soft keys are added after DisplayGrid and cover its bottom LCD row (y 152–176) with
        /// Opacity 0, which keeps them clickable while invisible. ApplyTemplate builds HookButton's
        /// template image at once. Record, DialPaste, Option and Close react to the mouse press,
        /// the other keys to its release.
        /// </summary>
        public void InitializeComponent()
        {
            GUIMainWindow = this;
            GUIMainWindow.PreviewKeyDown += KeyDownPressEventPreview;
            GUIMainWindow.KeyDown += KeyDownPressEvent;
            GUIMainWindow.PreviewLostKeyboardFocus += PreviewLostKeyEvent;
            GUIMainWindow.Title = "SoftphoneGUI2";
            GUIMainWindow.Width = 460;
            GUIMainWindow.Height = 500;
            GUIMainWindow.ResizeMode = ResizeMode.NoResize;
            GUIMainWindow.WindowStyle = WindowStyle.None;

            Grid root = new Grid();

            // 電話帳エキスパンダー
            DicExpander = new Expander();
            Place(DicExpander, 0, 500, 460, 154);
            Grid expanderPanel = new Grid();
            expanderPanel.Children.Add(CreateExpanderItem(0, out ExpanderText0, out ExpanderTextSub0, out ExpanderButton0, out ExpanderTip0));
            expanderPanel.Children.Add(CreateExpanderItem(1, out ExpanderText1, out ExpanderTextSub1, out ExpanderButton1, out ExpanderTip1));
            expanderPanel.Children.Add(CreateExpanderItem(2, out ExpanderText2, out ExpanderTextSub2, out ExpanderButton2, out ExpanderTip2));
            expanderPanel.Children.Add(CreateExpanderItem(3, out ExpanderText3, out ExpanderTextSub3, out ExpanderButton3, out ExpanderTip3));
            expanderPanel.Children.Add(CreateExpanderItem(4, out ExpanderText4, out ExpanderTextSub4, out ExpanderButton4, out ExpanderTip4));
            PrevNextImg = CreateImage(expanderPanel);
            Place(PrevNextImg, 150, 102, 160, 24);
            Button prevButton = CreateButton(expanderPanel);
            Place(prevButton, 150, 102, 80, 24);
            prevButton.Click += Expander_Button_Prev;
            Button nextButton = CreateButton(expanderPanel);
            Place(nextButton, 230, 102, 80, 24);
            nextButton.Click += Expander_Button_Next;
            DicExpander.Content = expanderPanel;
            // Content only, no header toggle: ExpanderControl alone opens and closes it.
            ControlTemplate expanderTemplate = new ControlTemplate(typeof(Expander));
            expanderTemplate.VisualTree = new FrameworkElementFactory(typeof(ContentPresenter));
            DicExpander.Template = expanderTemplate;
            root.Children.Add(DicExpander);

            // ダイヤルキー
            DialButtonBase = CreateImage(root);
            Place(DialButtonBase, 306, 391, 154, 105);
            HookButton = CreateButton(root);
            Place(HookButton, 20, 380, 100, 100);
            ControlTemplate hookTemplate = new ControlTemplate(typeof(Button));
            hookTemplate.VisualTree = new FrameworkElementFactory(typeof(Image), "HookButtonImage");
            hookTemplate.VisualTree.SetValue(Image.SourceProperty, new BitmapImage(new Uri(@"images\13_On_hook_btn_wait.png", UriKind.Relative)));
            HookButton.Template = hookTemplate;
            HookButton.ApplyTemplate();
            HookButton.PreviewMouseLeftButtonDown += HookButtonLeftDown;
            HookButton.PreviewMouseLeftButtonUp += HookButtonLeftUp;
            HookButton.MouseEnter += MouseEnterHookButton;
            Dial0Button = CreateButton(root);
            Place(Dial0Button, 360, 470, 46, 22);
            Dial0Button.PreviewMouseLeftButtonUp += Dial0ButtonLeftUp;
            Dial1Button = CreateButton(root);
            Place(Dial1Button, 310, 395, 46, 22);
            Dial1Button.PreviewMouseLeftButtonUp += Dial1ButtonLeftUp;
            Dial2Button = CreateButton(root);
            Place(Dial2Button, 360, 395, 46, 22);
            Dial2Button.PreviewMouseLeftButtonUp += Dial2ButtonLeftUp;
            Dial3Button = CreateButton(root);
            Place(Dial3Button, 410, 395, 46, 22);
            Dial3Button.PreviewMouseLeftButtonUp += Dial3ButtonLeftUp;
            Dial4Button = CreateButton(root);
            Place(Dial4Button, 310, 420, 46, 22);
            Dial4Button.PreviewMouseLeftButtonUp += Dial4ButtonLeftUp;
            Dial5Button = CreateButton(root);
            Place(Dial5Button, 360, 420, 46, 22);
            Dial5Button.PreviewMouseLeftButtonUp += Dial5ButtonLeftUp;
            Dial6Button = CreateButton(root);
            Place(Dial6Button, 410, 420, 46, 22);
            Dial6Button.PreviewMouseLeftButtonUp += Dial6ButtonLeftUp;
            Dial7Button = CreateButton(root);
            Place(Dial7Button, 310, 445, 46, 22);
            Dial7Button.PreviewMouseLeftButtonUp += Dial7ButtonLeftUp;
            Dial8Button = CreateButton(root);
            Place(Dial8Button, 360, 445, 46, 22);
            Dial8Button.PreviewMouseLeftButtonUp += Dial8ButtonLeftUp;
            Dial9Button = CreateButton(root);
            Place(Dial9Button, 410, 445, 46, 22);
            Dial9Button.PreviewMouseLeftButtonUp += Dial9ButtonLeftUp;
            AsteriskButton = CreateButton(root);
            Place(AsteriskButton, 310, 470, 46, 22);
            AsteriskButton.PreviewMouseLeftButtonUp += DialAsteriskButtonLeftUp;
            SharpButton = CreateButton(root);
            Place(SharpButton, 410, 470, 46, 22);
            SharpButton.PreviewMouseLeftButtonUp += SharpButtonLeftUp;

            // 機能キー
            RedialButton = CreateButton(root);
            Place(RedialButton, 135, 365, 70, 22);
            RedialButton.PreviewMouseLeftButtonUp += RedialButtonLeftUp;
            TransferButton = CreateButton(root);
            Place(TransferButton, 210, 365, 70, 22);
            TransferButton.PreviewMouseLeftButtonUp += TransferButtonLeftUp;
            FlashRecallButton = CreateButton(root);
            Place(FlashRecallButton, 135, 390, 70, 22);
            FlashRecallButton.PreviewMouseLeftButtonUp += FlashRecallButtonLeftUp;
            HoldButton = CreateButton(root);
            Place(HoldButton, 215, 390, 70, 22);
            HoldButton.PreviewMouseLeftButtonUp += HoldButtonLeftUp;

            // 音量キー
            VolumeButtonImage = CreateImage(root);
            Place(VolumeButtonImage, 50, 262, 40, 92);
            VolumeDownButton = CreateButton(root);
            Place(VolumeDownButton, 50, 310, 40, 44);
            VolumeDownButton.PreviewMouseLeftButtonDown += VolumeDownButtonLeftDown;
            VolumeDownButton.PreviewMouseLeftButtonUp += VolumeDownButtonLeftUp;
            VolumeDownButton.MouseEnter += MouseEnterVolumeDownButton;
            VolumeUpButton = CreateButton(root);
            Place(VolumeUpButton, 50, 262, 40, 44);
            VolumeUpButton.PreviewMouseLeftButtonDown += VolumeUpButtonLeftDown;
            VolumeUpButton.PreviewMouseLeftButtonUp += VolumeUpButtonLeftUp;
            VolumeUpButton.MouseEnter += MouseEnterVolumeUpButton;

            // LED付き機能キー
            ConfButton = CreateButton(root);
            Place(ConfButton, 150, 303, 46, 22);
            ConfButton.PreviewMouseLeftButtonUp += ConfButtonLeftUp;
            ImageConfLed = CreateImage(root);
            Place(ImageConfLed, 168, 290, 10, 8);
            FwdDndButton = CreateButton(root);
            Place(FwdDndButton, 200, 303, 46, 22);
            FwdDndButton.PreviewMouseLeftButtonUp += FwdDndButtonLeftUp;
            ImageFwdDndLed = CreateImage(root);
            Place(ImageFwdDndLed, 218, 290, 10, 8);
            PauseButton = CreateButton(root);
            Place(PauseButton, 190, 248, 60, 24);
            PauseButton.PreviewMouseLeftButtonUp += PauseButtonLeftUp;
            AutoansButton = CreateButton(root);
            Place(AutoansButton, 270, 216, 60, 24);
            AutoansButton.PreviewMouseLeftButtonUp += AutoansButtonLeftUp;
            ImageAutoansLed = CreateImage(root);
            Place(ImageAutoansLed, 260, 224, 8, 8);
            AutodialButton = CreateButton(root);
            Place(AutodialButton, 190, 216, 60, 24);
            AutodialButton.PreviewMouseLeftButtonUp += AutodialButtonLeftUp;
            ImageAutoDialLed = CreateImage(root);
            Place(ImageAutoDialLed, 180, 224, 8, 8);
            IntercomButton = CreateButton(root);
            Place(IntercomButton, 350, 216, 60, 24);
            IntercomButton.PreviewMouseLeftButtonUp += IntercomButtonLeftUp;
            ImageIntercomLed = CreateImage(root);
            Place(ImageIntercomLed, 340, 224, 8, 8);
            MessageButton = CreateButton(root);
            Place(MessageButton, 110, 216, 60, 24);
            MessageButton.PreviewMouseLeftButtonUp += MessageButtonLeftUp;
            ImageMessageLed = CreateImage(root);
            Place(ImageMessageLed, 100, 224, 8, 8);
            RecordButton = CreateButton(root);
            Place(RecordButton, 110, 248, 60, 24);
            RecordButton.PreviewMouseLeftButtonDown += RecordButtonLeftUp;
            ImageRecordLed = CreateImage(root);
            Place(ImageRecordLed, 100, 256, 8, 8);
            DialPasteButton = CreateButton(root);
            Place(DialPasteButton, 270, 248, 60, 24);
            DialPasteButton.PreviewMouseLeftButtonDown += DialPasteButtonLeftUp;
            OptionButton = CreateButton(root);
            Place(OptionButton, 350, 248, 60, 24);
            OptionButton.PreviewMouseLeftButtonDown += OptionButtonLeftUp;
            DssButton = CreateButton(root);
            Place(DssButton, 270, 303, 60, 22);
            DssButton.Click += DssButton_Click;

            // 電話帳・履歴キー
            DictionaryButtonImage = CreateImage(root);
            Place(DictionaryButtonImage, 14, 182, 360, 24);
            Dictionary1Button = CreateButton(root);
            Place(Dictionary1Button, 14, 182, 72, 24);
            Dictionary1Button.PreviewMouseLeftButtonUp += Dictionary1Button_Click;
            Dictionary1Button.MouseEnter += MouseEnterDictionary1Button;
            Dictionary2Button = CreateButton(root);
            Place(Dictionary2Button, 86, 182, 72, 24);
            Dictionary2Button.PreviewMouseLeftButtonUp += Dictionary2Button_Click;
            Dictionary2Button.MouseEnter += MouseEnterDictionary2Button;
            Dictionary3Button = CreateButton(root);
            Place(Dictionary3Button, 158, 182, 72, 24);
            Dictionary3Button.PreviewMouseLeftButtonUp += Dictionary3Button_Click;
            Dictionary3Button.MouseEnter += MouseEnterDictionary3Button;
            IncomCallLogButton = CreateButton(root);
            Place(IncomCallLogButton, 230, 182, 72, 24);
            IncomCallLogButton.PreviewMouseLeftButtonUp += IncomCallLogButton_Click;
            IncomCallLogButton.MouseEnter += MouseEnterIncomCallLogButton;
            OutgoCallLogButton = CreateButton(root);
            Place(OutgoCallLogButton, 302, 182, 72, 24);
            OutgoCallLogButton.PreviewMouseLeftButtonUp += OutgoCallLogButton_Click;
            OutgoCallLogButton.MouseEnter += MouseEnterOutgoCallLogButton;
            ExpanderButtonImage = CreateImage(root);
            Place(ExpanderButtonImage, 386, 182, 60, 24);
            ExpanderButton = CreateButton(root);
            Place(ExpanderButton, 386, 182, 60, 24);
            ExpanderButton.Click += ExpanderButton_Click;

            // ウィンドウ操作
            LogoBackGndImage = CreateImage(root);
            Place(LogoBackGndImage, 0, 0, 460, 28);
            CloseButton = CreateButton(root);
            Place(CloseButton, 428, 4, 28, 20);
            CloseButton.PreviewMouseLeftButtonDown += CloseClick;
            LayoutButton = CreateButton(root);
            Place(LayoutButton, 364, 4, 28, 20);
            LayoutButton.Click += ChangeWndModeClick;
            MinimizeButton = CreateButton(root);
            Place(MinimizeButton, 396, 4, 28, 20);
            MinimizeButton.Click += MiniClick;
            IndicatorStopImage = CreateImage(root);
            Place(IndicatorStopImage, 306, 4, 20, 20);
            IndicatorImage = CreateImage(root);
            Place(IndicatorImage, 332, 4, 20, 20);

            // 表示部
            DisplayGrid = new Grid();
            Place(DisplayGrid, 14, 32, 432, 144);
            // 6行×24桁のセル: 子のインデックスとTagは row*24+col
            for (int cell = 0; cell < 6 * 24; cell++)
            {
                Image lcdCell = CreateImage(DisplayGrid);
                Place(lcdCell, (cell % 24) * 18, (cell / 24) * 24, 18, 24);
                lcdCell.Tag = cell.ToString();
                lcdCell.SetBinding(Image.SourceProperty, "ImageSrc");
            }
            // LCD文字リソース src_0020～src_00FF: 固定セルに描いた文字
            Typeface lcdFace = new Typeface("Consolas");
            for (int code = 0x20; code <= 0xFF; code++)
            {
                FormattedText glyph = new FormattedText(((char)code).ToString(), CultureInfo.InvariantCulture, FlowDirection.LeftToRight, lcdFace, 20, GetLcdForeColor(), 1.0);
                DrawingGroup drawing = new DrawingGroup();
                drawing.Children.Add(new GeometryDrawing(Brushes.Transparent, null, new RectangleGeometry(new Rect(0, 0, 18, 24))));
                drawing.Children.Add(new GeometryDrawing(GetLcdForeColor(), null, glyph.BuildGeometry(new Point((18 - glyph.WidthIncludingTrailingWhitespace) / 2, 0))));
                Resources[String.Format("src_{0:X4}", code)] = new DrawingImage(drawing);
            }
            DisplayGrid.MouseLeftButtonDown += EventsCommon_NavClick;
            DisplayGrid.MouseWheel += EventsCommon_NavClickWheel;
            root.Children.Add(DisplayGrid);
            SoftKey1 = CreateButton(root);
            Place(SoftKey1, 14, 152, 108, 24);
            SoftKey1.Opacity = 0;
            SoftKey1.Click += SoftKey0_Click;
            SoftKey2 = CreateButton(root);
            Place(SoftKey2, 122, 152, 108, 24);
            SoftKey2.Opacity = 0;
            SoftKey2.Click += SoftKey1_Click;
            SoftKey3 = CreateButton(root);
            Place(SoftKey3, 230, 152, 108, 24);
            SoftKey3.Opacity = 0;
            SoftKey3.Click += SoftKey2_Click;
            SoftKey4 = CreateButton(root);
            Place(SoftKey4, 338, 152, 108, 24);
            SoftKey4.Opacity = 0;
            SoftKey4.Click += SoftKey3_Click;

            Content = root;
        }

        /// <summary>
        /// Builds one expander row: two text halves under a see-through button, with the created
        /// controls handed back through the out parameters so the caller can keep them in fields.
        /// </summary>
        private Grid CreateExpanderItem(int no, out TextBlock text, out TextBlock textSub, out Button button, out ToolTip tip)
        {
            Grid item = new Grid();
            // Rows stack 20 pixels apart, so row 4 spans y 80 to 100, which leaves room for the
            // prev/next buttons placed at y 102.
            Place(item, 0, no * 20, 460, 20);
            text = new TextBlock();
            Place(text, 0, 0, 230, 20);
            textSub = new TextBlock();
            // The sub text fills the right half, x 230 to 460, beside the main text on the left
            // half.
            Place(textSub, 230, 0, 230, 20);
            tip = new ToolTip();
            button = new Button();
            // The button covers the full 460×20 row, so a click anywhere on the row reaches it
            // rather than the texts.
            Place(button, 0, 0, 460, 20);
            // The entry's row, which ExpanderDown reads. The button is see-through over the texts.
            button.Tag = no;
            // A control with Opacity 0 is not drawn but still takes hit tests, so the row stays
            // clickable.
            button.Opacity = 0;
            button.ToolTip = tip;
            // Wiring both Click and MouseDoubleClick means one double click can reach ExpanderDown
            // through both events, so the handler may run more than once per double click.
            button.Click += ExpanderDown;
            button.MouseDoubleClick += ExpanderDown;
            item.Children.Add(text);
            item.Children.Add(textSub);
            // The button is added last so that it draws above, and takes the mouse before, the two
            // texts.
            item.Children.Add(button);
            return item;
        }

        /// <summary>
        /// The new button is appended to the parent at once, so creation order fixes the z-order: a
        /// button made later draws over one made earlier.
        /// </summary>
        private static Button CreateButton(Panel parent)
        {
            Button button = new Button();
            parent.Children.Add(button);
            return button;
        }

        /// <summary>
        /// Places the element at (left, top) of its parent, with a fixed size.
        /// </summary>
        private static void Place(FrameworkElement element, double left, double top, double width, double height)
        {
            // Left and Top alignment are needed so the margin acts as an offset from the parent's
            // top-left corner; with the default Stretch, a fixed-size element would be centred
            // within its remaining space instead.
            element.HorizontalAlignment = HorizontalAlignment.Left;
            element.VerticalAlignment = VerticalAlignment.Top;
            element.Margin = new Thickness(left, top, 0, 0);
            element.Width = width;
            element.Height = height;
        }

        /// <summary>
        /// The image has no Source, so it shows nothing until one is set; its size comes from
        /// Place, not from any picture.
        /// </summary>
        private static Image CreateImage(Panel parent)
        {
            Image image = new Image();
            parent.Children.Add(image);
            return image;
        }

    }
}
