/*
 * Converts between the channel tree and text paths, and finds items by ID, always working on
 * MainWindow's mTree. getFoldersTree builds the path strings of catalogs, and getTreeItem follows
 * such a string back down from the first root item. getTreeItemByID searches depth-first for an
 * item with a given ID.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;

namespace Alpha_Feed_Reader.Source
{
    //Класс, вычисляющий путь по дереву
    public class TreeParser
    {
        private MainWindow mMainWindow;

        #region Конструктор
        public TreeParser(MainWindow _mainWindow)
        {
            mMainWindow = _mainWindow;
        }
        #endregion

        #region Получить пути каталогов
        //Построить все пути каталогов дерева
        public ObservableCollection<string> getFoldersTree()
        {
            ObservableCollection<string> tree = new ObservableCollection<string>();

            // Every top-level item is listed whatever its catalog flag; the catalog filter applies
            // only to the items below them.
            for (int i = 0; i < mMainWindow.mTree.mTree.Count; i++)
                analyzeNewTreeItem(ref tree, mMainWindow.mTree.mTree[i], "");

            return tree;
        }

        /// <summary>
        /// Adds the path of _treeItem including its own name, then recurses only into children that
        /// are catalogs, so channels and everything under them are left out. Root gives " -&gt;
        /// Root", and a catalog News under it gives " -&gt; Root -&gt; News".
        /// </summary>
        public void analyzeNewTreeItem(ref ObservableCollection<string> _tree, TreeItem _treeItem, string _path)
        {
            _tree.Add(_path + " -> " + _treeItem.mName);

            for (int i = 0; i < _treeItem.mItems.Count; i++)
            {
                if (_treeItem.mItems[i].mIsCatalog)
                {
                    analyzeNewTreeItem(ref _tree, _treeItem.mItems[i], _path + " -> " + _treeItem.mName);
                }
            }
        }
        #endregion

        #region Получить как каталога
        //Получить структуру данных по ее пути
        public TreeItem getTreeItem(string _path)
        {
            // Splitting " -> Root -> News" gives " ", " Root " and " News". The blank piece trims
            // to empty and is skipped. The first non-empty piece only clears start and is never
            // compared, since result already starts at the first root item. News is then looked up
            // among that item's children.
            List<string> dirs = _path.Split(new string[] { "->" }, StringSplitOptions.RemoveEmptyEntries).ToList();
            TreeItem result = mMainWindow.mTree.mTree[0];
            bool start = true;

            for (int i = 0; i < dirs.Count; i++)
            {
                dirs[i] = dirs[i].Trim();
                if (dirs[i].Length != 0 && !start)
                {
                    for (int j = 0; j < result.mItems.Count; j++)
                    {
                        // Names are compared exactly and the first match wins. A segment with no
                        // match leaves result where it is, so the deepest item reached is returned
                        // rather than null.
                        if (result.mItems[j].mName == dirs[i])
                        {
                            result = result.mItems[j];
                            break;
                        }
                    }
                }
                else if (dirs[i].Length != 0)
                {
                    start = false;
                }
            }

            return result;
        }
        #endregion

        #region Получить структуру по ID
        public TreeItem getTreeItemByID(int _id)
        {
            TreeItem result = null;

            // The search starts at the root's children, so the root itself is never matched. The
            // method returns null when no item has the ID.
            for (int i = 0; i < mMainWindow.mTree.mTree[0].mItems.Count; i++)
            {
                analyzeItem(ref result, mMainWindow.mTree.mTree[0].mItems[i], _id);
            }

            return result;
        }

        public void analyzeItem(ref TreeItem _goodItem, TreeItem _item, int _id)
        {
            // Once _goodItem is set, every further call returns at once, so with duplicate IDs the
            // first item in depth-first order is the one returned.
            if (_goodItem == null)
            {
                if (_item.mID == _id)
                {
                    _goodItem = _item;
                }
                else
                {
                    for (int i = 0; i < _item.mItems.Count; i++)
                    {
                        analyzeItem(ref _goodItem, _item.mItems[i], _id);
                    }
                }
            }
        }
        #endregion
    }
}
