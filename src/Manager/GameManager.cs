/*
 * Keeps per-day counters for IRC users in a nested store keyed by year, month, day, lowercased
 * nick and field name, and reads and writes that store as a JSON file. addData builds any missing
 * levels and adds to or replaces today's value; the getData methods sum one user's values for
 * today, this month or this week. The get*Top methods sum each player's value over a day, week,
 * month or year into a dictionary built in descending order. getTopAsString and sendTop read those
 * rankings by position and wrap each entry in IRC colour codes. When addData creates a new month
 * inside an existing year, it calls clearData to prune older months.
 */
using System.Globalization;
using System.Text.Json;
using SocketEngine.Extensions;

namespace SocketEngine.Manager;
public class GameManager
{
	/// <summary>
	/// Path of the JSON file used by load and save.
	/// </summary>
	private readonly string _file;
	/// <summary>
	/// Levels are year, month, day, lowercased nick, then field name to value. Values added in this
	/// run are ints, but values read back from JSON are JsonElement objects, so every reader
	/// converts through ToString before Convert.ToInt32 or int.TryParse.
	/// </summary>
	private Dictionary<int, Dictionary<int, Dictionary<int, Dictionary<string, Dictionary<string, object>>>>> points = new Dictionary<int, Dictionary<int, Dictionary<int, Dictionary<string, Dictionary<string, object>>>>>();
	/// <summary>
	/// Colours by rank: index 0 colours first place. Ranks past the end of this list use "01".
	/// </summary>
	private List<Colors> colors = new List<Colors>() {Colors.LightBlue, Colors.Red, Colors.Orange, Colors.Black, Colors.Blue, Colors.Green, Colors.Brown, Colors.Purple, Colors.Cyan, Colors.Grey}; 
	public GameManager(string file)
	{
		_file = file;
		// The store is filled as soon as the object is built, so callers never see it before the
		// file is read.
		load();
	}
	
	public void load()
	{
		// Cleared first, so a missing file leaves an empty store rather than data from a previous
		// load.
		points.Clear();
		if (File.Exists(_file))
		{
			try
			{
				points = JsonSerializer.Deserialize<Dictionary<int, Dictionary<int, Dictionary<int, Dictionary<string, Dictionary<string, object>>>>>>(File.ReadAllText(_file));
			}
			catch
			{
				// A read or parse failure throws, so an empty store is not saved over the file.
				throw;
			}
		}
	}

	public void save()
	{
		// Writes the whole store in one call, overwriting the file. Nothing is written unless save
		// is called directly or addData is called with save set.
		File.WriteAllText(_file, JsonSerializer.Serialize(points, new JsonSerializerOptions()
		{
			WriteIndented = true
		}));
	}

	/// <summary>
	/// Reads one field for the user on today's local date. It returns 0 if any level from year down
	/// to the field is missing.
	/// </summary>
	public int getData(IRCUser user, string key = "Point")
	{
		int year = DateTime.Now.Year;
		int month = DateTime.Now.Month;
		int day = DateTime.Now.Day;
		// Nicks are stored lowercased, so the lookup ignores the case the user typed.
		string nickLower = user.getNick().ToLower();
		if (points.ContainsKey(year) && points[year].ContainsKey(month) && points[year][month].ContainsKey(day) && points[year][month][day].ContainsKey(nickLower) && points[year][month][day][nickLower].ContainsKey(key))
		{
			return Convert.ToInt32(points[year][month][day][nickLower][key].ToString());
		}

		return 0;
	}

	/// <summary>
	/// Builds the same ranking as getDailyTop with no limit for today's date, and also passes the
	/// date to the logger.
	/// </summary>
	public Dictionary<string, int> getDataDailySorted(string key = "Point")
	{
		int year = DateTime.Now.Year;
		int month = DateTime.Now.Month;
		int day = DateTime.Now.Day;
		Logger log = new Logger(true);
		log.ShowError("dd/mm/yy"+day.ToString()+"/"+month.ToString()+"/"+year.ToString(), true);
		// Entries are keyed by the display name: the "__name__" field when one is stored,
		// otherwise the lowercased nick.
		Dictionary<string, int> dict = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
		if (points.ContainsKey(year) && points[year].ContainsKey(month) && points[year][month].ContainsKey(day))
		{
			foreach (var pair in points[year][month][day])
			{
				string name = pair.Key;
				if (pair.Value.ContainsKey("__name__"))
				{
					name = pair.Value["__name__"].ToString();
				}
				int point = 0;
				if (pair.Value.ContainsKey(key))
				{
					point = Convert.ToInt32(pair.Value[key].ToString());
				}
				dict.Add(name, point);
			}
		}

		// Players without the field count as 0 and still appear in the ranking, at the bottom.
		return dict.OrderByDescending(x => x.Value).ToDictionary(x => x.Key, x => x.Value);
	}

