/*
 * Resizes the loading window to fit the primary screen when it is built. The width and height set
 * in XAML are saved after InitializeComponent, divided by ratios taken from the screen size, and
 * the window is then centered.
 */
namespace GPUOC_APP
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;

    /// <summary>
    /// Interaction logic for LoadingWindow.xaml
    /// </summary>
    public partial class LoadingWindow : Window
    {
        double _dbRawWidth;
        double _dbRawHeight;

        public LoadingWindow()
        {
            this.InitializeComponent();

            // These are the XAML sizes, saved before FitWindowSize changes Width and Height; the
            // scaling always divides these saved values, never the already scaled ones.
            _dbRawWidth = this.Width;
            _dbRawHeight = this.Height;

            FitWindowSize();
        }

        private void FitWindowSize()
        {
            double dblScreenWidth = SystemParameters.PrimaryScreenWidth;
            double dblScreenHeight = SystemParameters.PrimaryScreenHeight;

            // On a 1920x1080 screen the width ratio is 3223 / 1920 * 1.2 ≈ 2.01 and the height
            // ratio is 2006 / 1080 * 1.1 ≈ 2.04, so the window is about half its XAML size.
            double dbWidthRatio = (3223 / dblScreenWidth * 1.2);
            double dbHeightRatio = (2006 / dblScreenHeight * 1.1);
            
            this.Width = _dbRawWidth / dbWidthRatio;
            this.Height = _dbRawHeight / dbHeightRatio;

            WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            this.InvalidateVisual();
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
        }
    }
}
