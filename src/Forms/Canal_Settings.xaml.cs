/*
 * Lets the user create a feed channel or edit an existing one in the tree held by the main window.
 * The mode given to the constructor decides what the OK handler does: in new mode it builds a
 * channel item from the fields, and in edit mode it changes the item passed to setData, which also
 * fills the fields. The parent folder is chosen by its path text in the combo box. That text is
 * used both to find the parent item through the TreeParser and as the item's stored path.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Xml.Serialization;
using System.Timers;
using System.Windows.Media.Effects;
using H.NotifyIcon;
using Alpha_Feed_Reader.Source;

namespace Alpha_Feed_Reader.Forms
{
    /// <summary>
    /// Interaction logic for CanalSettings.xaml
    /// </summary>
    public partial class CanalSettings : Window
    {
        public MainWindow mMainWindow;
        public TreeParser mTreeParser;
        public ObservableCollection<string> mFoldersTree;
        public E_MODE mMode;
        public TreeItem mEditItem;
        public CanalSettings(MainWindow _mainWindow, E_MODE _mode)
        {
            mMainWindow = _mainWindow;
            mMode = _mode;
            InitializeComponent();
            // The parser gets the main window, and the folder list and every parent lookup in this
            // window go through it.
            mTreeParser = new TreeParser(mMainWindow);
            mEditItem = null;
            // The list from getFoldersTree becomes the combo box source, so index 0 is its first
            // entry.
            mFoldersTree = mTreeParser.getFoldersTree();
            parent_catalog_value.ItemsSource = mFoldersTree;
            parent_catalog_value.SelectedIndex = 0;
        }


        private void cancel_button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// The OK handler closes the window in every mode, so a mode other than new or edit closes
        /// it without changing the tree.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (mMode == E_MODE.M_NEW)
            {
                TreeItem item = new TreeItem();
                item.mName = name_value.Text;
                item.mDescription = description_value.Text;
                item.mURL = url_value.Text;
                // A channel is a leaf, so it is marked as not a catalog and given the feed icon
                // rather than the folder icon.
                item.mIsCatalog = false;
                item.mImage = "pack://application:,,,/Alpha Feed Reader;component/Images/Newsfeed-RSS-icon.png";
                // The item's path is the same string used on the next line to find its parent, so
                // mPath always names the folder that holds it.
                item.mPath = parent_catalog_value.Text;
                TreeItem parent = mTreeParser.getTreeItem(parent_catalog_value.Text);
                mMainWindow.mTree.addItem(parent, item);
            }
            else if (mMode == E_MODE.M_EDIT)
            {
                mEditItem.mName = name_value.Text;
                mEditItem.mDescription = description_value.Text;
                // A new address may be in another encoding, so it is detected again.
                if (mEditItem.mURL != url_value.Text)
                    mEditItem.mEncoding = "";
                mEditItem.mURL = url_value.Text;
                // The two paths are compared as strings, so the item is moved only when a
                // different folder text is selected; otherwise it keeps its place.
                if (mEditItem.mPath != parent_catalog_value.Text)
                {
                    TreeItem delPar = mTreeParser.getTreeItem(mEditItem.mPath);
                    TreeItem newPar = mTreeParser.getTreeItem(parent_catalog_value.Text);
                    // Removes the edited item itself, not a sibling with the same name; if it is
                    // not found, nothing is removed but the item is still added to the new parent.
                    for (int i = 0; i < delPar.mItems.Count; ++i)
                    {
                        if (delPar.mItems[i] == mEditItem)
                        {
                            delPar.mItems.RemoveAt(i);
                            break;
                        }
                    }
                    mMainWindow.mTree.addItem(newPar, mEditItem);
                    // The path is updated after the move so that a later edit compares against,
                    // and removes from, the new parent.
                    mEditItem.mPath = parent_catalog_value.Text;
                }
            }
            this.Close();
        }

        /// <summary>
        /// Call setData only in edit mode; it keeps the item itself, so the OK handler changes it
        /// in place.
        /// </summary>
        public void setData(TreeItem _item)
        {
            mEditItem = _item;
            name_value.Text = mEditItem.mName;
            description_value.Text = mEditItem.mDescription;
            url_value.Text = mEditItem.mURL;
            // Setting the text here replaces the first-entry selection made in the constructor
            // with the item's current parent.
            parent_catalog_value.Text = _item.mPath;
        }

        /// <summary>
        /// Replaces the default first-entry selection with the given folder path before the user
        /// confirms.
        /// </summary>
        public void setPath(string _path)
        {
            parent_catalog_value.Text = _path;
        }
    }
}