	/// <summary>
	/// Ranks every player on the given day by one field. N of 0 or less returns all players. Any
	/// other N keeps the first N: with scores 30, 20 and 10 and N = 2, the result holds the 30 and
	/// 20 entries.
	/// </summary>
	public Dictionary<string, int> getDailyTop(DateTime startTime, string key = "Point", int N = 0)
	{
		int year = startTime.Year;
		int month = startTime.Month;
		int day = startTime.Day;
		Dictionary<string, int> dict = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
		if (points.ContainsKey(year) && points[year].ContainsKey(month) && points[year][month].ContainsKey(day))
		{
			foreach (var pair in points[year][month][day])
			{
				string name = pair.Key;
				if (pair.Value.ContainsKey("__name__"))
				{
					name = pair.Value["__name__"].ToString();
				}
				int point = 0;
				if (pair.Value.ContainsKey(key))
				{
					point = Convert.ToInt32(pair.Value[key].ToString());
				}
				dict.Add(name, point);
			}
		}

		if (N <= 0)
		{
			return dict.OrderByDescending(x => x.Value).ToDictionary(x => x.Key, x => x.Value);
		}

		// The ranking is sorted before Take, so Take keeps the highest values.
		return dict.OrderByDescending(x => x.Value).ToDictionary(x => x.Key, x => x.Value).Take(N).ToDictionary(x => x.Key, x => x.Value);
	}

	/// <summary>
	/// Sums each player's field over every stored day of the given month, then ranks the totals the
	/// same way as getDailyTop.
	/// </summary>
	public Dictionary<string, int> getMonthlyTop(DateTime startTime, string key = "Point", int N = 0)
	{
		int year = startTime.Year;
		int month = startTime.Month;
		Dictionary<string, int> dict = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
		if (points.ContainsKey(year) && points[year].ContainsKey(month))
		{
			foreach (var day in points[year][month])
			{
				foreach (var pair in points[year][month][day.Key])
				{
					string name = pair.Key;
					if (pair.Value.ContainsKey("__name__"))
					{
						name = pair.Value["__name__"].ToString();
					}
					int point = 0;
					if (pair.Value.ContainsKey(key))
					{
						point = Convert.ToInt32(pair.Value[key].ToString());
					}
					// An earlier total is looked up by the stored nick key, then the entry is
					// removed under the display name and added again with the new sum.
					if (dict.ContainsKey(pair.Key))
					{
						point += dict[pair.Key];
						dict.Remove(name);
					}
					dict.Add(name, point);
				}
			}
		}

		if (N <= 0)
		{
			return dict.OrderByDescending(x => x.Value).ToDictionary(x => x.Key, x => x.Value);
		}

		return dict.OrderByDescending(x => x.Value).ToDictionary(x => x.Key, x => x.Value).Take(N).ToDictionary(x => x.Key, x => x.Value);
	}

