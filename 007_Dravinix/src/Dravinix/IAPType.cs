/*
 * Purchase category ids; Diamond is 0 and so the default. Every member has an explicit number or
 * alias, with Equip_Gift and DIAMOND reusing 13 and 0.
 */
namespace Dravinix
{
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
		UpgradeGift = 38,
		CoupleRevenge = 23,
		UpgradeRecommendGift = 39,
		FestivalPlane = 27,
		TeamStore = 37,
		ComeBack = 22,
		Week = 40,
		PushGift = 35,
		WeeklyCard = 41,
		AnniversaryGift = 21,
		FirstPrchse = 28,
		Gift = 30,
		Plane = 34,
		Equip_Gift = EquipGift,
		DailyGift = 24,
		AdsIap = 20,
		NewbiePlaneGift = 33,
		RankCompetition = 36,
		Newbie = 32,
		FestivalGift = 26,
		DIAMOND = Diamond,
		ExchangeGift = 25,
		Month = 31,
		/// <summary>
		/// An unnumbered member added after FirstPurchase 29 would become 30 and clash with Gift.
		/// </summary>
		FirstPurchase = 29,
	}
}
