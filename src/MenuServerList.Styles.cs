/*
 * Draws parts of the main menu with Unity's immediate-mode GUI and holds its static data. A static
 * constructor fills the nickname colour table, the change-log lines, the decorative character sets
 * and the chat-command help rows once for the type. Filter buttons write
 * StaticVariables.filterNumber and then rebuild the scene object and the server list. File-browser
 * callbacks are bound at runtime, by reflection, to instance methods of this class and passed to
 * UniFileBrowser.use. Two style sets, the rl* fields and the premium style* fields, are each built
 * once behind a flag; the drawing helpers reuse them and lay thin accent bars over the last layout
 * rect, while the fog helpers paint tinted radial blobs.
 */
using UnityEngine;
using System.Net.Sockets;
using System;
using System.Net.NetworkInformation;
using System.Linq;
using System.Collections.Generic;
using Steamworks;
using Open.Nat;

public partial class MenuServerList : MonoBehaviour
{
    /// <summary>
    /// Runs once, before the type is first used, so every instance shares the same tables; an
    /// exception here surfaces as a TypeInitializationException and the class can no longer be
    /// used.
    /// </summary>
    static MenuServerList()
    {
        // Maps a one-character colour code to an HTML hex colour: the ten digits and the 26
        // letters, 36 entries in all. The initializer calls Add for each entry, so a repeated key
        // throws during type initialization; keys must stay unique.
        NickColors = new Dictionary<char, string>
        {
            { '0', "#FFFFFF" }, { '1', "#FF0000" }, { '2', "#00FF00" }, { '3', "#0000FF" }, { '4', "#FFFF00" },
            { '5', "#FF00FF" }, { '6', "#00FFFF" }, { '7', "#FFA500" }, { '8', "#C0C0C0" }, { '9', "#ADD8E6" },
            { 'q', "#000000" }, { 'w', "#BDB76B" }, { 'e', "#556B2F" }, { 'r', "#8B4513" }, { 't', "#A6D608" },
            { 'y', "#00A86B" }, { 'u', "#FA8072" }, { 'i', "#FFC0CB" }, { 'o', "#E0115F" }, { 'p', "#800080" },
            { 'a', "#4B0082" }, { 's', "#1E90FF" }, { 'd', "#FDD7E4" }, { 'f', "#FF7F50" }, { 'g', "#9966CC" },
            { 'h', "#96C8A2" }, { 'j', "#7C9ED9" }, { 'k', "#BFFF00" }, { 'l', "#FFB6C1" }, { 'z', "#FFD700" },
            { 'x', "#DC143C" }, { 'c', "#20B2AA" }, { 'v', "#DA70D6" }, { 'b', "#708090" }, { 'n', "#2E8B57" },
            { 'm', "#CD5C5C" }
        };

        // Plain text data read top to bottom: a line starting with "## " opens a section, lines
        // starting with "•" are its entries, and empty strings act as spacers between sections.
        ChangelogLines = new string[]
        {
            "## 6.6",
            "• Przywrócenie formatu kopiowania statystyk do fabrycznych",
            "## 6.5",
            "• Naprawa chatu na mniejszych rozdzielczościach",
            "• Przerzucenie podglądu skinów do [Options]",
            "• Przeorganizowanie przycisków w MenuGame",
            "• Możliwość regulowania okna jak i tekstu czatu",
            "• Dodanie możliwości przesuwania okien z przycisków MenuGame",
            "## 6.4",
            "• Dodanie 2 przycisków [Zamian drużyn] [Przegrani schodzą]",
            "• Poprawa działania nowych piłek i poprawione nazwy",
            "• Dodanie do [Options] - automatyczne nagrywanie",
            "• Naprawa powtórek (nie zapisywało statystyk",
            "• Optymalizacja MenuGame",
            "• Optymalizacja GameManager",
            "## 6.3",
            "• Dodanie 20 nowych piłek",
            "• Odświeżenie StadiumMenu",
            "• Poprawki w działaniu koszulek ",
            "• Dodano podgląd nowych piłek w [ChangeBall] i odświeżenie menu",
            "## 6.2  — Fixy",
            "• Od teraz kliknięcie avatara przy nicku przekierowuje na profil Steam danej osoby",
            "• W [Options] w podglądzie koszulek dodana możliwość losowania koszulki",
            "• Dodanie wyświetlania się pingu przy nicku ",
            "• Dodano w [Options] regulacji przezroczystości menu ",
            "• Porządki w HelpWindow ",
            "• Dodanie do powtórek opcji przewijania do goli",
            "• Dodanie 21 baneru ",
            "• Naprawa dźwięku gola ",
            "## 6.1  —  korekta sieciowa i banery",
            "• Naprawa przełącznika [Pokaż nicki graczy] ",
            "• Dodanie przycisku [Wzór banerów nicku] i w oknie wybranie 20 dowolnych banerów na nick, Każda osoba z modem widzi ten baner ",
            "• Zmienione kolumny nicka i dodanie przycisku [Mój profil],",
            "• Od teraz posiadacze tej wersji łączą się ze Steam i wyświetlają twoje profilowe",
            "• Zmiana działania jest w korekcie lokalnego gracza: host zachowuje stare Lerp, a klient dostaje korektę adaptacyjną z limitem 38 ",
            "• Dodanie do MenuGame przycisku [Pokój]",
            "• [Pokój] Zapisuje wszystkie prawidłowo rozegrane mecze do statystyk i przechowuje je lokalnie na komputerze ",
            "## 6.0  —  naprawa koszulek",
            "• naprawa wyświetlania się koszulek",
            "• w modyfikowaniu rozgrywki dodana opcja wyświetlania koszulek z kodu lokalnego",
            "## 5.3  —  okno „CO NOWEGO”",
            "• lista zmian dostępna w menu (ten ekran)",
            "• złota kropka na przycisku, gdy jest nowsza wersja",
            "",
            "## 5.2  —  porządki w MOICH NICKACH",
            "• generator czcionki usunięty z okna nicków — zostaje tylko w oknie CZCIONKA",
            "",
            "## 5.1  —  flagi i kolory nicków",
            "• flaga rysowana W ŚRODKU kwadratu, proporcje zachowane (brak grafiki → „?”)",
            "• kody ^0…^9 pokazują prawdziwe kolory (ColorsToHTML z clearColors = false)",
            "• paleta awaryjna 1:1 z grą (0-9, q w e r t y u i o p a s d f g h j k l z x c v b n m)",
            "",
            "## 5.0  —  okno CZCIONKA",
            "• osobne okno „✦ CZCIONKA” z podglądem ꜰᴀɴᴄʏ na żywo i podglądem kolorów",
            "• DODAJ DO NICKÓW / UŻYJ TERAZ / UŻYJ OBECNEGO NICKU",
            "",
            "## 4.9  —  pola tekstowe",
            "• pole nicku i flagi nie robią się czarne przy kliknięciu ani przy pisaniu",
            "",
            "## 4.8  —  lista serwerów",
            "• większa tabela — liczba wierszy liczona z rozdzielczości (8–44)",
            "• górny pasek bez przycisku konsoli",
            "",
            "## 4.7  —  tło menu",
            "• animowana mgła (5 warstw z jednej tekstury 128×128)",
            "• mgła półprzezroczysta — oryginalne boisko gry zostaje widoczne",
            "",
            "## 4.6  —  OPCJE w menu głównym",
            "• przycisk „⚙ OPCJE” pod jasnością — port MenuGame.Options()",
            "• sekcje: koszulki, jakość tekstur, skala okna, pełny ekran, rozgrywka, dźwięk",
            "",
            "## 4.5  —  nicki i koszulki",
            "• generator ꜰᴀɴᴄʏ — ozdobne litery i cyfry, kody kolorów zachowane",
            "• kod koszulek zapisywany pod kluczem gry „teamShirtsCode” (zapis natychmiast)",
            "",
            "## 4.4  —  MOJE NICKI",
            "• okno z zapisanymi nickami (do 12), klik = zmiana nicku, ✕ = usuń",
            "• kolorowy podgląd nicku pod polem NICKNAME",
            "",
            "## 4.3  —  poprawki błędów i kodu",
            "• sprzątanie kodu, usuwanie zdublowanych klas i martwych metod",
            "• stabilniejsze okna, mniej wyjątków w konsoli",
            "",
            "## 4.2  —  HEADADMIN",
            "• flaga headadmina nadawana przez hosta („!headadmin <nick>”)",
            "• headadmin zarządza turniejem, losowaniem i ustawieniami meczu",
            "• zabezpieczenie: prawa headadmina może zmienić tylko host",
            "",
            "## 4.1  —  system komend",
            "• komendy na czacie: !ready, !ff, !votekick, !afkcheck, !top, !toph",
            "• !turniej / !cup, !join, !leave, !bet, !bets, !k (lista komend)",
            "• !rnd / !random — losowanie składów",
            "",
            "## 4.0  —  historia meczów",
            "• pełny spis rozegranych meczów (wynik, MVP, statystyki graczy)",
            "• historia dzienna z możliwością kopiowania do schowka",
            "• osobna historia turniejów i losowań (RANDOMY)",
            "",
            "## 3.3  —  turnieje randomów",
            "• tryb RANDOMY — losowe składy z priorytetem dla tych, którzy nie grali",
            "• wzajemna blokada: turniej i randomy nie mogą działać jednocześnie",
            "",
            "## 3.2  —  turnieje",
            "• drabinka 1v1 / 2v2 / 3v3, zapisy, start, przerwy, mecz o 3. miejsce",
            "• mistrz turnieju w Historii turniejów + statystyki per format",
            "",
            "## 3.1  —  nowy design MenuServerList",
            "• totalnie inny wygląd menu: ciemne panele, cyjanowe akcenty, własne style",
            "• lista serwerów z flagami, pingiem i licznikiem graczy",
            "",
            "## 3.0  —  nowe stadiony i piłki",
            "• dodatkowe stadiony i piłki do wyboru w menu meczu",
            "",
            "## 2.5  —  zmiana flagi",
            "• możliwość ustawienia własnej flagi (kod kraju) i podglądu grafiki",
            "",
            "## 2.4  —  AutoAdmin",
            "• automatyczne nadawanie uprawnień administratora",
            "",
            "## 2.3  —  czat",
            "• zmiana wyglądu i zachowania czatu (kolory, przewijanie, czytelność)",
            "",
            "## 2.2  —  Anti-Lag",
            "• opcje Anti-Lag (client kick prediction) w ustawieniach",
            "",
            "## 2.1  —  losowanie składów",
            "• losowanie drużyn z wagami — kto nie grał, ma większą szansę",
            "",
            "## 2.0  —  WORLD CUP",
            "• tryb turnieju World Cup z drabinką i osobną historią",
            "",
            "## 1.6  —  modyfikacje",
            "• szereg usprawnień rozgrywki i menu meczu",
            "",
            "## 1.5  —  naprawa fullscreena",
            "• pełny ekran działa poprawnie (F11), ustawienie zapamiętywane",
            "",
            "## 1.4  —  przyciski HG jokes",
            "• dodatkowe przyciski z żartami / easter eggami w menu",
            "",
            "## 1.3  —  sterowanie klawiaturą",
            "• poruszanie się po stadionach i piłkach za pomocą klawiatury",
            "",
            "## 1.2  —  trzy piłki",
            "• możliwość gry trzema piłkami jednocześnie",
            "",
            "## 1.1  —  nowe tryby",
            "• dodane dodatkowe tryby gry",
            "",
            "## 1.0  —  start moda",
            "• zmienione MenuGame — nowy wygląd menu meczu i ustawień"
        };

        // Holds 26 small-capital style characters, one for each letter a to z in order, so
        // position 0 stands for 'a'; position 23 holds a plain 'x'.
        FancyLetters = new char[] { 'ᴀ', 'ʙ', 'ᴄ', 'ᴅ', 'ᴇ', 'ꜰ', 'ɢ', 'ʜ', 'ɪ', 'ᴊ', 'ᴋ', 'ʟ', 'ᴍ', 'ɴ', 'ᴏ', 'ᴘ', 'ǫ', 'ʀ', 'ꜱ', 'ᴛ', 'ᴜ', 'ᴠ', 'ᴡ', 'x', 'ʏ', 'ᴢ' };
        // Holds ten superscript digits in order, so the digit's value is its position in the
        // array.
        FancyDigits = new char[] { '⁰', '¹', '²', '³', '⁴', '⁵', '⁶', '⁷', '⁸', '⁹' };

        // Each row has three strings: the section name, the command syntax as shown to the player,
        // and its description. Rows are grouped by section, and the last two rows use the section
        // "HOST" even though they sit in the headadmin group.
        CommandsList = new string[][]
{
            // ——— OGÓLNE ———
            new[] { "OGÓLNE", "!ready  /  !r",             "zgłoś gotowość do gry" },
            new[] { "OGÓLNE", "!ff",                        "głosowanie za zakończeniem meczu" },
            new[] { "OGÓLNE", "!votekick <nick|#id>",       "głosowanie za wyrzuceniem gracza" },
            new[] { "OGÓLNE", "!tak  /  !nie",              "odpowiedź w głosowaniu (!yes / !no)" },
            new[] { "OGÓLNE", "!top",                       "TOP 10 bieżącej sesji pokoju" },
            new[] { "OGÓLNE", "!toph",                      "TOP 10 sesji + historia dzisiejszych meczów" },
            new[] { "OGÓLNE", "!afkcheck",                  "kto jest AFK (Host / Headadmin)" },
            new[] { "OGÓLNE", "!k",                         "ta lista komend" },
            // ——— TURNIEJ ———
            new[] { "TURNIEJ", "!turniej",                  "status turnieju" },
            new[] { "TURNIEJ", "!cup 1v  /  2v  /  3v",     "otwarcie zapisów na wybrany format" },
            new[] { "TURNIEJ", "!cup start",                "start drabinki" },
            new[] { "TURNIEJ", "!cup stop",                 "reset / zamknięcie turnieju" },
            new[] { "TURNIEJ", "!turniej start",            "to samo co !cup start" },
            new[] { "TURNIEJ", "!turniej stop",             "to samo co !cup stop" },
            new[] { "TURNIEJ", "!turniej all",              "zapisuje wszystkich obecnych graczy" },
            new[] { "TURNIEJ", "!join  /  !dolacz",         "zapis do turnieju" },
            new[] { "TURNIEJ", "!leave  /  !opusc",         "wypis z turnieju" },
            // ——— RANDOMY ———
            new[] { "RANDOMY", "!rnd  /  !random",          "status trybu RANDOMY" },
            new[] { "RANDOMY", "!rnd 1v  /  2v  /  3v",     "ustaw format i losuj składy" },
            new[] { "RANDOMY", "!rnd start",                "losowanie w obecnym formacie (!los / !roll)" },
            new[] { "RANDOMY", "!rnd stop",                 "zakończ tryb RANDOMY (!end / !off / !koniec)" },
            // ——— WARMUP ———
            new[] { "WARMUP", "!pod  /  !podaj",            "podanie piłki w stronę headadmina i hosta" },
            new[] { "WARMUP", "!pod ha  /  !pod host",      "wybór celu podania (domyślnie obaj)" },
            // ——— PAUZA ———
            new[] { "PAUZA", "!p",                          "głos TAK za pauzą (2 głosy; w 2v2/3v3 głosują wszyscy)" },
            new[] { "PAUZA", "!p nie",                      "głos NIE w głosowaniu o pauzę" },
            // ——— TYPER ———
            new[] { "TYPER", "!bet <wynik> <MVP>",          "zakład, np. !bet 3-1 Kowalski" },
            new[] { "TYPER", "!bet clear",                  "anulowanie swojego zakładu" },
            new[] { "TYPER", "!bets",                       "tabela Typera" },
            // ——— HEADADMIN ———
            new[] { "HEADADMIN", "!ha",                     "pełna lista uprawnień headadmina" },
            new[] { "HOST", "!headadmin <nick>",            "nadaj lub odbierz headadmina" },
            new[] { "HOST", "!headadmin",                   "lista headadminów w pokoju" }
};
    }
    /// <summary>
    /// Does nothing here; because it is virtual, a subclass can override it.
    /// </summary>
    public virtual void Main()
    {
    }