	/// <summary>
	/// Sums each player's field over the Monday-to-Sunday week that contains startTime, then ranks
	/// the totals like the other top methods.
	/// </summary>
	public Dictionary<string, int> getWeeklyTop(DateTime startTime, string key = "Point", int N = 0)
	{
		Dictionary<string, int> dict = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
		int year = startTime.Year;
		int month = startTime.Month;
		int day = startTime.Day;
		// The week runs Monday to Sunday. Sunday becomes 7, so on a Wednesday (3) the week holds
		// Monday and Tuesday (daysBefore = 2), then Wednesday, then Thursday to Sunday (daysAfter =
		// 4). Future days have no data yet, so they add nothing.
		int dayOfWeek = (startTime.DayOfWeek == DayOfWeek.Sunday) ? 7 : (int)startTime.DayOfWeek;
		int daysAfter = 7 - dayOfWeek;
		int daysBefore = dayOfWeek - 1;
		// Each item is (year, (month, day)), so weeks that cross a month or year boundary still
		// look up the right branch.
		List<KeyValuePair<int, KeyValuePair<int, int>>> week = new List<KeyValuePair<int, KeyValuePair<int, int>>>();
		for (; daysBefore > 0; daysBefore--)
		{
			// Past days are added from the earliest one forward. Order does not matter for the
			// sums.
			DateTime date = startTime.AddDays(daysBefore * -1);
			week.Add(new KeyValuePair<int, KeyValuePair<int, int>>(date.Year, new KeyValuePair<int, int>(date.Month, date.Day)));
		}

		week.Add(new KeyValuePair<int, KeyValuePair<int, int>>(year, new KeyValuePair<int, int>(month, day)));
		for (; daysAfter > 0; daysAfter--)
		{
			DateTime date = startTime.AddDays(daysAfter);
			week.Add(new KeyValuePair<int, KeyValuePair<int, int>>(date.Year, new KeyValuePair<int, int>(date.Month, date.Day)));
		}

		foreach (KeyValuePair<int, KeyValuePair<int, int>> weekDay in week)
		{
			// Days whose year, month or day is not stored are skipped instead of throwing.
			if (!points.ContainsKey(weekDay.Key))
			{
				continue;
			}

			KeyValuePair<int, int> monthDay = weekDay.Value;
			if (!points[weekDay.Key].ContainsKey(monthDay.Key) || !points[weekDay.Key][monthDay.Key].ContainsKey(monthDay.Value))
			{
				continue;
			}

			foreach (var pair in points[weekDay.Key][monthDay.Key][monthDay.Value])
			{
				string name = pair.Key;
				if (pair.Value.ContainsKey("__name__"))
				{
					name = pair.Value["__name__"].ToString();
				}
				int point = 0;
				if (pair.Value.ContainsKey(key))
				{
					point = Convert.ToInt32(pair.Value[key].ToString());
				}
				if (dict.ContainsKey(pair.Key))
				{
					point += dict[pair.Key];
					dict.Remove(name);
				}
				dict.Add(name, point);
			}
		}

		if (N <= 0)
		{
			return dict.OrderByDescending(x => x.Value).ToDictionary(x => x.Key, x => x.Value);
		}

		return dict.OrderByDescending(x => x.Value).ToDictionary(x => x.Key, x => x.Value).Take(N).ToDictionary(x => x.Key, x => x.Value);
	}

	/// <summary>
	/// Sums each player's field over every stored day of the year, then ranks the totals. clearData
	/// prunes old months, so only the months still stored are counted.
	/// </summary>
	public Dictionary<string, int> getYearlyTop(DateTime startTime, string key = "Point", int N = 0)
	{
		int year = startTime.Year;
		Dictionary<string, int> dict = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
		if (points.ContainsKey(year))
		{
			foreach (var month in points[year])
			{
				foreach (var day in points[year][month.Key])
				{
					foreach (var pair in points[year][month.Key][day.Key])
					{
						string name = pair.Key;
						if (pair.Value.ContainsKey("__name__"))
						{
							name = pair.Value["__name__"].ToString();
						}
						int point = 0;
						if (pair.Value.ContainsKey(key))
						{
							point = Convert.ToInt32(pair.Value[key].ToString());
						}
						if (dict.ContainsKey(pair.Key))
						{
							point += dict[pair.Key];
							dict.Remove(name);
						}
						dict.Add(name, point);
					}
				}
			}
		}

		if (N <= 0)
		{
			return dict.OrderByDescending(x => x.Value).ToDictionary(x => x.Key, x => x.Value);
		}

		return dict.OrderByDescending(x => x.Value).ToDictionary(x => x.Key, x => x.Value).Take(N).ToDictionary(x => x.Key, x => x.Value);
	}

