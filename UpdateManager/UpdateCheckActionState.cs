/*
 * Stages and outcomes of an update check, including required authentication.
 */
namespace UpdateManager
{
    public enum UpdateCheckActionState
    {
        InAction,
        Success,
        Failure,
        AuthentificationRequired,
        UpdatesNotFound,
        UpdatesAvailable
    }
}
