using System;
using System.Collections.Generic;
using System.Xml;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows;
using System.Text;

namespace Alpha_Feed_Reader.Source
{
		//Класс, отвечающий за чтение каналов
		public class Reader
		{
				//объект класса MainWindow
				public MainWindow mMainWindow;

				//класс для хранения сообщений каналов
				public class SCanalMessages
				{
						//ID канала
						public int sCanalID;
						//сообщения
						public List<SMessage> sMessages;
				}

				//структура сообщения
				public sealed class SMessage : INotifyPropertyChanged
				{
						/// <summary>
						/// Only sIsRead raises PropertyChanged; the other properties do not notify
						/// bindings when they change.
						/// </summary>
						public event PropertyChangedEventHandler PropertyChanged;

						//заголовок
						public string sTitle { get; set; }

						//содержимое сообщения
						public string sContent { get; set; }

						//дата публикации
						public string sDate { get; set; }

						//ссылка на сообщение
						public string sLink { get; set; }

						//видимость в сборке
						public bool sIsVisible { get; set; }

						//информация о прочитанности сообщения
						private bool _isRead;
						public bool sIsRead
						{
								[DebuggerStepThrough]
								get
								{
										return _isRead;
								}
								[DebuggerStepThrough]
								set
								{
										// Notifies only on a real change, so setting the same
										// value twice raises no event.
										if (value != _isRead)
										{
												_isRead = value;

												//обработчик изменения свойства
												OnPropertyChanged("sIsRead");
										}
								}
						}

						//вызов события PropertyChanged
						private void OnPropertyChanged(string propertyName)
						{
								// The handler is copied to a local variable so an unsubscribe
								// between the null check and the call cannot cause a null call.
								PropertyChangedEventHandler handler = PropertyChanged;
								if (handler != null)
										handler(this, new PropertyChangedEventArgs(propertyName));
						}
				}

				//список прочитанных сообщений
				public List<SCanalMessages> mCanalsMessages;

				//счетчики каналов для чтения
				public int mAllCanals = 0;
				/// <summary>
				/// mReadyCanals is incremented in finally, so it reaches mAllCanals even when a
				/// download fails; the download threads increment it atomically.
				/// </summary>
				public int mReadyCanals = 0;

				#region Конструктор
				public Reader(MainWindow _mainWindow)
				{
						mMainWindow = _mainWindow;
						mCanalsMessages = new List<SCanalMessages>();
				}
				#endregion

				#region Чтение
				//чтение
				public void read(TreeItem _item)
				{
						// Catalogs have no URL; only feeds are downloaded, each on its own thread.
						if (!_item.mIsCatalog) 
						{
								Thread process = new Thread(new ParameterizedThreadStart(readInThread));
								mAllCanals++;
								process.Start(_item); 
						}
						else
						{
								MessageBox.Show(
										"The selected object is a directory, the operation canceled.",
										"Error",
										MessageBoxButton.OK,
										MessageBoxImage.Hand);
						}
				}

				//чтение из потока
				public void readInThread(object _item)
				{
						// Runs on a worker thread: mCanalsMessages is locked while it is read and
						// changed; the tree item and MessageBox are used without a dispatcher.
						TreeItem item = (TreeItem)_item; 
						try
						{
								//Проверка на наличие этого канала в списке загруженных
								SCanalMessages canalMessages = new SCanalMessages(); 
								canalMessages.sCanalID = item.mID;

								//анализ кодировки, если она не указана
								if (item.mEncoding.Length == 0)
								{
										// The detected encoding is stored on the tree item, so
										// later refreshes skip this extra download.
										item.mEncoding = analyzeEncoding(item);
								}

								//загрузка новых сообщений
								canalMessages.sMessages = getMessages(canalMessages);

								//если этот канал уже загружался
								lock (mCanalsMessages)
								{
										if (mCanalsMessages.Exists(p => p.sCanalID == canalMessages.sCanalID))
										{
												//добавление новых сообщений
												for (int i = canalMessages.sMessages.Count - 1; i >= 0; i--)
												{
														// Existing messages are matched by title only; a new
														// message with an already known title is dropped.
														if (
																!mCanalsMessages.First(p => p.sCanalID == canalMessages.sCanalID).sMessages.Exists(delegate(SMessage p)
																		{
																				return p.sTitle == canalMessages.sMessages[i].sTitle;
																		}
																)
														)
														{
																// The loop runs from the last new message to the
																// first, each inserted at index 0, so the new
																// messages end up at the top in their feed order.
																mCanalsMessages.First(p => p.sCanalID == canalMessages.sCanalID).sMessages.Insert(0, canalMessages.sMessages[i]);
														}
												}
										}
										else
										{
												//добавляем канал
												mCanalsMessages.Add(canalMessages);
										}
								}
						}
						catch
						{
								MessageBox.Show(
										"Download messages stopped. The website is unreachable: " + item.mURL,
										"Error",
										MessageBoxButton.OK,
										MessageBoxImage.Hand);
						}
						finally
						{
								Interlocked.Increment(ref mReadyCanals);
						}
				}

