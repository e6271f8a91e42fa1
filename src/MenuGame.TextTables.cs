/*
 * Gathers the menu's fixed text tables and a few helpers that act on global engine state. A static
 * constructor fills the stadium order, external link, ball description, joke and stadium text
 * arrays once, before any static member of MenuGame is first used. Both quality methods write
 * Unity's process-wide QualitySettings and overlap on several fields, so whichever runs last
 * decides those values. HandleInput reads Event.current and so belongs inside the GUI pass, while
 * UpdateSessionTime adds frame time and expects exactly one call per frame. ToggleFullscreen
 * either uses the display's full resolution or turns the windowScale percentage into a window
 * size.
 */
using System.Linq;
using System.Net.Sockets;
using System.Diagnostics;
using UnityEngine;
using UnityScript.Lang;
using UnityEngine.Networking;
using Open.Nat;

public partial class MenuGame : MonoBehaviour
{
    /// <summary>
    /// Runs once per app domain, before the first access to any static member of MenuGame or the
    /// first instance is created. Every array below is built here. Nothing in it touches scene
    /// objects, so it does not depend on the order of MonoBehaviour callbacks.
    /// </summary>
    static MenuGame()
    {
        // Holds each of the numbers 0 to 10 exactly once, not in ascending order, so it has as
        // many entries as stadiumDescs and stadiumSpecs. When a stadium is added, keep all three
        // the same length, and any value taken from here to index those arrays must stay below
        // their length.
        MenuGame.stadiumOrder = new int[]
        {
            0, 1, 3, 5, 4, 6, 2, 7, 8, 9, 10
        };
        // Each entry pairs a label and a URL with four numbers. The two entries share the first
        // three numbers and differ only in the last (-110 and -60), which keeps them 50 apart.
        MenuGame.externalLinks = new MenuGame.ExternalLink[]
        {
            new MenuGame.ExternalLink("Statistics HGL", "http://stats.example/list/all-time/", 165f, 45f, 175f, -110f),
            new MenuGame.ExternalLink("Discord HG", "https://discord.com/invite/EXAMPLE", 165f, 45f, 175f, -60f)
        };
        // Holds 89 strings, so valid indices run from 0 to 88. The last 24 entries are the same
        // string, so a description cannot be mapped back to a unique index.
        MenuGame.CachedBallDescriptions = new string[]
        {
            "Ball 01: Klasyk nad klasykami. Prosta, nudna, ale przynajmniej okrągła.",
            "Puck: Dla tych, co pomylili dyscypliny, ale sercem są na lodowisku.(ale piłkę ciągnie w lewo)",
            "Fire Ball: Ostrzeżenie: może powodować przypalenie siatki i butów bramkarza.",
            "Fire Puck: Kiedy hokej to za mało i musisz dodać do niego trochę chaosu.(ale piłkę ciągnie w lewo)",
            "Ball 02: Żółta jak słońce, które razi w oczy przy każdym strzale.",
            "Ball 03: Kolor musztardy. Idealna na mecze przy grillu.",
            "Ball 04: Wygląda jak pszczoła, która właśnie użądliła obrońcę.",
            "Ball 05: Piłka dla tych, co lubią nocne mecze i niebieskie siniaki.",
            "Ball 06: Sztuka nowoczesna. Nikt nie wie, o co chodzi, ale wygląda intrygująco.",
            "Ball 07: Pół na pół. Idealna dla niezdecydowanych lub dla fanów Harveya Denta.",
            "Ball 08: Ktoś próbował złożyć trzy piłki w jedną. Efekt jest... ciekawy.",
            "Ball 09: Minimalizm w czystej postaci. Albo po prostu komuś skończyła się farba.",
            "Ball 10: Czerwona furia. Bramkarzu, strzeż się!",
            "Ball 11: Oryginalna Telstar. Powrót do czasów, gdy trawa była bardziej zielona.",
            "Ball 12: Święta idą! Idealna na mecze rozgrywane w grudniu.",
            "Ball 13: Tak wygląda piłka po spotkaniu z kosmitami. Świeci w ciemności.",
            "Ball 14: Ciemnoniebieska. Dobrze kamufluje się na tle wieczornego nieba.",
            "Ball 15 Blink: Miga bardzo wolno, obrońcy idą w kime.",
            "Ball 16 Disco: Czas na imprezę na boisku! Każdy gol to parkiet.",
            "Tennis Ball: Dla tych, co chcą grać w piłkę nożną, ale z rakietą w krążku.",
            "Ball 17: Złota, jak puchar, który zdobędziesz (albo i nie).",
            "Ball 18: Klasyczna 'biedronka'. Legenda osiedlowych boisk.",
            "Ball 19: Trochę jakby ktoś próbował narysować na niej celownik.",
            "Ball 20: Wygląda jak portal do innego wymiaru. Uważaj, żeby nie wciągnęła!",
            "Argentina: Tango na boisku! Każdy drybling to krok taneczny.",
            "Brazil: Samba! Ta piłka sama drybluje i strzela bramki.",
            "Italy: Broni się sama, a potem strzela gola z kontry w 90. minucie.",
            "Poland: Husaria w natarciu! Ta piłka walczy do samego końca.",
            "Turkey: Gorąca jak kebab prosto z rusztu. Trudno ją złapać.",
            "Portugal: Płacze po każdym niecelnym strzale, ale potrafi też pięknie strzelić.",
            "Bosnia: Niespodziewanie twarda i waleczna. Nigdy jej nie lekceważ.",
            "Czech Republic: Solidna jak czeskie piwo. Zawsze trzyma poziom.",
            "Germany: Precyzja i dyscyplina. Ta piłka zawsze wie, gdzie ma lecieć.",
            "Hong Kong: Szybka i dynamiczna jak życie w metropolii.",
            "Netherlands: Totalny futbol w okrągłym wydaniu. Pomarańczowa rewolucja!",
            "Russia: Zimna i nieprzewidywalna. Potrafi zaskoczyć potężnym strzałem.",
            "Serbia: Dumna i nieustępliwa. Walczy o każdy centymetr boiska.",
            "South Korea: Niestrudzona jak gwiazda Tottenhamu na boisku. Biega przez 90 minut bez przerwy.",
            "Spain: Tiki-taka w najczystszej postaci. Podaje się sama między obrońcami.",
            "United Kingdom: Trochę deszczowa, trochę herbaciana, ale zawsze z klasą.",
            "Ukraine: Piłka jak piłka, zaraz kupisz drugą.",
            "United States: Bigger, better, faster! Piłka z amerykańskim snem o potędze.",
            "Kauczykowa:",
            "Opadająca:",
            "Arcade:",
            "Tenisowa:",
            "Krykiet:",
            "Śliska:",
            "Ciężka:",
            "Duch: Półprzezroczysty wygląd i łagodny, przewidywalny tor lotu.",
            "Lodowa: Chłodny błękit i niski opór tarcia — ślizga się po boisku.",
            "Żar: Gorąca pomarańczowo-czerwona barwa i sprężyste odbicie.",
            "Czarna Dziura: Głęboka czerń; ciężka i spokojna, bez zmiany rozmiaru.",
            "Super Ball: Intensywny róż i bardzo sprężyste odbicie.",
            "Medyczna: Stonowana zieleń i wyraźnie większa przyczepność.",
            "Balon: Różowa i lekka, z większym oporem; unosi się w grze dzięki swojej sprężystości.",
            "Rtęć: Srebrzysta i śliska, z lekkim, szybkim ruchem.",
            "Gumowa: Ciemna, sprężysta piłka o stabilnym zachowaniu.",
            "Aqua: Turkusowa i lekka, z łagodnym odbiciem.",
            "Plazma: Turkusowo-zielona, z mocniejszym odbiciem.",
            "Cegła: Ceglasty kolor; ciężka i bardzo przyczepna.",
            "Ping Pong: Żółta, lekka i sprężysta, inspirowana piłeczką do ping-ponga.",
            "Fiolet Nocy: Fioletowa i stabilna, z lekkim poślizgiem.",
            "Kometa: Pomarańczowa, szybka i sprężysta.",
            "Tytan: Grafitowo-stalowa, ciężka i przyczepna.",
            "Brak opisu",
            "Brak opisu",
            "Brak opisu",
            "Brak opisu",
            "Brak opisu",
            "Brak opisu",
            "Brak opisu",
            "Brak opisu",
            "Brak opisu",
            "Brak opisu",
            "Brak opisu",
            "Brak opisu",
            "Brak opisu",
            "Brak opisu",
            "Brak opisu",
            "Brak opisu",
            "Brak opisu",
            "Brak opisu",
            "Brak opisu",
            "Brak opisu",
            "Brak opisu",
            "Brak opisu",
            "Brak opisu",
            "Brak opisu"
        };
        // Holds 113 strings, indices 0 to 112. Code that indexes it should take its bound from
        // Length, since the count changes whenever a line is added by hand.
        MenuGame.CachedHGJokes = new string[]
        {	
            "Dlaczego nowi gracze odchodzą? Bo samouczek jest tak dobrze ukryty, że nawet Indiana Jones by go nie znalazł.",
            "Jaka jest ulubiona funkcja weteranów HG? Wyjaśnianie nowym, jak działa podkręcanie, po raz tysięczny.",
            "Nowy gracz pyta: 'Jak się strzela?'. Weteran odpowiada: 'To tajemnica przekazywana z pokolenia na pokolenie.'",
            "Head Goal nie ma problemu z utrzymaniem graczy. To test na cierpliwość, który przechodzą tylko wybrani.",
            "Dlaczego mecze 4v4 są tak rzadkie? Bo znalezienie 8 osób online, które wiedzą co robią, graniczy z cudem.",
            "Nowy gracz próbuje zrobić trik. Kończy się na wbiegnięciu z piłką do własnej bramki.",
            "Head Goal to jak jazda na rowerze. Tylko że rower płonie, ty płoniesz i wszystko wokół płonie.",
            "Tutorial w HG jest jak legenda o El Dorado. Wszyscy o nim słyszeli, nikt go nie widział.",
            "Gra jest tak intuicyjna, że po 100 godzinach nadal odkrywasz podstawowe mechaniki.",
            "Dlaczego nowi gracze nie zostają? Bo zanim nauczą się biegać prosto, serwer już jest pusty.",
            "Jaki jest oficjalny sport HG? Synchroniczne wciskanie 'kick' po straconej bramce.",
            "Nowy gracz: 'Czy jest tu jakiś matchmaking?'. Weteran: 'Tak, losowy. Czasem grasz z botem, czasem z bogiem.'",
            "W HG są dwie strategie: albo jesteś geniuszem fizyki, albo po prostu biegasz za piłką z nadzieją.",
            "Co jest trudniejsze od obrony strzału w HG? Wyjaśnienie znajomemu, dlaczego wciąż w to grasz.",
            "Społeczność jest bardzo pomocna. Zawsze chętnie napiszą 'XDDDDDD' po twoim samobóju.",
            "Nowi gracze są jak letni deszcz. Pojawiają się na chwilę, robią trochę zamieszania i znikają.",
            "Gra ma system progresu. Zaczynasz od nieumiejętności trafienia w piłkę, a kończysz na nieumiejętności trafienia w bramkę.",
            "Dlaczego Head Goal ma problemy? Bo to nie gra, to styl życia. A nie każdy jest gotów na takie poświęcenie.",
            "To jest jak Rocket League, tylko zamiast samochodów masz depresję, a zamiast boosta – pytania egzystencjalne.",
            "W porównaniu z HG, Dark Souls to relaksująca, casualowa gra dla całej rodziny.",
            "Ktoś powiedział, że to 'tania FIFA', a okazało się, że to 'tania terapia szokowa'.",
            "Gracze z Haxballa czują się tu jak w domu, dopóki nie odkryją istnienia osi Z.",
            "To nie jest 'pay-to-win'. To jest 'suffer-to-win'.",
            "To jedyna gra sportowa, w której częściej walczysz ze sterowaniem niż z przeciwnikiem.",
            "Myślałeś, że to będzie relaksująca gierka, a skończyłeś z pulsem 180 i chęcią wyrzucenia monitora przez okno.",
            "To nie jest gra. To jest eksperyment społeczny pod przykrywką wirtualnej piłki nożnej.",
            "Silnik fizyczny tej gry był inspiracją dla wielu surrealistycznych artystów.",
            "To jedyna gra, w której bycie botem jest czasem postrzegane jako zaleta.",
            "W porównaniu z silnikiem fizycznym HG, silnik Gothica 3 był cudem stabilności i przewidywalności.",
            "Próbujesz grać taktycznie, a gra odpowiada ci chaosem, którego nie powstydziłby się sam Cthulhu.",
            "Są trzy pewne rzeczy w życiu: śmierć, podatki i rykoszet na korzyść przeciwnika w HG.",
            "Gra uczy pokory. Głównie poprzez nieustanne upokarzanie cię.",
            "'Spokojnie, to tylko gra' - mówią ci, którzy nigdy nie stracili gola w ostatniej sekundzie po rykoszecie od słupka.",
            "Każdy mecz to nowa, nieopowiedziana historia o walce, braterstwie i absurdalnej fizyce.",
            "Niektórzy kolekcjonują znaczki. Weterani HG kolekcjonują wspomnienia o bugach, które już nie istnieją.",
            "Ta gra jest jak stary przyjaciel, który jest trochę dziwny, ale i tak go kochasz.",
            "Jaki jest cel gry? Przetrwać mecz bez uszczerbku na zdrowiu psychicznym.",
            "Head Goal nie potrzebuje nowych graczy. Potrzebuje więcej legend, które będą opowiadać o starych czasach.",
            "Nie odchodzisz z tej gry. Po prostu robisz sobie dłuższą przerwę, która czasem trwa wiecznie.",
            "Czy ktoś powiedział nowym, że można skakać? Zazwyczaj dowiadują się o tym przypadkiem po 50 godzinach.",
            "Pierwszy gol samobójczy stawia nowego gracza przed dylematem: płakać czy się śmiać?",
            "Próba podania do kolegi często kończy się idealnym strzałem do własnej bramki.",
            "Mówią, że instrukcja do gry została napisana na serwetce, która zaginęła w 2017 roku.",
            "'Łatwy do nauczenia, trudny do mistrzostwa' w HG tłumaczy się jako 'niemożliwy do nauczenia, zarezerwowany dla istot wyższych'.",
            "Jedyny feedback na twoje działania to piłka lecąca w kompletnie przeciwnym kierunku.",
            "Nowi gracze spędzają więcej czasu na plecach, kontemplując niebo, niż na nogach.",
            "Aby zablokować strzał, trzeba przewidzieć przyszłość i znać na pamięć tablice trygonometryczne.",
            "W HG nie ma przegranych. Są tylko ci, którzy zdobyli więcej doświadczenia.",
            "Każdy weteran HG był kiedyś nowym graczem, który nie wiedział, jak się biega. Pamiętaj o tym.",
            "Ta gra jest jak nauka języka obcego. Na początku nic nie rozumiesz, a na końcu płynnie mówisz w języku HeadGoala.",
            "Dlaczego w to grasz? - to pytanie, na które żaden weteran nie potrafi udzielić logicznej odpowiedzi.",
            "Niektórzy medytują, inni grają w Head Goal. Efekt jest podobny: albo osiągasz zen, albo szał.",
            "Prawdziwym celem nie jest strzelenie gola, a stworzenie momentu, który trafi na kompilację na YouTube.",
            "W tej grze nie ma miejsca na ego. Fizyka i tak je zniszczy.",
            "Jeśli potrafisz grać w Head Goal, poradzisz sobie ze wszystkim w życiu.",
            "Ta gra jest jak ostry sos. Boli, ale i tak wracasz po więcej.",
            "Każdy serwer to mały, dysfunkcyjny ekosystem.",
            "Ta gra jest jak czarna kawa. Na początku gorzka, ale potem nie potrafisz bez niej żyć.",
            "Nie ma nic lepszego niż moment, w którym przypadkiem zrobisz coś, co wyglądało na zaplanowane.",
            "Ta gra to terapia. Uczysz się radzić sobie z porażką, frustracją i kolegami z drużyny.",
            "Prawdziwa wygrana to nie wynik na tablicy, a wspomnienia i śmiech.",
            "Dlaczego wciąż w to gramy? Bo nigdzie indziej nie znajdziemy tak pięknej katastrofy.",
            "Ta gra to cyfrowy skansen, który wciąż przyciąga turystów.",
            "Po godzinie gry zaczynasz rozumieć, dlaczego niektórzy ludzie wolą grać w szachy.",
            "Na Discordzie gry panuje zasada: nie ma głupich pytań, są tylko nowi gracze.",
            "Gdy nowy gracz dołącza na discord, weterani rzucają monetą, kto go dostanie do drużyny. Przegrany przegrywa.",
            "Jedyny sposób, żeby zaimponować weteranom, to strzelić samobója w tak absurdalny sposób, że jeszcze takiego nie widzieli.",
            "Masz potencjał = oznacza masz potencjał, ale żeby przestać nam przeszkadzać.",
            "Czat w HG to miejsce, gdzie rodzą się i umierają przyjaźnie. Zazwyczaj w ciągu jednego meczu.",
            "Społeczność jest tak mała, że jeśli kogoś obrazisz, spotkasz go w następnych dziesięciu meczach.",
            "Po przegranym meczu 5-0 z powodu twoich błędów, dostajesz 3 zaproszenia do znajomych. Żeby mogli cię dalej obrażać.",
            "Na serwerze dla początkujących jest tylko jeden początkujący. Reszta to weterani na multikontach.",
            "Próbujesz zagrać 'z klepki', a twój krążek postanawia najpierw zatańczyć makarenę.",
            "Krążek dla Zibiego to jak kot z laserem – jest zafascynowany tym, jak ślizga się po lodzie, a sama bramka to tylko nudny dodatek do tej zabawy.",
            "Zibi nie pudłuje. On po prostu wykonuje 'strzały ostrzegawcze' w poprzeczke, żeby bramka wiedziała, kto tu rządzi.",
            "Pusta bramka dla Tadka jest jak czarna magia – im bardziej jest pusta, tym bardziej go przeraża. Wierzy, że duchy z poprzednich meczów pilnują, by on przypadkiem nie strzelił, więc woli nie ryzykować i strzelać w kierunku trybun.",
            "Prawdziwy tutorial do HG to 2-stronicowy wątek na forum z 2016 roku, pisany przez kogoś, kto już nie gra.",
            "'Gdzie jest przycisk odpowiedzialny za godność?' - pyta nowy gracz po piątym samobóju.",
            "Piłka w HG ma tylko dwie trajektorie: idealnie do bramki przeciwnika po rykoszecie od twojego krążka, albo idealnie od poprzeczki do pustej bramki.",
            "Fizyka tej gry sprawia, że teorie Einsteina wyglądają jak rysunki przedszkolaka.",
            "Próba dryblingu w HG jest jak próba niesienia talerza zupy podczas trzęsienia ziemi.",
            "Piłka ma większą tendencję do przyklejania się do twojej postaci, gdy biegniesz w kierunku własnej bramki. To naukowy fakt.",
            "'Przewidywalność' w słowniku HG znajduje się tuż obok 'jednorożca' i 'uczciwego matchmakingu'",
            "Czat w HG: 10% ciszy, 15% 'nc', 75% 'XDDD'",
            "Matchmaking w HG działa na zasadzie: 'Ty jesteś nowy?' Świetnie, w przeciwnej drużynie jest gość, który gra z przerwami od 2017 roku. Baw się dobrze",
            "Prośba o 'rew' po przegranej 0-6 to najwyższa forma masochizmu.",
            "Prawdziwy test przyjaźni: zagrać z kumplem w jednej drużynie w HG i nie zablokować go po meczu.",
            "Ta gra przygotowuje cię do życia. Uczy, że ciężka praca i starania często prowadzą donikąd.",
            "Zwycięstwo nie daje radości. Daje tylko chwilową ulgę.",
            "Weteran HG to człowiek, który spojrzał w otchłań, a otchłań spojrzała na niego i napisała 'XDDDD'",
            "Grasz w to tak długo, aż zapominasz, jak wyglądają normalne gry sportowe. 'Co to za dziwny, przewidywalny strzał?'",
            "Head Goal jest jak IKEA. Dostajesz części, ale instrukcja jest nieczytelna i zawsze zostają ci jakieś śrubki.",
            "Ta gra jest jak stary, zardzewiały samochód. Ledwo jeździ, wydaje dziwne dźwięki, ale ma duszę.",
            "Wyjaśnianie komuś, dlaczego grasz w HG, jest trudniejsze niż złożenie wniosku o kredyt hipoteczny.",
            "HG: Head Goal? Nie. Headache Guaranteed.",
            "Ta gra jest jak czarna dziura. Wciąga twój wolny czas.",
            "Pusta bramka dla Mietka to nie okazja. To pułapka psychologiczna.",
            "Mietek nie marnuje setek. On prowadzi zaawansowane badania nad wytrzymałością poprzeczki.",
            "Ta gra ma system anty-cheat. Nazywa się 'fizyka'. Nikt nie jest w stanie jej oszukać.",
            "Status rankeda: 5/6. Szósty gracz to twoja cierpliwość, która właśnie wyszła.",
            "W HG nie ma farta. Są tylko mniejsze i większe cuda.",
            "Gra uczy, że najprostsza droga do celu jest zawsze zaminowana.",
            "Najlepszy sposób na obronę strzału? Mieć nadzieję, że przeciwnik to Tadek.",
            "Niektórzy ludzie idą na siłownię, żeby się spocić. Ja odpalam HG na 15 minut.",
            "Najbardziej satysfakcjonujący moment w HG? Kiedy ci prąd wywali w momencie, gdy masz przegrać.",
            "Granie w HG to ciągła walka między chęcią odinstalowania a syndromem 'jeszcze lasta dawać'",
            "Gdyby ta gra była osobą, byłaby tym wujkiem na weselu, który opowiada te same, żenujące żarty od 20 lat. I wszyscy go kochają.",
            "Head Goal to nie gra. To choroba. Na szczęście nieuleczalna.",
            "Jedyna rzecz trudniejsza od strzelenia gola w HG? Wyjście z gry po wygranym meczu.",
            "W tej grze nie ma rage-quitu. Jest tylko 'taktyczne wycofanie się w celu ochrony sprzętu'",
            "Ta gra jest jak kod QR. Na pierwszy rzut oka bez sensu, ale jak się wczytasz, to wciąga.",
            "Jedyna rzecz bardziej losowa od fizyki w HG to dobór drużyn.",
            "Weterani HG jak mówią 'gl hf'. Myślą 'niech rykoszety będą ci przychylne.'"
        };
        // Eleven descriptions that line up by index with stadiumSpecs: entry i of both arrays
        // refers to the same stadium, as the matching wording shows (index 2 in each names a
        // volleyball court).
        MenuGame.stadiumDescs = new string[]
        {
            "Klasyczny stadion z zieloną trawą. Idealny do 1v1 i 2v2.",
            "Duża arena z syntetyczną murawą. Do 3v3.",
            "Boisko siatkowe, nie polecam grać.",
            "Stadion piaskowy, żółto wszędzie.",
            "Lodowisko małe, ślisko i zimno.",
            "Duży stadion piaskowy, ale frajda!",
            "Lodowisko duże, przygotuj sobie łyżwy.",
            "Hala do siatki, tutaj można posiatkować.",
            "Klasyczny stadion pod osłoną nocy. Wielkie emocje w mroku.",
            "Przyciemniona mocno arena.",
            "Plaża w pochmurny dzień. Klimat surowego, chłodnego wybrzeża."
        };
        // Each spec has two fields split by ' | ': a surface name first, then a comma-separated
        // list of team sizes such as '1v1, 2v2'. Code that splits on that separator needs exactly
        // one ' | ' per entry, which all eleven currently have.
        MenuGame.stadiumSpecs = new string[]
        {
            "Trawa | 1v1, 2v2",
            "Trawa | 3v3, 2v2",
            "Parkiet (Siatkówka) | NIEZALECANA",
            "Piasek | 1v1, 2v2",
            "Lodowy Parkiet | 1v1",
            "Piasek | 3v3, 2v2",
            "Lodowy Parkiet | 3v3, 2v2",
            "Parkiet | 1v1, 2v2",
            "Trawa (Noc) | 1v1, 2v2",
            "Trawa (Noc) | 2v2, 3v3",
            "Piasek (Pochmurny) | 2v2, 3v3"
        };
    }