    /// <summary>
    /// Draws one 45-pixel-high server-list filter button. The button is tinted blue when index
    /// equals the active filter and almost transparent otherwise. A click stores the index as the
    /// active filter, then calls ChangeSceneObject and PrepareMasterServerList in that order, so
    /// the list is rebuilt with the new filter already set.
    /// </summary>
    void DrawFilterButton(int index, string label, Texture icon, int btnWidth)
{
    // Sets GUI.backgroundColor, which tints every control drawn after it until something sets it
    // again, not only this button.
    if (StaticVariables.filterNumber == index)
        GUI.backgroundColor = new Color(0.1f, 0.5f, 0.9f, 1f);
    else
        GUI.backgroundColor = new Color(1, 1, 1, 0.1f);

    // Wraps the label in rich-text size and bold tags, so the font size is 12 and the text is
    // bold.
    string displayLabel = "<size=12><b>" + label + "</b></size>";
    GUIContent content;

    // Both branches handle a click the same way and differ only in whether the content carries the
    // icon.
    if (icon != null)
    {
        content = new GUIContent(displayLabel, icon);
        if (GUILayout.Button(content, GUILayout.Width(btnWidth), GUILayout.Height(45)))
        {
            StaticVariables.filterNumber = index;
            ChangeSceneObject();
            PrepareMasterServerList();
        }
    }
    else
    {
        content = new GUIContent(displayLabel);
        if (GUILayout.Button(content, GUILayout.Width(btnWidth), GUILayout.Height(45)))
        {
            StaticVariables.filterNumber = index;
            ChangeSceneObject();
            PrepareMasterServerList();
        }
    }
}

/// <summary>
/// Returns the menu to the server list. It also calls the JavaScript function "ShowDiv" on the
/// hosting web page with the arguments "divLoad" and 1, which only has an effect when the game runs
/// inside a web page.
/// </summary>
void HideSaveReplayConfirmation_Internal()
    {
        menuState = MenuState.ServerList;
        Application.ExternalCall("ShowDiv", new object[] { "divLoad", 1 });
    }

