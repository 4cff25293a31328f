/*
 * Tracks named commands, each with its own cooldown, plus aliases that share their main command's
 * cooldown. _commandDatabase maps a command to a bag holding "delay" in seconds and "used", the
 * time of last use; _childDatabase maps an alias to its main command. A caller checks isUsable,
 * runs the command, then calls ToCooldown to start the wait, and left reports the seconds still to
 * go.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;

#nullable disable
namespace SocketEngine.Manager;

public class CommandManager
{
	private Dictionary<string, Dictionary<string, object>> _commandDatabase;

	private Dictionary<string, string> _childDatabase;

	public CommandManager()
	{
		_commandDatabase = new Dictionary<string, Dictionary<string, object>>();
		_childDatabase = new Dictionary<string, string>();
	}

	public void Add(string command, int delay = 0)
	{
		// A name already present as a command or an alias is ignored, so Add never overwrites an
		// existing delay; Replace does that.
		if (!_childDatabase.ContainsKey(command) && !_commandDatabase.ContainsKey(command))
		{
			// "used" starts one day back, so a new command is ready at once for any delay under
			// 86400 seconds.
			_commandDatabase.Add(command, new Dictionary<string, object>
			{
				{ "delay", delay },
				{ "used", DateTime.Now.AddDays(-1.0) }
			});
		}
	}

	public void AddChild(string command, int delay = 0, params string[] commands)
	{
		Add(command, delay);
		// Aliases are linked only if the command exists after Add; if the name was already an
		// alias, Add did nothing and no aliases are linked.
		if (_commandDatabase.ContainsKey(command))
		{
			foreach (var child in commands)
			{
				// An alias already bound to another command keeps its first owner.
				if (!_childDatabase.ContainsKey(child))
				{
					_childDatabase.Add(child, command);
				}
			}
		}
	}

	public List<string> GetChildren(string command)
	{
		return (from kv in _childDatabase
			where kv.Value == command
			select kv.Key).ToList();
	}

	public void Remove(string command)
	{
		if (_commandDatabase.ContainsKey(command))
		{
			_commandDatabase.Remove(command);
		}
		// If command is itself an alias, only its own link goes and its main command stays; for a
		// main command, every alias naming it is dropped below.
		if (_childDatabase.ContainsKey(command))
		{
			_childDatabase.Remove(command);
		}
		foreach (var child in GetChildren(command))
		{
			_childDatabase.Remove(child);
		}
	}

	public void RemoveChild(string child)
	{
		if (_childDatabase.ContainsKey(child))
		{
			_childDatabase.Remove(child);
		}
	}

	public void Replace(string command, int delay = 0)
	{
		// Only an existing main command changes; an alias or unknown name is ignored, and "used"
		// is kept, so a running cooldown continues with the new length.
		if (!_commandDatabase.ContainsKey(command))
		{
			return;
		}
		if (_commandDatabase[command].ContainsKey("delay"))
		{
			_commandDatabase[command]["delay"] = delay;
		}
		else
		{
			_commandDatabase[command].Add("delay", delay);
		}
	}

	public bool isChild(string command)
	{
		return _childDatabase.ContainsKey(command);
	}

	public string GetMainCommand(string child)
	{
		if (_childDatabase.ContainsKey(child))
		{
			return _childDatabase[child];
		}
		return child;
	}

	public bool isValid(string command)
	{
		if (_commandDatabase.ContainsKey(command))
		{
			return true;
		}
		if (_childDatabase.ContainsKey(command))
		{
			return isValid(_childDatabase[command]);
		}
		return false;
	}

	/// <summary>
	/// Checks readiness and validity through aliases, so an alias waits for its main command.
	/// </summary>
	public bool isUsable(string command)
	{
		if (!isReady(command))
		{
			return false;
		}
		return isValid(command);
	}

	public bool isReady(string command)
	{
		return left(command) <= 0;
	}

	/// <summary>
	/// Returns seconds left, rounded, and never below 0. For example, delay 30 used 12.4 s ago
	/// gives 18. An alias returns its main command's time.
	/// </summary>
	public int left(string command)
	{
		command = GetMainCommand(command);
		double delay = 0.0;
		DateTime used = DateTime.Now.AddDays(-1.0);
		if (_commandDatabase.ContainsKey(command))
		{
			if (_commandDatabase[command].ContainsKey("delay"))
			{
				delay = Convert.ToDouble(_commandDatabase[command]["delay"].ToString());
			}
			if (_commandDatabase[command].ContainsKey("used"))
			{
				used = (DateTime)_commandDatabase[command]["used"];
			}
		}
		if (delay - (DateTime.Now - used).TotalSeconds <= 0.0)
		{
			return 0;
		}
		// Convert.ToInt32 rounds half to even, so 17.5 seconds left gives 18 and 16.5 gives 16.
		return Convert.ToInt32(delay - (DateTime.Now - used).TotalSeconds);
	}

	public void ToCooldown(string command)
	{
		// An alias stamps its main command, so using any alias starts the cooldown for the command
		// and all of its other aliases.
		if (_childDatabase.ContainsKey(command))
		{
			command = _childDatabase[command];
		}
		if (_commandDatabase.ContainsKey(command))
		{
			if (_commandDatabase[command].ContainsKey("used"))
			{
				_commandDatabase[command]["used"] = DateTime.Now;
			}
			else
			{
				_commandDatabase[command].Add("used", DateTime.Now);
			}
		}
	}
}
