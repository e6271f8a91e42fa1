// Stand-in for Steamworks.NET: no Steam client runs here, so calls return empty values.
using System;

namespace Steamworks
{
    public sealed class Callback<T>
    {
        public delegate void DispatchDelegate(T param);

        // No Steam client: the callback never fires.
        public static Callback<T> Create(DispatchDelegate func) { return new Callback<T>(); }
    }

    public struct CSteamID
    {
        public ulong m_SteamID;

        public CSteamID(ulong id) { m_SteamID = id; }

        public override string ToString() { return m_SteamID.ToString(); }
    }

    public struct HAuthTicket
    {
        public uint m_HAuthTicket;
    }

    public enum EResult
    {
        k_EResultOK = 1
    }

    public struct GameOverlayActivated_t
    {
        public byte m_bActive;
    }

    public struct GetAuthSessionTicketResponse_t
    {
        public EResult m_eResult;
    }

    public static class SteamAPI
    {
        public static void RunCallbacks() { }
    }

    public static class SteamFriends
    {
        public static void ActivateGameOverlayToWebPage(string url) { }
        public static int GetSmallFriendAvatar(CSteamID steamIDFriend) { return 0; }
    }

    public static class SteamUser
    {
        public static CSteamID GetSteamID() { return new CSteamID(); }

        /// <summary>
        /// pTicket is never written and cbMaxTicket is ignored here, whereas Steamworks fills the
        /// buffer with the ticket and sets pcbTicket to its length.
        /// </summary>
        public static HAuthTicket GetAuthSessionTicket(byte[] pTicket, int cbMaxTicket, out uint pcbTicket)
        {
            pcbTicket = 0;
            return new HAuthTicket();
        }
    }

    public static class SteamUtils
    {
        public static string GetIPCountry() { return ""; }

        public static bool GetImageSize(int iImage, out uint pnWidth, out uint pnHeight)
        {
            pnWidth = 0;
            pnHeight = 0;
            return false;
        }

        public static bool GetImageRGBA(int iImage, byte[] pubDest, int nDestBufferSize) { return false; }
    }
}
