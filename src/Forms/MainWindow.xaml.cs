/*
 * Runs the feed reader's main window. The constructor loads settings, the catalog tree and the
 * message archive. It then binds the tree view and starts two timers. Downloads are started from
 * the menus, from the refresh timer or at start-up. They all go through read(), which notes the
 * message count before a round begins. status_timer_Tick polls the reader's counters and closes
 * the round once every started canal is ready. After any tree edit, treeChanged() saves the tree
 * and redraws the view.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Alpha_Feed_Reader.Forms;
using Alpha_Feed_Reader.Resources;
using Alpha_Feed_Reader.Source;

namespace Alpha_Feed_Reader
{
    //Main window: holds the tree, the reader and the files they are kept in
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Public so that TreeParser, Reader, LoadSave and Archives, which receive this window, can
        /// reach the shared tree, its parser and the reader.
        /// </summary>
        public Tree mTree;
        public TreeParser mTreeParser;
        public Reader mReader;
        private Settings mSettings;
        private LoadSave mLoadSave;
        private Archives mArchives;
        //watches the counters of the reader while downloads run
        private DispatcherTimer mStatusTimer;
        //downloads all canals every sRefreshFrequency seconds
        private DispatcherTimer mRefreshTimer;
        //number of messages before the running round of downloads
        private int mMessagesBefore;

        #region Constructor
        public MainWindow()
        {
            // Must run before any named control such as tree_view or status_value is touched
            // below.
            InitializeComponent();

            mTree = new Tree();
            mTreeParser = new TreeParser(this);
            mReader = new Reader(this);
            mSettings = new Settings();
            mLoadSave = new LoadSave(this);
            mArchives = new Archives(this);

            // Settings and tree are loaded before the view is bound and before applySettings reads
            // sRefreshFrequency.
            mSettings.load();
            mLoadSave.load();
            mArchives.loadArchive();

            tree_view.ItemsSource = mTree.mTree;
            setTexts();

            // Polls every 500 ms instead of waiting for an event, so the progress shown can lag a
            // running download by up to half a second.
            mStatusTimer = new DispatcherTimer();
            mStatusTimer.Interval = TimeSpan.FromMilliseconds(500);
            mStatusTimer.Tick += status_timer_Tick;
            mStatusTimer.Start();

            mRefreshTimer = new DispatcherTimer();
            // refresh_canals_Click takes EventArgs, so the same handler serves both the menu click
            // and this timer's Tick.
            mRefreshTimer.Tick += refresh_canals_Click;
            // The refresh timer has to exist before this call, because applySettings calls Stop on
            // it first.
            applySettings();

            // Uses the same path as the refresh menu, so start-up downloads are counted and
            // reported like any other round.
            if (mSettings.mSettings.sDownloadInStart)
                readCanals(mTree.mTree);
        }

        //Sets the texts of the window from Strings
        private void setTexts()
        {
            catalog_and_canals_menu.Header = Strings.catalog_and_canals;
            add_catalog_menu.Header = Strings.add_catalog;
            add_canal_menu.Header = Strings.add_canal;
            edit_menu.Header = Strings.edit;
            delete_menu.Header = Strings.delete;
            operations_menu.Header = Strings.operations;
            refresh_selected_menu.Header = Strings.refresh_selected;
            refresh_canals_menu.Header = Strings.refresh_canals;
            title_column.Header = Strings.title;
            date_column.Header = Strings.date;
            status_value.Text = Strings.no_operations;
            other_menu.Header = Strings.other;
            settings_menu.Header = Strings.settings;
            languages_menu.Header = Strings.languages;
            about_menu.Header = Strings.about;
            exit_menu.Header = Strings.exit;
            show_menu.Header = Strings.show;
            close_app_menu.Header = Strings.close_app;
        }
        #endregion

        #region Catalogs and canals
        private void add_catalog_Click(object sender, RoutedEventArgs e)
        {
            // When nothing is selected, no path is set and the dialog is left to choose the parent
            // catalog.
            CatalogSettings dialog = new CatalogSettings(this, E_MODE.M_NEW);
            TreeItem item = tree_view.SelectedItem as TreeItem;
            if (item != null)
                dialog.setPath(getCatalogPath(item));
            showTreeDialog(dialog);
        }

        private void add_canal_Click(object sender, RoutedEventArgs e)
        {
            CanalSettings dialog = new CanalSettings(this, E_MODE.M_NEW);
            TreeItem item = tree_view.SelectedItem as TreeItem;
            if (item != null)
                dialog.setPath(getCatalogPath(item));
            showTreeDialog(dialog);
        }

        private void edit_Click(object sender, RoutedEventArgs e)
        {
            TreeItem item = tree_view.SelectedItem as TreeItem;
            if (item == null)
                return;

            if (item.mIsCatalog)
            {
                CatalogSettings dialog = new CatalogSettings(this, E_MODE.M_EDIT);
                dialog.setData(item);
                showTreeDialog(dialog);
            }
            else
            {
                CanalSettings dialog = new CanalSettings(this, E_MODE.M_EDIT);
                dialog.setData(item);
                showTreeDialog(dialog);
            }
        }

        private void delete_Click(object sender, RoutedEventArgs e)
        {
            TreeItem item = tree_view.SelectedItem as TreeItem;
            if (item == null)
                return;

            // The parent is found through the item's own path. A catalog is removed together with
            // every item nested inside it.
            mTreeParser.getTreeItem(item.mPath).mItems.Remove(item);
            treeChanged();
        }

        //Path of the catalog a new item goes into: a selected catalog itself, or the catalog of a selected canal
        private string getCatalogPath(TreeItem _item)
        {
            // A selected catalog named News with path " -> Root" gives " -> Root -> News". A canal
            // with path " -> Root -> News" gives that same path.
            return _item.mIsCatalog ? _item.mPath + " -> " + _item.mName : _item.mPath;
        }

        private void showTreeDialog(Window _dialog)
        {
            _dialog.Owner = this;
            // ShowDialog blocks until the dialog closes, so the tree is saved and redrawn
            // afterwards even when the dialog was cancelled.
            _dialog.ShowDialog();
            treeChanged();
        }

        //Saves the tree and shows it again, because TreeItem raises no change events
        private void treeChanged()
        {
            mLoadSave.save();
            // Refresh rebuilds the view from the collections, so changes to names, paths and
            // children all show up.
            tree_view.Items.Refresh();
        }
        #endregion

        #region Downloading
        private void refresh_selected_Click(object sender, RoutedEventArgs e)
        {
            TreeItem item = tree_view.SelectedItem as TreeItem;
            if (item != null)
                read(item);
        }

        private void refresh_canals_Click(object sender, EventArgs e)
        {
            readCanals(mTree.mTree);
        }

        //Downloads every canal of the catalogs, walking down into their catalogs
        private void readCanals(ObservableCollection<TreeItem> _items)
        {
            // Walks depth-first. Every canal reached is passed to read(), so one click starts a
            // whole round.
            foreach (TreeItem item in _items)
            {
                if (item.mIsCatalog)
                    readCanals(item.mItems);
                else
                    read(item);
            }
        }

        //The first download of a round counts the messages there were before it
        private void read(TreeItem _item)
        {
            // mAllCanals is zero only while no round is running. Once the reader has counted the
            // first canal, later calls in the same round skip this snapshot.
            if (mReader.mAllCanals == 0)
                mMessagesBefore = countMessages();
            mReader.read(_item);
        }

        private int countMessages()
        {
            // Counts over every canal, not just the selected one. Two canals holding 3 and 5
            // messages give 8.
            return mReader.mCanalsMessages.Sum(p => p.sMessages.Count);
        }

        //When every started canal is ready, the round ends: its messages are shown and saved
        private void status_timer_Tick(object sender, EventArgs e)
        {
            // No round is running, so the status text is left unchanged.
            if (mReader.mAllCanals == 0)
                return;

            if (mReader.mReadyCanals < mReader.mAllCanals)
            {
                // With 2 of 5 canals finished, this shows the localized status word followed by ":
                // 2 / 5".
                status_value.Text = Strings.status + ": " + mReader.mReadyCanals + " / " + mReader.mAllCanals;
                return;
            }

            // The counters are reset first so that the next round starts a new snapshot in read()
            // and this block runs only once per round.
            mReader.mAllCanals = 0;
            mReader.mReadyCanals = 0;
            status_value.Text = Strings.no_operations;
            showMessages();
            mArchives.saveArchive();
            mLoadSave.save();

            // If there were 10 messages before the round and 14 now, the notification reports 4.
            // When nothing new arrived, no notification is shown.
            int newMessages = countMessages() - mMessagesBefore;
            if (mSettings.mSettings.sShowNotifies && newMessages > 0)
                tray_icon.ShowNotification(Title, Strings.download_messages + ": " + newMessages);
        }
        #endregion

        #region Reading messages
        private void tree_view_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            showMessages();
        }

        //Lists the messages of the selected canal
        private void showMessages()
        {
            TreeItem item = tree_view.SelectedItem as TreeItem;
            // Gives null when nothing is selected, when a catalog is selected, or when the canal
            // has no stored messages yet; the list is then emptied.
            Reader.SCanalMessages canal = item == null ? null : mReader.mCanalsMessages.Find(p => p.sCanalID == item.mID);
            messages_list.ItemsSource = canal == null ? null : canal.sMessages;
            // The messages sit in a plain List with no change notifications, so the view is
            // refreshed by hand after a download adds to it.
            messages_list.Items.Refresh();
        }

        private void messages_list_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Reader.SMessage message = messages_list.SelectedItem as Reader.SMessage;
            if (message != null)
            {
                // Marked as read in memory only; the flag is saved the next time the archive is
                // written.
                message.sIsRead = true;
                // The content is HTML; the charset line lets the browser show text beyond ASCII,
                // and keeps the string from being empty, which NavigateToString refuses.
                content_browser.NavigateToString("<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\">" + message.sContent);
            }
        }

        //Opens the link of the message in the default browser
        private void messages_list_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Reader.SMessage message = messages_list.SelectedItem as Reader.SMessage;
            // An empty link is skipped, so nothing is started for messages that have none.
            if (message != null && !string.IsNullOrEmpty(message.sLink))
                Process.Start(message.sLink);
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Applies the same saves as the end of a round, so messages downloaded since then
            // survive a close.
            mArchives.saveArchive();
            mLoadSave.save();
        }
        #endregion

        #region Settings and tray
        private void settings_Click(object sender, RoutedEventArgs e)
        {
            SettingsWindow window = new SettingsWindow(mSettings);
            window.Owner = this;
            window.ShowDialog();
            // Runs after the dialog closes, so new refresh settings take effect at once.
            applySettings();
        }

        //Automatic refresh runs while it is set and its interval is at least one second
        private void applySettings()
        {
            // Stopping first means a changed interval restarts the count, and turning the option
            // off stops the timer.
            mRefreshTimer.Stop();
            if (mSettings.mSettings.sAutomaticRefresh && mSettings.mSettings.sRefreshFrequency >= 1)
            {
                // A frequency of 90 gives a download round every 90 seconds. A frequency of 0
                // leaves the timer stopped.
                mRefreshTimer.Interval = TimeSpan.FromSeconds(mSettings.mSettings.sRefreshFrequency);
                mRefreshTimer.Start();
            }
        }

        //Strings answers in the chosen language from now on, and the texts of this window are set again
        private void language_Click(object sender, RoutedEventArgs e)
        {
            // The menu item's Tag must hold an E_LANG, otherwise the cast throws. L_PL selects
            // Polish, and any other value selects English.
            Strings.Culture = new CultureInfo((E_LANG)((MenuItem)sender).Tag == E_LANG.L_PL ? "pl" : "en");
            setTexts();
        }

        private void about_Click(object sender, RoutedEventArgs e)
        {
            AboutWindow window = new AboutWindow();
            window.Owner = this;
            window.ShowDialog();
        }

        private void Window_StateChanged(object sender, EventArgs e)
        {
            // The window is only hidden, not closed, so timers and downloads keep running and
            // show_Click can bring it back.
            if (WindowState == WindowState.Minimized && mSettings.mSettings.sHideToTray)
                Hide();
        }

        private void show_Click(object sender, RoutedEventArgs e)
        {
            // Show comes first because a hidden window has to be visible before its state is
            // restored and it is activated.
            Show();
            WindowState = WindowState.Normal;
            Activate();
        }

        //Closing saves the messages and the tree
        private void exit_Click(object sender, RoutedEventArgs e)
        {
            // Close raises Window_Closing, which does the saving, and then Window_Closed.
            Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // The tray icon is disposed before the application is shut down.
            tray_icon.Dispose();
            Application.Current.Shutdown();
        }
        #endregion
    }
}
