/*
 * Checks the rules that the grid, the INI file and the disk IDs rest on: GMcode's fixed-capacity
 * STRING types and number text, DSdata's interval, INI and form-placement helpers, and
 * BitmapBlockArrayClass's cutting of an image into numbered blocks. Tests that touch forms,
 * bitmaps or the static NumericFormatClass settings run inside App.Run on the UI thread; the
 * others run directly. Several tests change static settings such as NFR, NFT and the timer
 * interval. The assembly attribute in App runs the tests one at a time.
 */
using System.Drawing;
using System.Windows.Forms;
using Xunit;
using NF = DSpace1.GMcode.NumericFormatClass;

namespace DSpace1.Tests
{
  /// <summary>
  /// The string, number and unit rules that the grid, the INI file and the ID records rest on.
  /// </summary>
  public class GMcodeTests
  {
    private static string Str(GMcode.STRING s)
    {
      return s.ToString();
    }

    /// <summary>
    /// MOD gives a value in 1..m, not 0..m-1, so a multiple of m gives m: 6 mod 3 is 3 and 0 mod 5
    /// is 5. A negative value keeps its sign (-7 gives -1), and m 0 returns the value unchanged.
    /// </summary>
    [Fact]
    public void MOD_LiesInOneToMAndKeepsTheSign()
    {
      Assert.Equal(3, GMcode.MOD(6, 3));
      Assert.Equal(1, GMcode.MOD(7, 3));
      Assert.Equal(5, GMcode.MOD(0, 5));
      Assert.Equal(-1, GMcode.MOD(-7, 3));
      Assert.Equal(4, GMcode.MOD(4, 0));
    }

    [Fact]
    public void Param_CountsDelimitedFieldsFromOne()
    {
      // Fields count from 1, and the two spaces in a row count as one break, so "/N" is field 2.
      // Past the last field the result is empty.
      GMcode.STRING s = new GMcode.STRING("DSPACE1.EXE  /N C", 40);
      Assert.Equal("/N", Str(s.Param(2, ' ', s)));
      Assert.Equal("C", Str(s.Param(3, ' ', s)));
      Assert.Equal("", Str(s.Param(4, ' ', s)));
      // A leading delimiter ends an empty first field, so "a" is field 2. The disk ID is field 1
      // of the file name split at '.'.
      GMcode.STRING lead = new GMcode.STRING(",a,b");
      Assert.Equal("a", Str(lead.Param(2, ',', lead)));
      GMcode.STRING id = new GMcode.STRING("ID123456.DSK");
      Assert.Equal("ID123456", Str(id.Param(1, '.', id)));
    }

    [Fact]
    public void Pos_FindsTheFirstWholeMatch()
    {
      // Pos returns the 1-based start of the first full match, or 0. "cx" gives 0 though "c" alone
      // matches at 3, and a pattern running past the end ("bc" in "ab") gives 0.
      GMcode.STRING s = new GMcode.STRING("abcdcdef", 10);
      Assert.Equal(3, s.Pos("cd"));
      Assert.Equal(7, s.Pos("ef"));
      Assert.Equal(0, s.Pos("xy"));
      Assert.Equal(0, s.Pos("cx"));
      Assert.Equal(3, s.Pos(new GMcode.STRING("cd")));
      Assert.Equal(0, s.Pos(new GMcode.STRING("cx")));
      Assert.Equal(0, new GMcode.STRING("ab").Pos("bc"));
    }

    [Fact]
    public void Conversions_KeepEveryCharacterUpToTheFullLength()
    {
      // StrToByte fills up to the length with zero bytes. ST255 keeps all 255 characters, UpStr
      // raises each one, and after CopyBytes both values hold the same text.
      Assert.Equal(new byte[] { 65, 66, 0, 0 }, GMcode.StrToByte("AB", 4));
      Assert.Equal("abcdefghijklmnopqrst", Str(new GMcode.STRING("abcdefghijklmnopqrst")));
      GMcode.ST255 big = new GMcode.ST255(new string('a', 255));
      big.UpStr();
      Assert.Equal(new string('A', 255), Str(big));
      GMcode.ST255 copy = new GMcode.ST255(new string('b', 255));
      big.CopyBytes(big, copy);
      Assert.Equal(Str(big), Str(copy));
    }

