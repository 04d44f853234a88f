/*
 * Reads a JPEG file, walks its marker segments and pulls out the quantization tables, converting
 * each from zigzag to row-major order and estimating the encoder quality it implies. The
 * constructor records the path. process then does all the work in one pass over the file bytes: it
 * checks the leading signature, skips segments by their length fields and parses each table inside
 * a DQT segment. It compares every table coefficient by coefficient with the standard luminance or
 * chrominance table to get a mean scaling percentage, its variance and a quality figure. It keeps
 * the first table seen for each destination, and any exception ends the scan and returns what was
 * collected so far.
 */
using System;
using System.Collections.Generic;
using TypeLibrary.TypeDefine;
using System.IO;
namespace GetQT
{
    public class QTClass
    {
        private string filePath = null;
        /// <summary>
        /// Result list owned by the instance. process appends to it without clearing it, so a
        /// second call adds the same tables again.
        /// </summary>
        List<QuantizationTable> retQT;
        //Lưu trữ bảng lượng tử hóa chuẩn cho Luminance và Chrominance
        int[] glb_anStdQuantLum = new int[64]{16,  11,  10,  16,  24,  40,  51,  61,
																	        12,  12,  14,  19,   26,  58,  60,  55,
																	        14,  13,  16,  24,   40,  57,  69,  56,
																	        14,  17,  22,  29,   51,  87,  80,  62,
																	        18,  22,  37,  56,   68, 109, 103,  77,
																	        24,  35,  55,  64,   81, 104, 113,  92,
																	        49,  64,  78,  87,  103, 121, 120, 101,
																	        72,  92,  95,  98,  112, 100, 103,  99};
        int[] glb_anStdQuantChr = new int[64]{ 17,  18,  24,  47,  99,  99,  99,  99,
                                                       18,  21,  26,  66,  99,  99,  99,  99,
                                                       24,  26,  56,  99,  99,  99,  99,  99,
                                                       47,  66,  99,  99,  99,  99,  99,  99,
                                                       99,  99,  99,  99,  99,  99,  99,  99,
                                                       99,  99,  99,  99,  99,  99,  99,  99,
                                                       99,  99,  99,  99,  99,  99,  99,  99,
                                                       99,  99,  99,  99,  99,  99,  99,  99 };
        //Lưu trữ thứ tự ZigZag được dùng trong việc chuyển ma trận 8x8 thành vector 64 phần tử
        int[] glb_anZigZag = new int[64]{ 0,   1,  8, 16,  9,  2,  3, 10,
                                17, 24, 32, 25, 18, 11,  4,  5,
                                12, 19, 26, 33, 40, 48, 41, 34,
                                27, 20, 13,  6,  7, 14, 21, 28,
                                35, 42, 49, 56, 57, 50, 43, 36,
                                29, 22, 15, 23, 30, 37, 44, 51,
                                58, 59, 52, 45, 38, 31, 39, 46,
                                53, 60, 61, 54, 47, 55, 62, 63 };
        /// <summary>
        /// Inverse of glb_anZigZag: the entry at a row-major index gives its zigzag position. For
        /// example, glb_anUnZigZag[8] is 2 because glb_anZigZag[2] is 8.
        /// </summary>
        int[] glb_anUnZigZag = new int[64]{ 0,  1,  5,  6, 14, 15, 27, 28,
                                2,  4,  7, 13, 16, 26, 29, 42,
                                3,  8, 12, 17, 25, 30, 41, 43,
                                9, 11, 18, 24, 31, 40, 44, 53,
                               10, 19, 23, 32, 39, 45, 52, 54,
                               20, 22, 33, 38, 46, 51, 55, 60,
                               21, 34, 37, 47, 50, 56, 59, 61,
                               35, 36, 48, 49, 57, 58, 62, 63 };

        /// <summary>
        /// When the file is missing, filePath and retQT both stay null. process then fails on the
        /// null path inside its try and returns null instead of a list.
        /// </summary>
        public QTClass(string JPGfile)
        {
            if(!File.Exists(JPGfile))
            {
                return;
            }
            filePath = JPGfile;
            retQT = new List<QuantizationTable>();
        }

