/*
 * Keeps a per-user list of news entries in an XML file and reads a separate read-only news catalog
 * from a Resources text asset. CurrentUserNews.LoadFromPersistentData first makes sure the
 * directory and a currentNews.xml file exist, seeding an empty list when the file is missing, and
 * then deserializes that file. SaveCurrentUserNews and DeleteCurrentNews always work on
 * <persistentDataPath>/data/currentNews.xml, which is the file load reads only when path is
 * <persistentDataPath>/data. Both collections hold News entries, whose fields are all stored as
 * XML attributes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

[XmlType("current_user_news")]
public class CurrentUserNews
{
    [XmlArray("current_news")]
    public News[] CurrentNews;

    /// <summary>
    /// The order of steps matters: the directory exists before the seed file is written into it,
    /// and the seed file exists before the reader opens it, so a first run deserializes an empty
    /// list instead of failing on a missing file.
    /// </summary>
    public static CurrentUserNews LoadFromPersistentData(string path)
    {
        var directory = new DirectoryInfo(path);
        if (!directory.Exists)
            directory.Create();

        FileInfo file = new FileInfo(path + "/currentNews.xml");
        if (!file.Exists)
        {
            NewTestCollections(path);
        }

        // The root name matches the one the save and seed methods pass, so files they write read
        // back here.
        XmlSerializer serializer = new XmlSerializer(typeof(CurrentUserNews),new XmlRootAttribute("current_user_news"));
        using var reader = XmlReader.Create(path + "/currentNews.xml");

       	CurrentUserNews collection=serializer.Deserialize(reader) as CurrentUserNews;
        // The using closes the reader as well when deserialization throws.
        reader.Close();
        return collection;
    }

    /// <summary>
    /// Copies the entries into a new list, so adding or removing items in the result leaves
    /// CurrentNews unchanged; the News objects themselves are shared.
    /// </summary>
    public List<News> GetNews()
    {
        List<News> news = new List<News>();
        foreach (var current in CurrentNews)
        {
            news.Add(current);
        }
        return news;

    }

    public static void SaveCurrentUserNews(CurrentUserNews news)
    {
        XmlSerializer serializer = new XmlSerializer(typeof(CurrentUserNews), new XmlRootAttribute("current_user_news"));
        // The path is fixed and ignores the directory load was given, and nothing here creates the
        // data directory, so it must already exist, as it does after a load with that directory.
        TextWriter textWriter = new StreamWriter(Application.persistentDataPath + "/data/currentNews.xml");
        serializer.Serialize(textWriter, news);
        textWriter.Close();
    }

    private static void NewTestCollections(string path)
    {
        CurrentUserNews current = new CurrentUserNews();
        // An empty array rather than null, so the seeded file reads back as a collection whose
        // GetNews returns an empty list.
        current.CurrentNews = new News[0];
        XmlSerializer serializer = new XmlSerializer(typeof(CurrentUserNews), new XmlRootAttribute("current_user_news"));
        // Opened for overwrite, though load reaches this only when the file does not exist.
        TextWriter textWriter = new StreamWriter(path + "/currentNews.xml", false);
        serializer.Serialize(textWriter, current);
        textWriter.Close();
    }

    /// <summary>
    /// Removes the saved file if present; the next load from the data directory then seeds a fresh
    /// empty list.
    /// </summary>
    public static void DeleteCurrentNews()
    {
        var fi = new FileInfo(Application.persistentDataPath + "/data/currentNews.xml");
        if (fi.Exists)
            fi.Delete();
    }
}

[XmlType("news")]
public class News
{
    [XmlAttribute("name")]
    public string Name;
    [XmlAttribute("link")]
    public string Link;
    [XmlAttribute("title")]
    public string Title;
    [XmlAttribute("text")]
    public string Text;
    [XmlAttribute("imagePath")]
    public string ImagePath;
    [XmlAttribute("date")]
    public DateTime NewsDate;
    /// <summary>
    /// XmlSerializer keeps this initializer when the is_new attribute is absent, so such entries
    /// count as new.
    /// </summary>
    [XmlAttribute("is_new")]
    public bool IsNew = true;

    public Sprite GetIcon()
    {
        // ImagePath is passed as a format string with no arguments, and the result is joined to
        // the "UI/News/" prefix.
        var image = string.Format(ImagePath);
        return MyLoad.sprite("UI/News/" + image);
    }
}

namespace Assets.Scripts.Parse.NewsCollection{
    [XmlType("news_collection")]
    public class NewsCollection
    {
        [XmlArray("news")]
        public News[] News;

        [XmlAttribute("shelf_life")]
        public int Shelf_life;

        /// <summary>
        /// path is relative to a Resources folder; when no TextAsset exists there Resources.Load
        /// returns null and reading text throws.
        /// </summary>
        public static NewsCollection LoadFromTextAsset(string path)
        {
            TextAsset textAsset = Resources.Load<TextAsset>(path);
            XmlSerializer serializer = new XmlSerializer(typeof(NewsCollection), new XmlRootAttribute("news_collection"));

            return serializer.Deserialize(new StringReader(textAsset.text)) as NewsCollection;
        }

        public List<News> GetNews()
        {
            List<News> news = new List<News>();
            foreach (var current in News)
            {
                news.Add(current);
            }
            return news;

        }

        /// <summary>
        /// Builds two sample entries stamped with the current time and writes them as XML.
        /// </summary>
        private static void NewTestCollections(string path)
        {
            NewsCollection collection = new NewsCollection();

            collection.News = new[]
            {
                new News
                {
                    Text = "#BlahBlah1",
                    ImagePath = "kirk",
                    IsNew = true,
                    Link = "abc",
                    Name = "News1",
                    NewsDate = DateTime.Now,
                    Title = "Tile1"
                },
                new News
                {
                    Text = "#BlahBlah2",
                    ImagePath = "kirk",
                    IsNew = true,
                    Link = "abc",
                    Name = "News2",
                    NewsDate = DateTime.Now,
                    Title = "Tile2"
                },
            };

            XmlSerializer serializer = new XmlSerializer(typeof(NewsCollection), new XmlRootAttribute("news_collection"));

            // Both paths are joined with no separator: the directory is
            // <persistentDataPath>newsdata and the file is <persistentDataPath>news + path, so for
            // path "data/a.xml" the file lands at <persistentDataPath>newsdata/a.xml inside that
            // directory.
            var directory = new DirectoryInfo(Application.persistentDataPath + "newsdata");
            if (!directory.Exists)
                directory.Create();

            TextWriter textWriter = new StreamWriter(Application.persistentDataPath + "news" + path, false);
            serializer.Serialize(textWriter, collection);
            textWriter.Close();
        }
    }
}
