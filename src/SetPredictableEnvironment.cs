using System.Globalization;
using System.Threading;

namespace Elutator.RTTrainer
{
  /// <summary>
  /// Makes number parsing and formatting independent of the machine's locale: data and project
  /// files are read with double.Parse and decimal.Parse and written with ToString.
  /// </summary>
  internal class SetPredictableEnvironment
  {
    public SetPredictableEnvironment() {
      // the UI thread, and threads started later (the optimizer's tasks)
      Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
      CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
    }
  }
}