    /// <summary>
    /// Steam callback for an auth-ticket request. Only a k_EResultOK result is logged; any other
    /// result is ignored without a message.
    /// </summary>
    void OnGetAuthSessionTicketResponse(GetAuthSessionTicketResponse_t response)
    {
        if (response.m_eResult == EResult.k_EResultOK)
        {
            Debug.Log("Steam Auth Ticket pobrany pomyślnie!");
        }
    }

    /// <summary>
    /// Hands one of this class's methods to UniFileBrowser as a callback, matched by name only at
    /// runtime. It looks up the public UniFileBrowser method named methodName and reads the
    /// delegate type of its first parameter. It then picks the first instance method here whose
    /// name equals targetMethodName and whose parameter count matches that delegate. Finally it
    /// binds that method to this object and calls the UniFileBrowser method on UniFileBrowser.use.
    /// If no method matches, nothing happens and nothing is logged.
    /// </summary>
    void InvokeUniFileBrowserMethod(string methodName, string targetMethodName)
    {
        try
        {
            // GetMethod(string) only searches public methods, and it throws
            // AmbiguousMatchException when the name is overloaded; the catch below logs that case.
            System.Reflection.MethodInfo ufbMethod = typeof(UniFileBrowser).GetMethod(methodName);

            // Methods without parameters are skipped, because the first parameter is what supplies
            // the delegate type.
            if (ufbMethod != null && ufbMethod.GetParameters().Length > 0)
            {
                System.Type delegateType = ufbMethod.GetParameters()[0].ParameterType;

                // Find the Invoke method of the delegate's type
                System.Reflection.MethodInfo invokeMethod = delegateType.GetMethod("Invoke");
                // A type with no Invoke method is treated as having zero parameters, so only a
                // parameterless target could then match.
                System.Reflection.ParameterInfo[] delegateParams = invokeMethod != null ? invokeMethod.GetParameters() : new System.Reflection.ParameterInfo[0];

                // Find the target method handling it locally (allowing public, non-public, and instance methods)
                System.Reflection.MethodInfo targetMethod = null;
                // Public and non-public instance methods are both searched, so the target can be
                // private; static methods are never matched.
                System.Reflection.MethodInfo[] methods = this.GetType().GetMethods(
                    System.Reflection.BindingFlags.Instance |
                    System.Reflection.BindingFlags.NonPublic |
                    System.Reflection.BindingFlags.Public
                );

                foreach (System.Reflection.MethodInfo m in methods)
                {
                    // Only the parameter count is compared, not the types. For example, a delegate
                    // taking one string matches OpenReplayCancel(string dummy) and not a
                    // parameterless overload of the same name. If the types of the chosen method
                    // differ, CreateDelegate below throws and the error is logged.
                    if (m.Name == targetMethodName && m.GetParameters().Length == delegateParams.Length)
                    {
                        targetMethod = m;
                        break;
                    }
                }

                // Create the instance delegate and call it synchronously
                if (targetMethod != null)
                {
                    // Binds to this instance, so the callback runs on this component.
                    System.Delegate actionDelegate = System.Delegate.CreateDelegate(delegateType, this, targetMethod);

                    // Passes the delegate as the single argument. A call that throws comes back
                    // wrapped in TargetInvocationException and is logged below.
                    ufbMethod.Invoke(UniFileBrowser.use, new object[] { actionDelegate });
                }
            }
        }
        catch (System.Exception e)
        {
            // Logs only the exception message with the UniFileBrowser method name; the exception
            // is not rethrown, so callers never see the failure.
            Debug.LogError("[UniFileBrowser Error] " + methodName + ": " + e.Message);
        }
    }

