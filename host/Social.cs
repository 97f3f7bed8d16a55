// The social page's jobs (groups, teams, team mail, friends, chat) the host plays by name.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Host
{
    public static partial class Program
    {
        static Job SocialJobs(string name) => name switch
        {
            "social" => SocialTabsJob,
            "team" => TeamJob,
            "teamsearch" => TeamSearchJob,
            "teammail" => TeamMailJob,
            "friend" => FriendJob,
            "chat" => ChatJob,
            "group" => GroupJob,
            _ => null,
        };

        // ---------- the job's steps ----------

        // A job as a list of steps: each is called every frame until it returns true (it has done its taps, or what it
        // waits for has come), then the next; JumpTo moves to a later step by name. True once the last step is done.
        delegate bool Step(Component main);
        static int _stepFrame;
        static string[] _stepNames;
        static bool Steps(Component main, params (string name, Step step)[] steps)
        {
            _stepNames = steps.Select(s => s.name).ToArray();
            if (JobStep == 0) _stepFrame = EngineLoop.FrameCount;
            if (JobStep >= steps.Length) return true;
            if (!steps[JobStep].step(main)) return false;
            if (_jumpTo == null) JobStep++;
            else
            {
                JobStep = Array.IndexOf(_stepNames, _jumpTo);
                _jumpTo = null;
            }
            _stepFrame = EngineLoop.FrameCount;
            return JobStep >= steps.Length;
        }
        static string _jumpTo;
        static bool JumpTo(string name) { _jumpTo = name; return true; }
        // Frames since the step began.
        static int StepFrames => EngineLoop.FrameCount - _stepFrame;

        static Component Page(string name) => ShownPage("VelviVo." + name);

        // A handler the page's button calls with an argument (a tab's index, a step): the prefab's button passes it, which
        // a plain button of the stand-in cannot, so the host calls the handler with it, and says so.
        static void TapWith(Component page, string handler, params object[] args)
        {
            Say($"the player taps the button of {page.name} that calls {handler}({string.Join(", ", args)}); the host calls it with the argument");
            try { page.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(page, new object[] { args }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }

        // An item of a page's list tapped (its row's button runs the item's Click); as in the engine, an exception in it is logged.
        static void TapItem(object item, string what)
        {
            Say($"the player taps {what}");
            try { ((UIBinding.ItemContext)item).Click(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        // What the player types into a field the page binds to one of its text properties (the field's binding sets it).
        static void TypeInto(Component page, string property, string text)
        {
            Say($"the player types \"{text}\" into {page.name}'s {property} field");
            page.GetType().GetProperty(property).SetValue(page, text);
        }

        static string Shows(object owner, params string[] properties) =>
            string.Join(" ", properties.Select(p => $"{p}={(owner?.GetType().GetProperty(p) is PropertyInfo info ? info.GetValue(owner) ?? "null" : "?")}"));

        // Taps the main page's social button; true once tapped.
        static bool OpenSocial(Component main)
        {
            if (main == null) return false;
            Say("the player taps social on MainPage");
            Tap(main, "OnTapSocial");
            return true;
        }

        // Taps the social page's tab of this sub-page type once the page shows; true once tapped.
        static bool SocialTab(string type)
        {
            var social = Page("SocialPage");
            if (social == null || StepFrames < 15) return false;
            foreach (var tab in Items(social, "BtnList"))
                if (Value(tab, "SubPageType").ToString() == type)
                {
                    TapItem(tab, $"the tab {Value(tab, "BtnTxt")} ({type}) on SocialPage");
                    return true;
                }
            return false;
        }

        // The return button of the social page, then back on the main page.
        static (string, Step)[] LeaveSocial => new (string, Step)[]
        {
            ("return", main =>
            {
                if (Page("SocialPage") is not Component social) return main != null;
                Say("the player taps return on SocialPage");
                Tap(social, "OnTapReturn");
                return true;
            }),
            ("confirm-return", main =>
            {
                if (Page("DialogPage") is Component dialog && StepFrames > 5)
                {
                    Say($"DialogPage asks {Shows(dialog, "Title", "Message")}; the player taps its right button");
                    Tap(dialog, "OnTapRightBtn");
                    return false;
                }
                if (main == null || Page("SocialPage") != null) return false;
                Say("back on MainPage");
                return true;
            }),
        };

        // What the social pages' prefabs hold beyond their serialized fields: the team chest page's member lists sit in
        // InTeam/Scroll View/Viewport/Content, which the page rebuilds by that path; a chat page's message list has its
        // padding and the prefab of each kind of message item it copies (an inactive template, as an asset is).
        static GameObject _chatItemPrefabs;
        static void BuildSocialPrefab(string location, GameObject go)
        {
            if (location == "ui_prefab_Team_Chest")
            {
                var parent = go.transform;
                foreach (var name in new[] { "InTeam", "Scroll View", "Viewport", "Content" }) parent = Child(parent, name).transform;
            }
            foreach (var list in go.GetComponentsInChildren<VelviVo.FakeChatItemMgr>(true))
            {
                list.RectOffset ??= new RectOffset();
                foreach (var field in typeof(VelviVo.FakeChatItemMgr).GetFields())
                    if (field.GetValue(list) == null && typeof(Component).IsAssignableFrom(field.FieldType) && field.FieldType.Assembly == GameAssembly)
                    {
                        if (_chatItemPrefabs == null)
                        {
                            _chatItemPrefabs = new GameObject("[chat item prefabs]");
                            _chatItemPrefabs.SetActive(false);
                            UnityEngine.Object.DontDestroyOnLoad(_chatItemPrefabs);
                        }
                        var item = Child(_chatItemPrefabs.transform, field.Name).AddComponent(field.FieldType);
                        FillSerializedFields(item, 1);
                        field.SetValue(list, item);
                    }
            }
        }

        static bool InTeam => Dravinix.ClientData.InTeam;
        static Dravinix.TeamProfile MyTeam => Dravinix.ProfileMgr.TeamProfile;
        static string TeamState => InTeam ? $"in team {MyTeam.TeamId} \"{MyTeam.TeamName}\" ({MyTeam.TeamMemberCount}/{MyTeam.TeamCount} members, type {MyTeam.TeamType}, my title {MyTeam.GetTeamTitle(Dravinix.ClientData.PlayerId)})" : "in no team";

        // ---------- social: the page and its tabs ----------

        // social: the main page's social button opens SocialPage; the player taps each of its tab buttons in turn and the
        // page shows the tab's sub-page (the team tab shows Social_NoTeam to a player in no team); the friend tab's own
        // tabs are tapped too; then the return button takes the player back to the main page.
        static int _socialTab;
        static bool SocialTabsJob(Component main) => Steps(main, new (string, Step)[]
        {
            ("open", m => { _socialTab = 0; return OpenSocial(m); }),
            ("tab", m =>
            {
                var social = Page("SocialPage");
                if (social == null || StepFrames < 20) return false;
                ReportSocialTabs(social);
                var tabs = Items(social, "BtnList");
                if (_socialTab == tabs.Count) return JumpTo("friend-tabs");
                var tab = tabs[_socialTab++];
                TapItem(tab, $"the tab {Value(tab, "BtnTxt")} ({Value(tab, "SubPageType")}) on SocialPage");
                _stepFrame = EngineLoop.FrameCount;
                return false;
            }),
            ("friend-tabs", m => SocialTab("FriendPage")),
            ("friend-tab", m =>
            {
                // The friend page's own tabs: the friend list, applies, adding, recent matches, the black list.
                if (!(Page("Social_Friend") is Component friend) || StepFrames < 20) return false;
                ReportSocialTabs(Page("SocialPage"));
                if (_socialTab == 9) return true;
                TapWith(friend, "OnTapBtn", _socialTab++ - 4);
                _stepFrame = EngineLoop.FrameCount;
                return false;
            }),
        }.Concat(LeaveSocial).ToArray());

        // The sub-pages SocialPage shows, and which tab is selected.
        static void ReportSocialTabs(Component social)
        {
            var text = "";
            foreach (var tab in Items(social, "BtnList")) text += $" {Value(tab, "SubPageType")}{(Value(tab, "Selected") is true ? "*" : "")}";
            var shown = "";
            foreach (var page in UnityEngine.Object.FindObjectsOfType<VelviVo.AbstractPage>())
                if (page.Shown && (page.name.StartsWith("Social_", StringComparison.Ordinal) || page.name.StartsWith("Friend_", StringComparison.Ordinal) || page.name == "LockPage")) shown += " " + page.name;
            Say($"SocialPage shows tabs{text} (* selected) and the sub-page(s){shown}");
        }
    }
}
