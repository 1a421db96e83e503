using System;
using System.Windows;
using System.Windows.Threading;

namespace SoftphoneGUI2
{
    /// <summary>
    /// The 6 × 24 character LCD. Keeps one character per cell and draws each through
    /// MainWindow.DisplayStrImage. Row 5 holds the soft-key labels.
    /// </summary>
    class LcdMatrix
    {
        private const int COLUMNS = 24;
        private const int ROWS = 6;
        private const int CELLS = COLUMNS * ROWS;
        private const int SOFTKEY_ROW = 5;

        private MainWindow mBaseObj;
        /// <summary>
        /// Cell index is row * 24 + col, so column 3 of row 2 is cell 51.
        /// </summary>
        private char[] mCells = new char[CELLS];
        private bool[] mBlinkCells = new bool[CELLS];
        private bool mBlinkShown = true;
        private DispatcherTimer mBlinkTimer;

        public LcdMatrix(MainWindow baseObj)
        {
            mBaseObj = baseObj;
            for (int i = 0; i < CELLS; i++)
            {
                mCells[i] = ' ';
            }
            // On the window's dispatcher, so BlinkTick runs on the UI thread, the same thread as
            // SetBlink.
            mBlinkTimer = new DispatcherTimer(DispatcherPriority.Normal, baseObj.Dispatcher);
            mBlinkTimer.Interval = TimeSpan.FromMilliseconds(500);
            mBlinkTimer.Tick += new EventHandler(BlinkTick);
        }

        public void SetText(string text, int col, int row)
        {
            Write(text, null, col, row, true);
        }

        /// <summary>
        /// Screen data from the engine: raw holds the phone's codes, which the ASCII text lost above
        /// 0x7F. Each of rows 0 to 4 written is handed whole to NaviModeChack.
        /// </summary>
        public void SetText(string text, int col, int row, byte[] raw)
        {
            // Only rows with a written cell are marked, so a row made only of NUL bytes is not
            // checked.
            bool[] rows = Write(text, raw, col, row, true);
            for (int r = 0; r < SOFTKEY_ROW; r++)
            {
                if (rows[r])
                {
                    mBaseObj.NaviModeChack(RowText(r));
                }
            }
        }

        public void SetText(byte code, int col, int row, bool draw)
        {
            Write(((char)code).ToString(), null, col, row, draw);
        }

        public void Clear(int row, bool draw)
        {
            Clear(0, row, COLUMNS, draw);
        }

        public void Clear(int col, int row, int size, bool draw)
        {
            Write(new string(' ', size), null, col, row, draw);
            // Any clear on row 5, even part of it, locks all four soft keys after Write.
            if (row == SOFTKEY_ROW)
            {
                mBaseObj.SoftKeyClear();
            }
        }

        public void ClearAll()
        {
            // This also covers row 5, so Write updates the soft keys before SoftKeyClear locks
            // them. NaviModeChack is not called here, and the reset makes NaviNo fill again from
            // slot 0.
            Write(new string(' ', CELLS), null, 0, 0, true);
            mBaseObj.SoftKeyClear();
            mBaseObj.NaviModeChackNoReset();
        }

        // 点滅 (BackgroundWorkerのスレッドから呼ばれるためDispatcherへ渡す)
        public void Blink(int col, int row, int size)
        {
            mBaseObj.Dispatcher.BeginInvoke(new Action(() => SetBlink(row * COLUMNS + col, size, true)));
        }

        public void Blink(int row)
        {
            mBaseObj.Dispatcher.BeginInvoke(new Action(() => SetBlink(row * COLUMNS, COLUMNS, true)));
        }

        public void BlinkStop()
        {
            mBaseObj.Dispatcher.BeginInvoke(new Action(() => SetBlink(0, CELLS, false)));
        }

        public void BlinkStop(int row)
        {
            mBaseObj.Dispatcher.BeginInvoke(new Action(() => SetBlink(row * COLUMNS, COLUMNS, false)));
        }