    [Fact]
    public void PadDeleteInsert_EditInPlaceWithinCapacity()
    {
      // Neither Pad call changes "abcde": the first asks for length 3, the second for 8 with "1 ".
      // Further down, "ab" padded with "2 " to 5 gets three trailing spaces.
      GMcode.STRING s = new GMcode.STRING("abcde", 10);
      s.Pad(ref s, "2 ", 3);
      s.Pad(ref s, "1 ", 8);
      Assert.Equal("abcde", Str(s));

      GMcode.STRING d = new GMcode.STRING("abcdef", 10);
      // Delete(start, count) is 1-based. Two from 3 turns abcdef into abef, a count past the end
      // cuts to the end, and start 0 changes nothing.
      d.Delete(3, 2);
      Assert.Equal("abef", Str(d));
      d.Delete(3, 99);
      Assert.Equal("ab", Str(d));
      d.Delete(0, 1);
      Assert.Equal("ab", Str(d));
      GMcode.STRING t = new GMcode.STRING("abcdef", 10);
      t.Delete(t, 1, 1);
      Assert.Equal("bcdef", Str(t));

      // TwoStr pads with a leading zero to two digits.
      Assert.Equal("07", Str(s.TwoStr(7)));
      Assert.Equal("12", Str(s.TwoStr(12)));
      // A full ST4 drops the insert rather than truncating it. A five-character source put into an
      // empty capacity-4 string is cut to the four that fit.
      GMcode.ST4 full = new GMcode.ST4("abcd");
      full.Insert("x", 1);
      Assert.Equal("abcd", Str(full));
      GMcode.STRING empty = new GMcode.STRING(4);
      empty.Insert(new GMcode.STRING("wxyz1", 5), empty, 3, 1);
      Assert.Equal("wxyz", Str(empty));

      // Inserting at 1 puts the text in front (ab gives xab, then y at 2 gives xyabc). Into an
      // empty string, the text becomes the whole value.
      GMcode.STRING two = new GMcode.STRING("ab", 4);
      two.Insert("x", 1);
      Assert.Equal("xab", Str(two));
      GMcode.STRING abc = new GMcode.STRING("abc", 10);
      abc.Insert(new GMcode.STRING("x"), abc, 1, 1);
      Assert.Equal("xabc", Str(abc));
      abc.Insert("y", abc, 2, 1);
      Assert.Equal("xyabc", Str(abc));
      GMcode.STRING none = new GMcode.STRING(4);
      none.Insert("wx", none, 1, 2);
      Assert.Equal("wx", Str(none));
      GMcode.STRING padded = new GMcode.STRING("ab", 10);
      padded.Pad(ref padded, "2 ", 5);
      Assert.Equal("ab   ", Str(padded));
    }

    [Fact]
    public void KMGTPEstring_ScalesByRadixAndFormat()
    {
      App.Run(() =>
      {
        // NFR picks the base, powers of 1000 with lower-case units or 1024 with upper-case, and
        // NFT picks the unit. For 1536000, Auto gives 1.536 mb in base 10 and 1536000/1048576 =
        // 1.46484375, shown as 1.464844 MB, in base 2. 999 gets no unit, and the bytes format pads
        // the number before " b".
        NF.NFR = NF.NFradix.Radix10Yx3;
        NF.NFT = NF.NFtype.GBformat;
        Assert.Equal("2.5 gb", GMcode.KMGTPEstring(2500000000));
        NF.NFT = NF.NFtype.Bformat;
        Assert.Matches("^123 +b$", GMcode.KMGTPEstring(123));
        NF.NFT = NF.NFtype.AutoFormat;
        Assert.Equal("1.536 mb", GMcode.KMGTPEstring(1536000));
        Assert.Equal("999", GMcode.KMGTPEstring(999));
        NF.NFR = NF.NFradix.Radix2Yx10;
        Assert.Equal("1.464844 MB", GMcode.KMGTPEstring(1536000));
        NF.NFT = NF.NFtype.KBformat;
        Assert.Equal("2 KB", GMcode.KMGTPEstring(2048));
        Assert.Equal(10, NF.LftImgIndxFromRT(NF.NFradix.Radix2Yx10, NF.NFtype.MBformat));
      });
    }
  }

