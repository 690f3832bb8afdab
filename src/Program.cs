/*
 * Enables visual styles and runs the training form until it closes.
 */
using System;
using System.Windows.Forms;

namespace Elutator.RTTrainer
{
  static class Program
  {
    [STAThread]
    static void Main() {
      Application.EnableVisualStyles();
      Application.Run(new TrainGUIForm());
    }
  }
}
