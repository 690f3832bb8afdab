namespace IMP_SOLDATRO.Elutator.RT
{
    /// <summary>
    /// Receives everything the optimizer reports.
    /// </summary>
    public interface ISSRCalcLogger
    {
        void WriteLine(string value);
        void WriteLine(string format, params object[] arg);
    }
}
