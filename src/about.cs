using System.Reflection;
using System.Windows.Forms;

namespace Flash_Utility
{
    public partial class about : Form
    {
        public about()
        {
            InitializeComponent();
            // The version is read from the assembly, so it follows each build without editing the
            // form.
            lblVersion.Text = "Version " + Assembly.GetExecutingAssembly().GetName().Version;
        }
    }
}
