/*
 * Declares internal marker attributes with no behaviour of their own. Code analysis tools that
 * understand JetBrains annotations read them to recognise ASP.NET MVC and Razor members, such as
 * data fields, layouts and write methods. Each attribute is limited to the property, method or
 * parameter targets given in its AttributeUsage.
 */
using System;

namespace JetBrains.Annotations
{
  [AttributeUsage(AttributeTargets.Property)]
  internal sealed class AspMethodPropertyAttribute : Attribute { }

  [AttributeUsage(AttributeTargets.Property)]
  internal sealed class AspTypePropertyAttribute : Attribute
  {
    /// <summary>
    /// The value is fixed by the constructor, and the private setter keeps it read-only from
    /// outside.
    /// </summary>
    public bool CreateConstructorReferences { get; private set; }

    public AspTypePropertyAttribute(bool createConstructorReferences) { CreateConstructorReferences = createConstructorReferences; }
  }

  [AttributeUsage(AttributeTargets.Method)]
  internal sealed class RazorHelperCommonAttribute : Attribute { }

  [AttributeUsage(AttributeTargets.Property)]
  internal sealed class RazorLayoutAttribute : Attribute { }

  [AttributeUsage(AttributeTargets.Method)]
  internal sealed class RazorWriteLiteralMethodAttribute : Attribute { }

  [AttributeUsage(AttributeTargets.Method)]
  internal sealed class RazorWriteMethodAttribute : Attribute { }

  [AttributeUsage(AttributeTargets.Parameter)]
  internal sealed class RazorWriteMethodParameterAttribute : Attribute { }

  [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
  internal sealed class AspDataFieldAttribute : Attribute { }

  [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
  internal sealed class AspDataFieldsAttribute : Attribute { }
}
