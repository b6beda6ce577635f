using System;

namespace SolvoZa.Rtf
{
    /// <summary>
    /// Used to indicate that a control word is part of a pre-defined group.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    class RtfControlGroupAttribute : Attribute
    {
        /// <summary>
        /// Stays empty when the parameterless constructor is used. Only one of these attributes is
        /// allowed per member, so each member has at most one group name.
        /// </summary>
        string _name = string.Empty;

        /// <summary>
        /// Returns the group name.
        /// </summary>
        internal string Name
        {
            get { return _name; }
        }
        
        /// <summary>
        /// Use this when the group name to be used is
        /// the same name as the class, property or
        /// field the attribute is being applied to.
        /// </summary>
        internal RtfControlGroupAttribute() { }

        /// <summary>
        /// Use this when the group name is different than the class,
        /// property or field the attribute is being applied to.
        /// </summary>
        /// <param name="name"></param>
        internal RtfControlGroupAttribute(string name)
        {
            _name = name;
        }
    }

    /// <summary>
    /// Used to indicate a known control word.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    class RtfControlWordAttribute : Attribute
    {
        string _name = string.Empty;
        /// <summary>
        /// False unless set as a named argument, e.g. [RtfControlWord("li", IsIndexed = true)].
        /// </summary>
        bool _isIndexed;

        /// <summary>
        /// Returns the control word name.
        /// </summary>
        internal string Name
        {
            // Stays empty when the parameterless constructor is used.
            get { return _name; }
        }

        /// <summary>
        /// True if the control word originally used a trailing digit as an index. e.g. 'li5'
        /// </summary>
        public bool IsIndexed
        {
            get { return _isIndexed; }
            set { _isIndexed = value; }
        }

        /// <summary>
        /// Use this when the control word name to be used is
        /// the same name as the class, property or
        /// field the attribute is being applied to.
        /// </summary>
        internal RtfControlWordAttribute() { }

        /// <summary>
        /// Use this when the control word name is different than the class,
        /// property or field the attribute is being applied to.
        /// </summary>
        internal RtfControlWordAttribute(string name)
        {
            _name = name;
        }
    }

    /// <summary>
    /// Used to indicate the control word that denotes the end
    /// when applying formatting for the current context.
    /// e.g. 'b' denotes the beginning of the element
    /// and RtfControlWordDenotingEnd = 'b0'.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    internal class RtfControlWordDenotingEndAttribute : Attribute
    {
        /// <summary>
        /// Set only through the single constructor, so this attribute always receives a name
        /// argument.
        /// </summary>
        string _name = string.Empty;

        /// <summary>
        /// Returns the control word name.
        /// </summary>
        internal string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// Use this when the control word that denotes the end
        /// is given.
        /// </summary>
        /// <param name="name"></param>
        internal RtfControlWordDenotingEndAttribute(string name)
        {
            _name = name;
        }
    }
}
