/*
 * Tests TextManager's layout of words, one child per character sized by a Boundary, and
 * TextsFile's switch of language through the options. The layout test builds words, wraps one at
 * half scale, and checks row counts, extents and glyph positions, along with a padded number. The
 * language test reads texts in English, German and Russian, then restores English in a finally
 * block.
 */
using UnityEngine;
using Xunit;

public class TextsTests
{
    [Fact]
    public void WordKeepsHardBreaksAndWrapsAtSpaces()
    {
        Engine.Start("LevelSelection Lite", n => { }, 960, 640, null);
        // The '|' is a hard break and makes no child, so the 8 children are a, b, space, c, d, e,
        // f, g.
        GameObject word = TextManager.GetInstance().GetWord("ab cd|efg", TextManager.TextSkin.F_Blue, TextManager.Align.ALeft);
        Boundary boundary = word.GetComponent<Boundary>();
        Assert.Equal(8, word.transform.childCount);
        Assert.Equal(" ", word.transform.GetChild(2).name);
        // The space child carries no renderer; the glyph after it has one.
        Assert.Null(word.transform.GetChild(2).renderer);
        Assert.NotNull(word.transform.GetChild(3).renderer);
        Assert.Equal(2, boundary.GetTextData().m_Rows);
        // With unit-wide glyphs, the widest row of five gives half-width 2.5, and two unit rows
        // give half-height 1.
        Assert.Equal(new Vector3(2.5f, 1f, 0f), boundary.extents);
        // Left-aligned, the first glyph sits at the centre of its unit cell, at x 0.5.
        Assert.Equal(new Vector3(0.5f, 0f, 0f), word.transform.GetChild(0).localPosition);

        // Half scale: a width of 1.5 in the parent's space is 3 glyphs, so "ab cd" splits.
        word.transform.localScale = Vector3.one * 0.5f;
        TextManager.GetInstance().Wrapper(word, 1.5f, TextManager.Align.ACenter, 2f);
        Assert.Equal(3, boundary.GetTextData().m_Rows);
        // The rows become "ab", "cd" and "efg", stepping down 2 each. The widest row, three
        // glyphs, gives half-width 1.5, and the three rows give half-height 2.5.
        Assert.Equal(new Vector3(1.5f, 2.5f, 0f), boundary.extents);
        // 'c' opens the centred two-glyph second row at x -0.5, y -2, and 'e' opens the
        // three-glyph third row at x -1, y -4.
        Assert.Equal(new Vector3(-0.5f, -2f, 0f), word.transform.GetChild(3).localPosition);
        Assert.Equal(new Vector3(-1f, -4f, 0f), word.transform.GetChild(5).localPosition);

        GameObject popup = TextManager.GetInstance().GetWord(TextsFile.GetText(StringConst.STR_KEY.STR_EXIT_GAME) + "|||x", TextManager.TextSkin.F_Normal, TextManager.Align.ACenter);
        // Breaks in a row still count as rows: the one-row text plus three breaks makes four.
        Assert.Equal(4, popup.GetComponent<Boundary>().GetTextData().m_Rows);
        // GetNumber pads 42 to five digits and names the object after those digits.
        Assert.Equal("00042", TextManager.GetInstance().GetNumber(42, TextManager.TextSkin.F_Large, 5).name);
    }

    [Fact]
    public void LanguageOptionSwitchesTextsWithEnglishForEmptyCells()
    {
        Engine.Start("LevelSelection Lite", n => { }, 960, 640, null);
        // The table outlives the world reset: read it again for the fresh options (English).
        TextsFile.GetInstance().Init(true);
        Assert.Equal(TextsFile.lang.EN, TextsFile.GetCurrentLang());
        Assert.Equal("Continue", TextsFile.GetText(StringConst.STR_KEY.CONTINUE));
        Assert.Equal("Rot Mill", TextsFile.GetText(StringConst.STR_KEY.LEVELN_FREE_NAME_1));

        try
        {
            // Setting the language option switches TextsFile's current language at once, with no
            // reload of the table.
            InfoManager.GetInstance().SetOption(InfoManager.OptionsMenu.LANGUAGE, (int)TextsFile.lang.DE);
            Assert.Equal(TextsFile.lang.DE, TextsFile.GetCurrentLang());
            Assert.Equal("Weiter", TextsFile.GetText(StringConst.STR_KEY.CONTINUE));
            Assert.Equal("Bonus", TextsFile.GetText(StringConst.STR_KEY.BUTTON_BONUS));

            InfoManager.GetInstance().SetOption(InfoManager.OptionsMenu.LANGUAGE, (int)TextsFile.lang.RU);
            Assert.Equal("Далее", TextsFile.GetText(StringConst.STR_KEY.CONTINUE));
            Assert.Equal("Бонус", TextsFile.GetText(StringConst.STR_KEY.BUTTON_BONUS));
            Assert.Equal("Выйти из игры?", TextsFile.GetText(StringConst.STR_KEY.STR_EXIT_GAME));
        }
        finally
        {
            // The table is static: leave it English for the tests after this one.
            InfoManager.GetInstance().SetOption(InfoManager.OptionsMenu.LANGUAGE, (int)TextsFile.lang.EN);
        }
    }
}