    /// <summary>
    /// Switches between a stripped-down preset and a fuller one by writing global QualitySettings
    /// fields directly rather than by choosing a quality level. The change lasts until something
    /// writes those fields again.
    /// </summary>
    private void ApplyLowQualityMode(bool enabled)
    {
        // The enabled branch turns shadows off by cutting their distance to zero and removes
        // per-pixel lights altogether.
        if (enabled)
        {
            QualitySettings.shadowDistance = 0f;
            QualitySettings.shadowResolution = ShadowResolution.Low;
            QualitySettings.anisotropicFiltering = AnisotropicFiltering.Disable;
            // Each texture limit step halves texture resolution per side, so 3 leaves one eighth:
            // a 2048 texture renders at 256.
            QualitySettings.masterTextureLimit = 3;
            // A bias below 1 brings lower-detail LOD meshes in at closer range, so 0.5 switches at
            // half the usual distance. The 2 set below keeps detailed meshes out to twice the
            // usual distance.
            QualitySettings.lodBias = 0.5f;
            QualitySettings.antiAliasing = 0;
            QualitySettings.pixelLightCount = 0;
            QualitySettings.softParticles = false;
            QualitySettings.realtimeReflectionProbes = false;
            QualitySettings.billboardsFaceCameraPosition = false;
            return;
        }

        // The disabled branch restores fixed fuller values rather than whatever was set before. So
        // calling this with false after ApplyUltraQualityMode(true) lowers shadowResolution from
        // VeryHigh to High and anisotropic filtering from ForceEnable to Enable.
        QualitySettings.shadowDistance = 150f;
        QualitySettings.shadowResolution = ShadowResolution.High;
        QualitySettings.anisotropicFiltering = AnisotropicFiltering.Enable;
        QualitySettings.masterTextureLimit = 0;
        QualitySettings.lodBias = 2f;
        // Anti-aliasing is 0 in both branches here; only ApplyUltraQualityMode sets it above zero.
        QualitySettings.antiAliasing = 0;
        QualitySettings.pixelLightCount = 4;
        QualitySettings.softParticles = true;
        QualitySettings.realtimeReflectionProbes = true;
        QualitySettings.billboardsFaceCameraPosition = true;
    }

