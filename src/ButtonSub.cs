/*
 * Drives one phone button's LED. The class holds the current and target LED colors and a style,
 * and LedUpdate draws the current color either by swapping the flexible-key LED image or by asking
 * MainWindow to restyle the button. StartBlink picks a timer interval from the blink category,
 * darkens the LED and starts a DispatcherTimer whose ticks alternate the LED between the target
 * color and inactive; StopBlink stops the timer and sets a final color. The Image setters must be
 * called before the flexible-key and SPPhone methods, which write into those controls. The timer
 * belongs to the dispatcher of the thread that created the button, so ticks run on that thread.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Media.Imaging;

namespace SoftphoneGUI2
{
    class ButtonSub
    {
        // Blink Category. ( NOTE: INT = Integration, S-INT = Semi-Integration )
        public enum EBlinkCategory
        {
            /// <summary>
            /// StartBlink maps each category to a timer interval, and the number in each name is
            /// the resulting blinks per minute. The integer value is kept in mCurrentSpeed so
            /// DelegatePerformBlink can tell the semi-integration speeds apart.
            /// </summary>
            BLINK_30INT  = 0,
            BLINK_30SINT = 1,
            BLINK_60INT  = 2,
            BLINK_60SINT = 3,
            BLINK_120INT = 4,
            BLINK_240INT = 5,
        };

        public enum ELedColors
        {
            LED_INACTIVE = 0,
            LED_GREEN    = 1,
            LED_RED      = 2,
        };

        bool mIsFocused;
        bool mIsPressed;

        private MainWindow mBaseObj;

        /// <summary>
        /// mLedState is the color LedUpdate draws; mLedTarget is the lit color that a running blink
        /// alternates with inactive.
        /// </summary>
        ELedColors mLedState;
        ELedColors mLedTarget;

        /// <summary>
        /// With the default NONE, LedUpdate draws nothing for the button, and the SPPhone hook
        /// methods do nothing until SetStyle gives SPPHONE.
        /// </summary>
        MainWindow.MGCPKEYCLICKTABLE_ROW mStyle = MainWindow.MGCPKEYCLICKTABLE_ROW.NONE;

        protected int mControlWidth = 32;
        protected int mControlHeight = 32;

        private DispatcherTimer mBlinkTimer;
        int mCurrentSpeed;
        /// <summary>
        /// Frame position for semi-integration blinks, kept in 0–7. StartBlink doesn't reset it, so
        /// a new blink continues from the last position.
        /// </summary>
        private int counter = 0;

        private int mFlexibleNo = -1;

        //button画像（フレキ用）
        private BitmapImage mPushImage = null;
        private BitmapImage mWaitImage = null;

        //gifアニメ用ボタン画像格納用
        private Image mImageSource;
        private Image mImageSourceLed;

        public Boolean IsBlinking {
            get { return mIsBlinking; }
        }
      
        public ELedColors LedColor {
            get { return mLedState; }
            // Stops any running blink timer and records the color without drawing it; the color
            // appears on the next LedUpdate.
            set {
                mBlinkTimer.Stop();
               mLedState = value;
            }
        }
        private bool mIsBlinking = false;

        // Memo. 旧HMI0528コンストラクタ
        public ButtonSub(MainWindow baseObj) {

            this.mBaseObj = baseObj;

            this.mBlinkTimer = new DispatcherTimer(DispatcherPriority.Normal);
            // The tick handler is attached once here, and the timer runs only from StartBlink
            // until StopBlink or a LedColor set.
            this.mBlinkTimer.Tick += new EventHandler(DelegatePerformBlink);
        }

        // デストラクタ/破棄時
        ~ButtonSub() {
        }

        public void SetStyle(MainWindow.MGCPKEYCLICKTABLE_ROW style)
        {
            mStyle = style;
        }

        // Memo. Led点灯切り替え不良対応表№60
        // 点滅から平点灯になる電話機用（フレキシブルキー）のLED表示は点滅してしまうのを修正
        public void LedUpdate()
        {
            try
            {
                // Flexible keys swap the bitmap of the LED Image given to SetFlexibleLedImage; if
                // none was given, the exception is caught and logged below.
                if (mStyle == MainWindow.MGCPKEYCLICKTABLE_ROW.FLEXIBLECO)//s_flexibleco
                {
                    //フレキ仕様
                    if (mLedState == ELedColors.LED_GREEN)//green
                    {
                        this.SetFlexibleGreenLed();
                    }
                    else if (mLedState == ELedColors.LED_RED)//red
                    {
                        this.SetFlexibleRedLed();
                    }
                    else
                    {
                        this.SetFlexibleGrayLed();
                    }
                }
                else
                {
                    // Other styles ask MainWindow to restyle the button that the style identifies.
                    if (mStyle != MainWindow.MGCPKEYCLICKTABLE_ROW.NONE)
                    {
                        if (mLedState == ELedColors.LED_GREEN)
                        {
                            mBaseObj.SetButtonStyleGreen(mStyle);
                        }
                        else if (mLedState == ELedColors.LED_RED)
                        {
                            mBaseObj.SetButtonStyleRed(mStyle);
                        }
                        else
                        {//通常のLED色
                            mBaseObj.SetButtonStyleNormal(mStyle);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                MainWindow.logging("[ERROR] ButtonSub LedUpdate Exception" + e + "\n");
            }
        }

        private void CustomInitialize()
        {
            {
                this.mBlinkTimer.Tick += new EventHandler(DelegatePerformBlink);
            }
        }

        // Memo. Temporary for start blink...
        public void StartBlink(ELedColors in_targetState, EBlinkCategory in_targetSpeed)
        {
            // Stopping first discards the old interval, so the new one counts from the Start
            // below.
            this.mBlinkTimer.Stop();
            this.mLedTarget = in_targetState;

            this.mCurrentSpeed = (int)in_targetSpeed;
            long d = 0;
            // TimeSpan counts 100 ns ticks, so 10000000 is 1 s. Integration speeds toggle on each
            // tick, so a blink takes two intervals: BLINK_60INT's 0.5 s gives 1 s per blink, 60 a
            // minute.
            switch (in_targetSpeed) {
                case EBlinkCategory.BLINK_30INT:
                    d = 10000000;
                    break;
                 case EBlinkCategory.BLINK_30SINT:
                    d = 2500000;
                    break;
                 case EBlinkCategory.BLINK_60INT:
                    d = 5000000;
                    break;
                 case EBlinkCategory.BLINK_60SINT:
                    d = 1250000;
                    break;
                 case EBlinkCategory.BLINK_120INT:
                    d = 2500000;
                    break;
                 case EBlinkCategory.BLINK_240INT:
                    d =1250000;
                    break;
                    
            }

            this.mBlinkTimer.Interval = new TimeSpan(d);
            // Darkening first means the next integration tick sees the current color differ from
            // the target and lights the LED.
            if (mLedState != ELedColors.LED_INACTIVE) {
                mLedState = ELedColors.LED_INACTIVE;
                LedUpdate();
            }

            this.mBlinkTimer.Start();
            mIsBlinking = true;
        }

        public void StopBlink(ELedColors in_targetState) {
            
            this.mBlinkTimer.Stop();
            mIsBlinking = false;
            // LedUpdate runs only when the color changes, so stopping on the color already shown
            // redraws nothing.
            if (mLedState != in_targetState) {
                
                mLedState = in_targetState;
                LedUpdate();
            }
        }

        private void DelegatePerformBlink(object sender, EventArgs e)
        {
            // Speeds 1 and 3 are semi-integration. Each frame is 8 ticks: the LED toggles during
            // the first four and stays dark for the last four. For example, BLINK_30SINT gives
            // 0.25 s × 8 = 2 s per frame, 30 frames a minute. Each button keeps its own counter,
            // so other blinking buttons don't advance its frame.
            if (this.mCurrentSpeed == (int)EBlinkCategory.BLINK_30SINT | this.mCurrentSpeed == (int)EBlinkCategory.BLINK_60SINT)
            {
                counter = (counter + 1) % 8;
                // Ticks with counter 0–3 toggle and ticks with 4–7 stay dark. Starting dark with
                // counter 0, the first ticks give counters 1, 2 and 3 for on, off, on, then four
                // dark ticks, and then counter 0 lights the LED again.
                if (counter < 4)
                {

                    if (mLedState != mLedTarget)
                    {
                        mLedState = mLedTarget;
                    }
                    else
                    {
                        mLedState = ELedColors.LED_INACTIVE;
                    }
                }
                else
                {
                    mLedState = ELedColors.LED_INACTIVE;
                }
                LedUpdate();
            }
            else
            {
                // Integration speeds toggle between the target color and inactive on every tick.
                if (mLedState != mLedTarget)
                {
                    mLedState = mLedTarget;
                }
                else
                {
                    mLedState = ELedColors.LED_INACTIVE;
                }
                LedUpdate();
            }
        }

        // Flexible Key Image
        public void SetFlexibleNo(int no)
        {
            mFlexibleNo = no;
        }

        /// <summary>
        /// The push and wait bitmaps are only stored for callers to read back; the flexible-key
        /// image methods below load their own fixed files.
        /// </summary>
        public void SetPushImage(BitmapImage bi)
        {
            mPushImage = bi;
        }
       
        public BitmapImage GetPushImage()
        {
            return mPushImage;
        }

        public void SetWaitImage(BitmapImage bi)
        {
            mWaitImage = bi;
        }
        public BitmapImage GetWaitImage()
        {
            return mWaitImage;
        }

        public void SetKeyImage(Image biSource)
        {
            mImageSource = biSource;
        }
        /// <summary>
        /// Writes the same field as SetKeyImage, so whichever is called last decides which Image
        /// the push, wait and hook methods change.
        /// </summary>
        public void SetFlexibleKeyImage(Image biSource)
        {
            mImageSource = biSource;
        }
        public void SetFlexibleKeyPushImage()
        {
            // A new BitmapImage is built from a fixed relative path on each call; mImageSource
            // must have been set, or the assignment throws.
            BitmapImage imagePush = new BitmapImage(new System.Uri("images\\45_DSSkey_01_push.png", System.UriKind.Relative));

            mImageSource.Source = imagePush;
        }

        public void SetFlexibleKeyWaitImage()
        {
            BitmapImage imageWait = new BitmapImage(new System.Uri("images\\45_DSSkey_01_wait.png", System.UriKind.Relative));

            mImageSource.Source = imageWait;
        }

        public void SetFlexibleLedImage(Image biSource)
        {
            mImageSourceLed = biSource;
        }
        private void SetFlexibleGreenLed()
        {
            BitmapImage imageGreen = new BitmapImage(new System.Uri("images\\45_DSSkey_01_LED_green.png", System.UriKind.Relative));
            mImageSourceLed.Source = imageGreen;
        }

        private void SetFlexibleRedLed()
        {
            BitmapImage imageRed = new BitmapImage(new System.Uri("images\\45_DSSkey_01_LED_red.png", System.UriKind.Relative));
            mImageSourceLed.Source = imageRed;
        }

        private void SetFlexibleGrayLed()
        {
            BitmapImage imageGray = new BitmapImage(new System.Uri("images\\45_DSSkey_01_LED_gray.png", System.UriKind.Relative));
            mImageSourceLed.Source = imageGray;
        }

        // SPPhone用画像切り替え
        public void SetOnHook()
        {
            // Only SPPHONE buttons change image; for other styles the call does nothing.
            if (mStyle == MainWindow.MGCPKEYCLICKTABLE_ROW.SPPHONE)
            {
                BitmapImage imageWait = new BitmapImage(new System.Uri("images\\13_On_hook_btn_wait.png", System.UriKind.Relative));
                mImageSource.Source = imageWait;
            }   
        }

        public void SetOffHook()
        {
            if (mStyle == MainWindow.MGCPKEYCLICKTABLE_ROW.SPPHONE)
            {
                BitmapImage imageWait = new BitmapImage(new System.Uri("images\\13_Off_hook_btn_wait.png", System.UriKind.Relative));
                mImageSource.Source = imageWait;
            }
        }
    }
}
