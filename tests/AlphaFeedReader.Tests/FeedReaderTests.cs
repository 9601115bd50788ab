/*
 * Tests the reader's tree, downloading, persistence and parsing through a MainWindow holding Tree,
 * TreeParser and Reader. Tree tests add items by path the same way the dialogs do. Download tests
 * serve RSS and Atom bytes from a local HttpListener and wait in read() until the reader's
 * counters match. The tests share the static MessageBox record and the working directory, so each
 * one clears or restores what it uses.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows;
using Alpha_Feed_Reader.Source;
using Xunit;

namespace Alpha_Feed_Reader.Tests
{
    public class FeedReaderTests
    {
        // Adding and moving as CatalogSettings and CanalSettings do: the parent is the item that
        // getTreeItem finds for the chosen path of getFoldersTree.
        [Fact]
        public void CatalogsAndChannelsAreAddedAndMovedWithTheirPaths()
        {
            // A new window starts with one Root catalog. Each item's path joins its ancestors'
            // names, each preceded by " -> ".
            MainWindow window = new MainWindow();
            TreeItem news = add(window, " -> Root", "News", true);
            TreeItem sport = add(window, " -> Root -> News", "Sport", true);
            TreeItem canal = add(window, " -> Root -> News -> Sport", "Scores", false);
            TreeItem world = add(window, " -> Root", "World", true);

            // Catalog paths come out depth-first, so World appears after the whole News branch.
            Assert.Equal(new[] { " -> Root", " -> Root -> News", " -> Root -> News -> Sport", " -> Root -> World" },
                window.mTreeParser.getFoldersTree());
            // Looking up a canal's path returns its parent catalog, here Sport.
            Assert.Same(sport, window.mTreeParser.getTreeItem(canal.mPath));

            // News moves into World; the paths of its catalog and channel follow.
            window.mTree.mTree[0].mItems.Remove(news);
            // Only News gets its path set by hand. setLinksForItems then rewrites the paths of
            // everything below it, which the next assertion checks.
            window.mTree.addItem(window.mTreeParser.getTreeItem(" -> Root -> World"), news);
            news.mPath = " -> Root -> World";
            window.mTree.setLinksForItems(news);

            Assert.Equal(" -> Root -> World -> News -> Sport", canal.mPath);
            Assert.Same(sport, window.mTreeParser.getTreeItem(canal.mPath));
            // Moving an item leaves its ID unchanged, so lookups by ID still find the same item.
            Assert.Same(canal, window.mTreeParser.getTreeItemByID(canal.mID));
            Assert.Equal(new[] { " -> Root", " -> Root -> World", " -> Root -> World -> News", " -> Root -> World -> News -> Sport" },
                window.mTreeParser.getFoldersTree());

            // However many canals there are, each is found by its own ID.
            List<TreeItem> canals = Enumerable.Range(0, 500).Select(p => add(window, " -> Root -> World", "Canal " + p, false)).ToList();
            // Each of the 500 canals must be found as itself by its ID, so no two of them share
            // one.
            Assert.All(canals, p => Assert.Same(p, window.mTreeParser.getTreeItemByID(p.mID)));
        }

        [Fact]
        public void RssChannelIsDownloadedInItsEncodingAndNewTitlesGoOnTop()
        {
            // Disposing the server at the end of the block closes the listener, which ends its
            // serving thread.
            using (FeedServer server = new FeedServer())
            {
                MainWindow window = new MainWindow();
                TreeItem canal = add(window, " -> Root", "Rss", false);
                canal.mURL = server.mURL + "rss";
                // In Latin-1 bytes, é is not valid UTF-8, so the title only matches if the
                // declared encoding is used to decode the feed.
                server.mFeeds["/rss"] = Encoding.Latin1.GetBytes(rss(rssItem("Café opens", "1")));

                read(window, canal);

                // The encoding is taken from the XML declaration and stored on the canal.
                Assert.Equal("ISO-8859-1", canal.mEncoding);
                Reader.SMessage first = window.mReader.mCanalsMessages.Single(p => p.sCanalID == canal.mID).sMessages.Single();
                Assert.Equal("Café opens", first.sTitle);
                Assert.Equal("Text 1", first.sContent);
                Assert.Equal("http://example.org/1", first.sLink);
                // Dates are compared through parseDate because its output depends on the current
                // culture's date format.
                Assert.Equal(window.mReader.parseDate("Mon, 07 Dec 2026 10:01:00 GMT"), first.sDate);
                Assert.False(first.sIsRead);

                // Setting the flag here lets the test check that a message already stored keeps
                // its state after the next download.
                first.sIsRead = true;
                // An item may have no description and no pubDate.
                server.mFeeds["/rss"] = Encoding.Latin1.GetBytes(rss(rssItem("Third", "3") +
                    "<item><title>Second</title><link>http://example.org/2</link></item>" + rssItem("Café opens", "1")));

                // The second download lists Third, Second and the known item. The two new items go
                // on top, and the known item is not added again.
                read(window, canal);

                List<Reader.SMessage> messages = window.mReader.mCanalsMessages.Single(p => p.sCanalID == canal.mID).sMessages;
                Assert.Equal(new[] { ("Third", "Text 3", "http://example.org/3"), ("Second", "", "http://example.org/2"), ("Café opens", "Text 1", "http://example.org/1") },
                    messages.Select(p => (p.sTitle, p.sContent, p.sLink)));
                // An item with no pubDate gets an empty date, and one with no description gets
                // empty content.
                Assert.Equal(new[] { window.mReader.parseDate("Mon, 07 Dec 2026 10:03:00 GMT"), "" }, messages.Take(2).Select(p => p.sDate));
                // The stored message object itself is kept, not replaced by a new copy, which is
                // why its read flag survives.
                Assert.Same(first, messages[2]);
                Assert.True(first.sIsRead);
            }
        }

        [Fact]
        public void AtomChannelIsDownloaded()
        {
            using (FeedServer server = new FeedServer())
            {
                MainWindow window = new MainWindow();
                TreeItem canal = add(window, " -> Root", "Atom", false);
                canal.mURL = server.mURL + "atom";
                // No encoding is declared, though the text names one; the feed and its entries have
                // several links, and an entry may have no content.
                server.mFeeds["/atom"] = Encoding.UTF8.GetBytes(
                    "<?xml version=\"1.0\"?><feed xmlns=\"http://www.w3.org/2005/Atom\">" +
                    "<title>Atom</title><link href=\"http://example.org/\"/><link rel=\"self\" href=\"http://example.org/atom\"/>" +
                    "<updated>2026-12-07T10:00:00Z</updated>" +
                    "<entry><title>Zażółć</title><link rel=\"edit\" href=\"http://example.org/edit/a1\"/><link href=\"http://example.org/a1\"/>" +
                    "<updated>2026-12-06T08:30:00Z</updated><content type=\"html\">Atom text, encoding=\"x\"</content></entry>" +
                    "<entry><title>Second</title><link rel=\"alternate\" href=\"http://example.org/a2\"/><link rel=\"self\" href=\"http://example.org/s2\"/>" +
                    "<updated>2026-12-06T09:00:00Z</updated><summary>Summary</summary></entry></feed>");

                read(window, canal);

                // With no declaration, utf-8 is used. The text encoding="x" inside the content is
                // not taken as a declaration.
                Assert.Equal("utf-8", canal.mEncoding);
                List<Reader.SMessage> messages = window.mReader.mCanalsMessages.Single().sMessages;
                // An entry's link is the one with no rel or with rel alternate, never edit or
                // self. Content comes from the content element, and an entry with only a summary
                // gets empty content.
                Assert.Equal(new[] {
                    ("Zażółć", "Atom text, encoding=\"x\"", "http://example.org/a1", window.mReader.parseDate("2026-12-06T08:30:00Z")),
                    ("Second", "", "http://example.org/a2", window.mReader.parseDate("2026-12-06T09:00:00Z")) },
                    messages.Select(p => (p.sTitle, p.sContent, p.sLink, p.sDate)));
            }
        }

        [Fact]
        public void UnreachableChannelAndCatalogAreAnsweredWithAMessage()
        {
            using (FeedServer server = new FeedServer())
            {
                // The record is static and shared across tests, so it is cleared before this test
                // counts its messages.
                MessageBox.mShown.Clear();
                MainWindow window = new MainWindow();
                TreeItem canal = add(window, " -> Root", "Gone", false);
                canal.mURL = server.mURL + "missing";

                // The server answers 404. The helper's wait still finishes, so a failed canal is
                // counted as ready.
                read(window, canal);
                // Reading a catalog directly is refused with a message, and mAllCanals stays at 1.
                window.mReader.read(window.mTree.mTree[0]);

                Assert.Equal(new[] {
                    "Download messages stopped. The website is unreachable: " + canal.mURL,
                    "The selected object is a directory, the operation canceled." }, MessageBox.mShown);
                // A canal that failed gets no entry in the message store.
                Assert.Empty(window.mReader.mCanalsMessages);
                Assert.Equal(1, window.mReader.mAllCanals);
            }
        }

        // LoadSave, Archives and Settings write in the working directory, as the program does.
        [Fact]
        public void TreeMessagesAndSettingsAreSavedAndLoadedBack()
        {
            string before = Directory.GetCurrentDirectory();
            // A fresh temporary directory lets the files be written and read back without
            // affecting other runs; finally restores the old directory.
            Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory().FullName);
            try
            {
                // The first start finds no files and keeps the Root catalog.
                MainWindow window = new MainWindow();
                new LoadSave(window).load();
                new Archives(window).loadArchive();
                Assert.Equal("Root", window.mTree.mTree.Single().mName);

                TreeItem canal = add(window, " -> Root", "Scores", false);
                canal.mURL = "http://example.org/feed";
                canal.mEncoding = "utf-8";
                // Messages are added directly, without a download, so the saved read flags are
                // known in advance.
                window.mReader.mCanalsMessages.Add(new Reader.SCanalMessages {
                    sCanalID = canal.mID,
                    sMessages = new List<Reader.SMessage> {
                        new Reader.SMessage { sTitle = "Read", sIsRead = true },
                        new Reader.SMessage { sTitle = "Unread" } } });
                Settings settings = new Settings();
                settings.mSettings.sAutomaticRefresh = true;
                settings.mSettings.sRefreshFrequency = 90;
                settings.mSettings.sShowNotifies = true;

                new LoadSave(window).save();
                new Archives(window).saveArchive();
                settings.save();

                // A second window starts from the files alone, so what it finds proves the save
                // and load round trip.
                MainWindow loaded = new MainWindow();
                new LoadSave(loaded).load();
                new Archives(loaded).loadArchive();
                Settings loadedSettings = new Settings();
                loadedSettings.load();

                TreeItem loadedCanal = loaded.mTree.mTree.Single().mItems.Single();
                Assert.Equal((canal.mID, "Scores", " -> Root", "http://example.org/feed", "utf-8"),
                    (loadedCanal.mID, loadedCanal.mName, loadedCanal.mPath, loadedCanal.mURL, loadedCanal.mEncoding));
                Reader.SCanalMessages messages = loaded.mReader.mCanalsMessages.Single();
                Assert.Equal(canal.mID, messages.sCanalID);
                Assert.Equal(new[] { ("Read", true), ("Unread", false) }, messages.sMessages.Select(p => (p.sTitle, p.sIsRead)));
                // Every field set on the first Settings must come back equal from the file.
                Assert.Equal(settings.mSettings, loadedSettings.mSettings);
            }
            finally
            {
                Directory.SetCurrentDirectory(before);
            }
        }

        [Fact]
        public void ContentLosesLinkTextsAndDatesAreReformatted()
        {
            // A window is created only to get a Reader built with it.
            Reader reader = new MainWindow().mReader;

            // Each opening a tag is dropped together with the link text after it, and the closing
            // tag is kept: "See <a href=\"1\">one</a>" becomes "See </a>".
            Assert.Equal("See </a> and </a>.", reader.parseContent("See <a href=\"1\">one</a> and <a href=\"2\">two</a>."));
            // A closing tag in upper case, and a link that is never closed
            Assert.Equal("See </A> and <a href=\"2\">two", reader.parseContent("See <a href=\"1\">one</A> and <a href=\"2\">two"));

            DateTime date = new DateTime(2026, 12, 7, 10, 30, 0);
            // A date that can be parsed is rewritten as the culture's short date, a space, and
            // short time.
            Assert.Equal(date.ToShortDateString() + " " + date.ToShortTimeString(), reader.parseDate("2026-12-07 10:30"));
            // Text that cannot be parsed as a date is returned unchanged.
            Assert.Equal("yesterday", reader.parseDate("yesterday"));
        }

        private static TreeItem add(MainWindow _window, string _parentPath, string _name, bool _isCatalog)
        {
            // The new item's path is its parent's path, and the parent is found from that same
            // path.
            TreeItem item = new TreeItem { mName = _name, mIsCatalog = _isCatalog, mPath = _parentPath };
            _window.mTree.addItem(_window.mTreeParser.getTreeItem(_parentPath), item);
            return item;
        }

        // Downloads one channel and waits, as the main window does, until the round is ready.
        private static void read(MainWindow _window, TreeItem _canal)
        {
            _window.mReader.read(_canal);
            // Polls every 50 ms, up to 200 times (about 10 seconds). The counters are never reset
            // here, so a second read in one test waits for 2 of 2.
            for (int i = 0; i < 200 && _window.mReader.mReadyCanals < _window.mReader.mAllCanals; i++)
                Thread.Sleep(50);
            Assert.Equal(_window.mReader.mAllCanals, _window.mReader.mReadyCanals);
        }

        // The declaration is written in single quotes.
        private static string rss(string _items)
        {
            // Wraps the given items in an RSS 2.0 channel whose declaration names ISO-8859-1.
            return "<?xml version='1.0' encoding='ISO-8859-1'?><rss version=\"2.0\"><channel>" +
                "<title>News</title><link>http://example.org/</link><description>All news</description>" +
                _items + "</channel></rss>";
        }

        private static string rssItem(string _title, string _number)
        {
            return "<item><title>" + _title + "</title><link>http://example.org/" + _number + "</link>" +
                "<description>Text " + _number + "</description><pubDate>Mon, 07 Dec 2026 10:0" + _number + ":00 GMT</pubDate></item>";
        }

        // Serves the feeds of a test on 127.0.0.1 at a free port; other paths answer 404.
        private sealed class FeedServer : IDisposable
        {
            public readonly Dictionary<string, byte[]> mFeeds = new Dictionary<string, byte[]>();
            public readonly string mURL;
            private readonly HttpListener mListener = new HttpListener();

            public FeedServer()
            {
                // Port 0 lets the system choose a free port. The probe is stopped right away so
                // the HttpListener can take that port.
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                mURL = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
                probe.Stop();
                mListener.Prefixes.Add(mURL);
                mListener.Start();
                // As a background thread, it does not keep the test process alive.
                new Thread(serve) { IsBackground = true }.Start();
            }

            private void serve()
            {
                // Dispose closes the listener, which makes the blocked GetContext throw one of the
                // two caught exceptions and ends the loop.
                try
                {
                    while (true)
                    {
                        HttpListenerContext context = mListener.GetContext();
                        // Feeds are looked up by path alone, such as "/rss", so a query string
                        // does not matter.
                        if (mFeeds.TryGetValue(context.Request.Url.AbsolutePath, out byte[] body))
                            context.Response.OutputStream.Write(body);
                        else
                            context.Response.StatusCode = 404;
                        // Closing the response sends it, with the body written above or with
                        // status 404.
                        context.Response.Close();
                    }
                }
                catch (HttpListenerException)
                {
                }
                catch (ObjectDisposedException)
                {
                }
            }

            public void Dispose()
            {
                mListener.Close();
            }
        }
    }
}
