/*
 * Shows a product notification as a topmost window in the bottom-right corner of the screen work
 * area. Mouse hover is mirrored into an attached IsMouseOver property set on the window itself.
 */
using System.Windows;
using System.Windows.Input;

namespace ProductUpdater
{
    public partial class ProductUpdateView
    {
        private int _widthMargin = 10;
        private int _heightMargin = 10;

        public static void SetIsMouseOver(UIElement element, bool value)
        {
            element.SetValue(IsMouseOverProperty, value);
        }

        public static readonly DependencyProperty IsMouseOverProperty = DependencyProperty.RegisterAttached("IsMouseOver", typeof(bool), typeof(Window), new PropertyMetadata(false));

        public static bool GetIsMouseOver(UIElement element)
        {
            return (bool)element.GetValue(IsMouseOverProperty);
        }

        public ProductUpdateView()
        {
            InitializeComponent();
			
            
            // Runs after InitializeComponent, so Width and Height hold the XAML values. With a
            // work area 1920 wide at left 0 and a window 300 wide, Left is 1920 - 300 - 10 = 1610.
            Rect res = SystemParameters.WorkArea;
            Left = res.Width - Width - _widthMargin + SystemParameters.WorkArea.Left;
            Top = res.Height - Height - _heightMargin + SystemParameters.WorkArea.Top;
            Topmost = true;
        }

        private void MainWindow_OnMouseEnter(object sender, MouseEventArgs e)
        {
            SetIsMouseOver(this, true);
        }

        private void MainWindow_OnMouseLeave(object sender, MouseEventArgs e)
        {
            SetIsMouseOver(this, false);
        }
    }
}
