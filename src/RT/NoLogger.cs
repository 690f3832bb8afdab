/*
 * A shared logger whose two WriteLine overloads do nothing; SSRCalcOptimizer falls back to it when
 * it is given a null logger.
 */
namespace IMP_SOLDATRO.Elutator.RT
{
    /// <summary>
    /// A logger that discards everything.
    /// </summary>
    public class NoLogger : ISSRCalcLogger
    {
        private static readonly NoLogger instance = new NoLogger();

        public static ISSRCalcLogger Get()
        {
            return instance;
        }

        public void WriteLine(string value)
        {
        }

        public void WriteLine(string format, params object[] arg)
        {
        }
    }
}
