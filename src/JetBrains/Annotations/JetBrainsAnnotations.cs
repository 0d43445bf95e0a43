using System;

namespace JetBrains.Annotations
{
    /// <summary>
    ///     Type of the asserted condition.
    /// </summary>
    internal enum AssertionConditionType
    {
        /// <summary>
        ///     Indicates that the marked parameter should be evaluated to true.
        /// </summary>
        IS_TRUE = 0,

        /// <summary>
        ///     Indicates that the marked parameter should be evaluated to false.
        /// </summary>
        IS_FALSE = 1,

        /// <summary>
        ///     Indicates that the marked parameter should be evaluated to null value.
        /// </summary>
        IS_NULL = 2,

        /// <summary>
        ///     Indicates that the marked parameter should be evaluated to not null value.
        /// </summary>
        IS_NOT_NULL = 3
    }

    /// <summary>
    ///     Kind of access to a collection.
    /// </summary>
    [Flags]
    internal enum CollectionAccessType
    {
        /// <summary>
        ///     Method does not use or modify content of the collection.
        /// </summary>
        None = 0,

        /// <summary>
        ///     Method only reads content of the collection but does not modify it.
        /// </summary>
        Read = 1,

        /// <summary>
        ///     Method can change content of the collection but does not add new elements.
        /// </summary>
        ModifyExistingContent = 2,

        /// <summary>
        ///     Method can add new elements to the collection.
        /// </summary>
        UpdatedContent = 6,
    }

    /// <summary>
    ///     Targets of implicit use.
    /// </summary>
    [Flags]
    internal enum ImplicitUseTargetFlags
    {
        /// <summary>
        ///     Default value. Same as 'Itself'.
        /// </summary>
        Default = 1,

        /// <summary>
        ///     Mark element should be used when the element is used.
        /// </summary>
        Itself = 1,

        /// <summary>
        ///     Mark all members as used in case if the containing type is used explicitly.
        /// </summary>
        Members = 2,

        /// <summary>
        ///     Mark element and all its explicitly or implicitly declared members as used.
        /// </summary>
        WithMembers = 3
    }

    /// <summary>
    ///     Kinds of implicit use.
    /// </summary>
    [Flags]
    internal enum ImplicitUseKindFlags
    {
        /// <summary>
        ///     Default value. Same as 'Access' + 'Assign' + 'InstantiatedWithFixedConstructorSignature'.
        /// </summary>
        Default = Access | Assign | InstantiatedWithFixedConstructorSignature,

        /// <summary>
        ///     Mark elements as implicitly used when it is read or invoked.
        /// </summary>
        Access = 1,

        /// <summary>
        ///     Mark element as implicitly used when it is assigned
        /// </summary>
        Assign = 2,

        /// <summary>
        ///     Mark elements as used when the class instantiated or inherited somewhere with constructor signature remaining same as in the base class.
        /// </summary>
        InstantiatedWithFixedConstructorSignature = 4,

        /// <summary>
        ///     Mark elements as used when the class instantiated or inherited somewhere with any constructor signature.
        /// </summary>
        InstantiatedNoFixedConstructorSignature = 8
    }
}
