using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace SolvoZa.Rtf
{
    /// <summary>
    /// Marks an enum whose members are written as control words, converted as Conversion says.
    /// </summary>
    [AttributeUsage(AttributeTargets.Enum)]
    internal class RtfEnumAsControlWordAttribute : Attribute
    {
        internal RtfEnumAsControlWordAttribute(RtfEnumConversion conversion) { Conversion = conversion; }
        internal RtfEnumConversion Conversion { get; }
        public string Prefix { get; set; } = string.Empty;
    }

    /// <summary>
    /// Writes the member only while the bool member ConditionMember equals Value.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    internal class RtfIncludeAttribute : Attribute
    {
        public string ConditionMember { get; set; }
        public bool Value { get; set; } = true;
    }

    /// <summary>
    /// Writes the class inside braces, optionally with a semicolon before the closing brace.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    internal class RtfEnclosingBracesAttribute : Attribute
    {
        public bool Braces { get; set; } = true;
        public bool ClosingSemicolon { get; set; }
    }

    /// <summary>
    /// Writes the member's value as text data.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    internal class RtfTextDataAttribute : Attribute
    {
        internal RtfTextDataAttribute(RtfTextDataType type) { TextDataType = type; }
        internal RtfTextDataType TextDataType { get; }
        public bool SpaceBefore { get; set; }
        public bool Quotes { get; set; }
    }

    /// <summary>
    /// An int control word whose negative value means "not set".
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    internal class RtfIndexAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    internal class RtfIgnoreAttribute : Attribute { }

    /// <summary>
    /// The RTF attributes found on a type or member.
    /// </summary>
    internal class RtfAttributeInfo
    {
        internal RtfControlWordAttribute ControlWordAttribute;
        internal RtfControlWordDenotingEndAttribute ControlWordDenotingEndAttribute;
        internal RtfEnclosingBracesAttribute EnclosingBracesAttribute;
        internal RtfEnumAsControlWordAttribute EnumAsControlWordAttribute;
        internal RtfIncludeAttribute IncludeAttribute;
        internal RtfTextDataAttribute TextDataAttribute;
        internal RtfIndexAttribute IndexAttribute;
        internal RtfIgnoreAttribute IgnoreAttribute;
        internal bool HasAttributes;
    }

    internal static class RtfDocumentInfo
    {
        internal static RtfAttributeInfo GetAttributeInfo(MemberInfo member)
        {
            var all = member.GetCustomAttributes(false);
            T Get<T>() where T : Attribute => all.OfType<T>().FirstOrDefault();
            return new RtfAttributeInfo
            {
                ControlWordAttribute = Get<RtfControlWordAttribute>(),
                ControlWordDenotingEndAttribute = Get<RtfControlWordDenotingEndAttribute>(),
                EnclosingBracesAttribute = Get<RtfEnclosingBracesAttribute>(),
                EnumAsControlWordAttribute = Get<RtfEnumAsControlWordAttribute>(),
                IncludeAttribute = Get<RtfIncludeAttribute>(),
                TextDataAttribute = Get<RtfTextDataAttribute>(),
                IndexAttribute = Get<RtfIndexAttribute>(),
                IgnoreAttribute = Get<RtfIgnoreAttribute>(),
                HasAttributes = all.Any(a => a.GetType().Namespace == typeof(RtfDocumentInfo).Namespace)
            };
        }

        /// <summary>
        /// The fields and properties of the type, in declaration order.
        /// </summary>
        internal static IEnumerable<MemberInfo> GetTypeMembers(Type type)
        {
            return type.GetMembers(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(m => m.MemberType == MemberTypes.Field || m.MemberType == MemberTypes.Property)
                .OrderBy(m => m.MetadataToken);
        }

        /// <summary>
        /// The control word of an enum value as its RtfEnumAsControlWord attribute gives it, with
        /// the leading backslash, or an empty string.
        /// </summary>
        internal static string EnumControlWord(Enum value)
        {
            var info = GetAttributeInfo(value.GetType()).EnumAsControlWordAttribute;
            if (info == null)
                return string.Empty;
            switch (info.Conversion)
            {
                case RtfEnumConversion.UseAttribute:
                    var word = GetAttributeInfo(value.GetType().GetMember(value.ToString())[0]).ControlWordAttribute;
                    return word == null ? string.Empty : @"\" + info.Prefix + word.Name;
                case RtfEnumConversion.UseValue:
                    return @"\" + info.Prefix + Convert.ToInt32(value);
                default:
                    return @"\" + info.Prefix + value.ToString().ToLower();
            }
        }
    }
}
