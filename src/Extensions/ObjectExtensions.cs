using System;
using System.Reflection;
using System.Text;
using JetBrains.Annotations;

namespace Quaretix.Installer.Extensions
{
  static class ObjectExtensions
  {
    /// <summary>
    /// Converts all fields of object to its string representation using ToString()
    /// </summary>
    /// <param name="inline">Single line if set to true</param>
    [NotNull]
    public static string FieldsToString([NotNull] this object obj, bool inline = false)
    {
      StringBuilder builder = new StringBuilder();
      // Only public instance fields are listed, and the inline form joins them with ", ".
      foreach (FieldInfo field in obj.GetType().GetFields())
      {
        builder.AppendLine($"{field.Name}: {field.GetValue(obj)}");
      }

      if (inline)
      {
        return builder.ToString().Trim().Replace(Environment.NewLine, ", ");
      }
      return builder.ToString();
    }

    /// <summary>
    /// Converts all propertyies of object to its string representation using ToString()
    /// </summary>
    /// <param name="inline">Single line if set to true</param>
    [NotNull]
    public static string PropertiesToString([NotNull] this object obj, bool inline = false)
    {
      StringBuilder builder = new StringBuilder();
      foreach (PropertyInfo property in obj.GetType().GetProperties())
      {
        // A property whose getter throws is left out rather than failing the whole dump.
        try
        {
          builder.AppendLine($"{property.Name}: {property.GetValue(obj, null)}");
        }
        catch
        {
          // ignored
        }
      }

      if (inline)
      {
        return builder.ToString().Trim().Replace(Environment.NewLine, ", ");
      }
      return builder.ToString();
    }
  }
}
