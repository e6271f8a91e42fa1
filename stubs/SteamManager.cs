// Stand-in for Steamworks.NET's SteamManager: no Steam client runs here.
public class SteamManager
{
    public static bool Initialized { get { return false; } }
}
