/*
 * Lets the user create a folder (catalog) or edit an existing one in the main window's tree. It
 * works like the channel dialog, but it has no address field. New items are marked as catalogs and
 * get the folder icon. In edit mode the folder's children are relinked after every confirm,
 * whether or not the folder moved.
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
    /// Interaction logic for CatalogSettings.xaml
    /// </summary>
    public partial class CatalogSettings : Window
    {
        public MainWindow mMainWindow;
        public TreeParser mTreeParser;
        public ObservableCollection<string> mFoldersTree;
        public E_MODE mMode;
        public TreeItem mEditItem;
        public CatalogSettings(MainWindow _mainWindow, E_MODE _mode)
        {
            mMainWindow = _mainWindow;
            mMode = _mode;
            InitializeComponent();
            mTreeParser = new TreeParser(mMainWindow);
            mEditItem = null;
            mFoldersTree = mTreeParser.getFoldersTree();
            parent_catalog_value.ItemsSource = mFoldersTree;
            parent_catalog_value.SelectedIndex = 0;
        }

  

        private void cancel_button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (mMode == E_MODE.M_NEW)
            {
                TreeItem item = new TreeItem();
                item.mName = name_value.Text;
                item.mDescription = description_value.Text;
                
                // The catalog flag and folder icon are what set this item apart from a channel
                // built by the channel dialog.
                item.mIsCatalog = true;
                item.mImage = "pack://application:,,,/Alpha Feed Reader;component/Images/Folder-icon.png";
                item.mPath = parent_catalog_value.Text;
                TreeItem parent = mTreeParser.getTreeItem(parent_catalog_value.Text);
                mMainWindow.mTree.addItem(parent, item);
            }
            else if (mMode == E_MODE.M_EDIT)
            {
                mEditItem.mName = name_value.Text;
                mEditItem.mDescription = description_value.Text;
                // The folder is moved only when the selected parent text differs from its stored
                // path, compared as plain strings.
                if (mEditItem.mPath != parent_catalog_value.Text)
                {
                    TreeItem delPar = mTreeParser.getTreeItem(mEditItem.mPath);
                    TreeItem newPar = mTreeParser.getTreeItem(parent_catalog_value.Text);
                    // Removes the folder itself, not a sibling with the same name.
                    for (int i = 0; i < delPar.mItems.Count; ++i)
                    {
                        if (delPar.mItems[i] == mEditItem)
                        {
                            delPar.mItems.RemoveAt(i);
                            break;
                        }
                    }
                    mMainWindow.mTree.addItem(newPar, mEditItem);
                    // The stored path changes only after the move, so the removal above still
                    // finds the old parent.
                    mEditItem.mPath = parent_catalog_value.Text;
                }
                // Unlike a channel, a folder has children, so their links are set again after
                // the move or the rename.
                mMainWindow.mTree.setLinksForItems(mEditItem);
            }         
            this.Close();
        }

        /// <summary>
        /// No address is read or shown, because folders have only a name, a description and a
        /// parent path.
        /// </summary>
        public void setData(TreeItem _item)
        {
            mEditItem = _item;
            name_value.Text = mEditItem.mName;
            description_value.Text = mEditItem.mDescription;            
            parent_catalog_value.Text = _item.mPath;
        }

        public void setPath(string _path)
        {
            parent_catalog_value.Text = _path;
        }      
    }
}
