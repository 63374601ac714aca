namespace MbxMigConf
{
    /// <summary>
    /// The designer part of MyTreeView: a tree view with no child controls.
    /// </summary>
    public partial class MyTreeView
    {
        private System.ComponentModel.IContainer components;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }
}
