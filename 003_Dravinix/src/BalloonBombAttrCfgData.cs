/*
 * Turns a JSON object keyed by level number into an array of BalloonBombAttr, with armor, dmg and
 * gold defaulting to 0 when absent. Lookups scan that array for the first entry whose level
 * matches.
 */
using System.Collections.Generic;
using System.Linq;
using Dravinix.MiniJSON;

namespace Dravinix
{
public class BalloonBombAttrCfgData : TextCfgData
{
    private BalloonBombAttr[] _balloonBombAttrList;

    public override string ConfigFileName
    {
        get { return "etcUnit_balloonBomb"; }
    }

    protected override void Load(string txt)
    {
        LoadBalloonBombAttr(txt);
    }

    private void LoadBalloonBombAttr(string txt)
    {
        var jdict = Json.Deserialize(txt) as Dictionary<string, object>;
        var list = new List<BalloonBombAttr>();
        foreach (var levelItemPair in jdict)
        {
            var jsonItem = levelItemPair.Value as Dictionary<string, object>;
            // Values that are not JSON objects are skipped without error.
            if (null != jsonItem)
            {
                var attr = new BalloonBombAttr();
                // Each key must parse as an integer, or int.Parse throws FormatException.
                attr.level = int.Parse(levelItemPair.Key);
                attr.armor = DataUtil.TryGetInt(jsonItem, "armor", 0);
                attr.damage = DataUtil.TryGetInt(jsonItem, "dmg", 0);
                attr.gold = DataUtil.TryGetInt(jsonItem, "gold", 0);
                list.Add(attr);
            }
        }
        _balloonBombAttrList = list.ToArray();
    }

    public BalloonBombAttr GetBalloonBombAttr(int level)
    {
        // Linear search; an unknown level returns the type's default value.
        return _balloonBombAttrList.FirstOrDefault(item => item.level == level);
    }
}
}
