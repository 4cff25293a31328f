/*
 * Two sample GetSocket subclasses: Test sets a fixed address in OnCreated so the base constructor
 * fetches it, and Test2 prints each fetched body prefixed with its name.
 */
using System;
using SocketEngine.Manager;

namespace SocketEngine;

public class Test : GetSocket
{
    public Test() : base()
    {
    }
    protected override void OnCreated(string? url = null)
    {
        _client.BaseAddress = new Uri("https://www.hurriyet.com.tr/mahmure/astroloji/boga-burcu/");
        Console.WriteLine($"Socket {_name} changed it's url to: {_client.BaseAddress}");
    }
}

public class Test2 : GetSocket
{
    public Test2(string url) : base(url)
    {
    }
    protected override void OnRead(string data)
    {
        Console.WriteLine($"{_name}> {data}");
    }
}
