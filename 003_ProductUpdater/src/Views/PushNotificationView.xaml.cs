/*
 * Places the notification window 10 units inside the work area's bottom-right corner, clear of the
 * taskbar.
 */
using System.Windows;

namespace ProductUpdater
{
    public partial class PushNotificationView
    {
        public PushNotificationView()
        {
            InitializeComponent();
            Left = SystemParameters.WorkArea.Right - Width - 10;
            Top = SystemParameters.WorkArea.Bottom - Height - 10;
        }
    }
}
