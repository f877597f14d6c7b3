using System;
using System.IO;
using System.Windows.Forms;

namespace ShowLicense
{
    public partial class License : Form
    {
        private bool accepted = false;

        //Constructor
        public License(string licenseFile)
        {
            InitializeComponent();
            textBoxLicense.Text = File.ReadAllText(licenseFile);
        }

        private void buttonAccept_Click(object sender, EventArgs e)
        {
            accepted = true;
            Close();
        }

        private void buttonDecline_Click(object sender, EventArgs e)
        {
            Close();
        }

        // The installer window is run after this one in any case, so a licence that has not
        // been accepted ends the program here.
        private void License_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (!accepted)
            {
                Environment.Exit(1);
            }
        }
    }
}
