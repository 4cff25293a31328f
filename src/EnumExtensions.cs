/*
 * Reads attributes from enum values: ToName gives the DescriptionAttribute text or the member
 * name, and ToColor gives the EnumMemberAttribute value or "00".
 */
using System.ComponentModel;
using System.Runtime.Serialization;

namespace SocketEngine
{
    public static class EnumExtensions
    {
        public static T? GetAttribute<T>(this Enum value) where T : Attribute
        {
            var type = value.GetType();
            // The value's name is looked up as a declared member, so only defined members work;
            // GetAttribute returns null when the attribute is absent.
            var memberInfo = type.GetMember(value.ToString());
            var attributes = memberInfo[0].GetCustomAttributes(typeof(T), false);
            return attributes.Length > 0
              ? (T)attributes[0]
              : null;
        }

        public static string ToName(this Enum value)
        {
            var attribute = value.GetAttribute<DescriptionAttribute>();
            return attribute == null ? value.ToString() : attribute.Description;
        }

        public static string ToColor(this Enum value)
        {
            var attribute = value.GetAttribute<EnumMemberAttribute>();
            return attribute == null ? "00" : attribute.Value;
        }
    }
}
