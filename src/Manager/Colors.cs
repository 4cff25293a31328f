using System.Runtime.Serialization;

namespace SocketEngine.Manager
{
    /// <summary>
    /// IRC colours of the top lists; each member holds its two-digit colour code, which
    /// EnumExtensions.ToColor reads.
    /// </summary>
    public enum Colors
    {
        [EnumMember(Value = "12")] LightBlue,
        [EnumMember(Value = "04")] Red,
        [EnumMember(Value = "07")] Orange,
        [EnumMember(Value = "01")] Black,
        [EnumMember(Value = "02")] Blue,
        [EnumMember(Value = "03")] Green,
        [EnumMember(Value = "05")] Brown,
        [EnumMember(Value = "06")] Purple,
        [EnumMember(Value = "10")] Cyan,
        [EnumMember(Value = "14")] Grey
    }
}