    /// <summary>
    /// Adapter with one string parameter so that a file-browser delegate taking a string can bind
    /// here; the argument is ignored and the parameterless OpenReplayCancel does the work.
    /// </summary>
    public virtual void OpenReplayCancel(string dummy) => OpenReplayCancel();

    /// <summary>
    /// Same adapter under a second name, for callers that look the handler up by this name.
    /// </summary>
    public virtual void OpenReplayCancelStr(string dummy) => OpenReplayCancel();

    /// <summary>
    /// Builds a w×h texture filled with one colour; w and h must be positive. A new texture is
    /// created on every call.
    /// </summary>
    Texture2D RLTex(int w, int h, Color c)
    {
        Color[] p = new Color[w * h];
        for (int i = 0; i < p.Length; i++) p[i] = c;
        Texture2D t = new Texture2D(w, h);
        t.SetPixels(p);
        t.Apply();
        return t;
    }

    /// <summary>
    /// Builds a w×h texture whose colour blends row by row from top into bottom. Row y gets
    /// Lerp(top, bottom, (h-1-y)/(h-1)); for h = 64, row 32 gets t = 31/63 ≈ 0.49. SetPixels
    /// fills rows starting at the texture's lower edge, so row 0, the bottom row, gets bottom.
    /// </summary>
    Texture2D RLGradient(int w, int h, Color top, Color bottom)
    {
        Color[] p = new Color[w * h];
        for (int y = 0; y < h; y++)
        {
            // h must be at least 2, because h - 1 is the divisor; with h = 1 the result is 0/0.
            float t = (float)(h - 1 - y) / (h - 1);
            Color c = Color.Lerp(top, bottom, t);
            // Every pixel in a row gets the same colour, so the width only sets how wide the
            // texture is.
            for (int x = 0; x < w; x++) p[y * w + x] = c;
        }
        Texture2D tex = new Texture2D(w, h);
        tex.SetPixels(p);
        tex.Apply();
        return tex;
    }