	/// <summary>
	/// Formats the top amount entries for the chosen period into one space-separated string, using
	/// startTime as the reference date. An unknown type falls back to Daily. It returns an empty
	/// string when nobody has data.
	/// </summary>
	public string getTopAsString(DateTime startTime, int amount = 10, string type = "Daily", string key = "Point")
	{
		// amount is raised to at least 1, so the result is never asked for zero entries.
		if (amount < 1)
		{
			amount = 1;
		}

		Dictionary<string, int> top = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
		switch (type)
		{
		case "Weekly":
			// amount is passed as the limit, so top never holds more than amount entries.
			top = getWeeklyTop(startTime, key, amount);
			break;
		case "Monthly":
			top = getMonthlyTop(startTime, key, amount);
			break;
		case "Yearly":
			top = getYearlyTop(startTime, key, amount);
			break;
		default:
			top = getDailyTop(startTime, key, amount);
			break;
		}

		string result = string.Empty;
		if (top.Count > 0)
		{
			for (int i = 0; i < amount; i++)
			{
				if (i >= top.Count)
				{
					continue;
				}

				string color = "01";
				if (i < colors.Count)
				{
					color = colors[i].ToColor();
				}

				string entry = $"\u0003{color}#{i + 1}: {top.ElementAt(i).Key} [{top.ElementAt(i).Value}]\u0003";
				// isNull is the string extension from SocketEngine.Extensions. The first entry
				// starts the result and later ones are joined with a space.
				if (result.isNull())
				{
					result = entry;
				}
				else
				{
					result = result + " " + entry;
				}
			}
		}

		return result;
	}

	/// <summary>
	/// Sends the current period's ranking to the game channel in messages of up to ten entries,
	/// each message prefixed with the period label. The top methods are called with no limit, and
	/// amount alone caps the entries. When nobody has data, nothing is sent.
	/// </summary>
	public void sendTop(Socket socket, int amount, string type = "Daily", string key = "Point")
	{
		if (amount < 1)
		{
			amount = 1;
		}

		Dictionary<string, int> top = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
		string period = string.Empty;
		switch (type)
		{
		case "Weekly":
			period = "[Bu Hafta] ";
			top = getWeeklyTop(DateTime.Now, key);
			break;
		case "Monthly":
			period = "[Bu Ay] ";
			top = getMonthlyTop(DateTime.Now, key);
			break;
		case "Yearly":
			period = "[Bu Yıl] ";
			top = getYearlyTop(DateTime.Now, key);
			break;
		default:
			period = "[Bu Gün] ";
			top = getDailyTop(DateTime.Now, key);
			break;
		}

		if (top.Count > 0)
		{
			// Runs amount + 1 times so that the chunk count always covers amount entries. Once i *
			// 10 passes amount, count becomes zero or negative and the chunk stays empty, so nothing
			// is sent for it.
			for (int i = 0; i < amount + 1; i++)
			{
				string line = string.Empty;
				int count = 10;
				// Worked example with amount 25: chunk 0 takes 10 entries, chunk 1 takes 10, chunk
				// 2 gets count 5 because 20 + 10 > 25, and chunk 3 gets count -5 and sends
				// nothing.
				if (i * 10 + count > amount)
				{
					count = amount - i * 10;
				}

				for (int j = 0; j < count; j++)
				{
					int rank = i * 10 + j;
					// Ranks past the number of players are skipped, so a short ranking just gives
					// a shorter message.
					if (rank >= top.Count)
					{
						continue;
					}

					string color = "01";
					// Colours follow the overall rank, not the place within the chunk, so
					// entries beyond the colour list fall back to "01".
					if (rank < colors.Count)
					{
						color = colors[rank].ToColor();
					}

					// The shown number is j + 1, so numbering starts at #1 again in each message.
					string entry = $"\u0003{color}#{j + 1}: {top.ElementAt(rank).Key} [{top.ElementAt(rank).Value}]\u0003";
					if (string.IsNullOrEmpty(line))
					{
						line = entry;
					}
					else
					{
						line = line + " " + entry;
					}
				}

				if (!string.IsNullOrEmpty(line))
				{
					socket.SendMessage(Socket.ChanType.Game, period + line);
				}
			}
		}
	}