        /// <summary>
        /// Kind 0 is a DSS label for flat key no (0 to 47).
        /// </summary>
        public void SetLable(int kind, int no, string label)
        {
            if (kind == 0)
            {
                mBaseObj.DssAllLable(no / MainWindow.DSS_KEYS_PER_TAB, no % MainWindow.DSS_KEYS_PER_TAB, label);
            }
        }

        /// <summary>
        /// Writes from (col, row) on, running into the next rows, up to the last cell. A NUL leaves
        /// its cell as it was. Returns the rows written; a changed row 5 updates the soft keys.
        /// </summary>
        private bool[] Write(string text, byte[] raw, int col, int row, bool draw)
        {
            bool[] rows = new bool[ROWS];
            // A column past 23 runs on into the next row: col 30 on row 0 is column 6 of row 1.
            int pos = row * COLUMNS + col;
            for (int i = 0; i < text.Length && pos < CELLS; i++, pos++)
            {
                // raw wins wherever it has a byte; past its end the text character is used.
                char ch = (raw != null && i < raw.Length) ? (char)raw[i] : text[i];
                // A skipped character still advances pos, so a NUL or a start before cell 0 shifts
                // nothing after it.
                if (ch == '\0' || pos < 0)
                {
                    continue;
                }
                mCells[pos] = ch;
                rows[pos / COLUMNS] = true;
                if (draw)
                {
                    mBaseObj.DisplayStrImage(ch, pos % COLUMNS, pos / COLUMNS);
                }
            }
            // The soft keys are updated even when draw is false; only the redrawing depends on
            // draw.
            if (rows[SOFTKEY_ROW])
            {
                string label = RowText(SOFTKEY_ROW);
                byte[] chr = new byte[COLUMNS];
                for (int i = 0; i < COLUMNS; i++)
                {
                    // The cast keeps only the low 8 bits of each character.
                    chr[i] = (byte)label[i];
                }
                int[] slots = mBaseObj.DisplayMenuButton(label, chr);
                // A special menu blanks the labels of its locked keys in chr.
                for (int i = 0; i < COLUMNS && draw; i++)
                {
                    if (chr[i] != (byte)label[i])
                    {
                        mBaseObj.DisplayStrImage((char)chr[i], i, SOFTKEY_ROW);
                    }
                }
                for (int i = 0; i < mBaseObj.SoftKeyButton.Length; i++)
                {
                    // slots needs an entry for each soft-key button; a nonzero slot hides that
                    // button.
                    mBaseObj.SoftKeyButton[i].Visibility = (slots[i] != 0) ? Visibility.Hidden : Visibility.Visible;
                }
            }
            return rows;
        }

        private string RowText(int row)
        {
            return new string(mCells, row * COLUMNS, COLUMNS);
        }

        private void SetBlink(int start, int size, bool on)
        {
            // Clamped to the cells, so a row outside 0 to 5 changes nothing.
            for (int pos = Math.Max(start, 0); pos < start + size && pos < CELLS; pos++)
            {
                mBlinkCells[pos] = on;
                if (!on)
                {
                    // Redraws the stored character, so a cell caught in the hidden phase
                    // reappears.
                    mBaseObj.DisplayStrImage(mCells[pos], pos % COLUMNS, pos / COLUMNS);
                }
            }
            if (Array.IndexOf(mBlinkCells, true) < 0)
            {
                mBlinkTimer.Stop();
            }
            else if (!mBlinkTimer.IsEnabled)
            {
                // Starting from shown makes the first tick, 500 ms later, blank the cells.
                mBlinkShown = true;
                mBlinkTimer.Start();
            }
        }

        private void BlinkTick(object sender, EventArgs e)
        {
            mBlinkShown = !mBlinkShown;
            for (int pos = 0; pos < CELLS; pos++)
            {
                if (mBlinkCells[pos])
                {
                    mBaseObj.DisplayStrImage(mBlinkShown ? mCells[pos] : ' ', pos % COLUMNS, pos / COLUMNS);
                }
            }
        }
    }
}