    /// <summary>
    /// Builds the rl* styles and their textures once; later calls return at once. The flag is set
    /// only after every style exists, so a call that throws part-way starts over next time.
    /// </summary>
    void InitRocketLeagueStyles()
    {
        if (rlStylesInit) return;

        // Colors: Cold Dark Blue aesthetic with high-end Golden/Orange accents
        Color colMainBlack = new Color(0.04f, 0.06f, 0.12f, 0.98f);
        // Gold and light gold are shared by several styles below, so changing one of these values
        // restyles the headers, inputs, buttons and accent bars together.
        Color colPopupBlack = new Color(0.08f, 0.12f, 0.22f, 0.98f);
        Color colDeepBlack = new Color(0.02f, 0.03f, 0.06f, 1f);
        Color colGold = new Color(1.0f, 0.55f, 0.05f, 1f);
        Color colGoldLight = new Color(1.0f, 0.7f, 0.2f, 1f);
        Color colGoldDark = new Color(0.8f, 0.4f, 0.0f, 1f);
        Color colTextPrimary = new Color(0.95f, 0.97f, 1f, 1f);
        Color colTextSecondary = new Color(0.55f, 0.6f, 0.7f, 1f);
        Color colShadow = new Color(0, 0, 0, 0.6f);

        // Main vertical gradient from dark slate blue to near-black
        rlStyleBg = new GUIStyle();
        // A 4×64 gradient stretched over the panel rect; the width is irrelevant because the
        // colour is the same across each row.
        rlStyleBg.normal.background = RLGradient(4, 64, colPopupBlack, colMainBlack);

        // Header style with sleek black background
        rlStyleHeader = new GUIStyle();
        rlStyleHeader.normal.background = RLGradient(4, 32, colDeepBlack, new Color(0.05f, 0.07f, 0.14f, 1f));

        // Bright accent top border for headers
        rlStyleHeaderAccent = new GUIStyle();
        // Solid gold 2×2 texture used as the header accent strip, stretched to whatever rect it is
        // drawn into.
        rlStyleHeaderAccent.normal.background = RLTex(2, 2, colGold);

        // Bold typography for headers
        rlStyleTitle = new GUIStyle();
        // Titles get a 20-pixel inset on the left and right; there is no vertical padding, and the
        // text is vertically centred in its rect.
        rlStyleTitle.fontSize = 24;
        rlStyleTitle.fontStyle = FontStyle.BoldAndItalic;
        rlStyleTitle.alignment = TextAnchor.MiddleLeft;
        rlStyleTitle.normal.textColor = colTextPrimary;
        rlStyleTitle.padding = new RectOffset(20, 20, 0, 0);

        rlStyleLabel = new GUIStyle();
        rlStyleLabel.fontSize = 13;
        rlStyleLabel.fontStyle = FontStyle.BoldAndItalic;
        rlStyleLabel.normal.textColor = colTextSecondary;
        rlStyleLabel.alignment = TextAnchor.MiddleLeft;

        // Input field styling
        rlStyleInputBg = new GUIStyle();
        // rlStyleInputBg and rlStyleAccentBar each get their own solid gold texture with the same
        // colour.
        rlStyleInputBg.normal.background = RLTex(2, 2, colGold);

        // Text field style: translucent black when idle, darker when hovered, dark blue with
        // light-gold text while focused.
        rlStyleInput = new GUIStyle();
        rlStyleInput.normal.background = RLTex(2, 2, colShadow);
        rlStyleInput.focused.background = RLTex(2, 2, new Color(0.05f, 0.08f, 0.15f, 0.9f));
        rlStyleInput.hover.background = RLTex(2, 2, new Color(0.02f, 0.04f, 0.08f, 0.8f));
        rlStyleInput.normal.textColor = colTextPrimary;
        rlStyleInput.focused.textColor = colGoldLight;
        rlStyleInput.hover.textColor = colTextPrimary;
        rlStyleInput.fontSize = 14;
        rlStyleInput.fontStyle = FontStyle.Bold;
        rlStyleInput.alignment = TextAnchor.MiddleLeft;
        // Twelve pixels left and right and six above and below keep the text off the edges, and
        // Clip hides text that overflows the box instead of drawing past it.
        rlStyleInput.padding = new RectOffset(12, 12, 6, 6);
        rlStyleInput.clipping = TextClipping.Clip;

        // Dynamic box for sliders/values
        rlStyleValueBox = new GUIStyle();
        rlStyleValueBox.normal.background = RLTex(2, 2, colShadow);

        // Large, centred, light-gold text for showing a single value inside rlStyleValueBox.
        rlStyleValueText = new GUIStyle();
        rlStyleValueText.fontSize = 18;
        rlStyleValueText.fontStyle = FontStyle.BoldAndItalic;
        rlStyleValueText.alignment = TextAnchor.MiddleCenter;
        rlStyleValueText.normal.textColor = colGoldLight;

        // ROCKET LEAGUE STYLE PRIMARY BUTTON (Gold/Amber glow)
        rlStyleBtnPrimary = new GUIStyle();
        // The primary button uses a gradient for normal and hover and a flat dark gold while
        // pressed.
        rlStyleBtnPrimary.normal.background = RLGradient(4, 40, colGoldLight, colGold);
        rlStyleBtnPrimary.hover.background = RLGradient(4, 40, new Color(1.0f, 0.8f, 0.3f, 1f), colGoldLight);
        rlStyleBtnPrimary.active.background = RLTex(2, 2, colGoldDark);
        // Dark navy text, so the label stays readable on the gold background.
        rlStyleBtnPrimary.normal.textColor = new Color(0.05f, 0.05f, 0.1f, 1f); // Deep dark navy text on gold bg
        rlStyleBtnPrimary.hover.textColor = new Color(0.02f, 0.02f, 0.05f, 1f);
        rlStyleBtnPrimary.fontSize = 15;
        rlStyleBtnPrimary.fontStyle = FontStyle.BoldAndItalic;
        rlStyleBtnPrimary.alignment = TextAnchor.MiddleCenter;

        // SECONDARY BUTTON (Dark slate background with clean typography)
        rlStyleBtnSecondary = new GUIStyle();
        // Secondary buttons use flat dark backgrounds; only the text turns light gold on hover.
        rlStyleBtnSecondary.normal.background = RLTex(2, 2, new Color(0.05f, 0.07f, 0.12f, 1f));
        rlStyleBtnSecondary.hover.background = RLTex(2, 2, new Color(0.1f, 0.14f, 0.22f, 1f));
        rlStyleBtnSecondary.active.background = RLTex(2, 2, new Color(0.02f, 0.03f, 0.06f, 1f));
        rlStyleBtnSecondary.normal.textColor = colTextPrimary;
        rlStyleBtnSecondary.hover.textColor = colGoldLight;
        rlStyleBtnSecondary.fontSize = 15;
        rlStyleBtnSecondary.fontStyle = FontStyle.BoldAndItalic;
        rlStyleBtnSecondary.alignment = TextAnchor.MiddleCenter;

        // Sleek arrow button styling
        rlStyleBtnArrow = new GUIStyle();
        // Arrow buttons fill gold on hover and dark gold while pressed, with the glyph turning
        // white.
        rlStyleBtnArrow.normal.background = RLTex(2, 2, new Color(0.1f, 0.13f, 0.2f, 1f));
        rlStyleBtnArrow.hover.background = RLTex(2, 2, colGold);
        rlStyleBtnArrow.active.background = RLTex(2, 2, colGoldDark);
        rlStyleBtnArrow.normal.textColor = colGoldLight;
        rlStyleBtnArrow.hover.textColor = Color.white;
        rlStyleBtnArrow.fontSize = 20;
        rlStyleBtnArrow.fontStyle = FontStyle.Bold;
        rlStyleBtnArrow.alignment = TextAnchor.MiddleCenter;

        // Accent bar for input separation
        rlStyleAccentBar = new GUIStyle();
        // Used by RLDrawInputWithBorder and RLDrawButton for the 2-pixel bar along the bottom
        // edge.
        rlStyleAccentBar.normal.background = RLTex(2, 2, colGold);

        // Footer styling
        rlStyleFooterBg = new GUIStyle();
        // Half-transparent black, so whatever is behind the footer stays partly visible.
        rlStyleFooterBg.normal.background = RLTex(2, 2, new Color(0f, 0f, 0f, 0.5f));

        // Textures for glow accents
        rlTexGlow = RLTex(2, 2, new Color(1.0f, 0.55f, 0.05f, 0.15f));

        // Set last, so a call that throws earlier leaves the flag false and the styles are
        // rebuilt.
        rlStylesInit = true;
    }