    /// <summary>
    /// Toggles a higher preset that writes antiAliasing, shadowCascades, shadowDistance,
    /// masterTextureLimit, anisotropicFiltering, shadowResolution and shadowProjection. It leaves
    /// pixelLightCount, lodBias, softParticles and reflection probes as ApplyLowQualityMode last
    /// set them. Example: low on, then ultra off, gives shadowDistance 75 and texture limit 1, but
    /// still zero pixel lights and lodBias 0.5.
    /// </summary>
    private void ApplyUltraQualityMode(bool enabled)
    {
        if (enabled)
        {
            UnityEngine.Debug.Log("🌀 Tryb wysokiej jakości włączony");
            // 8 requests eight-sample MSAA; Unity's accepted values for this field are 0, 2, 4 and
            // 8.
            UnityEngine.QualitySettings.antiAliasing = 8;
            UnityEngine.QualitySettings.shadowCascades = 4;
            UnityEngine.QualitySettings.shadowDistance = 150f;
            UnityEngine.QualitySettings.masterTextureLimit = 0;
            UnityEngine.QualitySettings.anisotropicFiltering = AnisotropicFiltering.ForceEnable;
            UnityEngine.QualitySettings.shadowResolution = ShadowResolution.VeryHigh;
            // CloseFit gives sharper shadow maps, but they can shimmer as the camera moves. The
            // off branch returns to StableFit, which trades sharpness for steady edges.
            UnityEngine.QualitySettings.shadowProjection = ShadowProjection.CloseFit;
            return;
        }
        UnityEngine.Debug.Log("🌀 Tryb wysokiej jakości wyłączony");

        // The off branch still keeps 2x MSAA and two cascades, so off here is a middle setting,
        // not the low preset. Texture limit 1 halves textures per side, so a 2048 texture renders
        // at 1024.
        UnityEngine.QualitySettings.antiAliasing = 2;
        UnityEngine.QualitySettings.shadowCascades = 2;
        UnityEngine.QualitySettings.shadowDistance = 75f;
        UnityEngine.QualitySettings.masterTextureLimit = 1;
        UnityEngine.QualitySettings.anisotropicFiltering = AnisotropicFiltering.Enable;
        UnityEngine.QualitySettings.shadowResolution = ShadowResolution.High;
        UnityEngine.QualitySettings.shadowProjection = ShadowProjection.StableFit;
    }

