/*
 * Shows a window of DSS key lists in one of two layouts: a narrow layout with one of four lists
 * chosen by tab, or a wide layout with all four lists side by side. Tab clicks set ListTabNo and
 * call ListViewSelectTab, while the list toggle button calls ListViewSelect, which flips
 * AllListFlg and the layout. Key clicks and the edit and delete menus pass a key number to the
 * owning MainWindow. That number comes from the clicked button's Tag, or for edit and delete, from
 * SelectDssNo, which is set by the last right-button press on a key. The window starts hidden and
 * is shown or hidden through ListViewVisible.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;

namespace SoftphoneGUI2
{
    /// <summary>
    /// DSSWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class DSSWindow : Window
    {
        /// <summary>
        /// Owner passed to the constructor; every key, edit and delete action is forwarded to it.
        /// </summary>
        private MainWindow mainWindow;

        /// <summary>
        /// True while the window is shown; set only by ListViewVisible.
        /// </summary>
        public bool ViewFlg;
        private const int WindowWidth = 312;
        private const int DockPanelWidth = 204;
        private const int AllDockPanelWidth = 770;
        public bool BefViewFlg;
        /// <summary>
        /// True while the wide all-lists layout is active; ListViewSelect reads it and flips it on
        /// each toggle.
        /// </summary>
        public bool AllListFlg;
        /// <summary>
        /// Key number from the last right-button press on a key button; 0 until one happens.
        /// </summary>
        private int SelectDssNo = 0;

        /// <summary>
        /// Which of the four lists the tab layout shows, 1 to 4; any other value leaves no list
        /// visible.
        /// </summary>
        private int ListTabNo = 1;

        // 一覧の表示位置
        private int[] ListPosition = { 1, 182, 363, 544 };

        // コンストラクタ
        public DSSWindow(MainWindow baseObj)
        {
            InitializeComponent();
            mainWindow = baseObj;
        }   // public DSSWindow()

        protected override void OnSourceInitialized(EventArgs e)
        {
            // Initial state matches ListTabNo = 1: first tab image, and each list at its own
            // position.
            DCC_SmallTag.DataContext = new { TagImage = Resources["DccTag1"] };
            ListView_0.DataContext = new { Position = ListPosition[0] };
            ListView_1.DataContext = new { Position = ListPosition[1] };
            ListView_2.DataContext = new { Position = ListPosition[2] };
            ListView_3.DataContext = new { Position = ListPosition[3] };

            // Starts hidden once the window handle exists, which agrees with ViewFlg starting
            // false.
            this.Visibility = Visibility.Hidden;
        }   // protected override void OnSourceInitialized(EventArgs e)

        private void DCC_Tag_Click(object sender, RoutedEventArgs e)
        {
            DCC_SmallTag.DataContext = new { TagImage = Resources["DccTag1"] };
            ListTabNo = 1;
            ListViewSelectTab();
        }

        private void DCC_Tag_2_Click_1(object sender, RoutedEventArgs e)
        {
            DCC_SmallTag.DataContext = new { TagImage = Resources["DccTag2"] };
            ListTabNo = 2;
            ListViewSelectTab();
        }

        private void DCC_Tag_3_Click(object sender, RoutedEventArgs e)
        {
            DCC_SmallTag.DataContext = new { TagImage = Resources["DccTag3"] };
            ListTabNo = 3;
            ListViewSelectTab();
        }

        private void DCC_Tag_4_Click(object sender, RoutedEventArgs e)
        {
            DCC_SmallTag.DataContext = new { TagImage = Resources["DccTag4"] };
            ListTabNo = 4;
            ListViewSelectTab();
        }

        /// <summary>
        /// 404 DCCメニュー閉じるボタン押下時処理
        /// </summary>
        private void ListCancelButtonClick(object sender, RoutedEventArgs e)
        {
            // True means hide, so the cancel button closes the list window.
            ListViewVisible(true);
        }

        private void ListAllButton_Click(object sender, RoutedEventArgs e)
        {
            // Passes the current flag so each click toggles: true returns to the tab layout, false
            // opens the all-lists layout.
            ListViewSelect(AllListFlg);
        }

        
        public void ListViewVisible(bool viewflg)
        {
            // The flag is inverted: true hides the window and clears ViewFlg, false shows it and
            // sets ViewFlg.
            if (viewflg)
            {
                ViewFlg = false;
                this.Visibility = Visibility.Hidden;
            }
            else
            {
                ViewFlg = true;
                this.Visibility = Visibility.Visible;
            }
        }   // public void ListViewVisible(bool viewflg)

        private void ListViewSelect(bool listflg)
        {
            // True means the wide layout is active, so this branch narrows the window to 180,
            // brings back the tabs and re-runs ListViewSelectTab so only the list for ListTabNo
            // remains.
            if (listflg == true)
            {
                AllListFlg = false;
                this.Width = 180;
                DCC_AllTag.Visibility = Visibility.Hidden;
                DCC_SmallTag.Visibility = Visibility.Visible;
                ListCancelButton.Visibility = Visibility.Visible;
                ListCancelButtonAll.Visibility = Visibility.Hidden;
                ListButton.Visibility = Visibility.Visible;
                ListButtonAll.Visibility = Visibility.Hidden;
                DCC_Tag_1.Visibility = Visibility.Visible;
                DCC_Tag_2.Visibility = Visibility.Visible;
                DCC_Tag_3.Visibility = Visibility.Visible;
                DCC_Tag_4.Visibility = Visibility.Visible;
                ListViewSelectTab();

            }
            else
            {
                AllListFlg = true;
                this.Width = 724;
                DCC_AllTag.Visibility = Visibility.Visible;
                DCC_SmallTag.Visibility = Visibility.Hidden;
                ListCancelButton.Visibility = Visibility.Hidden;
                ListCancelButtonAll.Visibility = Visibility.Visible;
                ListButton.Visibility = Visibility.Hidden;
                ListButtonAll.Visibility = Visibility.Visible;
                DCC_Tag_1.Visibility = Visibility.Hidden;
                DCC_Tag_2.Visibility = Visibility.Hidden;
                DCC_Tag_3.Visibility = Visibility.Hidden;
                DCC_Tag_4.Visibility = Visibility.Hidden;
                // All four lists are shown and each gets its own position back, because
                // ListViewSelectTab may have moved a list to entry 0.
                ListView_0.Visibility = Visibility.Visible;
                ListView_0.DataContext = new { Position = ListPosition[0] };
                ListView_1.Visibility = Visibility.Visible;
                ListView_1.DataContext = new { Position = ListPosition[1] };
                ListView_2.Visibility = Visibility.Visible;
                ListView_2.DataContext = new { Position = ListPosition[2] };
                ListView_3.Visibility = Visibility.Visible;
                ListView_3.DataContext = new { Position = ListPosition[3] };

            }
        }   // private void ListViewSelect(bool listflg)

        private void ListViewSelectTab()
        {
            // Hide all four first so that only the selected list remains visible.
            ListView_0.Visibility = Visibility.Hidden;
            ListView_1.Visibility = Visibility.Hidden;
            ListView_2.Visibility = Visibility.Hidden;
            ListView_3.Visibility = Visibility.Hidden;

            switch (ListTabNo)
            {
                case 1:
                    ListView_0.Visibility = Visibility.Visible;
                    // Every case uses entry 0; for example, tab 3 shows ListView_2 at position 1
                    // instead of 363, so it fills the narrow window.
                    ListView_0.DataContext = new { Position = ListPosition[0] };
                    break;
                case 2:
                    ListView_1.Visibility = Visibility.Visible;
                    ListView_1.DataContext = new { Position = ListPosition[0] };
                    break;
                case 3:
                    ListView_2.Visibility = Visibility.Visible;
                    ListView_2.DataContext = new { Position = ListPosition[0] };
                    break;
                case 4:
                    ListView_3.Visibility = Visibility.Visible;
                    ListView_3.DataContext = new { Position = ListPosition[0] };
                    break;
                default:
                    break;
            }   // switch(ListTabNo)
        }

        /// <summary>
        /// DSSキー押下時の右クリック
        /// </summary>
        private void DssKeyButtonRightDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Tag must hold integer text or int.Parse throws; the number is kept for the edit and
            // delete menu handlers.
            SelectDssNo = int.Parse(((Button)sender).Tag.ToString());
        }

        /// <summary>
        /// DssKeyボタン押下時処理
        /// </summary>
        private void DssKeyButtonClick(object sender, RoutedEventArgs e)
        {
            // Same Tag parsing as the right-button handler, but the number goes straight to
            // MainWindow.
            int DssNo = int.Parse(((Button)sender).Tag.ToString());
            mainWindow.DssKeyButtonClick(DssNo);
        }

        /// <summary>
        /// DSS編集メニュー選択時処理
        /// </summary>
        private void DSSEditClick(object sender, RoutedEventArgs e)
        {
            // Uses the stored number from the last right-button press, not the sender, because a
            // menu item has no key Tag.
            mainWindow.DSSEditClick(SelectDssNo);
        }

        /// <summary>
        /// DSS削除メニュー選択時処理
        /// </summary>
        private void DSSDelClick(object sender, RoutedEventArgs e)
        {
            mainWindow.DSSDelClick(SelectDssNo);
        }


        // ウィンドウのドラッグ移動
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // DragMove moves the window while the left button stays down, which lets a press on
            // the window's surface drag it.
            DragMove();
        }
    }   // public partial class DSSWindow : Window
}   // namespace SoftphoneGUI2
