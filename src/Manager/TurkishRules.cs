/*
 * Holds lookup tables for Turkish suffix forms and for the origins of loanwords. languageData maps
 * a suffix name to a table of suffix forms keyed by a vowel, a vowel followed by "?", or
 * "default". The DataKeys enum has one member per suffix name. The remaining maps pair Turkish
 * spellings, most starting with two consonants, with a source-language spelling, one map per
 * language. Two further maps point a word to a language name that matches the start of one of
 * those map names. A key repeated within one initializer makes Add throw when that map is built.
 */
using System.Collections.Generic;

namespace SocketEngine.Manager
{
    /// <summary>
    /// Only languageData and DataKeys are public. The word maps are internal instance fields, so
    /// each TurkishRules object builds its own copies, while languageData is a single static copy
    /// shared by all.
    /// </summary>
    public class TurkishRules
    {
        /// <summary>
        /// In the e, i, in and le tables, a bare-vowel key carries a y or n before the suffix
        /// vowel, while the vowel-plus-? key does not. In the in table, for example, "a" gives
        /// "nın" and "a?" gives "ın". The de, den and dir tables give the same form for both. Not
        /// every table lists every key: in has no "e?" or "i?" and its default is "in", and the m
        /// table has only ?-keys with default "m". The e table's default is the back form "a",
        /// while the other defaults are front forms. A duplicate key here would make the type
        /// initializer throw.
        /// </summary>
        public static Dictionary<string, Dictionary<string, string>> languageData = new Dictionary<string, Dictionary<string, string>>
        {
            {
                "e", new Dictionary<string, string>
                {
                    { "a", "ya" },
                    { "e", "ye" },
                    { "ı", "ya" },
                    { "i", "ye" },
                    { "o", "ya" },
                    { "ö", "ye" },
                    { "u", "ya" },
                    { "ü", "ye" },
                    { "e?", "e" },
                    { "i?", "e" },
                    { "ö?", "e"},
                    { "ü?", "e" },
                    { "default", "a" }
                }
            },
            {
                "i", new Dictionary<string, string>
                {
                    { "a", "yı" },
                    { "e", "yi" },
                    { "ı", "yı" },
                    { "i", "yi" },
                    { "o", "yu" },
                    { "ö", "yü" },
                    { "u", "yu" },
                    { "ü", "yü" },
                    { "a?", "ı" },
                    { "ı?", "ı" },
                    { "o?", "u"},
                    { "ö?", "ü" },
                    { "u?", "u" },
                    { "ü?", "ü" },
                    { "default", "i" }
                }
            },
            {
                "in", new Dictionary<string, string>
                {
                    { "a", "nın" },
                    { "e", "nin" },
                    { "ı", "nın" },
                    { "i", "nin" },
                    { "o", "nun" },
                    { "ö", "nün" },
                    { "u", "nun" },
                    { "ü", "nün" },
                    { "a?", "ın" },
                    { "ı?", "ın" },
                    { "o?", "un"},
                    { "ö?", "ün" },
                    { "u?", "un" },
                    { "ü?", "ün" },
                    { "default", "in" }
                }
            },
            {
                "de", new Dictionary<string, string>
                {
                    { "a", "da" },
                    { "ı", "da" },
                    { "o", "da" },
                    { "u", "da" },
                    { "a?", "da" },
                    { "ı?", "da" },
                    { "o?", "da" },
                    { "u?", "da" },
                    { "default", "de" }
                }
            },
            {
                "den", new Dictionary<string, string>
                {
                    { "a", "dan" },
                    { "ı", "dan" },
                    { "o", "dan" },
                    { "u", "dan" },
                    { "a?", "dan" },
                    { "ı?", "dan" },
                    { "o?", "dan" },
                    { "u?", "dan" },
                    { "default", "den" }
                }
            },
            {
                "m", new Dictionary<string, string>
                {
                    { "a?", "ım" },
                    { "e?", "im" },
                    { "ı?", "ım"},
                    { "i?", "im" },
                    { "o?", "um" },
                    { "ö?", "üm" },
                    { "u?", "um" },
                    { "ü?", "üm"},
                    { "default", "m" }
                }
            },
            {
                "dir", new Dictionary<string, string>
                {
                    { "a", "dır" },
                    { "ı", "dır" },
                    { "o", "dur" },
                    { "ö", "dür" },
                    { "u", "dur" },
                    { "ü", "dür" },
                    { "a?", "dır" },
                    { "ı?", "dır" },
                    { "o?", "dur"},
                    { "ö?", "dür" },
                    { "u?", "dur" },
                    { "ü?", "dür" },
                    { "default", "dir" }
                }
            },
            {
                "le", new Dictionary<string, string>
                {
                    { "a", "yla" },
                    { "e", "yle" },
                    { "ı", "yla" },
                    { "i", "yle" },
                    { "o", "yla" },
                    { "ö", "yle" },
                    { "u", "yla" },
                    { "ü", "yle" },
                    { "a?", "la" },
                    { "ı?", "la" },
                    { "o?", "la"},
                    { "u?", "la" },
                    { "default", "le" }
                }
            }
        };
        /// <summary>
        /// One member per top-level key of languageData, in the same order. Member names are upper
        /// case and the keys are lower case, and Dictionary's default comparer is case-sensitive.
        /// So a member's ToString text, such as "DEN", is not itself a key; "den" is.
        /// </summary>
        public enum DataKeys
        {
            E,
            I,
            IN,
            DE,
            DEN,
            M,
            DIR,
            LE
        }

