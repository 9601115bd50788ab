using System.Xml.Serialization;
using System.IO;

namespace Alpha_Feed_Reader.Source
{
		//Класс настроек программы
		public class Settings
		{
				//структура, хранящая настройки
				public struct SSettings
				{
						//автозапуск с виндой
						public bool sAutostart;

						//прятать в трей при свертывании
						public bool sHideToTray;

						//спрашивать интервал при автообновлении
						public bool sAutomaticRefresh;

						//интервал обновления в секундах
						public int sRefreshFrequency;

						//автообновление при запуске
						public bool sDownloadInStart;

						//показывать всплывающие сообщения
						public bool sShowNotifies;
				}

				//объект класса SSettings
				public SSettings mSettings;


				#region Конструктор
				/// <summary>
				/// A new SSettings has all flags false and an interval of 0 until load reads
				/// Settings.xml.
				/// </summary>
				public Settings()
				{
						mSettings = new SSettings();
				}
				#endregion

				#region Загрузка настроек
				//Загружает настройки из файла
				public void load()
				{
						if (File.Exists("Settings.xml"))
						{
								StreamReader read;
								read = new StreamReader("Settings.xml");

								StringReader stringRead = new StringReader(read.ReadToEnd());
								read.Close();

								// SSettings is a struct, so deserializing assigns a fresh copy;
								// fields missing in the file get default values.
								XmlSerializer serializer = new XmlSerializer(typeof(SSettings));

								mSettings = (SSettings)serializer.Deserialize(stringRead);
						}
				}
				#endregion

				#region Сохранение настроек
				//Сохраняет настройки
				public void save()
				{
						StringWriter wr = new StringWriter();

						//Сохраняем
						XmlSerializer serializer = new XmlSerializer(typeof(SSettings));
						serializer.Serialize(wr, mSettings);

						//Запись в файл
						StreamWriter write = new StreamWriter("Settings.xml", false);

						write.Write(wr.ToString());

						write.Close();
				}
				#endregion
		}
}
