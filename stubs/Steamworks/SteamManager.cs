// Stand-in for the Steam client's manager: Steam is a platform service that is not here, so it
// is not initialised unless a test sets Initialized.
public static class SteamManager
{
    public static bool Initialized;
}
