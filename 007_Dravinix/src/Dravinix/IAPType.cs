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
		// Named by the game's files; not listed above.
		AdsIap = 20,
		AnniversaryGift = 21,
		ComeBack = 22,
		CoupleRevenge = 23,
		DIAMOND = Diamond,
		DailyGift = 24,
		Equip_Gift = EquipGift,
		ExchangeGift = 25,
		FestivalGift = 26,
		FestivalPlane = 27,
		FirstPrchse = 28,
		FirstPurchase = 29,
		Gift = 30,
		Month = 31,
		Newbie = 32,
		NewbiePlaneGift = 33,
		Plane = 34,
		PushGift = 35,
		RankCompetition = 36,
		TeamStore = 37,
		UpgradeGift = 38,
		UpgradeRecommendGift = 39,
		Week = 40,
		WeeklyCard = 41,
	}
}
