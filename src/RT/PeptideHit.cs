namespace IMP_SOLDATRO.Elutator.RT
{
    /// <summary>
    /// One peptide-spectrum match. Modifications holds one entry per residue; nonzero marks a
    /// modified residue.
    /// </summary>
    public class PeptideHit
    {
        public int SpectrumID { get; set; }
        public string Sequence { get; set; }
        public double RetentionTime { get; set; }
        public double AmandaScore { get; set; }
        public int SearchEngineRank { get; set; }
        public byte[] Modifications { get; set; }
    }
}
