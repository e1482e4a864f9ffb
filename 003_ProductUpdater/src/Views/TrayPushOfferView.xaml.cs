/*
 * Docks the offer window 10 units inside the work area's bottom-right corner; needs Width and
 * Height set in XAML.
 */
using System.Windows;

namespace ProductUpdater
{
    public partial class TrayPushOfferView
    {
        public TrayPushOfferView()
        {
            InitializeComponent();
            Left = SystemParameters.WorkArea.Right - Width - 10;
            Top = SystemParameters.WorkArea.Bottom - Height - 10;
        }
    }
}
