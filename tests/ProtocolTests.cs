/*
 * Checks RAW.isValid against listed codes and malformed input, and checks IRCUser equality, mask
 * formatting and hashing.
 */
using Xunit;

namespace SocketEngine.Tests;

public class ProtocolTests
{
    [Fact]
    public void Raw_IsValidOnlyForKnownThreeDigitCodes()
    {
        Assert.True(RAW.isValid("001"));
        Assert.True(RAW.isValid(RAW.NICKNAMEINUSE));
        // Three digits alone are not enough, because an unlisted code is rejected.
        Assert.False(RAW.isValid("123"));
        Assert.False(RAW.isValid("1"));
        Assert.False(RAW.isValid("abc"));
        Assert.False(RAW.isValid(null));
    }

    [Fact]
    public void IrcUser_EqualByNickAloneAndMasks()
    {
        var user = new IRCUser("Ali", "ident", "host.example", "Ali Veli");
        // Equality compares only the nick and is case-sensitive, so the lowercase nick counts as a
        // different user.
        Assert.True(user == new IRCUser("Ali"));
        Assert.False(user == new IRCUser("ali", "ident", "host.example", "Ali Veli"));
        Assert.True(user != null);
        Assert.Equal("Ali!ident@host.example", user.getMask());
        Assert.Equal("Ali!ident@host.example:Ali Veli", user.getMask(true));
        // A missing ident and host print as asterisks.
        Assert.Equal("Bob!*@*", new IRCUser("Bob").getMask());
        // The set lookup finds the bare-nick user only if hashing agrees with nick-only equality.
        Assert.Contains(new IRCUser("Ali"), new HashSet<IRCUser> { user });
    }
}
