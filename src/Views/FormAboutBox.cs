using System.Drawing;
using System.Windows.Forms;
using Ixvira.SmartRevit.Utils;

namespace Ixvira.SmartRevit.Views
{
    /// <summary>
    /// The ribbon's About box: product name, version and copyright of the add-in assembly, and
    /// an OK button that closes it. Built in code (no designer file); opened modeless.
    /// </summary>
    public class FormAboutBox : Form
    {
        public FormAboutBox()
        {
            string product = AssemblyAttributeUtils.AssemblyProduct;

            Text = Ac.Mui.Localization.GetString("labelAbout", "About") + " " + product;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(340, 140);

            Label labelProduct = new Label();
            labelProduct.AutoSize = true;
            labelProduct.Location = new Point(15, 15);
            labelProduct.Font = new Font(Font, FontStyle.Bold);
            labelProduct.Text = product;

            Label labelVersion = new Label();
            labelVersion.AutoSize = true;
            labelVersion.Location = new Point(15, 40);
            labelVersion.Text = Ac.Mui.Localization.GetString("labelVersion", "Version") + " " + AssemblyAttributeUtils.AssemblyVersion;

            Label labelCopyright = new Label();
            labelCopyright.AutoSize = true;
            labelCopyright.Location = new Point(15, 65);
            labelCopyright.Text = AssemblyAttributeUtils.AssemblyCopyright;

            Button buttonOk = new Button();
            buttonOk.Text = "OK";
            buttonOk.Size = new Size(75, 25);
            buttonOk.Location = new Point(ClientSize.Width - buttonOk.Width - 15, ClientSize.Height - buttonOk.Height - 15);
            // The form is shown modeless, where a DialogResult alone does not close it.
            buttonOk.Click += (sender, e) => Close();

            Controls.Add(labelProduct);
            Controls.Add(labelVersion);
            Controls.Add(labelCopyright);
            Controls.Add(buttonOk);

            AcceptButton = buttonOk;
            CancelButton = buttonOk;
        }
    }
}
