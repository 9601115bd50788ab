/*
 * Shows the splash window for about one second: the constructor starts a DispatcherTimer whose
 * first tick stops it, opens MainWindow and then closes the splash.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using Alpha_Feed_Reader.Forms;


namespace Alpha_Feed_Reader.Forms
{
    /// <summary>
    /// Interaction logic for SplashScreen.xaml
    /// </summary>
    public partial class SplashScreen : Window
    {
        public DispatcherTimer mTimer;

        public SplashScreen()
        {
            InitializeComponent();
            mTimer = new DispatcherTimer();
            mTimer.Interval = new TimeSpan(0, 0, 1);
            mTimer.Tick += new EventHandler(timer_tick);
            mTimer.IsEnabled = true;

        }

        public void timer_tick(object sender, EventArgs e)
        {
            // Stopping the timer first keeps a later tick from opening a second MainWindow.
            mTimer.IsEnabled = false;
            MainWindow MainForm = new MainWindow();
            MainForm.Show();
            this.Close();
        }
    }
}
