using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Full-screen news list. Shipped news the player has not had yet join the player's own list,
/// news older than the shelf life (days) leave it, and everything shown counts as read.
/// </summary>
public class NewsPanel : MonoBehaviour
{
    public Text newsText;
    public Button closeButton;

    void Awake()
    {
        closeButton.onClick.AddListener(Hide);
    }

    public void Show()
    {
        MyPlayer.instance.inMenu = true;
        gameObject.SetActive(true);

        var shipped = ParseObjects.instance.news;
        CurrentUserNews current = CurrentUserNews.LoadFromPersistentData(Application.persistentDataPath + "/data");
        List<News> news = current.GetNews();
        foreach (News item in shipped.GetNews())
        {
            if (!news.Any(x => x.Name == item.Name))
                news.Add(item);
        }
        DateTime oldest = DateTime.Now.AddDays(-shipped.Shelf_life);
        news = news.Where(x => x.NewsDate >= oldest).OrderByDescending(x => x.NewsDate).ToList();

        newsText.text = string.Join("\n\n", news.Select(x => (x.IsNew ? "* " : "") +
            NewsLocalization.GetText(x.Title) + "\n" + NewsLocalization.GetText(x.Text)));

        foreach (News item in news)
            item.IsNew = false;
        current.CurrentNews = news.ToArray();
        CurrentUserNews.SaveCurrentUserNews(current);
    }

    public void Hide()
    {
        MyPlayer.instance.inMenu = false;
        gameObject.SetActive(false);
        CanvasSwitcher.SwitchOffCanvas(transform.root.GetComponent<Canvas>());
    }
}
