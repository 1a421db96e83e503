using System;

namespace SoftphoneGUI2
{
    /// <summary>
    /// Navigation state of the LCD: whether a list screen is shown, where its cursor stands, and
    /// which part of the list the screen holds.
    /// </summary>
    class CNavState
    {
        // 画面データのナビゲーション状態 (START = メニュー画面)
        public enum CON_NAV
        {
            END = 0,
            START = 1,
        };

        private CON_NAV mNavState = CON_NAV.END;
        private int mCurPos = 0;       // カーソルのある画面行
        private int mOffset = 0;       // 画面先頭のリスト行
        private int mLineCount = 0;    // 画面上のリスト行数
        private int mDataCount = 0;    // リスト全体の件数

        public CON_NAV GetNavState()
        {
            return mNavState;
        }

        public void SetNavState(CON_NAV state)
        {
            mNavState = state;
        }

        public int GetCurPos()
        {
            return mCurPos;
        }

        public void SetCurPos(int pos)
        {
            mCurPos = pos;
        }

        public int GetOffset()
        {
            return mOffset;
        }

        public void SetOffset(int offset)
        {
            mOffset = offset;
        }

        public int GetLineCount()
        {
            return mLineCount;
        }

        public void SetLineCount(int count)
        {
            mLineCount = count;
        }

        public void SetDataCount(int count)
        {
            mDataCount = count;
        }

        /// <summary>
        /// 0: no list on screen. 1: the cursor lies on a shown row. Outside the shown rows, 3 when
        /// the list is longer than the screen (the engine scrolls), otherwise 2 (wrap on screen).
        /// </summary>
        public int GetNavMode()
        {
            if (mNavState != CON_NAV.START || mLineCount <= 0)
            {
                return 0;
            }
            if (mCurPos >= mOffset && mCurPos <= mOffset + mLineCount - 1)
            {
                return 1;
            }
            if (mDataCount > mLineCount)
            {
                return 3;
            }
            return 2;
        }
    }
}