	/// <summary>
	/// Sums one user's field over days 1 to 31 of the current month. Missing days, missing entries
	/// and missing fields add nothing.
	/// </summary>
	public int getDataMonthly(IRCUser user, string key = "Point")
	{
		int year = DateTime.Now.Year;
		int month = DateTime.Now.Month;
		int sum = 0;
		string nickLower = user.getNick().ToLower();
		if (points.ContainsKey(year) && points[year].ContainsKey(month))
		{
			for (int i = 1; i <= 31; i++)
			{
				if (points[year][month].ContainsKey(i) && points[year][month][i].ContainsKey(nickLower) && points[year][month][i][nickLower].ContainsKey(key))
				{
					sum += Convert.ToInt32(points[year][month][i][nickLower][key].ToString());
				}
			}
		}

		return sum;
	}

	public int getDataWeekly(IRCUser user, string key = "Point", bool save = false)
	{
		int year = DateTime.Now.Year;
		int month = DateTime.Now.Month;
		int day = DateTime.Now.Day;
		// Same Monday-to-Sunday week as in getWeeklyTop, built from the current local time instead
		// of a given date.
		int dayOfWeek = (DateTime.Now.DayOfWeek == DayOfWeek.Sunday) ? 7 : (int)DateTime.Now.DayOfWeek;
		int daysAfter = 7 - dayOfWeek;
		int daysBefore = dayOfWeek - 1;
		List<KeyValuePair<int, KeyValuePair<int, int>>> week = new List<KeyValuePair<int, KeyValuePair<int, int>>>();
		for (; daysBefore > 0; daysBefore--)
		{
			DateTime date = DateTime.Now.AddDays(daysBefore * -1);
			week.Add(new KeyValuePair<int, KeyValuePair<int, int>>(date.Year, new KeyValuePair<int, int>(date.Month, date.Day)));
		}

		week.Add(new KeyValuePair<int, KeyValuePair<int, int>>(year, new KeyValuePair<int, int>(month, day)));
		for (; daysAfter > 0; daysAfter--)
		{
			DateTime date = DateTime.Now.AddDays(daysAfter);
			week.Add(new KeyValuePair<int, KeyValuePair<int, int>>(date.Year, new KeyValuePair<int, int>(date.Month, date.Day)));
		}

		string nick = user.getNick().ToLower();
		int sum = 0;
		foreach (KeyValuePair<int, KeyValuePair<int, int>> weekDay in week)
		{
			if (points.ContainsKey(weekDay.Key))
			{
				KeyValuePair<int, int> monthDay = weekDay.Value;
				if (points[weekDay.Key].ContainsKey(monthDay.Key) && points[weekDay.Key][monthDay.Key].ContainsKey(monthDay.Value) && points[weekDay.Key][monthDay.Key][monthDay.Value].ContainsKey(nick) && points[weekDay.Key][monthDay.Key][monthDay.Value][nick].ContainsKey(key))
				{
					sum += Convert.ToInt32(points[weekDay.Key][monthDay.Key][monthDay.Value][nick][key].ToString());
				}
			}
		}

		return sum;
	}

	/// <summary>
	/// Removes only today's field for the user. The user's entry and any other fields stay, and the
	/// call does nothing if any level is missing.
	/// </summary>
	public void removeData(IRCUser user, string key)
	{
		int year = DateTime.Now.Year;
		int month = DateTime.Now.Month;
		int day = DateTime.Now.Day;
		string nickLower = user.getNick().ToLower();
		if (points.ContainsKey(year) && points[year].ContainsKey(month) && points[year][month].ContainsKey(day) && points[year][month][day].ContainsKey(nickLower) && points[year][month][day][nickLower].ContainsKey(key))
		{
			points[year][month][day][nickLower].Remove(key);
		}
	}

