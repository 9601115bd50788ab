using System.Collections.ObjectModel;

namespace Alpha_Feed_Reader.Source
{
    //Класс, представляющий собой структуру блока дерева
    public class TreeItem
    {
        #region Параметры
        //уникальный ID
        public int mID { get; set; }

        //имя заметки (изменяется извне)
        public string mName { get; set; }

        //описание (изменяется извне)
        public string mDescription { get; set; }

        //показывает, является ли данная заметка каталогом
        public bool mIsCatalog { get; set; }

        //ссылка на заметку (если ссылка есть)
        public string mURL { get; set; }

        //путь к картинке заметки
        public string mImage { get; set; }

        //путь к заметке (для упрощения навигации)
        public string mPath { get; set; }

        //кодировка канала (если указана)
        public string mEncoding { get; set; }

        //информация о том, развернута ли заметка
        public bool mIsExpanded { get; set; }

        //информация о том, что заметка выбрана
        public bool mIsSelected { get; set; }

        //дети заметки
        public ObservableCollection<TreeItem> mItems { get; set; }
        #endregion

        #region Конструктор
        public TreeItem()
        {
            // The ID is random over the whole non-negative int range, so even a large tree is
            // unlikely to hold two items with the same ID.
            mID = RandomClass.getNext();
            mName = "";
            mDescription = "";
            mIsCatalog = false;
            mURL = "";
            mImage = "";
            mPath = "";
            mEncoding = "";
            mIsExpanded = false;
            mIsSelected = false;
            // Children start as an empty collection, never null, so loops over mItems need no null
            // check.
            mItems = new ObservableCollection<TreeItem>();
        }
        #endregion
    }
}
