/*
 * Two error-action choices: no action, or reloading the view.
 */
namespace Seldavex.Mobile.BeigeWall
{
    public enum BeigeWallErrorActionType
    {
        None,
        ReloadView
    }
}