    /// <summary>
    /// Reacts to Escape or Tab in two stages: a press while chat is open only closes the chat, and
    /// a later press closes the menu. Because it reads Event.current, it must run inside OnGUI,
    /// where that value is set. gm must be non-null, since its fields are read without a check.
    /// </summary>
    private void HandleInput(GameManager gm)
    {
        // Only key-down events pass. OnGUI also fires for layout, repaint and key-up events, and
        // letting those through would act on the same key press more than once.
        if (Event.current.type != EventType.KeyDown)
        {
            return;
        }
        KeyCode keyCode = Event.current.keyCode;
        // The event is not consumed with Use(), so other GUI code later in the same pass still
        // sees this key.
        if (keyCode == KeyCode.Escape || keyCode == KeyCode.Tab)
        {
            if (gm.isGameChatOpened)
            {
                // Closing the chat ends the handling for this press without touching the menu, so
                // one press never closes both.
                gm.isGameChatOpened = false;
            }
            else if (string.IsNullOrEmpty(gm.disconnectedMessage))
            {
                // Reached only when disconnectedMessage is null or empty. While a disconnect
                // message holds text, Escape and Tab leave the menu open.
                gm.SetMenu(false, MenuGameState.Main);
                // This is set after SetMenu returns, so any value SetMenu writes to this field is
                // overwritten with zero.
                gm.dontOpenMenuThisFrameTime = 0f;
            }
        }
    }