    /// <summary>
    /// Draws the caller's controls inside a vertical group and then a 2-pixel gold strip along the
    /// bottom of the last rect the layout handed out. For example, if that rect starts at y = 100
    /// and is 30 high, the strip covers y = 128 to 130, inside the control. drawContent must draw
    /// at least one layout element; otherwise the strip lands on whatever was laid out before it.
    /// </summary>
    void RLDrawInputWithBorder(System.Action drawContent)
    {
        GUILayout.BeginVertical();

        // Draw input area block
        drawContent();

        // Draw a sleek sharp golden accent strip at the bottom of the field group
        Rect lastRect = GUILayoutUtility.GetLastRect();
        // Drawn after the content, so it paints over the bottom two pixels of the field;
        // rlStylesInit must already be true, or rlStyleAccentBar is not yet built.
        GUI.Box(new Rect(lastRect.x, lastRect.yMax - 2, lastRect.width, 2), "", rlStyleAccentBar);

        GUILayout.EndVertical();
    }

    // Custom helper to draw primary or secondary RL-styled buttons with optional border highlights
    bool RLDrawButton(string label, GUIStyle style, float w, float h, bool isPrimary)
    {
        // Draws the button first; the bar below is drawn over it, and the click result is kept to
        // return unchanged.
        bool clicked = GUILayout.Button(label, style, GUILayout.Width(w), GUILayout.Height(h));

        // Overlay sleek glowing bar for primary buttons
        Rect lastRect = GUILayoutUtility.GetLastRect();
        // Primary buttons get a 1-pixel pale-gold line on their top edge; all other buttons get
        // the 2-pixel gold bar along the bottom.
        if (isPrimary)
        {
            // A new style and a new texture are built on every call, that is every time the button
            // is drawn.
            GUIStyle glowBar = new GUIStyle();
            glowBar.normal.background = RLTex(2, 2, new Color(1.0f, 0.9f, 0.5f, 0.6f));
            GUI.Box(new Rect(lastRect.x, lastRect.y, lastRect.width, 1), "", glowBar);
            Destroy(glowBar.normal.background);
        }
        else
        {
            GUI.Box(new Rect(lastRect.x, lastRect.yMax - 2, lastRect.width, 2), "", rlStyleAccentBar);
        }

        return clicked;
    }

