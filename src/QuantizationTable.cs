namespace TypeLibrary.TypeDefine
{
    /// <summary>
    /// One DQT table as QTClass.process returns it: the 64 values in row-major order, the
    /// precision in bits, the slot, and the estimated quality, mean scale in percent of the
    /// standard table and the variance of that scale.
    /// </summary>
    public class QuantizationTable
    {
        public int[] QT { get; set; }
        public int Precision { get; set; }
        public int DestID { get; set; }
        public double Quality { get; set; }
        public double Scaling { get; set; }
        public double variance { get; set; }
    }
}