    /// <summary>
    /// Adds the frame's duration to playSessionTime, so it must be called exactly once per frame,
    /// as from Update. Calling it from OnGUI, which can run several times a frame, would count one
    /// frame more than once.
    /// </summary>
    private void UpdateSessionTime()
    {
        // Time counts only when both singletons exist, no replay is playing and the game is not
        // paused. If either instance is null, the frame is dropped rather than throwing. Example:
        // 60 frames at about 0.0167 s each add about 1 s.
        if (ReplayManager.instance != null && !ReplayManager.instance.isPlaying && GameManager.instance != null && !GameManager.instance.isPaused)
        {
            // deltaTime follows Time.timeScale, so a slowed timescale also slows this count, and a
            // timescale of zero stops it.
            playSessionTime += Time.deltaTime;
        }
    }

    /// <summary>
    /// True goes fullscreen at the display's current resolution. False opens a window sized as a
    /// percentage of that resolution, with floors on both the scale and the pixel size.
    /// </summary>
    private void ToggleFullscreen(bool e)
    {
        if (e)
        {
            // Screen.currentResolution is the display's mode, not the window's size, so the
            // fullscreen size does not depend on any earlier window size.
            Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, true);
            return;
        }
        // windowScale is read as a percentage with a floor of 50%: 75 gives 0.75, while 30 or 0
        // both give 0.5. No upper bound is applied, so 150 asks for a window one and a half times
        // the display's size.
        float windowScalePercentage = Mathf.Max(0.5f, windowScale / 100f);
        // The cast truncates toward zero, so a fractional size loses its remainder: 1366 at 0.75
        // is 1024.5 and becomes 1024.
        int windowWidth = (int)(Screen.currentResolution.width * windowScalePercentage);
        int windowHeight = (int)(Screen.currentResolution.height * windowScalePercentage);
        // Width and height are floored separately, so the aspect ratio can change. On a 1920x1080
        // display at 50%, the scaled size 960x540 becomes 960x600; at 75% it stays 1440x810.
        Screen.SetResolution(Mathf.Max(960, windowWidth), Mathf.Max(600, windowHeight), false);
    }
}
