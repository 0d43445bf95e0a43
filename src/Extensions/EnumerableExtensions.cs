using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;

namespace Quaretix.Installer.Extensions
{
  static class EnumerableExtensions
  {
    /// <summary>
    /// Converts list of items to string as a list separated by comma(,) and space
    /// </summary>
    /// <param name="enumerable">
    /// Enumerable
    /// </param>
    /// <returns>
    /// List separated by comma
    /// </returns>
    public static string ItemsToString([CanBeNull] this IEnumerable enumerable)
    {
      try
      {
        List<object> asList = enumerable?.Cast<object>().ToList();
        if (asList != null && asList.Any())
        {
          // Null elements would throw here and end up in the catch, which returns an empty string.
          // Null or empty input also returns an empty string.
          return asList.Select(e => e.ToString()).Aggregate((f, s) => f + ", " + s);
        }
        else
        {
          return "";
        }
      }
      catch (Exception exception)
      {
        exception.Log();
        return "";
      }
    }
  }
}
