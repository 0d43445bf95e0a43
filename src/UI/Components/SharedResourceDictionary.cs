/*
 * Resource dictionary that loads each source URI only once per process. The first instance with a
 * given URI loads it and registers itself in a static map; later instances merge that registered
 * instance instead of loading the URI again.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace Quaretix.Installer.UI.Components
{
    public class SharedResourceDictionary : ResourceDictionary
    {
        public static Dictionary<Uri, ResourceDictionary> SharedDictionaries = new Dictionary<Uri, ResourceDictionary>();

        private Uri _sourceUri;

        public new Uri Source
        {
            get { return _sourceUri; }
            set
            {
                _sourceUri = value;
                if (!SharedDictionaries.ContainsKey(value))
                {
                    base.Source = value;
                    SharedDictionaries.Add(value, this);
                    return;
                }

                MergedDictionaries.Add(SharedDictionaries[value]);
            }
        }
    }
}
