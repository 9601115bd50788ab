/*
 * Stores the channel tree between runs. save writes the MainWindow tree's root collection, with
 * all nested mItems, to TreeData.xml in the current working directory, and load reads it back into
 * that same collection.
 */
using System.Xml.Serialization;
using System.Collections.ObjectModel;
using System.IO;

namespace Alpha_Feed_Reader.Source
{
    //Класс, отвечающий за сохранение и загрузку
    public class LoadSave
    {
        private MainWindow mMainWindow;

        #region Конструктор
        public LoadSave(MainWindow _mainWindow)
        {
            mMainWindow = _mainWindow;
        }
        #endregion

        #region Загрузка
        public void load()
        {
            if (File.Exists("TreeData.xml"))
            {
                StreamReader read;
                read = new StreamReader("TreeData.xml");

                StringReader stringRead = new StringReader(read.ReadToEnd());
                read.Close();

                XmlSerializer serializer = new XmlSerializer(typeof(ObservableCollection<TreeItem>));
                // The file is deserialized before Clear is called, so a malformed file throws
                // while the current tree is still intact.
                ObservableCollection<TreeItem> data = (ObservableCollection<TreeItem>)serializer.Deserialize(stringRead);

                // The existing collection is cleared and refilled rather than replaced, so
                // anything that holds or binds to mTree keeps the same object and receives its
                // change notifications.
                mMainWindow.mTree.mTree.Clear();
                for (int i = 0; i < data.Count; i++)
                    mMainWindow.mTree.mTree.Add(data[i]);
            }
        }
        #endregion

        #region Сохранение
        public void save()
        {
            StringWriter wr = new StringWriter();

            XmlSerializer serializer = new XmlSerializer(typeof(ObservableCollection<TreeItem>));
            serializer.Serialize(wr, mMainWindow.mTree.mTree);

            // The file is opened only after serialization succeeds, and it is overwritten rather
            // than appended to.
            StreamWriter write = new StreamWriter("TreeData.xml", false);
            write.Write(wr.ToString());
            write.Close();
        }
        #endregion
    }
}