				//анализ кодировки страницы
				public string analyzeEncoding(TreeItem _item)
				{
						//скачиваем всю страницу, получаем ее кодировку и возвращаем ее
						WebClient wc = new WebClient();
						wc.Proxy = null;
						string s = wc.DownloadString(_item.mURL);

						// Takes the value of encoding in the XML declaration, in double or single
						// quotes, e.g. encoding="windows-1251" gives windows-1251.
						int declarationEnd = s.IndexOf("?>");
						int startIndex = declarationEnd == -1 ? -1 : s.IndexOf("encoding", 0, declarationEnd);
						//кодировка не указана - используется кодировка XML по умолчанию
						if (startIndex == -1)
						{
								return "utf-8";
						}
						int openingQuote = s.IndexOfAny(new char[] { '"', '\'' }, startIndex);
						int closingQuote = s.IndexOf(s[openingQuote], openingQuote + 1);

						string result = s.Substring(openingQuote + 1, closingQuote - openingQuote - 1);

						return result;
				}

				//получение сообщений
				public List<SMessage> getMessages(SCanalMessages _canal)
				{
						//результат
						List<SMessage> result = new List<SMessage>();

						//загрузка документа
						WebClient wc = new WebClient();
						// The tree item is looked up by ID, so the canal must still be in the
						// tree; a removed feed makes this throw, and the caller reports it as
						// unreachable.
						wc.Encoding = Encoding.GetEncoding(mMainWindow.mTreeParser.getTreeItemByID(_canal.sCanalID).mEncoding);
						wc.Proxy = null;
						string doc_text = wc.DownloadString(mMainWindow.mTreeParser.getTreeItemByID(_canal.sCanalID).mURL);
						XmlDocument doc = new XmlDocument();
						// A null resolver stops the document from fetching external DTDs or
						// entities.
						doc.XmlResolver = null;
						doc.LoadXml(doc_text);

						//определяем тип канала
						XmlNodeList rssNodes = doc.GetElementsByTagName("rss");
						XmlNodeList atomNodes = doc.GetElementsByTagName("feed");

						//загрузка документа RSS
						if (rssNodes.Count == 1)
						{
								// Exactly one rss element selects RSS, otherwise one feed element
								// selects Atom; a document matching neither gives an empty list.
								result = getRSSMessages(doc);
						}
						//Атом загрузка документа
						else if (atomNodes.Count == 1)
						{
								result = getATOMMessages(doc);
						}

						return result;
				}

				//получить сообщения RSS
				public List<SMessage> getRSSMessages(XmlDocument _doc)
				{
						//результат
						List<SMessage> result = new List<SMessage>();

						//заголовок, содержание, дата и ссылка читаются из каждой записи
						XmlNodeList itemNodes = _doc.GetElementsByTagName("item");

						//заполняем информацией
						for (int i = 0; i < itemNodes.Count; i++)
						{
								SMessage message = new SMessage();

								//заголовок
								message.sTitle = itemNodes[i]["title"]?.InnerText ?? "";

								//содержание
								message.sContent = parseContent(itemNodes[i]["description"]?.InnerText ?? "");

								//дата
								message.sDate = parseDate(itemNodes[i]["pubDate"]?.InnerText ?? "");

								//ссылка
								message.sLink = itemNodes[i]["link"]?.InnerText ?? "";

								//видимость
								message.sIsVisible = true;

								//прочитанность
								message.sIsRead = false;

								result.Add(message);
						}

						return result;
				}

				//получить сообщения ATOM
				public List<SMessage> getATOMMessages(XmlDocument _doc)
				{
						//результат
						List<SMessage> result = new List<SMessage>();

						//заголовок, содержание, дата и ссылка читаются из каждой записи
						XmlNodeList itemNodes = _doc.GetElementsByTagName("entry");

						//заполняем информацией
						for (int i = 0; i < itemNodes.Count; i++)
						{
								SMessage message = new SMessage();

								//заголовок
								message.sTitle = itemNodes[i]["title"]?.InnerText ?? "";

								//содержание
								message.sContent = parseContent(itemNodes[i]["content"]?.InnerText ?? "");

								//дата
								message.sDate = parseDate(itemNodes[i]["updated"]?.InnerText ?? "");

								//ссылка: ссылка записи без rel или с rel="alternate"
								XmlNode linkNode = itemNodes[i].SelectSingleNode("*[name()='link'][not(@rel) or @rel='alternate']");
								message.sLink = linkNode == null ? "" : linkNode.Attributes["href"].Value;

								//видимость
								message.sIsVisible = true;

								//прочитанность
								message.sIsRead = false;

								result.Add(message);
						}

						return result;
				}

				//доработка содержимого
				public string parseContent(string _content)
				{
						while (true)
						{
								// Each pass cuts from "<a href=" up to, but not including, the
								// next "</a>" in any case, so the closing tag stays; a link with
								// no "</a>" after it is kept as it is.
								int startPosition = _content.IndexOf("<a href=");

								if (startPosition == -1)
								{
										break;
								}
								else
								{
										int endPosition = _content.IndexOf("</a>", startPosition, StringComparison.OrdinalIgnoreCase);
										if (endPosition == -1)
										{
												break;
										}

										_content = _content.Remove(startPosition, endPosition - startPosition);
								}
						}

						return _content;
				}

				//доработка даты
				public string parseDate(string _date)
				{
						DateTime result;
						if (DateTime.TryParse(_date, out result))
						{
								// On success the date is reformatted in the current culture's
								// short date and time format; unparsed text is kept as is.
								return result.ToShortDateString() + " " + result.ToShortTimeString();
						}
						else
						{
								return _date;
						}
				}
				#endregion
		}
}
