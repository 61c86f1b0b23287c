// Stand-in for the Steam client as Facepunch.Steamworks presents it. The user comes from the
// settings STEAM_NAME and STEAM_ID; without them Steam is not running. Lobbies live in one table
// here, and the start delivers a friend's invite through SteamMatchmaking.ReceiveInvite.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Steamworks.Data;

namespace Steamworks
{
    public struct SteamId
    {
        public ulong Value;
        public static implicit operator ulong(SteamId id) => id.Value;
        public static implicit operator SteamId(ulong value) => new SteamId { Value = value };
        public override string ToString() => Value.ToString();
    }

    public struct Friend
    {
        public SteamId Id;
        public string Name;
        public Friend(SteamId id, string name) { Id = id; Name = name; }
    }

    public static class SteamClient
    {
        public static bool IsValid { get; private set; }
        public static string Name { get; private set; }
        public static SteamId SteamId { get; private set; }

        /// <summary>
        /// This stub ignores appid and asyncCallbacks and never throws: IsValid stays false when
        /// the settings are missing. Facepunch's Init throws when Steam cannot start.
        /// </summary>
        public static void Init(uint appid, bool asyncCallbacks = true)
        {
            Name = Environment.GetEnvironmentVariable("STEAM_NAME");
            IsValid = ulong.TryParse(Environment.GetEnvironmentVariable("STEAM_ID"), out ulong id) && !string.IsNullOrEmpty(Name);
            SteamId = id;
        }

        public static void Shutdown()
        {
            IsValid = false;
            Lobby.table.Clear();
            SteamMatchmaking.ClearEvents();
        }
    }

    public static class SteamFriends
    {
        // Draws a 64×64 picture from the id: other ids give other colours, and it shades along
        // both axes. An id below the first user account's has no picture, and gets none.
        public static Task<Image?> GetLargeAvatarAsync(SteamId steamId)
        {
            if (steamId.Value < 76561197960265728UL) return Task.FromResult<Image?>(null);
            const int size = 64;
            ulong h = steamId.Value * 0x9E3779B97F4A7C15UL;
            var data = new byte[size * size * 4];
            for (int i = 0; i < size * size; i++)
            {
                data[i * 4] = (byte)(h + (ulong)(i % size * 4));
                data[i * 4 + 1] = (byte)((h >> 8) + (ulong)(i / size * 4));
                data[i * 4 + 2] = (byte)(h >> 16);
                data[i * 4 + 3] = 255;
            }
            return Task.FromResult<Image?>(new Image { Width = size, Height = size, Data = data });
        }
    }

    public static class SteamMatchmaking
    {
        public static event Action<Friend, Lobby> OnLobbyInvite;

        internal static void ClearEvents() => OnLobbyInvite = null;

        public static Task<Lobby?> CreateLobbyAsync(int maxMembers = 2) => Task.FromResult<Lobby?>(Lobby.Create(SteamClient.SteamId, maxMembers));

        // A friend invites the user to the friend's own new lobby.
        public static void ReceiveInvite(Friend friend)
        {
            Lobby lobby = Lobby.Create(friend.Id, 4);
            lobby.SetJoinable(true);
            OnLobbyInvite?.Invoke(friend, lobby);
        }
    }
}

namespace Steamworks.ServerList { }

namespace Steamworks.Data
{
    public enum RoomEnter { Success = 1, DoesntExist, NotAllowed, Full }

    public struct Lobby
    {
        internal class State { public bool isPublic, joinable; public int max; public HashSet<ulong> members = new HashSet<ulong>(); }
        internal static readonly Dictionary<ulong, State> table = new Dictionary<ulong, State>();
        static ulong lastId = 109775240000000000;

        public SteamId Id;
        public Lobby(SteamId id) { Id = id; }
        public override string ToString() => "Lobby " + Id;

        internal static Lobby Create(SteamId owner, int max)
        {
            var lobby = new Lobby(++lastId);
            table[lobby.Id] = new State { max = max, members = { owner } };
            return lobby;
        }

        public bool SetPublic() => table.TryGetValue(Id, out var s) && (s.isPublic = true);

        public bool SetJoinable(bool joinable)
        {
            if (!table.TryGetValue(Id, out var s)) return false;
            s.joinable = joinable;
            return true;
        }

        /// <summary>
        /// Join checks only this process's lobby table, with no network call, testing in order for
        /// a missing lobby, a closed one and a full one.
        /// </summary>
        public Task<RoomEnter> Join()
        {
            table.TryGetValue(Id, out var s);
            RoomEnter result = s == null ? RoomEnter.DoesntExist : !s.joinable ? RoomEnter.NotAllowed : s.members.Count >= s.max ? RoomEnter.Full : RoomEnter.Success;
            if (result == RoomEnter.Success) s.members.Add(SteamClient.SteamId);
            return Task.FromResult(result);
        }

        public void Leave()
        {
            if (table.TryGetValue(Id, out var s) && s.members.Remove(SteamClient.SteamId) && s.members.Count == 0) table.Remove(Id);
        }
    }

    public struct Color { public byte r, g, b, a; }

    public struct Image
    {
        public uint Width, Height;
        public byte[] Data;

        public Color GetPixel(int x, int y)
        {
            int i = (y * (int)Width + x) * 4;
            return new Color { r = Data[i], g = Data[i + 1], b = Data[i + 2], a = Data[i + 3] };
        }
    }
}
