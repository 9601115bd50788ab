using System.Windows;
using Alpha_Feed_Reader.Forms;
using Alpha_Feed_Reader.Resources;
using Alpha_Feed_Reader.Source;

namespace Alpha_Feed_Reader
{
    //Main window: holds the tree, the reader and the files they are kept in
    public partial class MainWindow : Window
    {
        public Tree mTree;
        public TreeParser mTreeParser;
        public Reader mReader;
        private Settings mSettings;
        private LoadSave mLoadSave;
        private Archives mArchives;

        #region Constructor
        public MainWindow()
        {
            InitializeComponent();

            mTree = new Tree();
            mTreeParser = new TreeParser(this);
            mReader = new Reader(this);
            mSettings = new Settings();
            mLoadSave = new LoadSave(this);
            mArchives = new Archives(this);

            mSettings.load();
            mLoadSave.load();
            mArchives.loadArchive();

            tree_view.ItemsSource = mTree.mTree;
            setTexts();
        }

        //Sets the texts of the window from Strings
        private void setTexts()
        {
            catalog_and_canals_menu.Header = Strings.catalog_and_canals;
            add_catalog_menu.Header = Strings.add_catalog;
            add_canal_menu.Header = Strings.add_canal;
            edit_menu.Header = Strings.edit;
            delete_menu.Header = Strings.delete;
        }
        #endregion

        #region Catalogs and canals
        private void add_catalog_Click(object sender, RoutedEventArgs e)
        {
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

            mTreeParser.getTreeItem(item.mPath).mItems.Remove(item);
            treeChanged();
        }

        //Path of the catalog a new item goes into: a selected catalog itself, or the catalog of a selected canal
        private string getCatalogPath(TreeItem _item)
        {
            return _item.mIsCatalog ? _item.mPath + " -> " + _item.mName : _item.mPath;
        }

        private void showTreeDialog(Window _dialog)
        {
            _dialog.Owner = this;
            _dialog.ShowDialog();
            treeChanged();
        }

        //Saves the tree and shows it again, because TreeItem raises no change events
        private void treeChanged()
        {
            mLoadSave.save();
            tree_view.Items.Refresh();
        }
        #endregion
    }
}
