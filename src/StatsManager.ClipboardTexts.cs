public partial class StatsManager : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Builds the whole report as one string, section by section: score, status, clocks, team
    /// totals, per-team rosters, rankings, goal times and a block per player. Every clock is shown
    /// as zero-padded minutes and seconds. Every name column is padded with spaces so the value
    /// after it lines up in monospace text.
    /// </summary>
    private string BuildMatchDiscordClipboardText() {
        string a = "www.game.example";
        a += "\n--------------------------------------------";
        a = a + "\nRED " + System.Convert.ToString(this.redScore) + " : " + System.Convert.ToString(this.blueScore) + " BLUE";
        a += "\n--------------------------------------------";
        a += "\nStatus: ";
        // Status 1 prints the end timestamp, status 2 prints in-progress, and any other value
        // prints "---".
        if (this.status == 1) {
            // The date is day.month.year, with year stored as an offset from 2012 and each part
            // below 10 zero-padded. For example, day 5, month 3, year 12, hour 9 and minutes 7
            // give "GAME ENDED - 05.03.2024 09:07".
            string b = "GAME ENDED - " + (this.day >= 10 ? System.String.Empty : "0") + System.Convert.ToString(this.day) + "." + (this.month >= 10 ? System.String.Empty : "0") + System.Convert.ToString(this.month) + "." + System.Convert.ToString(this.year + 2012) + " " + (this.hour >= 10 ? System.String.Empty : "0") + System.Convert.ToString(this.hour) + ":" + (this.minutes >= 10 ? System.String.Empty : "0") + System.Convert.ToString(this.minutes);
            a += b;
        } else if (this.status == 2) {
            a += "GAME IN PROGRESS";
        } else {
            a += "---";
        }
        System.String c = System.String.Empty;
        // Whole minutes and leftover seconds are both truncated toward zero. For example, time
        // 125.7 gives d 2 and e 5, shown as "02 : 05". Unlike the per-player clocks, this one has
        // spaces around the colon.
        int d = (int)(this.time / 60f);
        int e = (int)(this.time - (float)(d * 60));
        if (d < 10) {
            c += "0";
        }
        c = c + System.Convert.ToString(d);
        c += " : ";
        if (e < 10) {
            c += "0";
        }
        c = c + System.Convert.ToString(e);
        a = a + "\nTime: " + c;
        // stadiumIndex and ballIndex are cast to int to index the name tables, so they must lie
        // within those tables' bounds.
        a = a + "\nStadium: " + StaticVariables.stadiums[(int)this.stadiumIndex];
        a = a + "\nBall: " + StaticVariables.balls[(int)this.ballIndex];
        a = a + "\nTime Limit: " + this.timeLimit;
        a = a + "\nScore Limit: " + this.scoreLimit;
        a += "\n--------------------------------------------";
        a = a + "\nKicks: " + System.Convert.ToString(this.kicksRed) + " : " + System.Convert.ToString(this.kicksBlue);
        // A team with no kicks shows "---" instead of a percentage computed from zero kicks.
        a = a + "\nKick Accuracy: " + (this.kicksRed != 0 ? System.Convert.ToString(this.accurateKicksRedPercentage) + "%" : "---") + " : " + (this.kicksBlue != 0 ? System.Convert.ToString(this.accurateKicksBluePercentage) + "%" : "---");
        // Only red's share is stored and blue's is its complement, so 62 prints "62% : 38%".
        a = a + "\nBall Possession: " + System.Convert.ToString(this.possessionTimeRedPercentage) + "% : " + System.Convert.ToString(100 - this.possessionTimeRedPercentage) + "%";
        a = a + "\nDistance: " + (this.distanceRed / 1000.0).ToString("f2") + " km : " + (this.distanceBlue / 1000.0).ToString("f2") + " km";
        // The zone shares print as red zone, middle, blue zone, with the middle derived as the
        // remainder. For example, red 30 and blue 25 give "30% | 45% | 25%".
        a = a + "\nBall Possesion Zones: " + System.Convert.ToString(this.possessionTimeRedZonePercentage) + "% | " + System.Convert.ToString(100 - (this.possessionTimeRedZonePercentage + this.possessionTimeBlueZonePercentage)) + "% | " + System.Convert.ToString(this.possessionTimeBlueZonePercentage) + "%";
        // f and g collect the red and blue roster lines while one pass over statPlayers fills
        // both. Players on neither team appear in neither roster.
        System.String f = System.String.Empty;
        System.String g = System.String.Empty;
        CStatPlayer h = null;
        System.String i = System.String.Empty;
        for (int j = 0; j < this.statPlayers.length; j++) {
            h = this.statPlayers[j] as CStatPlayer;
            c = System.String.Empty;
            d = (int)(h.time / 60f);
            e = (int)(h.time - (float)(d * 60));
            if (d < 10) {
                c += "0";
            }
            c = c + System.Convert.ToString(d);
            c += ":";
            if (e < 10) {
                c += "0";
            }
            c = c + System.Convert.ToString(e);
            if (h.team == Team.Red) {
                f += "\n";
                // The player at playerIndex 0 gets the "[H] " tag, followed by the upper-cased
                // country code and the nick.
                i = (h.playerIndex == 0 ? "[H] " : System.String.Empty) + h.countryCode.ToUpper() + " | " + h.nick;
                f += i;
                // The padding width is measured on ColorsToHTML(i, true), not on i, so alignment
                // follows that converted length.
                int k = StaticVariables.ColorsToHTML(i, true).Length;
                // The loop runs while either bound holds, so it writes max(38 - k, 5) spaces. A
                // length of 20 gives 18 spaces, and a length of 40 still gives 5.
                for (int l = 0; l < 38 - k || l < 5; l++) {
                    f += " ";
                }
                f += c;
            } else if (h.team == Team.Blue) {
                g += "\n";
                i = (h.playerIndex == 0 ? "[H] " : System.String.Empty) + h.countryCode.ToUpper() + " | " + h.nick;
                g += i;
                int m = StaticVariables.ColorsToHTML(i, true).Length;
                for (int n = 0; n < 38 - m || n < 5; n++) {
                    g += " ";
                }
                g += c;
            }
        }
        a += "\n--------------------------------------------";
        a += "\nRED Players:";
        a += f;
        a += "\n--------------------------------------------";
        a += "\nBLUE Players:";
        a += g;
        a += "\n--------------------------------------------";
        a += "\nBest Players:";
        // Both ranking sections stay empty until rankingsDone is set. bestRanking and goalRanking
        // hold indexes into statPlayers.
        if (this.rankingsDone) {
            for (int o = 0; o < this.bestRanking.Length; o++) {
                a += "\n";
                h = this.statPlayers[this.bestRanking[o]] as CStatPlayer;
                if (h.team == Team.Red) {
                    a += "[RED]  ";
                } else if (h.team == Team.Blue) {
                    a += "[BLUE] ";
                }
                i = System.Convert.ToString(o + 1) + ". " + h.nick;
                a += i;
                int p = StaticVariables.ColorsToHTML(i, true).Length;
                // This uses the same padding rule as the roster but to 31 columns, so a
                // 12-character label gets 19 spaces.
                for (int q = 0; q < 31 - p || q < 5; q++) {
                    a += " ";
                }
                a += System.Convert.ToString((int)UnityEngine.Mathf.Round(h.bestPoints));
            }
        }
        a += "\n--------------------------------------------";
        a += "\nGoals:";
        if (this.rankingsDone) {
            for (int r = 0; r < this.goalRanking.Length; r++) {
                h = this.statPlayers[this.goalRanking[r]] as CStatPlayer;
                // Players without goals are skipped, but the printed number is still r + 1, their
                // position in goalRanking, so the shown numbers can have gaps.
                if (h.goals > 0) {
                    a += "\n";
                    if (h.team == Team.Red) {
                        a += "[RED]  ";
                    } else if (h.team == Team.Blue) {
                        a += "[BLUE] ";
                    }
                    i = System.Convert.ToString(r + 1) + ". " + h.nick;
                    a += i;
                    int s = StaticVariables.ColorsToHTML(i, true).Length;
                    for (int t = 0; t < 31 - s || t < 5; t++) {
                        a += " ";
                    }
                    a += System.Convert.ToString((int)UnityEngine.Mathf.Round((float)h.goals));
                }
            }
        }
        a += "\n--------------------------------------------";
        a += "\nGoal Times:";
        for (int u = 0; u < this.goalTimes.length; u++) {
            a += "\n";
            // A non-negative index is a statPlayers position. An index of -1 is tagged RED and -2
            // is tagged BLUE, and both are labelled OWN GOAL below.
            int v = (this.goalTimes[u] as CGoalTime).index;
            if (v >= 0 && v < this.statPlayers.length) {
                h = this.statPlayers[v] as CStatPlayer;
            }
            // h is only reassigned when v is in range, so its fields are read only under that same
            // check. Any other out-of-range index gets no team tag and is labelled OWN GOAL.
            if (v >= 0 && v < this.statPlayers.length) {
                if (h.team == Team.Red) {
                    a += "[RED]  ";
                } else if (h.team == Team.Blue) {
                    a += "[BLUE] ";
                }
            } else if (v == -1) {
                a += "[RED]  ";
            } else if (v == -2) {
                a += "[BLUE] ";
            }
            c = System.String.Empty;
            d = (int)((this.goalTimes[u] as CGoalTime).time / 60f);
            e = (int)((this.goalTimes[u] as CGoalTime).time - (float)(d * 60));
            if (d < 10) {
                c += "0";
            }
            c = c + System.Convert.ToString(d);
            c += ":";
            if (e < 10) {
                c += "0";
            }
            c = c + System.Convert.ToString(e);
            if (v >= 0 && v < this.statPlayers.length) {
                i = h.nick;
            } else if (v == -1) {
                i = "OWN GOAL";
            } else {
                i = "OWN GOAL";
            }
            a += i;
            int w = StaticVariables.ColorsToHTML(i, true).Length;
            for (int x = 0; x < 31 - w || x < 5; x++) {
                a += " ";
            }
            a += c;
        }
        // One detail block is written per player, in statPlayers order.
        for (int y = 0; y < this.statPlayers.length; y++) {
            h = this.statPlayers[y] as CStatPlayer;
            a += "\n--------------------------------------------";
            a = a + "\n" + h.nick + ":";
            if (h.team == Team.Red) {
                a += "\nTeam: RED ";
            } else if (h.team == Team.Blue) {
                a += "\nTeam: BLUE ";
            }
            System.String z = System.String.Empty;
            // The PLAYING or LEFT marker is added only while status is 2, the in-progress state.
            if (this.status == 2) {
                if (h.isPlaying) {
                    z = " (PLAYING)";
                } else {
                    z = " (LEFT)";
                }
            }
            a += "\nCountry: ";
            a = a + h.countryCode.ToUpper() + z;
            c = System.String.Empty;
            d = (int)(h.time / 60f);
            e = (int)(h.time - (float)(d * 60));
            if (d < 10) {
                c += "0";
            }
            c = c + System.Convert.ToString(d);
            c += ":";
            if (e < 10) {
                c += "0";
            }
            c = c + System.Convert.ToString(e);
            a = a + "\nTime Played: " + c;
            a = a + "\nGoals: " + h.goals;
            a = a + "\nAssists: " + h.assists;
            a = a + "\nKicks: " + h.kicks;
            a = a + "\nKick Accuracy: " + (h.kicks != 0 ? System.Convert.ToString(h.accurateKicksPercentage) + "%" : "---");
            a = a + "\nBall Receptions: " + h.ballReceptions;
            a = a + "\nBall Interceptions: " + h.ballSteals;
            a = a + "\nBall Losses: " + h.ballLosses;
            // Per-player possession shows "---" until the match clock is above zero.
            a = a + "\nBall Possession: " + (this.time > 0 ? System.Convert.ToString(h.possessionTimePercentage) + "%" : "---");
            a = a + "\nDistance: " + (h.distance / 1000f).ToString("f2") + " km";
            // A linear search finds the player's zero-based position in bestRanking. It stays -1,
            // printed as "-", when rankings are not done or the player is absent. Position 2
            // prints "(3)".
            int aa = -1;
            if (this.rankingsDone) {
                for (int ab = 0; ab < this.bestRanking.Length; ab++) {
                    if (y == this.bestRanking[ab]) {
                        aa = ab;
                        break;
                    }
                }
            }
            a = a + "\nRanking Points: " + (int)UnityEngine.Mathf.Round(h.bestPoints) + " (" + (aa < 0 ? "-" : (aa + 1).ToString()) + ")";
        }
        a += "\n";
        return a;
    }

    /// <summary>
    /// Folds a nickname to lowercase ASCII letters and digits so stylized variants of a name
    /// compare equal. Null or empty input returns an empty string. The text is passed through
    /// ColorsToHTML first, and anything unmapped is dropped, including spaces and punctuation. For
    /// example, fullwidth "Ｋｉｔ" folds to "kit".
    /// </summary>
    private static System.String FoldStylizedText(System.String raw) {
        if (raw == null || raw.Length == 0) return System.String.Empty;
        System.String expanded = StaticVariables.ColorsToHTML(raw, true);
        System.Text.StringBuilder folded = new System.Text.StringBuilder(expanded.Length);
        for (int i = 0; i < expanded.Length; i++) {
            int cp = (int)expanded[i];
            // A character outside the Basic Multilingual Plane arrives as a high/low surrogate
            // pair. The pair is combined into one code point and the index skips the low half. A
            // lone surrogate falls to the else branch, matches no case and is dropped.
            if (System.Char.IsHighSurrogate(expanded[i]) && i + 1 < expanded.Length && System.Char.IsLowSurrogate(expanded[i + 1])) {
                cp = System.Char.ConvertToUtf32(expanded[i], expanded[i + 1]);
                i++;
                int latin = -1;
                // Each letter style in the Mathematical Alphanumeric Symbols block spans 52 code
                // points, A–Z then a–z, so modulo 52 finds the letter. 0x1D400 gives m 0 and folds
                // to 'a', and 0x1D41A gives m 26 and also folds to 'a'.
                if (cp >= 0x1D400 && cp <= 0x1D6A3) {
                    int m = (cp - 0x1D400) % 52;
                    latin = (m < 26) ? (int)('a' + m) : (int)('a' + (m - 26));
                } else if (cp >= 0x1D7CE && cp <= 0x1D7FF) {
                    // Mathematical digit styles repeat 0–9 in runs of ten, so 0x1D7D8 gives 10 %
                    // 10 = 0 and folds to '0'.
                    latin = (int)('0' + (cp - 0x1D7CE) % 10);
                } else if (cp >= 0x1F130 && cp <= 0x1F149) {
                    latin = (int)('a' + (cp - 0x1F130));
                } else if (cp >= 0x1F150 && cp <= 0x1F169) {
                    latin = (int)('a' + (cp - 0x1F150));
                } else if (cp >= 0x1F170 && cp <= 0x1F189) {
                    latin = (int)('a' + (cp - 0x1F170));
                }
                // Other supplementary characters, such as emoji, leave latin at -1 and are
                // dropped.
                if (latin >= 0) {
                    folded.Append((char)latin);
                }
            } else {
                // Fullwidth ASCII is shifted down by 0xFEE0, so 0xFF21 becomes 'A' and then 'a'
                // after lowercasing. Circled capital and small letters map straight to a lowercase
                // letter by offset.
                if (cp >= 0xFF01 && cp <= 0xFF5E) cp -= 0xFEE0;
                else if (cp >= 0x24B6 && cp <= 0x24CF) cp = (int)'a' + (cp - 0x24B6);
                else if (cp >= 0x24D0 && cp <= 0x24E9) cp = (int)'a' + (cp - 0x24D0);
                // Lowercasing first means the switch only has to list lowercase lookalikes. It
                // maps accented Latin letters and similar-looking Greek and Cyrillic letters to
                // one ASCII letter.
                char c = System.Char.ToLowerInvariant((char)cp);
                switch (c) {
                    case 'à': case 'á': case 'â': case 'ã': case 'ä': case 'å': case 'ą':
                    case 'δ': case 'λ': case 'а':
                        folded.Append('a');
                        break;
                    case 'в':
                        folded.Append('b');
                        break;
                    case 'ç': case 'ć': case 'č':
                    case 'с':
                        folded.Append('c');
                        break;
                    case 'è': case 'é': case 'ê': case 'ë': case 'ę': case 'ě':
                    case 'ε': case 'σ': case 'е': case 'ё': case 'є': case '∑':
                        folded.Append('e');
                        break;
                    case 'н':
                        folded.Append('h');
                        break;
                    case 'ì': case 'í': case 'î': case 'ï': case 'і': case 'ї':
                        folded.Append('i');
                        break;
                    case 'κ': case 'к':
                        folded.Append('k');
                        break;
                    case 'ł':
                        folded.Append('l');
                        break;
                    case 'μ': case 'м':
                        folded.Append('m');
                        break;
                    case 'ñ': case 'ń': case 'ň':
                    case 'η': case 'и': case 'й':
                        folded.Append('n');
                        break;
                    case 'ò': case 'ó': case 'ô': case 'õ': case 'ö': case 'ø':
                    case 'θ': case 'ο': case 'о':
                        folded.Append('o');
                        break;
                    case 'ρ': case 'р':
                        folded.Append('p');
                        break;
                    case 'ř': case 'я':
                        folded.Append('r');
                        break;
                    case 'ś': case 'ş': case 'š':
                        folded.Append('s');
                        break;
                    case 'τ': case 'т':
                        folded.Append('t');
                        break;
                    case 'ù': case 'ú': case 'û': case 'ü': case 'ů':
                        folded.Append('u');
                        break;
                    case 'ν':
                        folded.Append('v');
                        break;
                    case 'ω':
                        folded.Append('w');
                        break;
                    case '×': case 'χ': case 'х':
                        folded.Append('x');
                        break;
                    case 'ý': case 'ÿ': case 'у':
                        folded.Append('y');
                        break;
                    case 'ź': case 'ż': case 'ž':
                        folded.Append('z');
                        break;
                    default:
                        // Only plain a–z and 0–9 survive the default branch.
                        if ((c >= 'a' && c <= 'z') || (c >= '0' && c <= '9')) folded.Append(c);
                        break;
                }
            }
        }
        return folded.ToString();
    }

    /// <summary>
    /// Sends the target player up to two private system lines, one per team, listing each existing
    /// player as "#slot nick" joined by " | ". A team with nobody on it sends no line, and players
    /// on neither team are left out. It does nothing without a GameManager or a players array.
    /// </summary>
    private void SendTyperPlayersIdListPrivate(int targetIndex) {
        if (GameManager.instance == null || GameManager.instance.players == null) return;
        System.Text.StringBuilder redSb = new System.Text.StringBuilder();
        System.Text.StringBuilder blueSb = new System.Text.StringBuilder();
        for (int pi = 0; pi < GameManager.instance.players.Length; pi++) {
            CPlayer other = GameManager.instance.players[pi];
            // pi is the index into GameManager.instance.players, so the printed number is the slot
            // itself, and gaps from empty slots stay visible.
            if (other == null || !other.exist) continue;
            // A null nick prints as empty text.
            string oNick = other.nick ?? System.String.Empty;
            if (other.team == Team.Red) {
                if (redSb.Length > 0) redSb.Append(" ^0| ");
                redSb.Append("^4#").Append(pi).Append(" ^0").Append(oNick).Append("^0");
            } else if (other.team == Team.Blue) {
                if (blueSb.Length > 0) blueSb.Append(" ^0| ");
                blueSb.Append("^4#").Append(pi).Append(" ^0").Append(oNick).Append("^0");
            }
        }
        if (redSb.Length > 0) SendPrivateSystemLine(targetIndex, "^1RED: " + redSb.ToString());
        if (blueSb.Length > 0) SendPrivateSystemLine(targetIndex, "^3BLUE: " + blueSb.ToString());
    }

    /// <summary>
    /// Chat text for a tournament team id, with accentCode as the accent prefix. Id 0 and negative
    /// ids get fixed labels, and an id with no registered team prints "#id". A team with no members
    /// prints its name, and a one-member team or team size 1 prints the first nick alone. Larger
    /// teams print "T&lt;id&gt;: " with members joined by "+". For example, team 4 with A and B
    /// gives accent "T4: ^0A^0 " accent "+ ^0B^0".
    /// </summary>
    private string TourneyGetTeamDisplayChat(int teamId, string accentCode) {
        if (teamId == 0) return "^4WOLNY LOS^0";
        if (teamId < 0) return "^0TBD";
        StatsManager.TourneyTeam tt = TourneyFindTeamById(teamId);
        if (tt == null) return accentCode + "#" + teamId + "^0";

        if (tt.memberNicks == null || tt.memberNicks.Count == 0) {
            return accentCode + tt.name + "^0";
        }

        // When team size is 1, only memberNicks[0] is shown, even if more nicks are stored.
        if (tourneyTeamSize == 1 || tt.memberNicks.Count == 1) {
            return "^0" + (tt.memberNicks[0] ?? System.String.Empty) + "^0";
        }

        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        sb.Append(accentCode).Append("T").Append(tt.id).Append(": ^0");
        for (int i = 0; i < tt.memberNicks.Count; i++) {
            if (i > 0) sb.Append(" ").Append(accentCode).Append("+ ^0");
            sb.Append(tt.memberNicks[i] ?? System.String.Empty).Append("^0");
        }
        return sb.ToString();
    }

    /// <summary>
    /// Chooses between the same cases as the chat version, but builds Unity rich-text markup with
    /// accentHex as the color value. Nicks pass through CleanNickHtml instead of being inserted
    /// raw.
    /// </summary>
    private string TourneyGetTeamDisplayGui(int teamId, string accentHex) {
        if (teamId == 0) return "<color=#94A3B8>WOLNY LOS</color>";
        if (teamId < 0) return "<color=#64748B>TBD</color>";
        StatsManager.TourneyTeam tt = TourneyFindTeamById(teamId);
        // string.Format inserts accentHex as given, so it must already be a value the color tag
        // accepts.
        if (tt == null) return string.Format("<color={0}><b>#{1}</b></color>", accentHex, teamId);

        if (tt.memberNicks == null || tt.memberNicks.Count == 0) {
            return string.Format("<color={0}><b>{1}</b></color>", accentHex, tt.name);
        }

        if (tourneyTeamSize == 1 || tt.memberNicks.Count == 1) {
            return "<b>" + CleanNickHtml(tt.memberNicks[0]) + "</b>";
        }

        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        sb.Append("<color=").Append(accentHex).Append("><b>T").Append(tt.id).Append(":</b></color> ");
        for (int i = 0; i < tt.memberNicks.Count; i++) {
            if (i > 0) sb.Append(" <color=").Append(accentHex).Append(">+</color> ");
            sb.Append(CleanNickHtml(tt.memberNicks[i]));
        }
        return sb.ToString();
    }

    /// <summary>
    /// Decides whether the given score counts as a completed match. It checks in order: the
    /// lastEndWasFF flag, a reached score limit, the no-limit case, then an expired clock.
    /// </summary>
    private bool IsMatchNaturallyFinished(int rScore, int bScore) {
        if (this.lastEndWasFF) return true;

        // Limits come from GameManager first. A missing or non-positive value falls back to this
        // object's own limit when that one is positive, and 0 means no limit.
        int sl = (GameManager.instance != null) ? GameManager.instance.scoreLimit : 0;
        int tl = (GameManager.instance != null) ? GameManager.instance.timeLimit : 0;
        if (sl <= 0 && this.scoreLimit > 0) sl = this.scoreLimit;
        if (tl <= 0 && this.timeLimit > 0) tl = this.timeLimit;

        float playTime = this.time;
        // The larger of the two clocks is used, so whichever is further ahead decides.
        if (GameManager.instance != null && GameManager.instance.time > playTime) playTime = GameManager.instance.time;

        if (sl > 0) {
            if (rScore >= sl || bScore >= sl) return true;
        }

        // With neither limit set, any score except 0:0 counts as finished. 0:0 returns false,
        // while 1:0 and 0:2 return true.
        if (sl <= 0 && tl <= 0) {
            if (rScore <= 0) return bScore > 0;
            return true;
        }

        if (tl > 0) {
            // Clients get a wider margin than the host. With a 3-minute limit, the host accepts
            // 178.5 s and a client 176 s.
            float graceSec = UnityEngine.Network.isClient ? 4.0f : 1.5f;
            if (playTime >= tl * 60 - graceSec) {
                // An expired clock still does not count during overtime with a level score.
                return !(GameManager.instance != null && GameManager.instance.isOvertime && rScore == bScore);
            }
        }

        return false;
    }

    /// <summary>
    /// Cancels bets placed by people who are now on a team. It scans from the end so RemoveAt does
    /// not shift entries not yet visited, and also drops null bets and bets without a bettorKey.
    /// Returns true if anything was removed, or false straight away when there are no bets or no
    /// players.
    /// </summary>
    private bool PruneActivePlayerBets() {
        if (currentMatchBets == null || currentMatchBets.Count == 0 || GameManager.instance == null || GameManager.instance.players == null)
            return false;
        bool any = false;
        for (int bi = currentMatchBets.Count - 1; bi >= 0; bi--) {
            StatsManager.TyperBet b = currentMatchBets[bi];
            if (b == null || System.String.IsNullOrEmpty(b.bettorKey)) {
                currentMatchBets.RemoveAt(bi);
                any = true;
                continue;
            }
            int foundSlot = -1;
            for (int pi = 0; pi < GameManager.instance.players.Length; pi++) {
                CPlayer pl = GameManager.instance.players[pi];
                if (pl == null || !pl.exist) continue;
                if (pl.team != Team.Red && pl.team != Team.Blue) continue;
                // A bettor matches when NormalizeNickKey of a red or blue player's nick equals
                // bettorKey. Only the first matching slot is notified.
                if (NormalizeNickKey(pl.nick) == b.bettorKey) {
                    foundSlot = pi;
                    break;
                }
            }
            if (foundSlot >= 0) {
                currentMatchBets.RemoveAt(bi);
                any = true;
                SendPrivateSystemLine(foundSlot, "^4[TYPER] ^0Twój kupon został anulowany, ponieważ dołączyłeś do drużyny.");
            }
        }
        return any;
    }

    /// <summary>
    /// Team size 1 or less plays to 8 goals with no time limit, and larger teams play 3 minutes
    /// with no score limit. 0 switches a limit off.
    /// </summary>
    private void GetTourneyMatchLimits(out int scoreLim, out int timeLim) {
        if (tourneyTeamSize <= 1) {
            scoreLim = 8;
            timeLim = 0;
        } else {
            scoreLim = 0;
            timeLim = 3;
        }
    }

    /// <summary>
    /// Host only: computes and records the tournament limits and pushes them to the menu. Unless a
    /// match is live and no restart is asked for, it then restarts the room in warmup with those
    /// limits and informs the other peers.
    /// </summary>
    private void ApplyTourneyLimitsToRoom(bool restartWarmup) {
        if (UnityEngine.Network.isClient) return;
        if (GameManager.instance == null) return;

        int scoreLim;
        int timeLim;
        GetTourneyMatchLimits(out scoreLim, out timeLim);
        // tourneyLimitSyncSeq increases on every host call, including calls that stop before the
        // restart.
        this.tourneyLimitSyncSeq++;
        this.tourneyDefaultScoreLim = scoreLim;
        this.tourneyDefaultTimeLim = timeLim;
        ScheduleDefaultMenuLimits(scoreLim, timeLim);

        bool playInProgress = GameManager.instance.gameStatus == GameStatus.Play && !GameManager.instance.isAfterGame;
        // During live play without restartWarmup, only the menu defaults change and the running
        // match keeps its limits.
        if (!restartWarmup && playInProgress) return;

        // The limits are written both before and after StartNewGame, so these values remain
        // whatever that call sets. The byte casts fit because the limits here are 8, 3 or 0.
        GameManager.instance.scoreLimit = scoreLim;
        GameManager.instance.timeLimit = timeLim;
        this.scoreLimit = (byte)scoreLim;
        this.timeLimit = (byte)timeLim;
        GameManager.instance.StartNewGame(GameManager.instance.currentBallIndex, GameManager.instance.currentStadiumIndex, scoreLim, timeLim, GameStatus.Warmup, 0f);
        GameManager.instance.scoreLimit = scoreLim;
        GameManager.instance.timeLimit = timeLim;
        this.scoreLimit = (byte)scoreLim;
        this.timeLimit = (byte)timeLim;
        // Menu defaults are scheduled again after the restart.
        ScheduleDefaultMenuLimits(scoreLim, timeLim);

        // Only a running server sends RPC "K" to the other peers, with the same ball, stadium and
        // limits.
        if (UnityEngine.Network.isServer && NetworkManager.instance != null) {
            NetworkManager.instance.GetComponent<UnityEngine.NetworkView>().RPC("K", UnityEngine.RPCMode.Others, GameManager.instance.currentBallIndex, GameManager.instance.currentStadiumIndex, scoreLim, timeLim, 1, 0f);
        }
    }

    /// <summary>
    /// Returns the tourneyMatches index of the next match ready to play, or -1, and only in
    /// tourneyState 2. Rounds are scanned from 0 upward, and the first unfinished match with both
    /// team ids positive wins. In the last round, the third-place match is checked before the
    /// others.
    /// </summary>
    private int TourneyFindNextPlayableMatchIdx() {
        if (this.tourneyState != 2 || this.tourneyMatches == null) return -1;
        for (int r = 0; r < this.tourneyTotalRounds; r++) {
            if (r == this.tourneyTotalRounds - 1) {
                for (int trm = 0; trm < this.tourneyMatches.Count; trm++) {
                    StatsManager.TourneyMatch tmrm = this.tourneyMatches[trm];
                    if (tmrm.round == r && tmrm.isThirdPlace && !tmrm.finished && tmrm.teamAId > 0 && tmrm.teamBId > 0) return trm;
                }
            }
            for (int tm = 0; tm < this.tourneyMatches.Count; tm++) {
                StatsManager.TourneyMatch tmo = this.tourneyMatches[tm];
                // The regular scan excludes third-place matches, so a third-place match outside
                // the last round is never returned.
                if (tmo.round == r && !tmo.finished && !tmo.isThirdPlace && tmo.teamAId > 0 && tmo.teamBId > 0) return tm;
            }
        }
        return -1;
    }

    /// <summary>
    /// Stages the pending match once its time has come. Clients return at once.
    /// </summary>
    private void UpdateTourneyAutoStage() {
        if (UnityEngine.Network.isClient) return;
        if (this.tourneyPendingAutoStageIdx < 0 || this.tourneyAutoStageAt < 0f) return;
        // A pending request is cleared without staging if the tournament leaves state 2 or the
        // index no longer fits the list.
        if (this.tourneyState != 2 || this.tourneyMatches == null || this.tourneyPendingAutoStageIdx >= this.tourneyMatches.Count) {
            this.tourneyPendingAutoStageIdx = -1; this.tourneyAutoStageAt = -1f; return;
        }
        // The wait uses real time since startup, so game time scaling does not stretch it.
        if (UnityEngine.Time.realtimeSinceStartup < this.tourneyAutoStageAt) return;
        int idx = this.tourneyPendingAutoStageIdx;
        // The request is cleared before the checks below, so it fires at most once even when the
        // match is then rejected.
        this.tourneyPendingAutoStageIdx = -1;
        this.tourneyAutoStageAt = -1f;
        StatsManager.TourneyMatch m = this.tourneyMatches[idx];
        // A finished match, or one still missing a team, is not staged.
        if (m.finished || m.teamAId <= 0 || m.teamBId <= 0) return;
        TourneyStageMatch(idx);
    }

    /// <summary>
    /// Fills list with every MenuGame it can reach, each added once via list.Contains. Sources are
    /// the cached instance, the one on GameManager, its children (inactive included),
    /// MenuGame-typed GameManager fields, the first active scene object, then all loaded objects. A
    /// null list does nothing.
    /// </summary>
    private void CollectMenuGameInstances(System.Collections.Generic.List<MenuGame> list) {
        if (list == null) return;
        // Any exception ends the search quietly, and entries already added stay in list.
        try {
            if (this.cachedMenuGame != null) {
                if (!list.Contains(this.cachedMenuGame)) list.Add(this.cachedMenuGame);
            }

            if (GameManager.instance != null) {
                MenuGame mg0 = GameManager.instance.GetComponent<MenuGame>();
                if (mg0 != null && !list.Contains(mg0)) list.Add(mg0);

                MenuGame[] children = GameManager.instance.GetComponentsInChildren<MenuGame>(true);
                if (children != null) {
                    for (int i = 0; i < children.Length; i++) {
                        if (children[i] != null && !list.Contains(children[i])) list.Add(children[i]);
                    }
                }

                // Every instance field of GameManager, public or not, is read if its type is
                // MenuGame or derives from it.
                System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
                System.Reflection.FieldInfo[] fields = typeof(GameManager).GetFields(flags);
                if (fields != null) {
                    for (int fi = 0; fi < fields.Length; fi++) {
                        System.Type ft = fields[fi].FieldType;
                        if (ft == typeof(MenuGame) || typeof(MenuGame).IsAssignableFrom(ft)) {
                            MenuGame mf = fields[fi].GetValue(GameManager.instance) as MenuGame;
                            if (mf != null && !list.Contains(mf)) list.Add(mf);
                        }
                    }
                }
            }

            MenuGame found = UnityEngine.Object.FindObjectOfType(typeof(MenuGame)) as MenuGame;
            if (found != null && !list.Contains(found)) list.Add(found);

            // FindObjectsOfTypeAll also returns inactive objects, so entries flagged
            // HideAndDontSave or NotEditable are skipped.
            UnityEngine.Object[] all = UnityEngine.Resources.FindObjectsOfTypeAll(typeof(MenuGame));
            if (all != null) {
                for (int ai = 0; ai < all.Length; ai++) {
                    MenuGame mg = all[ai] as MenuGame;
                    if (mg == null || mg.gameObject == null) continue;
                    if ((mg.hideFlags & UnityEngine.HideFlags.HideAndDontSave) != 0) continue;
                    if ((mg.hideFlags & UnityEngine.HideFlags.NotEditable) != 0) continue;
                    if (list.Contains(mg)) continue;
                    list.Add(mg);
                }
            }

            // The first collected instance becomes the cache only when nothing is cached yet.
            if (list.Count > 0 && this.cachedMenuGame == null) this.cachedMenuGame = list[0];
        } catch {
        }
    }

    /// <summary>
    /// Writes an int field or property named memberName, searching target's own type and then each
    /// base type. Within each type a field is tried before a property, and only members declared as
    /// int count. Returns true whenever such a member exists, even if its value already matched;
    /// changed is true only after an actual write.
    /// </summary>
    private static bool TrySetIntMember(object target, string memberName, int value, out bool changed) {
        changed = false;
        if (target == null) return false;
        // DeclaredOnly combined with the BaseType walk finds private members declared in base
        // classes.
        System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.DeclaredOnly;
        for (System.Type t = target.GetType(); t != null && t != typeof(object); t = t.BaseType) {
            System.Reflection.FieldInfo fi = t.GetField(memberName, flags);
            if (fi != null && fi.FieldType == typeof(int)) {
                int cur = (int)fi.GetValue(target);
                if (cur != value) {
                    fi.SetValue(target, value);
                    changed = true;
                }
                return true;
            }
            System.Reflection.PropertyInfo pi = t.GetProperty(memberName, flags);
            if (pi != null && pi.PropertyType == typeof(int) && pi.CanWrite) {
                // A write-only property is assumed to differ (value - 1), so it is always written
                // and reported as changed.
                int cur = pi.CanRead ? (int)pi.GetValue(target, null) : value - 1;
                if (cur != value) {
                    pi.SetValue(target, value, null);
                    changed = true;
                }
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Reads an int member in the same search order as TrySetIntMember. value stays 0 when no
    /// readable member is found.
    /// </summary>
    private static bool TryGetIntMember(object target, string memberName, out int value) {
        value = 0;
        if (target == null) return false;
        System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.DeclaredOnly;
        for (System.Type t = target.GetType(); t != null && t != typeof(object); t = t.BaseType) {
            System.Reflection.FieldInfo fi = t.GetField(memberName, flags);
            if (fi != null && fi.FieldType == typeof(int)) {
                value = (int)fi.GetValue(target);
                return true;
            }
            System.Reflection.PropertyInfo pi = t.GetProperty(memberName, flags);
            if (pi != null && pi.PropertyType == typeof(int) && pi.CanRead) {
                value = (int)pi.GetValue(target, null);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Writes both limits to every collected MenuGame. Returns true if any instance has a
    /// scoreLimit or timeLimit int member, whether or not a value changed. An exception ends the
    /// loop, and the result reflects only the instances handled before it.
    /// </summary>
    private bool SetMenuGameLimits(int scoreLim, int timeLim) {
        bool any = false;
        try {
            System.Collections.Generic.List<MenuGame> list = new System.Collections.Generic.List<MenuGame>();
            CollectMenuGameInstances(list);
            for (int mi = 0; mi < list.Count; mi++) {
                MenuGame mg = list[mi];
                if (mg == null) continue;
                bool c1, c2;
                bool w1 = TrySetIntMember(mg, "scoreLimit", scoreLim, out c1);
                bool w2 = TrySetIntMember(mg, "timeLimit", timeLim, out c2);
                if (w1 || w2) any = true;
            }
        } catch {
        }
        return any;
    }

    /// <summary>
    /// Returns the limits of the first collected MenuGame that exposes both members. Otherwise it
    /// returns false with both outputs at 0.
    /// </summary>
    private bool TryReadMenuGameLimits(out int scoreLim, out int timeLim) {
        scoreLim = 0;
        timeLim = 0;
        try {
            System.Collections.Generic.List<MenuGame> list = new System.Collections.Generic.List<MenuGame>();
            CollectMenuGameInstances(list);
            for (int mi = 0; mi < list.Count; mi++) {
                MenuGame mg = list[mi];
                if (mg == null) continue;
                int a;
                int b;
                if (TryGetIntMember(mg, "scoreLimit", out a) && TryGetIntMember(mg, "timeLimit", out b)) {
                    scoreLim = a;
                    timeLim = b;
                    return true;
                }
            }
        } catch {
        }
        return false;
    }

    /// <summary>
    /// Stores the limits as pending and applies them at once. If the menu is open, they are
    /// re-applied on the next three UpdatePendingMenuLimits calls; otherwise re-application waits
    /// until the menu opens.
    /// </summary>
    private void ScheduleDefaultMenuLimits(int scoreLim, int timeLim) {
        pendingMenuScoreLim = scoreLim;
        pendingMenuTimeLim = timeLim;
        SetMenuGameLimits(scoreLim, timeLim);
        if (GameManager.instance != null && GameManager.instance.isMenuOpened) {
            pendingMenuLimitOnOpen = false;
            pendingMenuLimitFrames = 3;
        } else {
            pendingMenuLimitOnOpen = true;
            pendingMenuLimitFrames = 0;
        }
    }

    /// <summary>
    /// Once the menu opens, a waiting request becomes three re-applications, and then one is
    /// applied per call. With a counter of 3, the limits are written on three consecutive calls and
    /// then stop.
    /// </summary>
    private void UpdatePendingMenuLimits() {
        if (GameManager.instance == null) return;
        if (pendingMenuLimitOnOpen && GameManager.instance.isMenuOpened) {
            pendingMenuLimitOnOpen = false;
            pendingMenuLimitFrames = 3;
        }
        if (pendingMenuLimitFrames > 0) {
            SetMenuGameLimits(pendingMenuScoreLim, pendingMenuTimeLim);
            pendingMenuLimitFrames--;
        }
    }

    /// <summary>
    /// Derives two 32-byte keys: each table byte is XORed with a position-based mask and the result
    /// is hashed with SHA-256. This gives separate encryption and MAC keys from the two tables.
    /// </summary>
    private static void GetCareerCryptoKeys(out byte[] encKey, out byte[] macKey) {
        byte[] ek = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
        byte[] mk = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
        for (int i = 0; i < ek.Length; i++) {
            // The masks grow by 13 and 17 per position and wrap to a byte. For example, the
            // encryption mask at i 20 is 0x5A + 260 = 350, which wraps to 94.
            ek[i] = (byte)(ek[i] ^ (byte)(0x5A + i * 13));
            mk[i] = (byte)(mk[i] ^ (byte)(0xA5 + i * 17));
        }
        System.Security.Cryptography.SHA256Managed h = new System.Security.Cryptography.SHA256Managed();
        try {
            encKey = h.ComputeHash(ek);
            macKey = h.ComputeHash(mk);
        } finally {
            // Clear runs in finally, so the hasher is released even if hashing throws.
            h.Clear();
        }
    }
}
