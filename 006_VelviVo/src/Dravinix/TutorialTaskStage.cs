// The game's own enum: the daily-mission tutorial's story steps (the dialog's 0-based text index), as DailyTask_TaskCollection.PrepareForTutorial reads them.
namespace Dravinix
{
    public enum TutorialTaskStage
    {
        ClickFreeChest,
        ClickScoreChest,
        ClickPVPChest,
    }
}
