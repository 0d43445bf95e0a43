/*
 * Defers building each language's value until its property is first read, then keeps the result in
 * the base class's protected field. Each overridden getter checks _cachedLanguages; on a miss it
 * runs that language's factory, stores the result and records the language, so later reads skip
 * the factory. Resource<T>.GetValue reads these virtual properties, so only the languages on the
 * current language's fallback chain are ever loaded.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Quaretix.Installer.Shared.V1;

namespace Quaretix.Installer.Localization
{
    /// <summary>
    ///     Type for creating initialization of language default/canged resource. It won't load the language until it is requested and then it keeps it in memory for any future changes.
    /// </summary>
    /// <typeparam name="T">Type of language dependent parameter.</typeparam>
    public class LazyResource<T> : Resource<T>
        where T : class
    {
        /// <summary>
        /// Per-language factories. Any may be null, in which case the matching getter yields null.
        /// </summary>
        private readonly Func<T> _lazyCs;
        private readonly Func<T> _lazyDe;
        private readonly Func<T> _lazyEs;
        private readonly Func<T> _lazyJa;
        private readonly Func<T> _lazyEn;
        private readonly Func<T> _lazyRu;
        private readonly Func<T> _lazySk;
        private readonly Func<T> _lazyZh;
        /// <summary>
        /// Languages whose getter has already run. Being in this list, not having a non-null field,
        /// marks a value as loaded, so a factory that returned null (or a missing factory) is not
        /// retried on later reads.
        /// </summary>
        private readonly List<Language> _cachedLanguages = new List<Language>();

        public override T Cs
        {
            get
            {
                if (_cachedLanguages.Contains(Language.CS))
                {
                    return _cs;
                }

                // A null factory yields null through ?. and that null is cached like any other
                // result. For example, the first Cs read runs _lazyCs and fills _cs; a second read
                // hits the Contains check and returns _cs without calling the factory again.
                T value = _cs = _lazyCs?.Invoke();
                _cachedLanguages.Add(Language.CS);
                return value;
            }
        }

        public override T De
        {
            get
            {
                if (_cachedLanguages.Contains(Language.DE))
                {
                    return _de;
                }

                T value = _de = _lazyDe?.Invoke();
                _cachedLanguages.Add(Language.DE);
                return value;
            }
        }

        public override T Es
        {
            get
            {
                if (_cachedLanguages.Contains(Language.ES))
                {
                    return _es;
                }

                T value = _es = _lazyEs?.Invoke();
                _cachedLanguages.Add(Language.ES);
                return value;
            }
        }

        public override T Ja
        {
            get
            {
                if (_cachedLanguages.Contains(Language.JA))
                {
                    return _ja;
                }

                T value = _ja = _lazyJa?.Invoke();
                _cachedLanguages.Add(Language.JA);
                return value;
            }
        }

        public override T En
        {
            get
            {
                if (_cachedLanguages.Contains(Language.EN))
                {
                    return _en;
                }

                T value = _en = _lazyEn?.Invoke();
                _cachedLanguages.Add(Language.EN);
                return value;
            }
        }

        public override T Ru
        {
            get
            {
                if (_cachedLanguages.Contains(Language.RU))
                {
                    return _ru;
                }

                T value = _ru = _lazyRu?.Invoke();
                _cachedLanguages.Add(Language.RU);
                return value;
            }
        }

        public override T Sk
        {
            get
            {
                if (_cachedLanguages.Contains(Language.SK))
                {
                    return _sk;
                }

                T value = _sk = _lazySk?.Invoke();
                _cachedLanguages.Add(Language.SK);
                return value;
            }
        }

        public override T Zh
        {
            get
            {
                if (_cachedLanguages.Contains(Language.ZH))
                {
                    return _zh;
                }

                T value = _zh = _lazyZh?.Invoke();
                _cachedLanguages.Add(Language.ZH);
                return value;
            }
        }

        /// <summary>
        /// Passes only the key to the base, so the base fields start null and are filled only by
        /// the getters. Parameter order is cs, de, es, ja, en, ru, sk, zh, matching
        /// Resource&lt;T&gt;'s constructor, so positional arguments line up the same way in both
        /// classes.
        /// </summary>
        public LazyResource([NotNull] string key,
                            [CanBeNull] Func<T> cs = null,
                            [CanBeNull] Func<T> de = null,
                            [CanBeNull] Func<T> es = null,
                            [CanBeNull] Func<T> ja = null,
                            [CanBeNull] Func<T> en = null,
                            [CanBeNull] Func<T> ru = null,
                            [CanBeNull] Func<T> sk = null,
                            [CanBeNull] Func<T> zh = null)
            : base(key)
        {
            // Factories are only stored here; none is invoked until its getter is read.
            _lazyCs = cs;
            _lazyDe = de;
            _lazyEs = es;
            _lazyJa = ja;
            _lazyEn = en;
            _lazyRu = ru;
            _lazySk = sk;
            _lazyZh = zh;
        }
    }
}
