/*
 * Lets the user edit the program settings held by a shared Settings object. The constructor fills
 * the checkboxes and the interval box from that object's mSettings struct. The OK handler checks
 * the interval, copies each control back, makes the per-user Run registry entry match the
 * autostart box, writes Settings.xml and closes the window. Cancel only closes the window, so
 * nothing is copied back. The automatic refresh checkbox handler enables the interval box only
 * while that box is checked.
 */
using System;
using System.Windows;
using Microsoft.Win32;
using System.Diagnostics;
using Alpha_Feed_Reader.Resources;
using Alpha_Feed_Reader.Source;
using System.Windows.Media;

namespace Alpha_Feed_Reader.Forms
{
    //Класс формы настроек
    public partial class SettingsWindow : Window
    {
        //объект, отвечающий за чтение и сохранение настроек
        private Settings mSettings;

        #region Конструктор
        /// <summary>
        /// The caller keeps the _settings object and the OK handler changes its fields in place, so
        /// the caller sees the new values once the window closes.
        /// </summary>
        public SettingsWindow(Settings _settings)
        {
            InitializeComponent();

            mSettings = _settings;

            //тексты окна на выбранном языке
            Title = Strings.settings;
            automatic_refresh_value.Content = Strings.autom_refresh;
            refresh_every_label.Text = Strings.refresh_every;
            hide_value.Content = Strings.hide_to_tray;
            download_start_value.Content = Strings.download_messages;
            show_notifies_value.Content = Strings.show_notifies;
            autostart_value.Content = Strings.hide_to_tray_in_start;
            cancel_button.Content = Strings.cancel;

            // mSettings.mSettings is a struct field reached through a class field, so these reads
            // and the assignments in the OK handler act on the stored struct itself, not on a
            // copy.
            automatic_refresh_value.IsChecked = mSettings.mSettings.sAutomaticRefresh;
            autostart_value.IsChecked = mSettings.mSettings.sAutostart;
            download_start_value.IsChecked = mSettings.mSettings.sDownloadInStart;
            hide_value.IsChecked = mSettings.mSettings.sHideToTray;
            show_notifies_value.IsChecked = mSettings.mSettings.sShowNotifies;
            refresh_every_value.Text = mSettings.mSettings.sRefreshFrequency.ToString();

            // Called once with null arguments, which the handler does not use, so the interval box
            // starts enabled or disabled to match the loaded checkbox.
            automatic_refresh_value_Click(null, null);
        }
        #endregion

        #region Закрытие окна
        private void cancel_button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        #endregion

        #region Сохранение настроек
        //Обработчик события нажатия на кнопку "ОК" 
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            //Проверка интервала автообновления
            int refreshFrequency;
            if (!int.TryParse(refresh_every_value.Text.Trim(), out refreshFrequency)
                || (refreshFrequency < 1 && (bool)automatic_refresh_value.IsChecked))
            {
                // A non-number, or with automatic refresh on a value below 1, leaves the window
                // open with the box marked red; nothing is saved, not even in memory, and the
                // registry is not touched.
                refresh_every_value.Background = new SolidColorBrush(Colors.Red);
            }
            else
            {
                // With automatic refresh off, the check above accepts any integer, so "0" or "-5"
                // is stored as it is. With it on, "0" is rejected and 1 is the smallest value
                // kept.
                mSettings.mSettings.sRefreshFrequency = refreshFrequency;

                mSettings.mSettings.sAutomaticRefresh = (bool)automatic_refresh_value.IsChecked;

                // The registry is changed here, before the file is written, so the Run entry
                // follows the checkbox even if mSettings.save() later throws.
                mSettings.mSettings.sAutostart = (bool)autostart_value.IsChecked;
                //работа с реестром для запуска программы вместе с системой
                if (mSettings.mSettings.sAutostart)
                {
                    addToAutostart();
                }
                else
                {
                    removeFromAutostart();
                }

                mSettings.mSettings.sDownloadInStart = (bool)download_start_value.IsChecked;

                mSettings.mSettings.sHideToTray = (bool)hide_value.IsChecked;

                mSettings.mSettings.sShowNotifies = (bool)show_notifies_value.IsChecked;

                //сохраняем настройки
                mSettings.save();

                Close();
            }
        }

        //Проверка, находится ли программа в автозагрузке
        private bool IsStartupItem()
        {
            // Opens the current user's Run key, whose values name programs Windows starts at
            // logon. Only whether the value named Alpha Feed Reader exists is checked, not the
            // path it holds.
            using (RegistryKey rk = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true))
            {
                if (rk.GetValue("Alpha Feed Reader") == null)
                    return false;
            }

            return true;
        }

        //Добавление в автозагрузку
        public void addToAutostart()
        {
            using (RegistryKey rk = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true))
            {
                // The entry is written only if it is absent, so an existing value is left
                // unchanged even if it points at another path. A new value is the running
                // executable's full path in double quotes, so a path with spaces stays one
                // command.
                if (!IsStartupItem())
                    rk.SetValue("Alpha Feed Reader", "\"" + Process.GetCurrentProcess().MainModule.FileName + "\"");
            }
        }

        //Удаление из автозагрузки
        public void removeFromAutostart()
        {
            using (RegistryKey rk = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true))
            {
                // DeleteValue gets false so that a missing value raises no exception. The presence
                // check means it is reached only when the value exists.
                if (IsStartupItem())
                    rk.DeleteValue("Alpha Feed Reader", false);
            }
        }
        #endregion

        //Обработчик события взаимодействия с чекбоксом "Спрашивать интервал обновления при обновлении"
        private void automatic_refresh_value_Click(object sender, RoutedEventArgs e)
        {
            if (!(bool)automatic_refresh_value.IsChecked)
            {
                refresh_every_value.IsEnabled = false;
            }
            else
            {
                refresh_every_value.IsEnabled = true;
            }
        }
    }
}
