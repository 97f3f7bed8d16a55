/*
 * Shows the player's equipment lottery history. Each record pairs an encoded equipment id with a
 * timestamp. On bring-in the records are sorted by timestamp, and each one is decoded into an
 * equipment name, an effect with its percentage and a formatted time on a LotteryRecordItem row.
 * NoItem drives the empty state when there are no records.
 */
using System;
using System.Linq;
using UIBinding;
using Dravinix;

namespace VelviVo
{
    /// <summary>
    /// One bindable row of the history list: time, equipment name and effect text.
    /// </summary>
    public class LotteryRecordItem : ItemContext
    {
        #region Bindings
        
        public string Time
        {
            get => _privateTimeProperty.GetValue();
            set => _privateTimeProperty.SetValue(value);
        }
        public string Name
        {
            get => _privateNameProperty.GetValue();
            set => _privateNameProperty.SetValue(value);
        }
        
        public string Attr
        {
            get => _privateAttrProperty.GetValue();
            set => _privateAttrProperty.SetValue(value);
        }
        
        private readonly Property<string> _privateTimeProperty = new Property<string>();
        private readonly Property<string> _privateNameProperty = new Property<string>();
        private readonly Property<string> _privateAttrProperty = new Property<string>();
        #endregion Bindings
    }
    
    public class PopPage_LotteryRecord : AbstractPage
    {
        #region Bindings

        public string Title
        {
            get => _privateTitleProperty.GetValue();
            set => _privateTitleProperty.SetValue(value);
        }
        
        public bool NoItem
        {
            get => _privateNoItemProperty.GetValue();
            set => _privateNoItemProperty.SetValue(value);
        }

        public Collection<LotteryRecordItem> ItemList => _privateItemList;

        private readonly Property<string> _privateTitleProperty = new Property<string>();
        private readonly Property<bool> _privateNoItemProperty = new Property<bool>();
        private readonly Collection<LotteryRecordItem> _privateItemList = new Collection<LotteryRecordItem>();
        #endregion Bindings

        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("LotteryRecord"));
            var record = ProfileMgr.EquipLotteryProfile.GetEquipRecord();
            // NoItem is true only for an empty record list, and sorting is skipped in that case.
            NoItem = record.Count <= 0;
            if (!NoItem)
            {
                // Sorted on the timestamp, Item2, using the given comparison.
                DravinixExtensions.BubbleSort(record,(x,y) => x.Item2 < y.Item2);
            }
            
            for (int i=0;i<record.Count;++i)
            {
                var rec = record[i];
                // Each row is fetched from ItemList by its index through UIBindingHelper.GetItem.
                var item = UIBindingHelper.GetItem<LotteryRecordItem>(i,ItemList);
                
                item.Name = LocalizeUtils.GetEquipmentName(Dravinix.EquipmentRecordIndexDetail.DissectToDetail(rec.Item1),true,false);
                // The encoded id is split into equipment type, code, level, index within the level
                // and effect index, which select the effect and its value from the equipment
                // attribute config.
                var recordIdx = Dravinix.EquipmentRecordIndexDetail.DissectToDetail(rec.Item1);
                var effect = CfgDataCollection.GetEquipmentAttrCfgData().GetEquipmentEffect(recordIdx.equipType,recordIdx.effectIdx);
                var eft = CfgDataCollection.GetEquipmentAttrCfgData().GetEquipmentAttrValue(recordIdx.code,
                    recordIdx.level, recordIdx.idxInLevel, recordIdx.effectIdx);
                // The value is multiplied by 100 and shown as a percentage after the effect name,
                // so 0.25 becomes "+25%".
                item.Attr = LocalizeUtils.GetEquipmentEffect(effect) + "+" + (eft * 100).ToString() + "%";
                // The time is formatted as year.month.day followed by hour:minute in 24-hour form.
                item.Time =string.Format("{0:yyyy.MM.dd HH:mm}",rec.Item2);
            }
        }
    }
}