        public List<QuantizationTable> process()
        {
            try
            {
                // Indexed by table destination 0–3. A destination nibble above 3 throws an index
                // exception, which the catch turns into returning the tables gathered so far.
                int[,] src = new int[4, 64];
                double[] dqf = new double[4];
                bool[] bDoneQuant = new bool[4];
                int length = 0;
                byte[] data;
                byte[] header = new byte[4];
                data = File.ReadAllBytes(filePath);
                // A file shorter than four bytes makes this copy throw, so process returns the
                // empty list.
                Array.Copy(data, 0, header, 0, 4);
                // Accepts only FF D8 followed by FF and one of APP0, APP14, COM, APP1 or DQT as
                // the first segment marker. Anything else yields an empty list.
                if (!(header[0] == 0xFF && header[1] == (byte)JFIFTAG.JFIF_SOI && header[2] == 0xFF
                    && (header[3] == (byte)JFIFTAG.JFIF_APP0 || header[3] == (byte)JFIFTAG.JFIF_APP14 || header[3] == (byte)JFIFTAG.JFIF_COM
                        || header[3] == (byte)JFIFTAG.JFIF_APP1 || header[3] == (byte)JFIFTAG.JFIF_DQT)))
                {
                    return retQT;
                }
                // Stops one byte short of the end because each step also reads data[i + 1].
                for (int i = 0; i < data.Length - 1; i++)
                {
                    byte curr = data[i], next = data[i + 1];
                    if (curr == 0xFF)
                    {
                        switch (next)
                        {
                            case (byte)JFIFTAG.JFIF_SOI:
                                // SOI has no length field, so only its second byte is skipped here
                                // and the loop's own increment moves past it.
                                i++;
                                break;
                            //Khung/Bảng lượng tử.
                            case (byte)JFIFTAG.JFIF_DQT:
                                if (curr == 0xFF && next == (byte)JFIFTAG.JFIF_DQT)
                                {
                                    // Big-endian segment length, which counts its own two bytes
                                    // but not the marker. For example, bytes 00 43 give 67,
                                    // leaving 65 payload bytes: exactly one 8-bit table (1 header
                                    // byte + 64 values).
                                    int len = data[i + 2] * 0x100 + data[i + 3];
                                    int lenb = len - 2;
                                    byte[] payload = new byte[lenb];
                                    Array.Copy(data, i + 4, payload, 0, lenb);
                                    // A segment can hold several tables back to back. At the top
                                    // of each pass, j points at a table's precision/destination
                                    // byte.
                                    for (int j = 0; j < lenb; j++)
                                    {
                                        QuantizationTable qt = new QuantizationTable();
                                        qt.QT = new int[64];
                                        int n = payload[j];
                                        // The high nibble is the precision (0 for 8-bit, 1 for
                                        // 16-bit entries) and the low nibble is the destination
                                        // slot. Any other precision leaves Precision unset and
                                        // reads the values as single bytes.
                                        int prec = (n & 0xF0) >> 4;
                                        int dest = n & 0xF;
                                        if (prec == 0)
                                            qt.Precision = 8;
                                        else if (prec == 1)
                                            qt.Precision = 16;
                                        qt.DestID = dest;
                                        bool bStd = true;
                                        double dGlbSF = 0; double dSum = 0; double dSumSquared = 0;
                                        float[] fLum = new float[64];
                                        float[] fChr = new float[64];
                                        for (int k = 0; k < 64; k++)
                                        {
                                            // Entries arrive in zigzag order, and the value at
                                            // zigzag position k is stored at row-major index
                                            // glb_anZigZag[k]. For example, k = 2 lands at index 8
                                            // (row 1, column 0). For 16-bit tables, this
                                            // single-byte read is replaced by a big-endian pair at
                                            // offsets 2k+1 and 2k+2.
                                            int val = payload[j + 1 + k];
                                            if (prec == 1)
                                                val = (payload[j + 1 + k * 2] << 8) | payload[j + k * 2 + 2];
                                            src[dest, glb_anZigZag[k]] = val;
                                            qt.QT[glb_anZigZag[k]] = val;
                                            // Destination 0 is compared with the standard
                                            // luminance table, and every other destination with
                                            // the chrominance one.
                                            if (dest == 0) //Luminance
                                            {
                                                if (src[dest, glb_anZigZag[k]] != 0)
                                                {
                                                    fLum[glb_anZigZag[k]] = (float)glb_anStdQuantLum[glb_anZigZag[k]] / src[dest, glb_anZigZag[k]];
                                                    // Percentage of the standard entry: 8 against a
                                                    // standard 16 gives 50. A zero entry is counted as
                                                    // 999.99 instead of being divided by.
                                                    dGlbSF = 100.0 * src[dest, glb_anZigZag[k]] / glb_anStdQuantLum[glb_anZigZag[k]];
                                                }
                                                else
                                                {
                                                    fLum[glb_anZigZag[k]] = 999.99F;
                                                    dGlbSF = 999.99;
                                                }
                                            }
                                            else // Chrominance
                                            {
                                                if (src[dest, glb_anZigZag[k]] != 0)
                                                {
                                                    fChr[glb_anZigZag[k]] = (float)glb_anStdQuantChr[glb_anZigZag[k]] / src[dest, glb_anZigZag[k]];
                                                    dGlbSF = 100.0 * src[dest, glb_anZigZag[k]] / glb_anStdQuantChr[glb_anZigZag[k]];
                                                }
                                                else
                                                {
                                                    fChr[glb_anZigZag[k]] = 999.99F;
                                                    dGlbSF = 999.99;
                                                }
                                            }
                                            dSum += dGlbSF;
                                            dSumSquared += (dGlbSF * dGlbSF);
                                            // The table counts as all-ones only if every one of
                                            // its 64 entries is 1, which later forces quality 100.
                                            if (src[dest, glb_anZigZag[k]] != 1)
                                                bStd = false;
                                        }
                                        // Moves j to the table's last value byte (128 bytes on for
                                        // 16-bit tables), so the loop's j++ reaches the next
                                        // table's header byte.
                                        j += 64;
                                        if (prec == 1)
                                            j += 64;
                                        dSum /= 64.0;
                                        dSumSquared /= 64.0;
                                        // Variance of the 64 percentages, computed as the mean of
                                        // squares minus the squared mean.
                                        double dVariance = dSumSquared - dSum * dSum;
                                        double dQuality;
                                        // Maps the mean percentage back to a quality value. A mean
                                        // of 50 gives (200 − 50) / 2 = 75, a mean of 200 gives
                                        // 5000 / 200 = 25, and both branches give 50 at a mean of
                                        // exactly 100.
                                        if (bStd)
                                            dQuality = 100;
                                        else if (dSum <= 100)
                                            dQuality = (200.0 - dSum) / 2;
                                        else
                                            dQuality = 5000.0 / dSum;
                                        dqf[dest] = dQuality;
                                        qt.Quality = dQuality;
                                        qt.Scaling = dSum;
                                        qt.variance = dVariance;

                                        // Only the first table per destination is returned. Later
                                        // tables for the same slot are parsed but dropped.
                                        if (!bDoneQuant[dest])
                                        {
                                            retQT.Add(qt);
                                            bDoneQuant[dest] = true;
                                        }
                                    }
                                    // As in the default case, the loop's i++ then lands on
                                    // the next marker.
                                    i += 1 + len;
                                }
                                break;
                            default:
                                // Other markers are skipped by their length field: i + 1 + length
                                // plus the loop's increment lands at i + 2 + length, just past the
                                // segment.
                                length = data[i + 2] * 0x100 + data[i + 3];
                                i += 1 + length;
                                break;
                        }
                    }
                }
                return retQT;
            }
            catch (Exception)
            {
                // A truncated segment, a bad destination or a null path all end here, returning
                // the list as it stands (null when the constructor found no file).
                return retQT;
            }
        }
    }
}
