/*
 * Holds IRC numeric reply codes as three-digit string constants named after their replies, and
 * checks whether a string is one of them. Codes keep their leading zeros, so "001" is a known code
 * while "1" is not. isValid finds the known set by reflection over the public constants, so adding
 * a constant here makes its code valid with no other change.
 */
using System.Net.Sockets;
using System.Reflection;
using SocketEngine.Extensions;

#nullable disable
namespace SocketEngine
{
	/// <summary>
	/// Each const is inlined by the compiler into the code that reads it, so code in another
	/// assembly keeps an old value until it is recompiled.
	/// </summary>
	public static class RAW
	{
		/// <summary>
		/// Codes 001 to 005 follow a successful registration under the IRC numeric convention, and
		/// 005 ISUPPORT lists the server's supported features as tokens and may come more than
		/// once.
		/// </summary>
		public const string WELLCOME = "001";
		public const string YOURHOST = "002";
		public const string CREATED = "003";
		public const string MYINFO = "004";
		public const string ISUPPORT = "005";
		public const string MAP = "006";
		public const string MAPEND = "007";
		public const string SNOMASK = "008";
		public const string REDIR = "010";
		public const string YOURID = "042";
		public const string REMOTEISUPPORT = "105";
		/// <summary>
		/// Codes 200 to 209 are TRACE replies, each naming a kind of link or client on the traced
		/// path.
		/// </summary>
		public const string TRACELINK = "200";
		public const string TRACECONNECTING = "201";
		public const string TRACEHANDSHAKE = "202";
		public const string TRACEUNKNOWN = "203";
		public const string TRACEOPERATOR = "204";
		public const string TRACEUSER = "205";
		public const string TRACESERVER = "206";
		public const string TRACESERVICE = "207";
		public const string TRACENEWTYPE = "208";
		public const string TRACECLASS = "209";
		/// <summary>
		/// Codes 210 to 250 answer STATS queries, and 219 ENDOFSTATS closes a listing.
		/// </summary>
		public const string STATSHELP = "210";
		public const string STATSCOMMANDS = "212";
		public const string STATSCLINE = "213";
		public const string STATSOLDNLINE = "214";
		public const string STATSILINE = "215";
		public const string STATSKLINE = "216";
		public const string STATSQLINE = "217";
		public const string STATSYLINE = "218";
		public const string ENDOFSTATS = "219";
		public const string STATSBLINE = "220";
		public const string UMODEIS = "221";
		public const string SQLINE_NICK = "222";
		public const string STATSGLINE = "223";
		public const string STATSTLINE = "224";
		public const string STATSNLINE = "226";
		public const string STATSVLINE = "227";
		public const string STATSBANVER = "228";
		public const string STATSSPAMF = "229";
		/// <summary>
		/// STATSEXCEPTTKL and STATSELINE share the code 230, so a reply matched against either name
		/// also matches the other, and a handler cannot tell them apart by code alone.
		/// </summary>
		public const string STATSEXCEPTTKL = "230";
		public const string STATSELINE = "230";
		public const string RULES = "232";
		public const string STATSLLINE = "241";
		public const string STATSUPTIME = "242";
		public const string STATSOLINE = "243";
		public const string STATSHLINE = "244";
		public const string STATSSLINE = "245";
		public const string STATSXLINE = "247";
		public const string STATSULINE = "248";
		public const string STATSDEBUG = "249";
		public const string STATSCONN = "250";
		/// <summary>
		/// Codes 251 to 255 answer LUSERS with user, operator, unknown-connection, channel and
		/// local counts, and 265 and 266 add local and global user totals.
		/// </summary>
		public const string LUSERCLIENT = "251";
		public const string LUSEROP = "252";
		public const string LUSERUNKNOWN = "253";
		public const string LUSERCHANNELS = "254";
		public const string LUSERME = "255";
		public const string ADMINME = "256";
		public const string ADMINLOC1 = "257";
		public const string ADMINLOC2 = "258";
		public const string ADMINEMAIL = "259";
		public const string TRACELOG = "261";
		public const string TRYAGAIN = "263";
		public const string LOCALUSERS = "265";
		public const string GLOBALUSERS = "266";
		public const string SILELIST = "271";
		public const string ENDOFSILELIST = "272";
		public const string STATSDLINE = "275";
		public const string WHOISCERTFP = "276";
		public const string HELPFWD = "294";
		public const string HELPIGN = "295";
		/// <summary>
		/// 301 arrives when a message or WHOIS target is away, and 305 and 306 confirm that the
		/// client's own away state was cleared or set.
		/// </summary>
		public const string AWAY = "301";
		public const string USERHOST = "302";
		public const string ISON = "303";
		public const string UNAWAY = "305";
		public const string NOWAWAY = "306";
		public const string WHOISREGNICK = "307";
		public const string RULESSTART = "308";
		public const string ENDOFRULES = "309";
		public const string WHOISHELPOP = "310";
		/// <summary>
		/// Codes 311 to 319 are WHOIS lines for one target, ended by 318 ENDOFWHOIS, while 315
		/// ENDOFWHO ends a WHO listing made of 352 WHOREPLY lines.
		/// </summary>
		public const string WHOISUSER = "311";
		public const string WHOISSERVER = "312";
		public const string WHOISOPERATOR = "313";
		public const string WHOWASUSER = "314";
		public const string ENDOFWHO = "315";
		public const string WHOISIDLE = "317";
		public const string ENDOFWHOIS = "318";
		public const string WHOISCHANNELS = "319";
		public const string WHOISSPECIAL = "320";
		/// <summary>
		/// Codes 321 to 323 bracket a channel LIST: a start, one 322 line per channel, then an end.
		/// </summary>
		public const string LISTSTART = "321";
		public const string LIST = "322";
		public const string LISTEND = "323";
		public const string CHANNELMODEIS = "324";
		public const string CREATIONTIME = "329";
		public const string WHOISLOGGEDIN = "330";
		/// <summary>
		/// 331 comes instead of 332 when a channel has no topic, and 333 follows 332 with who set
		/// the topic and when.
		/// </summary>
		public const string NOTOPIC = "331";
		public const string TOPIC = "332";
		public const string TOPICWHOTIME = "333";
		public const string LISTSYNTAX = "334";
		public const string WHOISBOT = "335";
		public const string INVITELIST = "336";
		public const string ENDOFINVITELIST = "337";
		public const string USERIP = "340";
		public const string INVITING = "341";
		public const string SUMMONING = "342";
		/// <summary>
		/// 346 and 348 lines list a channel's invite and ban exceptions, each ended by the code one
		/// higher, as 367 ban lines end with 368.
		/// </summary>
		public const string INVEXLIST = "346";
		public const string ENDOFINVEXLIST = "347";
		public const string EXLIST = "348";
		public const string ENDOFEXLIST = "349";
		public const string VERSION = "351";
		public const string WHOREPLY = "352";
		/// <summary>
		/// 353 may arrive several times for one channel when its names do not fit on one line, and
		/// 366 ENDOFNAMES marks the list complete.
		/// </summary>
		public const string NAMREPLY = "353";
		public const string CLOSING = "362";
		public const string CLOSEEND = "363";
		public const string LINKS = "364";
		public const string ENDOFLINKS = "365";
		public const string ENDOFNAMES = "366";
		public const string BANLIST = "367";
		public const string ENDOFBANLIST = "368";
		public const string ENDOFWHOWAS = "369";
		public const string INFO = "371";
		public const string MOTD = "372";
		public const string INFOSTART = "373";
		public const string ENDOFINFO = "374";
		/// <summary>
		/// 375 starts the message of the day, 372 carries each line and 376 ends it, while 422
		/// NOMOTD comes instead when there is none.
		/// </summary>
		public const string MOTDSTART = "375";
		public const string ENDOFMOTD = "376";
		public const string WHOISHOST = "378";
		public const string WHOISMODES = "379";
		public const string YOUREOPER = "381";
		public const string REHASHING = "382";
		public const string MYPORTIS = "384";
		public const string QLIST = "386";
		public const string ENDOFQLIST = "387";
		public const string ALIST = "388";
		public const string ENDOFALIST = "389";
		public const string TIME = "391";
		public const string USERSSTART = "392";
		public const string USERS = "393";
		public const string ENDOFUSERS = "394";
		public const string NOUSERS = "395";
		public const string HOSTHIDDEN = "396";
		/// <summary>
		/// Codes 401 to 599 fall in the 400 to 599 range that the IRC numeric convention reserves
		/// for errors.
		/// </summary>
		public const string NOSUCHNICK = "401";
		public const string NOSUCHSERVER = "402";
		public const string NOSUCHCHANNEL = "403";
		public const string CANNOTSENDTOCHAN = "404";
		public const string TOOMANYCHANNELS = "405";
		public const string WASNOSUCHNICK = "406";
		public const string TOOMANYTARGETS = "407";
		public const string NOORIGIN = "409";
		public const string INVALIDCAPCMD = "410";
		public const string NORECIPIENT = "411";
		public const string NOTEXTTOSEND = "412";
		public const string NOTOPLEVEL = "413";
		public const string WILDTOPLEVEL = "414";
		public const string TOOMANYMATCHES = "416";
		public const string UNKNOWNCOMMAND = "421";
		public const string NOMOTD = "422";
		public const string NOADMININFO = "423";
		public const string FILEERROR = "424";
		public const string NOOPERMOTD = "425";
		public const string TOOMANYAWAY = "429";
		public const string NONICKNAMEGIVEN = "431";
		public const string ERRONEUSNICKNAME = "432";
		/// <summary>
		/// 433 during registration means the chosen nick is taken, and registration does not finish
		/// until a free nick is sent.
		/// </summary>
		public const string NICKNAMEINUSE = "433";
		public const string NORULES = "434";
		public const string NICKCOLLISION = "436";
		public const string BANNICKCHANGE = "437";
		public const string NCHANGETOOFAST = "438";
		public const string TARGETTOOFAST = "439";
		public const string SERVICESDOWN = "440";
		public const string USERNOTINCHANNEL = "441";
		public const string NOTONCHANNEL = "442";
		public const string USERONCHANNEL = "443";
		public const string NOLOGIN = "444";
		public const string SUMMONDISABLED = "445";
		public const string USERSDISABLED = "446";
		public const string NONICKCHANGE = "447";
		public const string FORBIDDENCHANNEL = "448";
		public const string NOTREGISTERED = "451";
		public const string HOSTILENAME = "455";
		public const string NOHIDING = "459";
		public const string NOTFORHALFOPS = "460";
		public const string NEEDMOREPARAMS = "461";
		public const string ALREADYREGISTERED = "462";
		public const string NOPERMFORHOST = "463";
		public const string PASSWDMISMATCH = "464";
		public const string YOUREBANNEDCREEP = "465";
		public const string KEYSET = "467";
		public const string ONLYSERVERSCANCHANGE = "468";
		public const string LINKSET = "469";
		public const string LINKCHANNEL = "470";
		/// <summary>
		/// 471 and 473 to 475 refuse a JOIN because the channel is full or invite-only, the user is
		/// banned or the key is wrong; 472 reports an unknown mode.
		/// </summary>
		public const string CHANNELISFULL = "471";
		public const string UNKNOWNMODE = "472";
		public const string INVITEONLYCHAN = "473";
		public const string BANNEDFROMCHAN = "474";
		public const string BADCHANNELKEY = "475";
		public const string BADCHANMASK = "476";
		public const string NEEDREGGEDNICK = "477";
		public const string BANLISTFULL = "478";
		public const string LINKFAIL = "479";
		public const string CANNOTKNOCK = "480";
		public const string NOPRIVILEGES = "481";
		public const string CHANOPRIVSNEEDED = "482";
		public const string CANTKILLSERVER = "483";
		public const string ATTACKDENY = "484";
		public const string KILLDENY = "485";
		public const string NONONREG = "486";
		public const string NOTFORUSERS = "487";
		public const string SECUREONLYCHAN = "489";
		public const string NOSWEAR = "490";
		public const string NOOPERHOST = "491";
		public const string NOCTCP = "492";
		public const string CHANOWNPRIVNEEDED = "499";
		public const string TOOMANYJOINS = "500";
		public const string UMODEUNKNOWNFLAG = "501";
		public const string USERSDONTMATCH = "502";
		public const string SILELISTFULL = "511";
		public const string TOOMANYWATCH = "512";
		public const string NEEDPONG = "513";
		public const string TOOMANYDCC = "514";
		public const string DISABLED = "517";
		public const string LISTSYNTAX_ERROR = "521";
		public const string WHOSYNTAX = "522";
		public const string WHOLIMEXCEED = "523";
		public const string OPERSPVERIFY = "524";
		public const string CANTSENDTOUSER = "531";
		public const string REAWAY = "597";
		public const string GONEAWAY = "598";
		public const string NOTAWAY = "599";
		/// <summary>
		/// Codes 600 to 609 belong to the WATCH list: logon and logoff notices, list entries and
		/// end markers.
		/// </summary>
		public const string LOGON = "600";
		public const string LOGOFF = "601";
		public const string WATCHOFF = "602";
		public const string WATCHSTAT = "603";
		public const string NOWON = "604";
		public const string NOWOFF = "605";
		public const string WATCHLIST = "606";
		public const string ENDOFWATCHLIST = "607";
		public const string CLEARWATCH = "608";
		public const string NOWISAWAY = "609";
		public const string MAPMORE = "610";
		public const string DCCSTATUS = "617";
		public const string DCCLIST = "618";
		public const string ENDOFDCCLIST = "619";
		public const string DCCINFO = "620";
		public const string SPAMCMDFWD = "659";
		public const string STARTTLS = "670";
		public const string WHOISSECURE = "671";
		public const string STARTTLS_ERROR = "691";
		public const string MLOCKRESTRICTED = "742";
		/// <summary>
		/// Codes 900 to 902 report account login state and 903 to 908 the SASL exchange, where 903
		/// is success and 904 failure.
		/// </summary>
		public const string LOGGEDIN = "900";
		public const string LOGGEDOUT = "901";
		public const string NICKLOCKED = "902";
		public const string SASLSUCCESS = "903";
		public const string SASLFAIL = "904";
		public const string SASLTOOLONG = "905";
		public const string SASLABORTED = "906";
		public const string SASLALREADY = "907";
		public const string SASLMECHS = "908";
		public const string CANNOTDOCOMMAND = "972";
		public const string CANNOTCHANGECHANMORE = "974";
		public const string NUMERICERR = "999";

		/// <summary>
		/// Returns true only for a string equal to one of the codes above. For example, "001" gives
		/// true, "1" passes the checks below but matches no constant and gives false, "0001" fails
		/// the length check, and "abc" is refused when the isNumeric extension rejects it.
		/// </summary>
		public static bool isValid(string id)
		{
			// Tests run left to right with ||, so Length and isNumeric run only once isNull has
			// passed.
			if (id.isNull() || id.Length > 3 || !id.isNumeric())
			{
				return false;
			}
			// Scans every public static field on each call, in no fixed order. GetRawConstantValue
			// works only on const fields, so a non-const public static field added here would make
			// calls that reach it throw.
			FieldInfo[] fields = typeof(RAW).GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy);
			foreach (FieldInfo fieldInfo in fields)
			{
				// The boxed constant's Equals compares string values ordinally, so the match is on
				// exact text, not numeric value.
				if (fieldInfo.GetRawConstantValue().Equals(id))
				{
					return true;
				}
			}
			return false;
		}
	}
}