        /// <summary>
        /// German sources. Some keys are already the source spelling (blockhaus, blut, dramaturg),
        /// while others are Turkish spellings, such as blokhavz mapped back to blockhaus, so two
        /// keys can lead to one value.
        /// </summary>
        internal Dictionary<string, string> germanStartsWithDoubleConsonants = new Dictionary<string, string>
        {
            { "blockhaus", "blockhaus" },
            { "blokhavz", "blockhaus" },
            { "blut", "blut" },
            { "dramaturg", "dramaturg" },
            { "klaviyatür", "klaviatur" },
            { "krankenşayn", "krankenschein" },
            { "kremiç", "kremis" },
            { "krup", "kruppe" }
        };

        /// <summary>
        /// The largest map, with French sources. Several pairs share a value, so a lookup by value
        /// is not unique: frigide and frijit both give frigide, gravure and gravür give gravure,
        /// and flirt and flört give flirt. The keys brik and floş also appear in the English map
        /// with different values (brick against break, floche against flush), so the answer depends
        /// on which map is consulted.
        /// </summary>
        internal Dictionary<string, string> frenchStartsWithDoubleConsonants = new Dictionary<string, string>
        {
            { "blok", "bloc" },
            { "bloka", "blequé" },
            { "blokaj", "blocage" },
            { "bloknot", "bloc-notes" },
            { "bloküs", "blocus" },
            { "blöf", "bluff" },
            { "blöy", "bleui" },
            { "bluff", "bluff" },
            { "blum", "blum" },
            { "bluz", "blouse" },
            { "brahmanizm", "brahmanisme" },
            { "brakisefal", "brachycéphale" },
            { "branş", "branche" },
            { "brigan", "brigand" },
            { "brik", "brick" },
            { "briket", "briquette" },
            { "briyantin", "brillantine" },
            { "brizbiz", "brise-bise" },
            { "brokar", "brocart" },
            { "brom", "brome" },
            { "bromür", "bromure" },
            { "bronşit", "bronchite" },
            { "bronz", "bronze" },
            { "broş", "broche" },
            { "broşür", "brochure" },
            { "brümer", "brumaire" },
            { "châlet", "châlet" },
            { "chambellan", "chambellan" },
            { "chansonier", "chansonier" },
            { "chaos", "chaos" },
            { "chapitre", "chapitre" },
            { "charmante", "charmante" },
            { "cher", "cher" },
            { "chevalier", "chevalier" },
            { "choc", "choc" },
            { "chope", "chope" },
            { "chrétien", "chrétien" },
            { "clair-ubscur", "clair-obscur" },
            { "claque", "claque" },
            { "cynique", "cynique" },
            { "draconien", "draconien" },
            { "dragon", "dragon" },
            { "dram", "drame" },
            { "dramatik", "dramatique" },
            { "dramaturji", "dramaturgie" },
            { "dren", "drain" },
            { "droit", "droit" },
            { "flaman", "flamand" },
            { "flanel", "flanelle" },
            { "flaş", "flash" },
            { "flexion", "flexion" },
            { "flirt", "flirt" },
            { "floresan", "fluorescent" },
            { "florin", "florin" },
            { "floş", "floche" },
            { "flört", "flirt" },
            { "flüt", "flûte" },
            { "fragman", "fragment" },
            { "frak", "frac" },
            { "fraksiyon", "fraction" },
            { "frambuaz", "framboise" },
            { "frank", "franc" },
            { "franşman", "franchement" },
            { "frapan", "frappant" },
            { "fren", "frein" },
            { "frer", "frère" },
            { "fresk", "fresque" },
            { "frigide", "frigide" },
            { "frijit", "frigide" },
            { "friksiyon", "friction" },
            { "frize", "frisé" },
            { "gladyatör", "gladiateur" },
            { "glase", "glacé" },
            { "glayöl", "glaïeul" },
            { "global", "global" },
            { "gloire", "gloire" },
            { "glop", "globe" },
            { "grafik", "graphique" },
            { "gram", "gramme" },
            { "gramatik", "grammatique" },
            { "gramatikal", "grammatical" },
            { "gramer", "grammaire" },
            { "gramofon", "gramophone" },
            { "grand", "grand" },
            { "granddüşes", "grande-duchesse" },
            { "grandük", "grand-duc" },
            { "grandüka", "grand-duché" },
            { "granit", "granite" },
            { "gratification", "gratification" },
            { "gratuvar", "grattoir" },
            { "gravat", "cravate" },
            { "gravure", "gravure" },
            { "gravür", "gravure" },
            { "gravyer", "gruyère" },
            { "gregoryen", "gregorien" },
            { "grek", "grec" },
            { "grekolatin", "gréco-latin" },
            { "grekoromen", "gréco-romain" },
            { "grendin", "grenadine" },
            { "grev", "grève" },
            { "gri", "gris" },
            { "grimas", "grimace" },
            { "grip", "grippe" },
            { "grisette", "grisette" },
            { "grizu", "grisou" },
            { "gron", "gron" },
            { "gronyar", "grognard" },
            { "grotesk", "grotesque" },
            { "grotesque", "grotesque" },
            { "grup", "groupe" },
            { "hyperreaction", "hyperréaction" },
            { "klakson", "klaxon" },
            { "klan", "clan" },
            { "klarnet", "clarinette" },
            { "klas", "classe" },
            { "klasik", "classique" },
            { "klasisizm", "classicisme" },
            { "klasör", "classeur" },
            { "klavsen", "clavecin" },
            { "klavye", "clavier" },
            { "kleptoman", "kleptomane" },
            { "klerikalizm", "cléricalisme" },
            { "klik", "clique" },
            { "klinik", "clinique" },
            { "klişe", "cliché" },
            { "klor", "chlore" },
            { "kloroform", "chloroforme" },
            { "klostrofobik", "claustrophbique" },
            { "kloş", "cloche" },
            { "klüp", "club" },
            { "kramp", "crampe" },
            { "krater", "cratère" },
            { "kravat", "cravate" },
            { "kredi", "crédit" },
            { "krem", "crème" },
            { "krep", "crêpe" },
            { "krepdöşin", "crêpe de chine" },
            { "krepon", "crépon" },
            { "kreş", "crèche" },
            { "kreton", "crétonne" },
            { "kreyyon", "crayon" },
            { "kriket", "cricket" },
            { "kriminal", "criminel" },
            { "kriminaloji", "criminologie" },
            { "kripto", "crypto" },
            { "kristal", "cristal" },
            { "kriter", "critère" },
            { "kriteryom", "critérium" },
            { "kritik", "critique" },
            { "kriz", "crise" },
            { "krizantem", "chrysanthème" },
            { "kroki", "croquis" },
            { "krokodil", "crocodile" },
            { "krom", "chrome" },
            { "kromatik", "chromatique" },
            { "krome", "chromé" },
            { "kromozom", "chromosome" },
            { "kronik", "chronique" },
            { "kronoloji", "chronologie" },
            { "kronolojik", "chronologique" },
            { "kronometre", "chronomètre" },
            { "kronometrik", "chronomètrique" },
            { "kroşe", "crochet" },
            { "krupiye", "croupier" },
            { "kruvaze", "croisé" },
            { "kruvazör", "croiseur" }
        };