  public class DSdataTests
  {
    [Fact]
    public void StringToTicks_ReadsHoursMinutesSecondsAtTheTimerInterval()
    {
      App.Run(() =>
      {
        // Ticks are seconds × 1000 / timer interval. At 250 ms, 1.5 sec is 6, 1 min 30 sec is 90 s
        // = 360 and 1 hr is 14400. A bare "5" reads as seconds (20), unreadable text gives 1, and
        // at 500 ms 1.5 sec is 3. The interval is static, so it is set back to 250.
        DSdata.SetTimer(250);
        Assert.Equal(6, DSdata.StringToTicks("1.5 sec"));
        Assert.Equal(360, DSdata.StringToTicks("1 min 30 sec"));
        Assert.Equal(14400, DSdata.StringToTicks("1 hr"));
        Assert.Equal(20, DSdata.StringToTicks("5"));
        Assert.Equal(1, DSdata.StringToTicks("soon"));
        DSdata.SetTimer(500);
        Assert.Equal(3, DSdata.StringToTicks("1.5 sec"));
        DSdata.SetTimer(250);
      });
    }

    [Fact]
    public void Intervals_MatchByTicksAndNewOnesGoInAtOne()
    {
      App.Run(() =>
      {
        App.Folder("");
        NotificationIcon app = App.Start();
        int count = DSdata.IntervalsString.Length;

        // Matching is by tick count, so "5 sec" finds the entry at 11 and is rewritten to its "5.0
        // sec" spelling. 0 means no match.
        string s = "5 sec";
        Assert.Equal(11, DSdata.IntervalStringIndex(ref s));
        Assert.Equal("5.0 sec", s);
        s = "7 sec";
        Assert.Equal(0, DSdata.IntervalStringIndex(ref s));

        // A new interval goes in at 1, behind the "--new--" slot at 0, and shifts the rest. So "5
        // sec" is now at 12 and the list is one longer.
        Assert.Equal(1, DSdata.AddIntervalIfValid("7 sec"));
        Assert.Equal("7 sec", DSdata.IntervalsString[1]);
        Assert.Equal("--new--", DSdata.IntervalsString[0]);
        Assert.Equal("7 sec", app.SettingsForm.DPControlTimerBox.Items[1]);
        Assert.Equal(12, DSdata.AddIntervalIfValid("5 sec"));
        Assert.Equal(count + 1, DSdata.IntervalsString.Length);
      });
    }

    [Fact]
    public void INIsectionIndex_NamesSectionsWhateverTheCase()
    {
      // Case is ignored, and a line that is no section header gives 0.
      Assert.Equal(3, DSdata.INIsectionIndex("[timer]"));
      Assert.Equal(6, DSdata.INIsectionIndex("[Drives]"));
      Assert.Equal(0, DSdata.INIsectionIndex("Status=True"));
    }

    [Fact]
    public void EdgeForm_MovesToEdgesAndTogglesTheRightAnchor()
    {
      App.Run(() =>
      {
        Rectangle screen = Screen.PrimaryScreen.WorkingArea;
        Form fm = new Form();
        fm.StartPosition = FormStartPosition.Manual;
        fm.Bounds = new Rectangle(100, 100, 200, 100);
        DSdata.SFpt = new Point(800, 500);
        DSdata.FormRtPos pos = DSdata.FormRtPos.isAtSFpt;

        // Position 8 puts the form's right edge at the screen's right and its bottom taskbarMargin
        // above the working area's bottom, with pos isAtEdge. Position 7 moves the right edge back
        // to SFpt.X, 800, with pos isAtSFpt.
        DSdata.EdgeForm(8, fm, ref pos);
        Assert.Equal(DSdata.FormRtPos.isAtEdge, pos);
        Assert.Equal(screen.Right, fm.Right);
        Assert.Equal(screen.Bottom - DSdata.taskbarMargin, fm.Bottom);
        DSdata.EdgeForm(7, fm, ref pos);
        Assert.Equal(DSdata.FormRtPos.isAtSFpt, pos);
        Assert.Equal(800, fm.Right);

        // Position 1 is the top-left corner, 5 is bottom-left, and 9 next leaves that location
        // unchanged. Position 4 keeps x at 700 and moves to the top.
        DSdata.EdgeForm(1, fm, ref pos);
        Assert.Equal(DSdata.FormRtPos.notAtSFptOrEdge, pos);
        Assert.Equal(screen.Location, fm.Location);
        DSdata.EdgeForm(5, fm, ref pos);
        Assert.Equal(new Point(screen.Left, screen.Bottom - DSdata.taskbarMargin - 100), fm.Location);
        DSdata.EdgeForm(9, fm, ref pos);
        Assert.Equal(new Point(screen.Left, screen.Bottom - DSdata.taskbarMargin - 100), fm.Location);
        fm.Left = 700;
        DSdata.EdgeForm(4, fm, ref pos);
        Assert.Equal(new Point(700, screen.Top), fm.Location);
        fm.Dispose();
      });
    }
  }