	/// <summary>
	/// Adds value to today's field for the user, or sets it when replace is true. Missing levels
	/// are created holding just this field. With the defaults, a first call stores 15 and a second
	/// call makes it 30.
	/// </summary>
	public void addData(IRCUser user, string key = "Point", int value = 15, bool replace = false, bool save = false)
	{
		int year = DateTime.Now.Year;
		int month = DateTime.Now.Month;
		int day = DateTime.Now.Day;
		string nickLower = user.getNick().ToLower();
		if (points.ContainsKey(year))
		{
			if (points[year].ContainsKey(month))
			{
				if (points[year][month].ContainsKey(day))
				{
					if (points[year][month][day].ContainsKey(nickLower))
					{
						if (points[year][month][day][nickLower].ContainsKey(key))
						{
							// "__name__" keeps the nick as the user typed it, for display in
							// rankings. It is only written here, when the field already exists, so
							// an entry created in one call has no display name until a later
							// update.
							if (!points[year][month][day][nickLower].ContainsKey("__name__"))
							{
								points[year][month][day][nickLower].Add("__name__", user.getNick());
							}
							if (replace)
							{
								points[year][month][day][nickLower][key] = value;
							}
							else
							{
								// If the stored value does not parse, result is 0, so the new
								// value replaces it.
								int.TryParse(points[year][month][day][nickLower][key].ToString(), out var result);
								value += result;
								points[year][month][day][nickLower][key] = value;
							}
						}
						else
						{
							points[year][month][day][nickLower].Add(key, value);
						}
					}
					else
					{
						Dictionary<string, object> fields = new Dictionary<string, object>();
						fields.Add(key, value);
						points[year][month][day].Add(nickLower, fields);
					}
				}
				else
				{
					Dictionary<string, object> fields = new Dictionary<string, object>();
					fields.Add(key, value);
					Dictionary<string, Dictionary<string, object>> players = new Dictionary<string, Dictionary<string, object>>();
					players.Add(nickLower, fields);
					points[year][month].Add(day, players);
				}
			}
			else
			{
				Dictionary<string, object> fields = new Dictionary<string, object>();
				fields.Add(key, value);
				Dictionary<string, Dictionary<string, object>> players = new Dictionary<string, Dictionary<string, object>>();
				players.Add(nickLower, fields);
				Dictionary<int, Dictionary<string, Dictionary<string, object>>> days = new Dictionary<int, Dictionary<string, Dictionary<string, object>>>();
				days.Add(day, players);
				points[year].Add(month, days);
				// Pruning runs only when the first entry of a new month is created in a year that
				// already exists. Creating a new year does not run it.
				clearData();
			}
		}
		else
		{
			Dictionary<string, object> fields = new Dictionary<string, object>();
			fields.Add(key, value);
			Dictionary<string, Dictionary<string, object>> players = new Dictionary<string, Dictionary<string, object>>();
			players.Add(nickLower, fields);
			Dictionary<int, Dictionary<string, Dictionary<string, object>>> days = new Dictionary<int, Dictionary<string, Dictionary<string, object>>>();
			days.Add(day, players);
			Dictionary<int, Dictionary<int, Dictionary<string, Dictionary<string, object>>>> months = new Dictionary<int, Dictionary<int, Dictionary<string, Dictionary<string, object>>>>();
			months.Add(month, days);
			points.Add(year, months);
		}

		if (save)
		{
			this.save();
		}
	}

	/// <summary>
	/// Removes months more than month calendar months before now, then any months or years left
	/// empty. month is the limit in months and defaults to 3.
	/// </summary>
	private void clearData(int month = 3)
	{
		if (points.Count <= 0)
		{
			return;
		}

		foreach (int year in points.Keys)
		{
			foreach (int monthOfYear in points[year].Keys)
			{
				// If the parse fails, monthStart stays DateTime.MinValue, which gives a huge month
				// gap, so that month is removed.
				DateTime.TryParseExact($"1-{monthOfYear}-{year}", "d-M-yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var monthStart);
				// Months are counted as whole calendar steps, so with the current month at 7 and
				// the default limit of 3, month 3 (diff 4) is dropped and month 4 (diff 3) is kept.
				if (DateTime.Now > monthStart && (DateTime.Now.Year - monthStart.Year) * 12 + DateTime.Now.Month - monthStart.Month > month)
				{
					points[year].Remove(monthOfYear);
				}
				if (points[year].ContainsKey(monthOfYear) && points[year][monthOfYear].Count <= 0)
				{
					points[year].Remove(monthOfYear);
				}
			}
			// A year whose months were all removed is dropped too, so the year check in the
			// readers stays false for it.
			if (points[year].Count <= 0)
			{
				points.Remove(year);
			}
		}
	}
}
