/*
 * Holds the channel tree as an observable collection whose first element is a catalog named Root,
 * created by the constructor. It also fills in each descendant's mPath from its ancestors' names.
 */
using System.Xml.Serialization;
using System.Collections.ObjectModel;

namespace Alpha_Feed_Reader.Source
{
    //Класс, предоставляющий структуру дерева для каналов
    public class Tree
    {
        //само дерево
        public ObservableCollection<TreeItem> mTree;

        #region Конструктор
        public Tree()
        {
            mTree = new ObservableCollection<TreeItem>();

            TreeItem root = new TreeItem();
            root.mName = "Root";
            root.mIsCatalog = true;
            root.mImage = "pack://application:,,,/Alpha Feed Reader;component/Images/Folder-icon.png";
            mTree.Add(root);
        }
        #endregion

        #region Добавление и удаление каналов
        public void addItem(TreeItem _parent, TreeItem _child)
        {
            _parent.mItems.Add(_child);
        }

        //установить ссылки на все элементы бд
        public void setLinksForItems(TreeItem _item)
        {
            setLink(_item);
        }

        //установить ссылки на все элементы бд рекурсивно
        public void setLink(TreeItem _item)
        {
            for (int i = 0; i < _item.mItems.Count; i++)
            {
                // Each child's path is its parent's path plus " -> " and the parent's name. With
                // Root's mPath empty, a child of Root gets " -> Root", and a child of that child,
                // if it is named News, gets " -> Root -> News". The item passed in keeps its own
                // mPath.
                _item.mItems[i].mPath = _item.mPath + " -> " + _item.mName;

                setLink(_item.mItems[i]);
            }
        }
        #endregion
    }
}
