namespace IMP_SOLDATRO.Elutator.RT
{
    /// <summary>
    /// Set by the form's thread, read by the optimizer's background task between trials.
    /// </summary>
    public class SSRCalcStopper
    {
        private volatile bool stopRequested;

        public bool StopRequested
        {
            get { return stopRequested; }
            set { stopRequested = value; }
        }
    }
}