        /// <summary>
        /// English sources. Three keys (dretnot, dridnavt, dridnot) give dreadnought and two
        /// (blucin, blûcin) give blue-jeans. browning appears both as a Turkish spelling (brovning)
        /// and as itself.
        /// </summary>
        internal Dictionary<string, string> englishStartsWithDoubleConsonants = new Dictionary<string, string>
        {
            { "blucin", "blue-jeans" },
            { "blûcin", "blue-jeans" },
            { "briç", "bridge" },
            { "brik", "break" },
            { "brovning", "browning" },
            { "browning", "browning" },
            { "christmas", "christmas" },
            { "dretnot", "dreadnought" },
            { "dridnavt", "dreadnought" },
            { "dridnot", "dreadnought" },
            { "drugstore", "drugstore" },
            { "floş", "flush" },
            { "fresko", "fresco" },
            { "frikik", "free-kick" },
            { "greyfurt", "grapefruit" },
            { "klark", "clark" },
            { "klavn", "clawn" },
            { "klip", "clip" },
            { "klovun", "clown" },
            { "krank", "crank" },
            { "kravl", "crawl" }
        };

        /// <summary>
        /// Italian sources; kreççendo and kreşendo both give crescendo.
        /// </summary>
        internal Dictionary<string, string> italianStartsWithDoubleConsonants = new Dictionary<string, string>
        {
            { "braçiyol", "bracciolo" },
            { "branda", "branda" },
            { "bravo", "bravo" },
            { "flama", "flemma" },
            { "flok", "floco" },
            { "francala", "frangiula" },
            { "freze", "fresa" },
            { "gravyera", "gruviera" },
            { "kreççendo", "crescendo" },
            { "krema", "crema" },
            { "kreşendo", "crescendo" },
            { "kriko", "cricco" }
        };

