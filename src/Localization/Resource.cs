/*
 * Holds one value per supported language under a key and picks the one for the session's current
 * language. If that value is missing, it falls back through other languages and finally to the key
 * for string resources. GetValue reads the virtual language properties rather than the fields, so
 * derived classes control when values are produced. The implicit string conversion and the
 * non-generic IResource.GetValue both route to GetValue, and a static helper reads embedded
 * assembly resources as bytes.
 */
using System;
using System.IO;
using System.Reflection;
using JetBrains.Annotations;
using Quaretix.Installer.Shared.V1;
using Quaretix.Installer.UI.Utils;

namespace Quaretix.Installer.Localization
{
    /// <summary>
    ///     Represent resource that contains parameter for each supported <see cref="Language"/>.
    /// </summary>
    /// <typeparam name="T">Type of language dependent parameter.</typeparam>
    public class Resource<T> : IResource
        where T : class
    {
        /// <summary>
        /// Protected so a subclass can fill them later. Null means no value for that language and
        /// makes GetValue fall back.
        /// </summary>
        protected T _cs; /* Czech. */
        protected T _de; /* German. */
        protected T _es; /* Spanish. */
        protected T _ja; /* Japanese. */
        protected T _zh; /* Chinese (Simplified). */
        protected T _en; /* English. */
        protected T _ru; /* Russian. */
        protected T _sk; /* Slovak. */

        /// <summary>
        ///     Information about the resource.
        /// </summary>
        [NotNull]
        private string Key { get; }

        public virtual T Cs => _cs;
        public virtual T De => _de;
        public virtual T Es => _es;
        public virtual T Ja => _ja;
        public virtual T Zh => _zh;
        public virtual T En => _en;
        public virtual T Ru => _ru;
        public virtual T Sk => _sk;

        /// <summary>
        /// Argument order is cs, de, es, ja, en, ru, sk, zh, which differs from the field order (zh
        /// comes last here), so positional callers must follow this list.
        /// </summary>
        public Resource([NotNull] string key,
                        T cs = null,
                        T de = null,
                        T es = null,
                        T ja = null,
                        T en = null,
                        T ru = null,
                        T sk = null,
                        T zh = null)
        {
            _cs = cs;
            _de = de;
            _es = es;
            _ja = ja;
            _en = en;
            _ru = ru;
            _sk = sk;
            _zh = zh;
            Key = key;
        }

        [CanBeNull]
        public static byte[] GetByteArray([NotNull] string resourceName)
        {
            // Reads the named manifest resource of the assembly containing this code. A missing
            // resource, or one longer than int.MaxValue bytes, yields null because ReadBytes takes
            // an int count.
            using (Stream str = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
            {
                if (str == null || str.Length > int.MaxValue)
                {
                    return null;
                }

                using (var br = new BinaryReader(str))
                {
                    return br.ReadBytes((int)str.Length);
                }
            }
        }

        /// <summary>
        ///     Gets value of resource in current sessions language.
        /// </summary>
        /// <remarks>
        ///     When the value for the current language is missing, the English value is used
        ///     (Slovak tries Czech first), then the key for string resources, otherwise 'null'.
        /// </remarks>
        [CanBeNull]
        public T GetValue()
        {
            try
            {
                Language language = Quaretix.Installer.UI.Utils.Localization.GetLanguage();
                T value = null;

                // Only string resources get the key as the last-resort value; for any other T the
                // fallback ends at null.
                if (typeof(T) == typeof(string))
                {
                    value = Key as T; // [string resource]
                }

                if (language == Language.CS) // Czech.
                {
                    return (Cs ?? En) ?? value;
                }
                if (language == Language.EN) // English.
                {
                    return En ?? value;
                }
                if (language == Language.DE) // German.
                {
                    return (De ?? En) ?? value;
                }
                // Example: with Sk null and Cs "Ahoj", this returns "Ahoj". If Sk, Cs and En are
                // all null and T is string with key "Title", it returns "Title".
                if (language == Language.SK) // Slovak.
                {
                    return (Sk ?? Cs ?? En) ?? value;
                }
                if (language == Language.JA) // Japanese.
                {
                    return (Ja ?? En) ?? value;
                }
                if (language == Language.ES) // Spanish.
                {
                    return (Es ?? En) ?? value;
                }
                if (language == Language.RU) // Russian.
                {
                    return (Ru ?? En) ?? value;
                }
                if (language == Language.ZH) // Chinese (Simplified).
                {
                    return (Zh ?? En) ?? value;
                }

                // A language outside these eight falls through to the key for strings, or null
                // otherwise.
                return value;
            }
            catch
            {
                // Any exception from the language lookup or a property getter, including one
                // thrown by a lazy factory, is swallowed and reported as null.
                return null;
            }
        }

        [CanBeNull]
        public static implicit operator string([CanBeNull] Resource<T> resource)
        {
            if (resource == null)
            {
                return null;
            }

            // For string resources the conversion yields the localized text; for any other T it
            // yields the key itself, not the value.
            if (typeof(T) == typeof(string))
            {
                return resource.GetValue() as string;
            }

            return resource.Key;
        }

        [CanBeNull]
        object IResource.GetValue()
        {
            return GetValue();
        }
    }
}
