namespace MbxMigConf {
  using System.Runtime.CompilerServices;
  using System.Windows.Forms;
  public partial class Form1: Form {
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void Dispose(bool disposing) {
      if (disposing && this.ComponentContainer != null) {
        this.ComponentContainer.Dispose();
      }

      base.Dispose(disposing);
    }
  }
}
