/*
 * Starts the WPF app as a single instance guarded by a named mutex, creates the one MainWindow and
 * passes it a window handle read from the first command-line argument. The other methods act on
 * that static mainWindow, so they need Application_Startup to have run first. They swap the gif
 * animating in its IndicatorImage and record in AnimationFlg whether one is running, forward
 * expander calls, and store the log mode.
 */
using System;
using System.Windows;
using System.Threading;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace SoftphoneGUI2
{
   public partial class App : Application
   {
        /// <summary>
        /// The name is visible to other processes, so a second launch finds the mutex already
        /// owned; ownership is taken only by WaitOne at startup.
        /// </summary>
        Mutex mutex = new Mutex(false, "SoftphoneGUI2"); 
        public static MainWindow mainWindow;
        public static int mLogMode = 0; // 0:なし、1:あり
        public static bool        AnimationFlg ;
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // アプリケーションが起動したぞ
            if( !this.mutex.WaitOne( 0, false ) )
            {
                // A zero timeout makes WaitOne return at once, and false means another process
                // holds the mutex. Nulling the field makes Application_Exit skip ReleaseMutex,
                // which only the owner may call.
                this.mutex.Close();
                this.mutex = null;
                this.Shutdown();
                return;
            }
            // int.Parse throws on text that isn't a decimal integer.
            int parent_pw = int.Parse(e.Args[0]);
            IntPtr p_parent_pw = new IntPtr(parent_pw);
            mainWindow = new MainWindow(this);
            
            mainWindow.SetPWHandle(p_parent_pw);
        }

        private void Application_Exit(object sender, ExitEventArgs e)
        {
            // アプリケーションが終了するぞ
            if(this.mutex!=null) {
                this.mutex.ReleaseMutex();
                this.mutex.Close();
            }
        }

        public void StartAnimationRed(String pass)
        {
            AnimationFlg = true;
            // pass plus this suffix must form an absolute path, because the Uri is built with
            // UriKind.Absolute.
            var uri = pass + @"\images\27_title_message_alert_red.gif";
            var image = new BitmapImage();
            image.BeginInit();
            image.UriSource = new Uri(uri, UriKind.Absolute);
            image.EndInit();
            ImageBehavior.SetAnimatedSource(mainWindow.IndicatorImage, image);
        }

        public void StartAnimationRedON(String pass)
        {
            // Unlike the red and green methods, this one leaves AnimationFlg as it is.
            var uri = pass + @"\images\27_title_message_alert_orange.gif";
            var image = new BitmapImage();
            image.BeginInit();
            image.UriSource = new Uri(uri, UriKind.Absolute);
            image.EndInit();
            ImageBehavior.SetAnimatedSource(mainWindow.IndicatorImage, image);
        }

        public void StartAnimationGreen(String pass)
        {
            AnimationFlg = true;
            var uri = pass + @"\images\27_title_message_alert_green.gif";
                var image = new BitmapImage();
                image.BeginInit();
                image.UriSource = new Uri(uri, UriKind.Absolute);
                image.EndInit();
                ImageBehavior.SetAnimatedSource(mainWindow.IndicatorImage, image);

        }

        public void StopAnimation()
        {
            AnimationFlg = false;
            ImageBehavior.SetAnimatedSource(mainWindow.IndicatorImage, null);
        }

        public void ExpanderCheck()
        {
            mainWindow.ExpanderChack(false);
        }

        public void ExpanderClose(bool flg)
        {
                mainWindow.ExpanderClose(flg);
        }

        public bool ReturnAnimationFlg()
        {
            return AnimationFlg;
        }

        public void SetLogMode( int logmode)
        {
            mLogMode = logmode;
        }
        
    }
}
