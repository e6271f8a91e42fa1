/*
 * Persists a player's career statistics and personal match history as text that is encrypted with
 * AES-CBC and authenticated with HMAC-SHA256, and reads them back on load. Career stats travel as
 * tab-separated rows written by BuildCareerTsvContent and read by ParseCareerTsvLines, whose
 * column positions must stay in step; both pass through EncryptCareerPayload and
 * TryDecryptCareerPayload. SavePersonalData avoids overwriting a longer history on disk, sorts the
 * list, writes it, then rebuilds the day buckets and saves career stats.
 * RecordMatchToPersonalHistory appends one record per finished match the local player took part in
 * and triggers that save. Host-side helpers strip admin rights when auto-admin turns off and drop
 * votes from departed players.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public partial class StatsManager : MonoBehaviour
{
    /// <summary>
    /// Produces "HG2C2:" + Base64(iv | tag | cipher): a fresh 16-byte IV, a 32-byte HMAC tag and
    /// the AES-256-CBC ciphertext. TryDecryptCareerPayload reads exactly this layout, so segment
    /// order and sizes must change together.
    /// </summary>
    private static string EncryptCareerPayload(string plainText)
    {
        byte[] encKey, macKey;
        // One key encrypts and the other signs; decryption must fetch the same pair from
        // GetCareerCryptoKeys.
        GetCareerCryptoKeys(out encKey, out macKey);

        // A null input is encrypted as empty text, so the result still holds one padded 16-byte
        // block.
        byte[] plain = Encoding.UTF8.GetBytes(plainText ?? string.Empty);
        // A new random IV per call means saving the same text twice gives different output.
        byte[] iv = new byte[16];
        using (RandomNumberGenerator rng = new RNGCryptoServiceProvider())
        {
            rng.GetBytes(iv);
        }

        byte[] cipher;
        using (RijndaelManaged aes = new RijndaelManaged())
        {
            aes.KeySize = 256;
            aes.BlockSize = 128;
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            aes.Key = encKey;
            aes.IV = iv;
            using (var ms = new MemoryStream())
            using (var cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
            {
                cs.Write(plain, 0, plain.Length);
                // FlushFinalBlock writes the PKCS7 padding and the stream is read only after it,
                // so the ciphertext length is always a multiple of 16.
                cs.FlushFinalBlock();
                cipher = ms.ToArray();
            }
        }

        // The MAC covers IV and ciphertext together, so changing either makes the tag check fail
        // on load.
        byte[] macInput = new byte[iv.Length + cipher.Length];
        Buffer.BlockCopy(iv, 0, macInput, 0, iv.Length);
        Buffer.BlockCopy(cipher, 0, macInput, iv.Length, cipher.Length);
        byte[] tag;
        using (HMACSHA256 hmac = new HMACSHA256(macKey))
        {
            tag = hmac.ComputeHash(macInput);
        }

        byte[] blob = new byte[iv.Length + tag.Length + cipher.Length];
        Buffer.BlockCopy(iv, 0, blob, 0, iv.Length);
        Buffer.BlockCopy(tag, 0, blob, iv.Length, tag.Length);
        Buffer.BlockCopy(cipher, 0, blob, iv.Length + tag.Length, cipher.Length);

        return "HG2C2:" + Convert.ToBase64String(blob);
    }

    private static bool TryDecryptCareerPayload(string rawContent, out string plainText)
    {
        plainText = string.Empty;
        // Every failure returns false with plainText empty; callers treat false as a missing,
        // corrupt or altered file.
        if (string.IsNullOrEmpty(rawContent)) return false;

        try
        {
            string trimmed = rawContent.Trim();
            if (!trimmed.StartsWith("HG2C2:")) return false;

            // Substring(6) drops the six-character prefix; invalid Base64 throws and lands in the
            // catch, which returns false.
            byte[] blob = Convert.FromBase64String(trimmed.Substring(6).Trim());
            // 64 bytes is the smallest valid blob: 16 IV + 32 tag + one 16-byte cipher block.
            // Anything shorter would also give a zero or negative cipher length below.
            if (blob == null || blob.Length < 64) return false;

            byte[] encKey, macKey;
            GetCareerCryptoKeys(out encKey, out macKey);

            int ivLen = 16;
            int tagLen = 32;
            int cipherLen = blob.Length - ivLen - tagLen;

            byte[] iv = new byte[ivLen];
            byte[] tag = new byte[tagLen];
            byte[] cipher = new byte[cipherLen];
            Buffer.BlockCopy(blob, 0, iv, 0, ivLen);
            Buffer.BlockCopy(blob, ivLen, tag, 0, tagLen);
            Buffer.BlockCopy(blob, ivLen + tagLen, cipher, 0, cipherLen);

            byte[] macInput = new byte[iv.Length + cipher.Length];
            Buffer.BlockCopy(iv, 0, macInput, 0, iv.Length);
            Buffer.BlockCopy(cipher, 0, macInput, iv.Length, cipher.Length);

            byte[] calcTag;
            using (HMACSHA256 hmac = new HMACSHA256(macKey))
            {
                calcTag = hmac.ComputeHash(macInput);
            }

            // Differences are OR-ed over all 32 bytes instead of returning at the first mismatch,
            // so the loop always runs its full length. Decryption runs only after the tags match.
            int diff = 0;
            for (int i = 0; i < tagLen; i++) diff |= tag[i] ^ calcTag[i];
            if (diff != 0) return false;

            byte[] plain;
            using (RijndaelManaged aes = new RijndaelManaged())
            {
                aes.KeySize = 256;
                aes.BlockSize = 128;
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                aes.Key = encKey;
                aes.IV = iv;
                using (var ms = new MemoryStream())
                using (var cs = new CryptoStream(ms, aes.CreateDecryptor(), CryptoStreamMode.Write))
                {
                    cs.Write(cipher, 0, cipher.Length);
                    // Bad padding makes FlushFinalBlock throw, and the catch turns that into
                    // false.
                    cs.FlushFinalBlock();
                    plain = ms.ToArray();
                }
            }

            plainText = Encoding.UTF8.GetString(plain);
            return true;
        }
        catch
        {
            plainText = string.Empty;
            return false;
        }
    }

    /// <summary>
    /// Builds the plain career text: a "#HG2_CAREER_V1" header carrying careerMatchesPlayed, then
    /// one 37-column tab-separated row per player in careerStatsList order. Invariant culture keeps
    /// '.' as the decimal separator whatever the system locale, so the text reads the same
    /// everywhere.
    /// </summary>
    private string BuildCareerTsvContent()
    {
        StringBuilder sb = new StringBuilder();
        sb.AppendLine("#HG2_CAREER_V1\t" + careerMatchesPlayed.ToString(CultureInfo.InvariantCulture));
        if (careerStatsList != null)
        {
            var ci = CultureInfo.InvariantCulture;
            for (int i = 0; i < careerStatsList.Count; i++)
            {
                RoomPlayerStats s = careerStatsList[i];

                string formStr = FormatFormPlain(s.recentForm);
                // A "-" placeholder for empty form is stored as an empty column, which the parser
                // reads as no form.
                if (formStr == "-") formStr = string.Empty;

                StringBuilder ratings = new StringBuilder();
                if (s.recentRatings != null)
                    for (int r = 0; r < s.recentRatings.Count; r++)
                    {
                        if (r > 0) ratings.Append(',');
                        // Ratings join with commas at two decimals each, e.g. [7.5, 6] becomes
                        // "7.50,6.00".
                        ratings.Append(s.recentRatings[r].ToString("0.00", ci));
                    }

                StringBuilder allyB = new StringBuilder();
                if (s.allyMatches != null)
                {
                    bool first = true;
                    // Each ally entry is key~matches:wins and entries join with '|'. Entries with
                    // zero or negative matches or an empty encoded key are skipped, and a missing
                    // win count is written as 0.
                    foreach (KeyValuePair<string, int> kv in s.allyMatches)
                    {
                        if (kv.Value <= 0) continue;
                        string k = EncodeH2HKey(kv.Key);
                        if (string.IsNullOrEmpty(k)) continue;
                        int w = 0;
                        if (s.allyWins != null) s.allyWins.TryGetValue(kv.Key, out w);
                        if (!first) allyB.Append('|');
                        first = false;
                        allyB.Append(k).Append('~').Append(kv.Value.ToString(ci)).Append(':').Append(w.ToString(ci));
                    }
                }
                StringBuilder oppB = new StringBuilder();
                if (s.oppMatches != null)
                {
                    bool first = true;
                    foreach (KeyValuePair<string, int> kv in s.oppMatches)
                    {
                        if (kv.Value <= 0) continue;
                        string k = EncodeH2HKey(kv.Key);
                        if (string.IsNullOrEmpty(k)) continue;
                        int w = 0;
                        int l = 0;
                        if (s.oppWins != null) s.oppWins.TryGetValue(kv.Key, out w);
                        if (s.oppLosses != null) s.oppLosses.TryGetValue(kv.Key, out l);
                        if (!first) oppB.Append('|');
                        first = false;
                        // Opponent entries add a loss count, e.g. "k~5:3:1" for 5 matches, 3 wins
                        // and 1 loss.
                        oppB.Append(k).Append('~').Append(kv.Value.ToString(ci)).Append(':').Append(w.ToString(ci)).Append(':').Append(l.ToString(ci));
                    }
                }
                // Column order from here is the contract with ParseCareerTsvLines: 0 key, 1 nick,
                // 2 country, 3–15 integer counters, 16–18 possession, distance and play time,
                // 19–26 records and totals, 27 form, 28 ratings, 29 allies, 30 opponents, 31–36
                // tournament counters. Text fields pass through SanitizeTsv first.
                sb.Append(SanitizeTsv(s.key)).Append('\t');
                sb.Append(SanitizeTsv(s.nick)).Append('\t');
                sb.Append(SanitizeTsv(s.countryCode)).Append('\t');
                sb.Append(s.matches.ToString(ci)).Append('\t');
                sb.Append(s.wins.ToString(ci)).Append('\t');
                sb.Append(s.draws.ToString(ci)).Append('\t');
                sb.Append(s.losses.ToString(ci)).Append('\t');
                sb.Append(s.mvps.ToString(ci)).Append('\t');
                sb.Append(s.goals.ToString(ci)).Append('\t');
                sb.Append(s.assists.ToString(ci)).Append('\t');
                sb.Append(s.ownGoals.ToString(ci)).Append('\t');
                sb.Append(s.kicks.ToString(ci)).Append('\t');
                sb.Append(s.accurateKicks.ToString(ci)).Append('\t');
                sb.Append(s.ballSteals.ToString(ci)).Append('\t');
                sb.Append(s.ballLosses.ToString(ci)).Append('\t');
                sb.Append(s.ballReceptions.ToString(ci)).Append('\t');
                sb.Append(s.possessionTime.ToString("0.##", ci)).Append('\t');
                sb.Append(s.distance.ToString("0.##", ci)).Append('\t');
                sb.Append(s.playTime.ToString("0.##", ci)).Append('\t');
                sb.Append(s.hatTricks.ToString(ci)).Append('\t');
                sb.Append(s.bestMatchGoals.ToString(ci)).Append('\t');
                sb.Append(s.bestMatchRating.ToString("0.00", ci)).Append('\t');
                sb.Append(s.bestMatchPoints.ToString("0.##", ci)).Append('\t');
                sb.Append(s.currentWinStreak.ToString(ci)).Append('\t');
                sb.Append(s.bestWinStreak.ToString(ci)).Append('\t');
                sb.Append(s.totalRating.ToString("0.000", ci)).Append('\t');
                sb.Append(s.totalPoints.ToString("0.##", ci)).Append('\t');
                sb.Append(formStr).Append('\t');
                sb.Append(ratings).Append('\t');
                sb.Append(allyB).Append('\t');
                sb.Append(oppB).Append('\t');
                sb.Append(s.tourneyMatches.ToString(ci)).Append('\t');
                sb.Append(s.tourneyWins.ToString(ci)).Append('\t');
                sb.Append(s.tourneyFinals.ToString(ci)).Append('\t');
                sb.Append(s.tourneyFinalsWon.ToString(ci)).Append('\t');
                sb.Append(s.tourneySemis.ToString(ci)).Append('\t');
                sb.Append(s.tourneyThirds.ToString(ci)).AppendLine();
            }
        }
        return sb.ToString();
    }

    /// <summary>
    /// Adds players from career text to careerStatsMap and careerStatsList without clearing them
    /// first. A key already present keeps its existing entry, and later duplicates in the text are
    /// ignored. Rows need at least 27 columns; columns 27 to 36 are read only when present, so
    /// shorter rows still load with empty form, ratings, head-to-head and tournament data.
    /// </summary>
    private void ParseCareerTsvLines(string[] lines)
    {
        if (lines == null) return;
        for (int i = 0; i < lines.Length; i++)
        {
            string line = lines[i];
            if (string.IsNullOrEmpty(line)) continue;

            if (line.StartsWith("#HG2_CAREER_V1"))
            {
                string[] m = line.Split('\t');
                // A header without a count column leaves careerMatchesPlayed unchanged; an
                // unparseable count sets it to 0.
                if (m.Length >= 2) careerMatchesPlayed = ParseIntSafe(m[1], 0);
                continue;
            }
            string[] cols = line.Split('\t');
            // A row whose first column is exactly "S" is never read as a player row, however many
            // columns it has.
            if (cols.Length >= 1 && cols[0] == "S") continue;
            if (cols.Length < 27) continue;

            string key = cols[0];
            if (string.IsNullOrEmpty(key) || careerStatsMap.ContainsKey(key)) continue;

            RoomPlayerStats s = new RoomPlayerStats();
            s.key = key;
            s.nick = cols[1];
            s.countryCode = cols[2];
            s.matches = ParseIntSafe(cols[3], 0);
            s.wins = ParseIntSafe(cols[4], 0);
            s.draws = ParseIntSafe(cols[5], 0);
            s.losses = ParseIntSafe(cols[6], 0);
            s.mvps = ParseIntSafe(cols[7], 0);
            s.goals = ParseIntSafe(cols[8], 0);
            s.assists = ParseIntSafe(cols[9], 0);
            s.ownGoals = ParseIntSafe(cols[10], 0);
            s.kicks = ParseIntSafe(cols[11], 0);
            s.accurateKicks = ParseIntSafe(cols[12], 0);
            s.ballSteals = ParseIntSafe(cols[13], 0);
            s.ballLosses = ParseIntSafe(cols[14], 0);
            s.ballReceptions = ParseIntSafe(cols[15], 0);
            s.possessionTime = ParseFloatSafe(cols[16], 0f);
            s.distance = ParseFloatSafe(cols[17], 0f);
            s.playTime = ParseFloatSafe(cols[18], 0f);
            s.hatTricks = ParseIntSafe(cols[19], 0);
            s.bestMatchGoals = ParseIntSafe(cols[20], 0);
            s.bestMatchRating = ParseFloatSafe(cols[21], 0f);
            s.bestMatchPoints = ParseFloatSafe(cols[22], 0f);
            s.currentWinStreak = ParseIntSafe(cols[23], 0);
            s.bestWinStreak = ParseIntSafe(cols[24], 0);
            s.totalRating = ParseFloatSafe(cols[25], 0f);
            s.totalPoints = ParseFloatSafe(cols[26], 0f);
            if (cols.Length >= 28 && !string.IsNullOrEmpty(cols[27]))
            {
                string fs = cols[27];
                for (int f = 0; f < fs.Length; f++)
                {
                    char ch = fs[f];
                    // Only W, R and P are kept; any other character is dropped.
                    if (ch != 'W' && ch != 'R' && ch != 'P') continue;
                    s.recentForm.Add(ch);
                }
            }
            if (cols.Length >= 29 && !string.IsNullOrEmpty(cols[28]))
            {
                string[] parts = cols[28].Split(',');
                for (int r = 0; r < parts.Length; r++)
                {
                    // The -1 default marks unparseable entries so they are dropped, and negative
                    // stored ratings are dropped as well.
                    float rr = ParseFloatSafe(parts[r], -1f);
                    if (rr >= 0f) s.recentRatings.Add(rr);
                }
            }
            if (cols.Length >= 30 && !string.IsNullOrEmpty(cols[29]))
            {
                string[] parts = cols[29].Split('|');
                for (int r = 0; r < parts.Length; r++)
                {
                    int sep = parts[r].IndexOf('~');
                    // sep <= 0 skips both entries with no '~' and entries with an empty key before
                    // it.
                    if (sep <= 0) continue;
                    string ek = DecodeH2HKey(parts[r].Substring(0, sep));
                    string rest = parts[r].Substring(sep + 1);
                    string[] nums = rest.Split(':');
                    if (nums.Length < 2 || string.IsNullOrEmpty(ek)) continue;
                    int m = ParseIntSafe(nums[0], 0);
                    int w = ParseIntSafe(nums[1], 0);
                    // Entries with zero matches are not restored, matching the writer, which never
                    // emits them.
                    if (m <= 0) continue;
                    s.allyMatches[ek] = m;
                    s.allyWins[ek] = w;
                }
            }
            if (cols.Length >= 31 && !string.IsNullOrEmpty(cols[30]))
            {
                string[] parts = cols[30].Split('|');
                for (int r = 0; r < parts.Length; r++)
                {
                    int sep = parts[r].IndexOf('~');
                    if (sep <= 0) continue;
                    string ok = DecodeH2HKey(parts[r].Substring(0, sep));
                    string rest = parts[r].Substring(sep + 1);
                    string[] nums = rest.Split(':');
                    if (nums.Length < 3 || string.IsNullOrEmpty(ok)) continue;
                    int m = ParseIntSafe(nums[0], 0);
                    int w = ParseIntSafe(nums[1], 0);
                    int l = ParseIntSafe(nums[2], 0);
                    if (m <= 0) continue;
                    s.oppMatches[ok] = m;
                    s.oppWins[ok] = w;
                    s.oppLosses[ok] = l;
                }
            }
            // The six tournament counters load only when all of columns 31–36 exist; otherwise
            // they keep their defaults.
            if (cols.Length >= 37)
            {
                s.tourneyMatches = ParseIntSafe(cols[31], 0);
                s.tourneyWins = ParseIntSafe(cols[32], 0);
                s.tourneyFinals = ParseIntSafe(cols[33], 0);
                s.tourneyFinalsWon = ParseIntSafe(cols[34], 0);
                s.tourneySemis = ParseIntSafe(cols[35], 0);
                s.tourneyThirds = ParseIntSafe(cols[36], 0);
            }

            careerStatsMap[key] = s;
            careerStatsList.Add(s);
        }

        // Sorting runs once after all rows are added, and it covers entries that were already in
        // the list.
        SortStatsList(careerStatsList);
    }

    /// <summary>
    /// Writes a readable copy of career stats next to the encrypted file. If CareerStats.dat exists
    /// but fails decryption, an error toast is shown and nothing is written. If it is absent, the
    /// current in-memory stats are exported instead. The copy is UTF-8 with a byte-order mark.
    /// </summary>
    private void ExportDecryptedCareerStats()
    {
        try
        {
            string dir = GetStatsDirectory();
            string src = Path.Combine(dir, "CareerStats.dat");
            
            string plain;
            if (File.Exists(src))
            {
                if (!TryDecryptCareerPayload(File.ReadAllText(src, Encoding.UTF8), out plain))
                {
                    ShowStatsToast("✗ Błąd: plik CareerStats.dat jest uszkodzony lub zmodyfikowany!", 3.5f);
                    return;
                }
            }
            else
            {
                plain = BuildCareerTsvContent();
            }

            string dst = Path.Combine(dir, "CareerStats_odszyfrowane.tsv");
            File.WriteAllText(dst, plain, new UTF8Encoding(true));
            ShowStatsToast("✓ Odszyfrowano do: HeadGoal2_Stats/CareerStats_odszyfrowane.tsv", 3.5f);
        }
        catch
        {
            // Any exception, for example from the directory lookup or the file write, shows a
            // shorter failure toast instead.
            ShowStatsToast("✗ Nie udało się odszyfrować statystyk Kariery", 2.5f);
        }
    }

    /// <summary>
    /// On the host, strips admin rights once at the moment auto-admin switches from on to off. Off
    /// the server, or with no game manager or player array, the baseline is reset, so the next
    /// valid call only records the current state.
    /// </summary>
    private void UpdateAutoAdminMonitor()
    {
        if (!Network.isServer ||
            GameManager.instance == null ||
            GameManager.instance.players == null)
        {
            lastAutoAdminInit = false;
            return;
        }

        bool current = GameManager.instance.autoAdmin;
        // The first call after a reset only records a baseline. If auto-admin is already off at
        // that point, nobody loses rights.
        if (!lastAutoAdminInit)
        {
            lastAutoAdminInit = true;
            lastAutoAdminState = current;
            return;
        }

        if (lastAutoAdminState && !current)
        {
            int removed = 0;
            // The loop starts at index 1, so the player in slot 0 is never stripped. Empty, absent
            // and non-admin slots are passed over.
            for (int i = 1; i < GameManager.instance.players.Length; i++)
            {
                CPlayer p = GameManager.instance.players[i];
                if (p == null || !p.exist || !p.isAdmin) continue;
                GameManager.instance.ChangeAdminRightsAt(i, false);
                removed++;
            }
            // The chat notice is sent only when at least one player actually lost rights.
            if (removed > 0)
                SendChatSystemLine(
                    string.Format("^6[AUTO-ADMIN] ^0Wyłączono — odebrano admina (^4{0}^0 graczom).", removed));
        }

        // Updating the baseline on every call lets a later on-to-off switch trigger another sweep.
        lastAutoAdminState = current;
    }

    /// <summary>
    /// Formats seconds for display: 125 becomes "2m 05s", 45 becomes "45s", and negatives are
    /// clamped to "0s".
    /// </summary>
    private static string FormatCooldownSec(int totalSec)
    {
        if (totalSec < 0) totalSec = 0;
        int min = totalSec / 60;
        int sec = totalSec % 60;
        if (min > 0) return string.Format("{0}m {1:00}s", min, sec);
        return sec.ToString(CultureInfo.InvariantCulture) + "s";
    }

    /// <summary>
    /// Removes votes whose player index is out of range or whose slot is empty or no longer exists.
    /// Both lists are walked from the end so RemoveAt does not shift entries not yet checked.
    /// </summary>
    private void PruneDisconnectedVoteEntries()
    {
        if (GameManager.instance == null || GameManager.instance.players == null) return;
        if (voteYesVoters != null)
        {
            for (int i = voteYesVoters.Count - 1; i >= 0; i--)
            {
                int idx = voteYesVoters[i];
                if (idx < 0 || idx >= GameManager.instance.players.Length ||
                    GameManager.instance.players[idx] == null || !GameManager.instance.players[idx].exist)
                    voteYesVoters.RemoveAt(i);
            }
        }
        if (voteNoVoters != null)
        {
            for (int i = voteNoVoters.Count - 1; i >= 0; i--)
            {
                int idx = voteNoVoters[i];
                if (idx < 0 || idx >= GameManager.instance.players.Length ||
                    GameManager.instance.players[idx] == null || !GameManager.instance.players[idx].exist)
                    voteNoVoters.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Returns an empty string when cols is null or the index is outside the array, so callers can
    /// read optional trailing columns without length checks.
    /// </summary>
    private static string Col(string[] cols, int idx)
    {
        if (cols == null || idx < 0 || idx >= cols.Length) return string.Empty;
        return cols[idx];
    }

    /// <summary>TSV is row-based: a raw newline inside a field breaks every following saved match.</summary>
    private static string SanitizeMatchField(string s)
    {
        if (string.IsNullOrEmpty(s)) return string.Empty;
        StringBuilder sb = new StringBuilder(s.Length);
        for (int i = 0; i < s.Length; i++)
        {
            char ch = s[i];
            // Tabs become spaces too, since a tab would shift every later column of the row.
            if (ch == '\t' || ch == '\r' || ch == '\n') { sb.Append(' '); continue; }
            sb.Append(ch);
        }
        return sb.ToString();
    }

    /// <summary>Stabilny klucz konta = znormalizowany nick gracza (jak w RoomPlayerStats / CareerStats).</summary>
    public static string NormalizeLocalKey()
    {
        if (GameManager.instance == null || GameManager.instance.localPlayer == null) return string.Empty;
        string nick = GameManager.instance.localPlayer.nick;
        if (string.IsNullOrEmpty(nick)) return string.Empty;
        return NormalizeNickKey(nick);
    }

    /// <summary>Czy podany klucz tabeli statystyk odpowiada kontu lokalnemu (nick po poprawkach).</summary>
    public static bool IsLocalPlayerKey(string key)
    {
        if (string.IsNullOrEmpty(key)) return false;
        // Both sides must be non-empty to match; with no local player the result is false.
        string local = NormalizeLocalKey();
        if (!string.IsNullOrEmpty(local)) return local == key;
        return false;
    }

    /// <summary>
    /// Writes the local player's history and profile to MatchHistory_&lt;key&gt;.dat through
    /// EncryptCareerPayload, then saves career stats. Any exception is swallowed without retry, and
    /// forceHistorySave then stays set.
    /// </summary>
    private void SavePersonalData()
    {
        try
        {
            // With no records and no profile matches nothing is written, so an empty session never
            // creates or overwrites a file.
            if ((matchHistory == null || matchHistory.Count == 0) &&
                (localProfile == null || localProfile.matches <= 0))
                return;

            string dir = GetStatsDirectory();
            if (string.IsNullOrEmpty(dir)) return;

            string local = NormalizeLocalKey();
            // Without a live local nick, the key remembered from an earlier load or save is used;
            // with neither, the save is abandoned.
            if (string.IsNullOrEmpty(local)) local = localPlayerKey ?? string.Empty;
            if (string.IsNullOrEmpty(local)) return;

            localPlayerKey = local;
            if (matchHistory == null) matchHistory = new List<MatchRecord>();

            /* Ochrona: jeśli na dysku jest więcej meczów (np. deferred load nie zdążył),
             * zrób pełny dwufazowy reload zamiast zapisywać mniejszą listę i wypłukać historię. */
            int minExpected = lastSavedRecordCount;
            // The minimum expected count is the larger of lastSavedRecordCount and the count in
            // the disk file's header; an unreadable file leaves it at lastSavedRecordCount.
            // Example: last saved 10, header 25, memory 3, so a reload is attempted before
            // writing.
            try
            {
                string diskTry = Path.Combine(dir, "MatchHistory_" + SafeFileKey(local) + ".dat");
                if (File.Exists(diskTry))
                {
                    string plainTry;
                    if (TryDecryptCareerPayload(File.ReadAllText(diskTry, Encoding.UTF8), out plainTry))
                    {
                        int nlTry = plainTry.IndexOf('\n');
                        string headTry = nlTry > 0 ? plainTry.Substring(0, nlTry) : plainTry;
                        string[] cTry = headTry.Split('\t');
                        if (cTry.Length >= 2 && cTry[0].StartsWith("#HG2_HIST_V2"))
                        {
                            int head = ParseIntSafe(cTry[1], 0);
                            if (head > minExpected) minExpected = head;
                        }
                    }
                }
            }
            catch { }

            // forceHistorySave bypasses this check and lets a shorter list be written. Otherwise,
            // if the list is still short after the deferred load, the file is read directly.
            // Either way the save then goes on with whatever list results.
            if (!forceHistorySave && minExpected > 0 && matchHistory.Count < minExpected)
            {
                TryLoadPersonalDataDeferred();
                if (matchHistory.Count < minExpected)
                {
                    try
                    {
                        string target = Path.Combine(dir, "MatchHistory_" + SafeFileKey(local) + ".dat");
                        if (File.Exists(target))
                        {
                            int before = matchHistory.Count;
                            LoadPersonalDataFrom(target, local);
                            if (matchHistory.Count > before) RebuildHistoryBuckets();
                        }
                    }
                    catch { }
                }
            }

            SortHistoryChronologically();

            StringBuilder sb = new StringBuilder();
            // Header fields are "#HG2_HIST_V2", the record count and the sanitized key,
            // tab-separated; the count column is what the check above reads on the next save.
            sb.AppendLine("#HG2_HIST_V2\t" + matchHistory.Count.ToString(CultureInfo.InvariantCulture) + "\t" + SanitizeMatchField(local));
            for (int i = 0; i < matchHistory.Count; i++) sb.Append(matchHistory[i].Serialize());
            // The profile is serialized after all the records.
            if (localProfile != null) sb.Append(localProfile.Serialize());

            string target2 = Path.Combine(dir, "MatchHistory.dat");
            if (!string.IsNullOrEmpty(local)) target2 = Path.Combine(dir, "MatchHistory_" + SafeFileKey(local) + ".dat");
            File.WriteAllText(target2, EncryptCareerPayload(sb.ToString()), Encoding.UTF8);
            // Recording the written count raises the minimum for later saves in this session.
            lastSavedRecordCount = matchHistory.Count;

            RebuildHistoryBuckets();
            // Career stats are saved only after the history write succeeds, since any exception
            // above skips this line.
            SaveCareerStats();
            forceHistorySave = false;
        }
        catch { }
    }

    /// <summary>Bezpieczeństwo: upewnij się, że ostatni element jest faktycznie najnowszym meczem.</summary>
    private void SortHistoryChronologically()
    {
        // Insertion sort on HistoryCompareKey. It is stable, so records in the same minute keep
        // their order, and it runs in near-linear time when only the newest record is out of
        // place.
        if (matchHistory == null || matchHistory.Count < 2) return;
        int n = matchHistory.Count;
        for (int i = 1; i < n; i++)
        {
            MatchRecord m = matchHistory[i];
            int k = HistoryCompareKey(m);
            int j = i - 1;
            while (j >= 0 && HistoryCompareKey(matchHistory[j]) > k)
            {
                matchHistory[j + 1] = matchHistory[j];
                j--;
            }
            matchHistory[j + 1] = m;
        }
    }

    /// <summary>
    /// Packs date and time into one integer. The factors leave room for months up to 12, days up to
    /// 31 and minutes up to 1439, so while fields stay in those ranges a later time gives a larger
    /// key. Example: year 13, month 5, day 2, 14:30 gives ((13*13+5)*32+2)*1440+870 = 8,021,670. A
    /// null record gets key 0 and sorts first.
    /// </summary>
    private int HistoryCompareKey(MatchRecord r)
    {
        if (r == null) return 0;
        return ((((r.year * 13 + r.month) * 32 + r.day) * 1440) + (r.hour * 60 + r.minute));
    }

    /// <summary>
    /// Turns a key into a file-name fragment: letters, digits, '-' and '_' are kept, every other
    /// char becomes '_', and the result is cut to 40 chars. For example "a b.c" becomes "a_b_c",
    /// and an empty key gives "unknown".
    /// </summary>
    private static string SafeFileKey(string key)
    {
        if (string.IsNullOrEmpty(key)) return "unknown";
        StringBuilder sb = new StringBuilder(key.Length);
        for (int i = 0; i < key.Length; i++)
        {
            char ch = key[i];
            if ((ch >= 'a' && ch <= 'z') || (ch >= 'A' && ch <= 'Z') || (ch >= '0' && ch <= '9') || ch == '-' || ch == '_')
                sb.Append(ch);
            else
                sb.Append('_');
        }
        if (sb.Length > 40) return sb.ToString(0, 40);
        return sb.ToString();
    }

    /// <summary>
    /// Loads history for the local key. Without a local nick, an empty history is filled only from
    /// CareerStats.dat, and the saved count is set to the list size. With a nick, the resolved
    /// history file is loaded, and CareerStats.dat is the fallback when that yields nothing.
    /// Exceptions are swallowed, but the key bookkeeping at the end still runs.
    /// </summary>
    private void LoadPersonalData()
    {
        string local = NormalizeLocalKey();
        if (string.IsNullOrEmpty(local))
        {
            try
            {
                string p = Path.Combine(GetStatsDirectory(), "CareerStats.dat");
                string plain;
                if (File.Exists(p) && TryDecryptCareerPayload(File.ReadAllText(p, Encoding.UTF8), out plain))
                {
                    if (matchHistory.Count == 0) ReadHistoryFromCareerPlain(plain, string.Empty);
                    lastSavedRecordCount = (matchHistory != null ? matchHistory.Count : 0);
                }
            }
            catch { }
            return;
        }
        try
        {
            string target = ResolveHistoryFilePath(GetStatsDirectory(), local);
            if (!string.IsNullOrEmpty(target))
                LoadPersonalDataFrom(target, local);
            if (matchHistory.Count == 0)
                LoadHistoryFromCareerStatsFile(local);
        }
        catch { }
        if (!string.IsNullOrEmpty(local))
        {
            localPlayerKey = local;
            localPlayerKeyMatched = true;
            // A loaded profile without a key is given the local one.
            if (localProfile != null && string.IsNullOrEmpty(localProfile.key)) localProfile.key = local;
        }
    }

    /// <summary>
    /// Rebuilds the day index from scratch, so it must run after any change to matchHistory;
    /// records within a day keep list order.
    /// </summary>
    private void RebuildHistoryBuckets()
    {
        if (matchHistoryByDay == null) matchHistoryByDay = new Dictionary<string, List<MatchRecord>>();
        matchHistoryByDay.Clear();
        if (matchHistory == null) return;
        for (int i = 0; i < matchHistory.Count; i++)
        {
            MatchRecord r = matchHistory[i];
            string key = r.GetDayKey();
            List<MatchRecord> bucket;
            if (!matchHistoryByDay.TryGetValue(key, out bucket))
            {
                bucket = new List<MatchRecord>();
                matchHistoryByDay[key] = bucket;
            }
            bucket.Add(r);
        }
    }

    /// <summary>Zwraca mecze dla konkretnego (fullYear, month, day).</summary>
    public List<MatchRecord> GetMatchesForDay(int fullYear, int month, int day)
    {
        // Years are stored compactly as fullYear minus 2012, so 2025 is matched as 13. The scan
        // walks the whole list rather than the day buckets, and it returns a new list, empty when
        // there is no history.
        List<MatchRecord> matches = new List<MatchRecord>();
        if (matchHistory == null) return matches;
        int compactYear = fullYear - 2012;
        for (int i = 0; i < matchHistory.Count; i++)
        {
            MatchRecord r = matchHistory[i];
            if (r.year == compactYear && r.month == month && r.day == day)
                matches.Add(r);
        }
        return matches;
    }

    public int CountMatchesInMonth(int fullYear, int month)
    {
        if (matchHistory == null) return 0;
        // Uses the same compact-year conversion as GetMatchesForDay and counts every record in
        // that month of that year.
        int compactYear = fullYear - 2012;
        int count = 0;
        for (int i = 0; i < matchHistory.Count; i++)
        {
            MatchRecord r = matchHistory[i];
            if (r.year == compactYear && r.month == month) count++;
        }
        return count;
    }

    private MatchRecord BuildMatchRecord(Dictionary<string, MatchPlayerAgg> matchMap, string mvpKey)
    {
        // Shorthand for a record outside any tournament: index -1 and an empty stage.
        return BuildMatchRecord(matchMap, mvpKey, -1, string.Empty);
    }

    /// <summary>
    /// Adds a finished match to the local history only when the local player was on the red or blue
    /// team. It then clears caches, applies the result to the profile and saves.
    /// </summary>
    private void RecordMatchToPersonalHistory(Dictionary<string, MatchPlayerAgg> matchMap, string mvpKey)
    {
        if (matchMap == null || matchMap.Count == 0) return;
        string local = NormalizeLocalKey();
        if (string.IsNullOrEmpty(local)) return;
        // The remembered key is tried first; if the map lacks it but holds the current normalized
        // nick, that nick is used instead.
        string lk = string.IsNullOrEmpty(localPlayerKey) ? local : localPlayerKey;
        MatchPlayerAgg agg;
        if (!matchMap.TryGetValue(lk, out agg) && matchMap.TryGetValue(local, out agg))
            lk = local;
        // Local result must mean actual participation.
        bool localParticipated = agg != null &&
            (agg.mainTeam == Team.Red || agg.mainTeam == Team.Blue);
        int tourIdx = ResolveFinishedTourneyMatch(matchMap);
        if (!localParticipated) return;
        bool randyActive = IsRandomyModeActive() || randomPendingMatch ||
            randomArmedUntil > Time.realtimeSinceStartup;
        // On a client, tournament matches are skipped unless a random mode is active, armed or
        // pending.
        if (Network.isClient && tourIdx >= 0 && !randyActive) return;

        if (matchHistory == null) matchHistory = new List<MatchRecord>();
        MatchRecord record = BuildMatchRecord(matchMap, mvpKey, tourIdx, ResolveTourneyStageForRecord(tourIdx));
        matchHistory.Add(record);
        // History is capped at 4000 records; each add past that drops the oldest entry at index 0.
        if (matchHistory.Count > 4000) matchHistory.RemoveAt(0);
        if (record.isRandom) randomModeSince = Time.realtimeSinceStartup;
        // Rank and achievement caches are cleared before the profile update and save, so no cached
        // result predates the new record.
        RankCacheClear();
        AchCacheClear();
        AchRefreshFloorFromHistory();
        RebuildHistoryBuckets();

        if (localParticipated)
        {
            ApplyRecordToProfile(record, lk);
            ApplyTourneyAggToHistoryTail(matchMap);
        }
        // Saving here writes the new record and also runs SaveCareerStats through
        // SavePersonalData.
        SavePersonalData();
    }
}