        /// <summary>
        /// Russian sources; both keys equal their values.
        /// </summary>
        internal Dictionary<string, string> russianStartsWithDoubleConsonants = new Dictionary<string, string>
        {
            { "briçka", "briçka" },
            { "kvas", "kvas" }
        };

        /// <summary>
        /// Latin sources, a single entry keyed to itself.
        /// </summary>
        internal Dictionary<string, string> latinStartsWithDoubleConsonants = new Dictionary<string, string>
        {
            { "christianus", "christianus" }
        };

        /// <summary>
        /// Greek sources. drahmi is also a key in oldWesternWords and hristiyan in
        /// properWesternWords, both with the value greek.
        /// </summary>
        internal Dictionary<string, string> greekStartsWithDoubleConsonants = new Dictionary<string, string>
        {
            { "drahmi", "drahmi" },
            { "drahoma", "drahoma" },
            { "hristiyan", "hristianos" }
        };

        /// <summary>
        /// Spanish sources, one entry; flamenko also appears in properWesternWords with the value
        /// spanish.
        /// </summary>
        internal Dictionary<string, string> spanishStartsWithDoubleConsonants = new Dictionary<string, string>
        {
            { "flamenko", "flamenco" }
        };

        /// <summary>
        /// Serbian sources: kral is keyed to itself, and kraliçe gives kralitsa.
        /// </summary>
        internal Dictionary<string, string> serbianStartsWithDoubleConsonants = new Dictionary<string, string>
        {
            { "kral", "kral" },
            { "kraliçe", "kralitsa" }
        };

        /// <summary>
        /// One entry whose key and value are equal. No value in oldWesternWords or
        /// properWesternWords is "western", so neither of those maps names this one.
        /// </summary>
        internal Dictionary<string, string> westernStartsWithDoubleConsonants = new Dictionary<string, string>
        {
            { "frezya", "frezya" }
        };

        /// <summary>
        /// Maps a word to a lower-case language name that matches the start of a map name above:
        /// greek for greekStartsWithDoubleConsonants, french for frenchStartsWithDoubleConsonants.
        /// Each of its three keys is also a key in the map it names.
        /// </summary>
        internal Dictionary<string, string> oldWesternWords = new Dictionary<string, string>
        {
            { "drahmi", "greek" },
            { "florin", "french" },
            { "frank", "french" }
        };

        /// <summary>
        /// Uses the same value scheme as oldWesternWords. Five of its seven keys also appear in the
        /// map they name: brahmanizm, flaman and grek in the French one, flamenko in the Spanish
        /// one, and hristiyan in the Greek one. budist and budizm appear in none of the maps here.
        /// </summary>
        internal Dictionary<string, string> properWesternWords = new Dictionary<string, string>
        {
            { "brahmanizm", "french" },
            { "budist", "french" },
            { "budizm", "french" },
            { "flaman", "french" },
            { "flamenko", "spanish" },
            { "grek", "french" },
            { "hristiyan", "greek" }
        };

        /// <summary>
        /// The body is empty because field initializers build every instance table before it runs.
        /// </summary>
        public TurkishRules()
        {

        }
    }
}
