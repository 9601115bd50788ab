using System.Windows;

namespace Alpha_Feed_Reader.Forms
{
    //Класс формы с информацией о программе
    public partial class AboutWindow : Window
    {
        #region Конструктор
        /// <summary>
        /// Form with information about the program; it has no logic beyond loading its markup.
        /// </summary>
        public AboutWindow()
        {
            InitializeComponent();
        }
        #endregion
    }
}
