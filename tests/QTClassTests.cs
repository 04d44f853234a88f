/*
 * Tests QTClass against baseline JPEGs built in memory. Dqt encodes tables into a DQT segment in
 * zigzag order, and Process wraps it between fixed header and trailer bytes. ProcessBytes then
 * writes the bytes to a temp file for QTClass.process to read. Each test compares the result with
 * the row-major input and with the scaling and quality expected for known multiples of the
 * standard tables.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GetQT;
using TypeLibrary.TypeDefine;
using Xunit;

public class QTClassTests
{
    /// <summary>
    /// Standard luminance table in row-major order, which is expected to give Scaling 100 and
    /// Quality 50.
    /// </summary>
    static readonly int[] StdLum = {16, 11, 10, 16, 24, 40, 51, 61, 12, 12, 14, 19, 26, 58, 60, 55,
        14, 13, 16, 24, 40, 57, 69, 56, 14, 17, 22, 29, 51, 87, 80, 62, 18, 22, 37, 56, 68, 109, 103, 77,
        24, 35, 55, 64, 81, 104, 113, 92, 49, 64, 78, 87, 103, 121, 120, 101, 72, 92, 95, 98, 112, 100, 103, 99};
    static readonly int[] StdChr = new[] {17, 18, 24, 47, 99, 99, 99, 99, 18, 21, 26, 66, 99, 99, 99, 99,
        24, 26, 56, 99, 99, 99, 99, 99, 47, 66, 99, 99, 99, 99, 99, 99}.Concat(Enumerable.Repeat(99, 32)).ToArray();

    // Row-major index of the k-th value in zigzag order, walked diagonal by diagonal.
    static readonly int[] ZigZag = Enumerable.Range(0, 15)
        .SelectMany(s => Enumerable.Range(0, s + 1).Select(t => s % 2 == 0 ? (row: s - t, col: t) : (row: t, col: s - t)))
        .Where(p => p.row < 8 && p.col < 8)
        .Select(p => p.row * 8 + p.col)
        .ToArray();

    // One DQT segment holding each (id byte, row-major values) table, 16-bit when the id's high nibble is 1.
    static byte[] Dqt(params (int id, int[] values)[] tables)
    {
        var body = new List<byte>();
        foreach (var (id, values) in tables)
        {
            body.Add((byte)id);
            foreach (int rc in ZigZag)
            {
                // A high nibble of 1 marks 16-bit precision, so the high byte is written first;
                // the low nibble is the slot, so 0x10 is slot 0.
                if (id >> 4 == 1)
                    body.Add((byte)(values[rc] >> 8));
                body.Add((byte)values[rc]);
            }
        }
        // The length field counts its own two bytes but not the marker, so it is body plus 2,
        // written big-endian.
        return new byte[] { 0xFF, 0xDB, (byte)((body.Count + 2) >> 8), (byte)(body.Count + 2) }.Concat(body).ToArray();
    }

    // A baseline JPEG of SOI, APP0, the given segments, SOF0, SOS, a few scan bytes and EOI, read by QTClass.
    static List<QuantizationTable> Process(params byte[][] segments)
    {
        byte[] head = { 0xFF, 0xD8, 0xFF, 0xE0, 0, 16, (byte)'J', (byte)'F', (byte)'I', (byte)'F', 0, 1, 1, 0, 0, 1, 0, 1, 0, 0 };
        // SOF0 for an 8x8, one-component, 8-bit image, then SOS, scan data holding a stuffed FF
        // 00, and EOI.
        byte[] tail = { 0xFF, 0xC0, 0, 11, 8, 0, 8, 0, 8, 1, 1, 0x11, 0, 0xFF, 0xDA, 0, 8, 1, 1, 0, 0, 63, 0,
            0x12, 0x34, 0xFF, 0x00, 0x56, 0xFF, 0xD9 };
        return ProcessBytes(head.Concat(segments.SelectMany(s => s)).Concat(tail).ToArray());
    }

    static List<QuantizationTable> ProcessBytes(byte[] bytes)
    {
        string path = Path.GetTempFileName();
        try
        {
            File.WriteAllBytes(path, bytes);
            return new QTClass(path).process();
        }
        finally
        {
            // Deleting in finally removes the temp file even when process throws.
            File.Delete(path);
        }
    }

    static int[] Times(int[] table, int factor) => table.Select(v => v * factor).ToArray();

    [Fact]
    public void StandardTablesGiveQuality50()
    {
        var tables = Process(Dqt((0, StdLum), (1, StdChr)));

        Assert.Equal(2, tables.Count);
        Assert.Equal(new[] { 0, 1 }, tables.Select(t => t.DestID));
        Assert.All(tables, t => Assert.Equal(8, t.Precision));
        Assert.Equal(StdLum, tables[0].QT);
        Assert.Equal(StdChr, tables[1].QT);
        Assert.All(tables, t => { Assert.Equal(50, t.Quality); Assert.Equal(100, t.Scaling); Assert.Equal(0, t.variance); });
    }

    [Fact]
    public void MissingFileGivesNullAndUnacceptedStartAnEmptyList()
    {
        // A path that does not exist should give null, while a file whose first marker after SOI
        // is APP2 should give an empty list.
        Assert.Null(new QTClass(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".jpg")).process());
        Assert.Empty(ProcessBytes(new byte[] { 0xFF, 0xD8, 0xFF, 0xE2 }.Concat(Dqt((0, StdLum))).ToArray()));
    }

    [Fact]
    public void SixteenBitTableIsReadBigEndian()
    {
        // Values reach 121 times 20, which is 2420, so both bytes matter; 20 times the standard
        // table gives Scaling 2000.
        var table = Process(Dqt((0x10, Times(StdLum, 20)))).Single();

        Assert.Equal(16, table.Precision);
        Assert.Equal(Times(StdLum, 20), table.QT);
        Assert.Equal(2000, table.Scaling, 6);
    }

    [Fact]
    public void QualityOfAllOnesIs100AndOfTwiceStandardIs25()
    {
        Assert.Equal(100, Process(Dqt((0, Enumerable.Repeat(1, 64).ToArray()))).Single().Quality);
        // Twice the standard table has Scaling 200, which should map to Quality 25.
        Assert.Equal(25, Process(Dqt((0, Times(StdLum, 2)))).Single().Quality);
    }

    [Fact]
    public void OnlyFirstTableForASlotIsReturned()
    {
        var table = Process(Dqt((0, StdLum), (0, Times(StdLum, 2)))).Single();

        Assert.Equal(StdLum, table.QT);
        Assert.Equal(50, table.Quality);
    }

    [Fact]
    public void ValueOf255DoesNotHideTheNextSegment()
    {
        int[] lum = (int[])StdLum.Clone();
        // Index 0 is first in zigzag order, so the byte 0xFF followed by 11 comes right after the
        // id byte and must be read as table data.
        lum[0] = 255;

        var tables = Process(Dqt((0, lum)), Dqt((1, StdChr)));

        Assert.Equal(new[] { 0, 1 }, tables.Select(t => t.DestID));
        Assert.Equal(lum, tables[0].QT);
        Assert.Equal(StdChr, tables[1].QT);
    }

    [Fact]
    public void ZeroInChrominanceTableCountsAs999Point99()
    {
        int[] chr = (int[])StdChr.Clone();
        chr[9] = 0;

        // Entry 9 is row 1, column 1. The other 63 entries are each 100 percent of standard, and
        // the zero counts as 999.99, so Scaling is their mean, about 114.06.
        Assert.Equal((63 * 100 + 999.99) / 64, Process(Dqt((1, chr))).Single().Scaling, 6);
    }
}
