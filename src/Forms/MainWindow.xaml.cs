using System.Windows;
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
        }
    }
}
