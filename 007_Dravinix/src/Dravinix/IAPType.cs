namespace Dravinix
{
	/// <summary>
	/// Purchase categories with explicit ids starting at 0 (Diamond).
	/// </summary>
	public enum IAPType
	{
		Diamond = 0,
		NewPlayerGift = 1,
		MonthlyCard = 2,
		HolidayGift = 3,
		PlaneGift = 4,
		TeamGift = 5,
		UpgradeOffer = 6,
		WeeklyGift = 7,
		BlueprintGift = 8,
		SeasonManual = 9,
		ReturnGift = 10,
		GoodFortune = 11,
		NewbieGift = 12,
		EquipGift = 13,
		Ticket = 14,
		FirstChargeGift = 15,
		TriggerBlueprintGift = 16,
		TriggerResearchGift = 17,
		SprintGift = 18,
		AirbaseWorker = 19,
	}
}