    /// <summary>
    /// Builds a w×h ARGB32 texture without mipmaps: the outermost one-pixel ring gets border and
    /// the rest gets bg. For 16×16 that is 60 border pixels around a 14×14 interior of 196. The
    /// styles below leave the border at zero, so the whole texture is stretched and the ring grows
    /// with the drawn rect.
    /// </summary>
    Texture2D CreateOutlineTex(int w, int h, Color bg, Color border)
    {
        Texture2D tex = new Texture2D(w, h, TextureFormat.ARGB32, false);
        Color[] pixels = new Color[w * h];
        for (int y = 0; y < h; y++)
        {
            for (int x = 0; x < w; x++)
            {
                // A pixel belongs to the ring when it lies in the first or last column or row.
                if (x == 0 || x == w - 1 || y == 0 || y == h - 1)
                    pixels[y * w + x] = border;
                else
                    pixels[y * w + x] = bg;
            }
        }
        tex.SetPixels(pixels);
        tex.Apply();
        return tex;
    }

    /// <summary>
    /// Builds a w×h solid-colour ARGB32 texture without mipmaps; the same result as RLTex, but in
    /// an explicit format.
    /// </summary>
    Texture2D CreateSolidTex(int w, int h, Color c)
    {
        Texture2D tex = new Texture2D(w, h, TextureFormat.ARGB32, false);
        Color[] pixels = new Color[w * h];
        for (int i = 0; i < pixels.Length; i++) pixels[i] = c;
        tex.SetPixels(pixels);
        tex.Apply();
        return tex;
    }

    /// <summary>
    /// Builds the premium style* set once behind premiumStylesInit, the same way as
    /// InitRocketLeagueStyles: dark panels, grey outlines, cyan for action and focus, red for
    /// danger.
    /// </summary>
    void InitPremiumStyles()
    {
        if (premiumStylesInit) return;

        Color bgDark = new Color(0.04f, 0.05f, 0.07f, 1f);
        Color bgAlt = new Color(0.08f, 0.09f, 0.12f, 1f);
        Color borderGrey = new Color(0.15f, 0.18f, 0.22f, 1f);
        Color accentCyan = new Color(0.0f, 0.9f, 0.8f, 1f);
        Color accentRed = new Color(0.9f, 0.2f, 0.3f, 1f);

        // Panel - ciemne tło z delikatną obwódką
        styleBgPanel = new GUIStyle();
        // A 16×16 outline texture: a dark interior with a grey ring.
        styleBgPanel.normal.background = CreateOutlineTex(16, 16, bgAlt, borderGrey);

        // Header - całkowicie ciemny
        styleBgHeader = new GUIStyle();
        styleBgHeader.normal.background = CreateSolidTex(4, 4, bgDark);

        // Outline - tylko obwódka
        styleOutline = new GUIStyle();
        // The interior is fully transparent, so only the grey ring shows over what lies beneath.
        styleOutline.normal.background = CreateOutlineTex(16, 16, new Color(0, 0, 0, 0), borderGrey);

        // Premium Cyjanowy Przycisk Akcji
        styleBtnPrimary = new GUIStyle();
        // Flat cyan background with dark text; it turns white on hover.
        styleBtnPrimary.normal.background = CreateSolidTex(4, 4, accentCyan);
        styleBtnPrimary.hover.background = CreateSolidTex(4, 4, Color.white);
        styleBtnPrimary.normal.textColor = bgDark;
        styleBtnPrimary.hover.textColor = bgDark;
        styleBtnPrimary.fontSize = 14;
        styleBtnPrimary.fontStyle = FontStyle.Bold;
        styleBtnPrimary.alignment = TextAnchor.MiddleCenter;

        // Premium Szary/Neutralny Przycisk Drugorzędny
        styleBtnSecondary = new GUIStyle();
        // Outlined dark by default, filled grey on hover with cyan text.
        styleBtnSecondary.normal.background = CreateOutlineTex(16, 16, bgDark, borderGrey);
        styleBtnSecondary.hover.background = CreateSolidTex(4, 4, new Color(0.15f, 0.18f, 0.22f, 1f));
        styleBtnSecondary.normal.textColor = Color.white;
        styleBtnSecondary.hover.textColor = accentCyan;
        styleBtnSecondary.fontSize = 12;
        styleBtnSecondary.fontStyle = FontStyle.Bold;
        styleBtnSecondary.alignment = TextAnchor.MiddleCenter;

        // Czerwony dla przycisków ucieczki / X
        styleBtnDanger = new GUIStyle(styleBtnSecondary);
        // The danger style starts as a copy of the secondary style and only its hover state is
        // replaced, so it looks the same until hovered, then it turns red with white text.
        styleBtnDanger.hover.background = CreateSolidTex(4, 4, accentRed);
        styleBtnDanger.hover.textColor = Color.white;

        // Styl pola tekstowego
        styleInputPremium = new GUIStyle();
        styleInputPremium.normal.background = CreateSolidTex(4, 4, bgDark);
        // The text field gains a cyan outline while it has focus.
        styleInputPremium.focused.background = CreateOutlineTex(16, 16, bgDark, accentCyan);
        styleInputPremium.normal.textColor = Color.white;
        styleInputPremium.fontSize = 13;
        // The left and right padding come from RoomHistoryMax; the top and bottom are a fixed 5
        // pixels.
        styleInputPremium.padding = new RectOffset(RoomHistoryMax, RoomHistoryMax, 5, 5);
        styleInputPremium.alignment = TextAnchor.MiddleLeft;

        // Texture dla aktywnych paneli
        texGlowCyan = CreateSolidTex(4, 4, new Color(0f, 0.9f, 0.8f, 0.15f));

        // Inicjalizacja stylów pól tekstowych
        InitInputStylesFixed();

        // Set after InitInputStylesFixed returns, so that call is part of the one-time setup and
        // is repeated if it throws.
        premiumStylesInit = true;
    }

