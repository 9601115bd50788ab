// Test helper, not part of the program. WPF does not run here, so this file stands in for it:
// a plain MainWindow that creates Tree, TreeParser and Reader as Forms/MainWindow.xaml.cs does,
// and a System.Windows.MessageBox that records the texts it is asked to show.
using System.Collections.Generic;
using Alpha_Feed_Reader.Source;

// The tests share the MessageBox record and change the working directory.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Alpha_Feed_Reader
{
    public class MainWindow
    {
        public Tree mTree;
        public TreeParser mTreeParser;
        public Reader mReader;

        public MainWindow()
        {
            mTree = new Tree();
            mTreeParser = new TreeParser(this);
            mReader = new Reader(this);
        }
    }
}

namespace System.Windows
{
    public enum MessageBoxButton { OK }

    public enum MessageBoxImage { Hand }

    public static class MessageBox
    {
        public static readonly List<string> mShown = new List<string>();

        public static void Show(string _text, string _caption, MessageBoxButton _button, MessageBoxImage _image)
        {
            lock (mShown)
                mShown.Add(_text);
        }
    }
}