  public class BitmapBlockArrayClassTests
  {
    // a 2x2 grid of 2x2 blocks: red, blue / green, black
    private static BitmapBlockArrayClass Diced()
    {
      Bitmap src = new Bitmap(4, 4);
      using (Graphics g = Graphics.FromImage(src))
      {
        g.FillRectangle(Brushes.Red, 0, 0, 2, 2);
        g.FillRectangle(Brushes.Blue, 2, 0, 2, 2);
        g.FillRectangle(Brushes.Green, 0, 2, 2, 2);
        g.FillRectangle(Brushes.Black, 2, 2, 2, 2);
      }
      // LoadImageBlock cuts the source row by row: block 1 red, 2 blue, 3 green, 4 black, numbered
      // from 1.
      BitmapBlockArrayClass b = new BitmapBlockArrayClass(2, 2, 2, 2);
      b.LoadImageBlock(src);
      return b;
    }

    [Fact]
    public void LoadImageBlockAndSplice_CutBlocksRowByRowAndPutThemBack()
    {
      App.Run(() =>
      {
        BitmapBlockArrayClass b = Diced();
        Assert.Equal(4, b.Filled);
        Assert.Equal(Color.Blue.ToArgb(), b.BM1Darr[2].GetPixel(1, 1).ToArgb());
        Assert.Equal(Color.Green.ToArgb(), b.BM1Darr[3].GetPixel(0, 0).ToArgb());

        // Splice writes the blocks back in the same order, so block 1 in slot 4 paints the
        // bottom-right quarter red while blue stays at the top right.
        b.BM1Darr[4] = b.BM1Darr[1];
        b.Splice();
        Assert.Equal(Color.Red.ToArgb(), b.ImageBitmap.GetPixel(3, 3).ToArgb());
        Assert.Equal(Color.Blue.ToArgb(), b.ImageBitmap.GetPixel(2, 0).ToArgb());
      });
    }

    [Fact]
    public void ClickItem2d_HitsTheBlockUnderTheOffset()
    {
      BitmapBlockArrayClass b = new BitmapBlockArrayClass(5, 4, 160, 150);
      // With 5 blocks to a row, the point (330, 200) falls in the third column of the second row:
      // 5 + 3 = 8. A negative offset gives 0.
      Assert.Equal(8, b.ClickItem2d(330, 200));
      Assert.Equal(1, b.ClickItem2d(0, 0));
      Assert.Equal(0, b.ClickItem2d(-1, 5));
    }

    [Fact]
    public void IjToIndexAndIndexToXY_ConvertWithinTheGrid()
    {
      App.Run(() =>
      {
        BitmapBlockArrayClass b = Diced();
        // Here i counts columns and j rows, so (1, 2) is block 3. Out-of-range (3, 1) gives 0.
        Assert.Equal(3, b.ijToIndex(b, 1, 2));
        Assert.Equal(0, b.ijToIndex(b, 3, 1));
        int x = 0, y = 0;
        // IndexToXY gives a block's top-left pixel: block 4 is at (2, 2). An index past the last
        // sets both coordinates to 0.
        b.IndexToXY(4, ref x, ref y);
        Assert.Equal(new Point(2, 2), new Point(x, y));
        b.IndexToXY(5, ref x, ref y);
        Assert.Equal(Point.Empty, new Point(x, y));

        b.Splice();
        BitmapBlockArrayClass undiced = new BitmapBlockArrayClass(2, 2, 2, 2);
        // LoadImageBlock is never called on this array, yet with LoadFromImage on, the indexer
        // still gives the black block 4 from the imported image.
        undiced.importBitmapToBitmapImage(b.ImageBitmap);
        undiced.LoadFromImage = true;
        Assert.Equal(Color.Black.ToArgb(), undiced[4].GetPixel(0, 0).ToArgb());
      });
    }
  }
}
