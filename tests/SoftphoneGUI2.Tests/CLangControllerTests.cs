using System;
using Xunit;

namespace SoftphoneGUI2.Tests
{
    public class CLangControllerTests
    {
        [Fact]
        public void ShippedLanguageFileGivesItemsAndLcdWords()
        {
            CLangController lang = new CLangController();
            Assert.True(lang.Initialize("default.lang"));
            Assert.Equal("Hold (H)", lang.GetItem("main_gui", "A29"));
            Assert.Equal("", lang.GetItem("main_gui", "NOKEY"));

            lang.LcdChackWordRead(AppDomain.CurrentDomain.BaseDirectory);
            Assert.Equal(2, lang.LcdChackWord("  System Directory    "));
            Assert.Equal(-1, lang.LcdChackWord("Speed Dial"));
            Assert.True(lang.NoEntriesChack("        No Entries      "));
            Assert.False(lang.NoEntriesChack("Personal Directory"));
        }

        [Fact]
        public void MissingFileKeepsTheItemsLoadedBefore()
        {
            CLangController lang = new CLangController();
            lang.Initialize("default.lang");
            Assert.False(lang.Initialize("missing.lang"));
            Assert.Equal("Softphone Ready", lang.GetItem("main_gui", "M1"));
        }
    }
}
