/*
 * Builds a keyed set of announcement texts from a loosely typed object and joins them into one
 * display string. InitAnnouncement parses the keys as integers, orders the entries by descending
 * key and stores them. AnnouncementText then walks the stored keys and concatenates the texts.
 * Until InitAnnouncement runs, the text is empty.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dravinix;

public class AnnouncementManager : Singleton<AnnouncementManager>
{
    public bool ShowAnnouncement { get; set; }

    Dictionary<int, string> Announcements;

    public void InitAnnouncement(object obj)
    {
        Dictionary<int, string> tmp = new Dictionary<int, string>();
        // If obj is not a Dictionary<string, object>, the stored map ends up empty with Count 0. A
        // key that is not an integer makes int.Parse throw. Two keys that parse to the same
        // number, such as "1" and "01", make Add throw.
        if (obj is Dictionary<string, object> announDic) foreach (var e in announDic) tmp.Add(int.Parse(e.Key), e.Value.ToString());

        Announcements = tmp.OrderByDescending(r => r.Key)
            .ToDictionary(r => r.Key, r => r.Value);

        UnityEngine.Debug.Log("Announcements Count : " + Announcements.Count);
    }

    public string AnnouncementText
    {
        get
        {
            if (Announcements == null)
            {
                return string.Empty;
            }
            var sb = new StringBuilder();
            int[] keyArr = Announcements.Keys.ToArray();
            for (int i = 0; i < keyArr.Length; i++)
            {
                sb.Append(Announcements[keyArr[i]]);
                // The separator goes only between entries, so three announcements get two
                // separator lines and none trails the last.
                if (i < keyArr.Length - 1)
                {
                    sb.Append("\n-------------------------------------------------------------------------------------\n");
                }
            }
            return sb.ToString();
        }
    }
}
