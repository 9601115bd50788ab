/*
 * Keeps each channel's downloaded messages between runs by writing the Reader's mCanalsMessages
 * list to Archive.xml in the current working directory and reading it back. Both methods reach
 * that list through the MainWindow passed to the constructor.
 */
using System.Xml.Serialization;
using System.Collections.Generic;
using System.IO;

namespace Alpha_Feed_Reader.Source
{
    //Класс, отвечающий за работу с архивом
    public class Archives
    {
        //объект класса MainWindow
        private MainWindow mMainWindow;

        #region Конструктор
        public Archives(MainWindow _mainWindow)
        {
            mMainWindow = _mainWindow;
        }
        #endregion

        #region Загрузка сообщений
        //Загружает сообщения
        public void loadArchive()
        {
            // If the file is missing, the list the reader already holds is kept. Otherwise the
            // deserialized list replaces it as a new object and is not merged with it.
            if (File.Exists("Archive.xml"))
            {
                StreamReader read;
                read = new StreamReader("Archive.xml");

                StringReader stringRead = new StringReader(read.ReadToEnd());
                read.Close();

                XmlSerializer serializer = new XmlSerializer(typeof(List<Reader.SCanalMessages>));

                mMainWindow.mReader.mCanalsMessages = (List<Reader.SCanalMessages>)serializer.Deserialize(stringRead);
            }
        }
        #endregion

        #region Сохранение сообщений
        //Сохраняет сообщения
        public void saveArchive()
        {
            // The whole XML is built in memory before the file is opened, so an exception during
            // serialization leaves the old Archive.xml untouched. The file is opened with append
            // set to false and is overwritten.
            StringWriter wr = new StringWriter();

            //Сохраняем
            XmlSerializer serializer = new XmlSerializer(typeof(List<Reader.SCanalMessages>));
            serializer.Serialize(wr, mMainWindow.mReader.mCanalsMessages);

            //Запись в файл
            StreamWriter write = new StreamWriter("Archive.xml", false);
            write.Write(wr.ToString());
            write.Close();
        }
        #endregion
    }
}
