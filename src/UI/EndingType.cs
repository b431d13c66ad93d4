/*
 * Ways a play session can end or move to another stage.
 */
namespace Trashman.UI
{
    public enum EndingType
    {
        GameOver,
        StageClear,
        AbortMission,
        ChangeStage,
    }
}