    // --- HELPERS GUI ---

    void DrawPremiumHeader(string text, float width)
    {
        // Reserves a 24-pixel-high layout rect of the given width and draws into it directly.
        Rect r = GUILayoutUtility.GetRect(width, 24);

        // Delikatna linia ze świecącym punktem po lewej
        GUI.Box(new Rect(r.x, r.yMax - 1, r.width, 1), "", styleOutline);
        // A 15×2 cyan mark at the left end of the 1-pixel line, drawn with styleBtnPrimary for its
        // cyan background; InitPremiumStyles must have run first.
        GUI.Box(new Rect(r.x, r.yMax - 1, 15, 2), "", styleBtnPrimary);

        // A new label style is built on every call; richText allows colour and size tags inside
        // text.
        GUIStyle s = new GUIStyle();
        s.richText = true;
        s.fontSize = 11;
        s.fontStyle = FontStyle.Bold;
        s.normal.textColor = new Color(0.7f, 0.75f, 0.8f);
        // The text sits at the lower left, and the 4-pixel bottom padding keeps it just above the
        // line.
        s.alignment = TextAnchor.LowerLeft;
        s.padding = new RectOffset(0, 0, 0, 4);
        GUI.Label(r, text, s);
    }

    // --- TŁO MENU: gradientowa mgła ---
    Texture2D CreateFogTex(int size)
    {
        // Builds a square white texture whose alpha falls off from the centre, so GUI.color alone
        // decides its tint. Clamp stops the edges from repeating when it is drawn scaled, and
        // bilinear filtering smooths it when stretched.
        Texture2D t = new Texture2D(size, size, TextureFormat.ARGB32, false);
        t.wrapMode = TextureWrapMode.Clamp;
        t.filterMode = FilterMode.Bilinear;
        Color[] px = new Color[size * size];
        // Half the size, used both as the centre and as the radius, so the distance d runs from 0
        // at the centre to 1 at the middle of each edge.
        float h = size * 0.5f;
        for (int y = 0; y < size; y++)
            for (int x = 0; x < size; x++)
            {
                float dx = (x - h) / h, dy = (y - h) / h;
                float d = Mathf.Sqrt(dx * dx + dy * dy);
                // Distance is turned into strength: 1 at the centre, 0 at d ≥ 1, so the corners,
                // where d is about 1.41, are fully transparent.
                float raw = Mathf.Clamp01(1f - d);
                // Smoothstep eases the falloff at both ends and keeps the value between 0 and 1.
                float soft = raw * raw * (3f - 2f * raw);
                // The alpha is soft squared. For size 128 the pixel at (96, 64) has d = 0.5, raw =
                // 0.5, soft = 0.5 and alpha = 0.25; the centre pixel has alpha 1.
                px[y * size + x] = new Color(1f, 1f, 1f, soft * soft);
            }
        t.SetPixels(px);
        t.Apply();
        return t;
    }

    /// <summary>
    /// Draws tex centred on (cx, cy), size wide and size × hRatio high. For example, size 400 and
    /// hRatio 0.5 at (500, 300) give a rect at x 300, y 200 that is 400 × 200. The colour tints the
    /// texture.
    /// </summary>
    static void DrawFogBlob(Texture tex, float cx, float cy, float size, float hRatio, Color col)
    {
        // GUI.color multiplies everything drawn after it, so the white fog texture takes col,
        // including its alpha.
        GUI.color = col;
        GUI.DrawTexture(new Rect(cx - size * 0.5f, cy - size * hRatio * 0.5f, size, size * hRatio), tex);
        // Resets the tint to white so the controls drawn afterwards are not coloured by the fog.
        GUI.color = Color.white;
    }
}
