using System;
using Xunit;

namespace SoftphoneGUI2.Tests
{
    public class CNavStateTests
    {
        private static CNavState MenuScreen(int offset, int lineCount, int dataCount)
        {
            CNavState nav = new CNavState();
            nav.SetNavState(CNavState.CON_NAV.START);
            nav.SetOffset(offset);
            nav.SetLineCount(lineCount);
            nav.SetDataCount(dataCount);
            return nav;
        }

        [Fact]
        public void NavModeTellsWhereTheCursorMayGo()
        {
            CNavState ended = MenuScreen(0, 4, 10);
            ended.SetNavState(CNavState.CON_NAV.END);
            Assert.Equal(0, ended.GetNavMode());
            Assert.Equal(0, MenuScreen(0, 0, 10).GetNavMode());

            CNavState nav = MenuScreen(1, 4, 10);
            nav.SetCurPos(1);
            Assert.Equal(1, nav.GetNavMode());
            nav.SetCurPos(4);
            Assert.Equal(1, nav.GetNavMode());

            // Off the shown rows: the engine scrolls a longer list, a short one wraps on screen.
            nav.SetCurPos(5);
            Assert.Equal(3, nav.GetNavMode());
            nav.SetCurPos(0);
            Assert.Equal(3, nav.GetNavMode());

            CNavState shortList = MenuScreen(1, 4, 4);
            shortList.SetCurPos(5);
            Assert.Equal(2, shortList.GetNavMode());
        }
    }

    public class LcdCaptureComponentTests
    {
        [Fact]
        public void ControlCodesBecomeSpacesAndOtherCodesKeepTheirValue()
        {
            LcdCaptureComponent capture = new LcdCaptureComponent();
            Assert.Equal(' ', capture.SPCharToUnicode(0x06));
            Assert.Equal('A', capture.SPCharToUnicode(0x41));
            Assert.Equal('\u00e9', capture.SPCharToUnicode(0xe9));
        }
    }
}
