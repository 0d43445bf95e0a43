using System.Collections.Generic;

namespace Quaretix.Installer.Shared.V1
{
    /// <summary>
    /// Pictures shown in turn while the product installs.
    /// </summary>
    public class SlidesDefinition
    {
        public List<Slide> Slides { get; set; }
    }

    public class Slide
    {
        /// <summary>
        /// Full path of the picture file.
        /// </summary>
        public string Path { get; set; }
    }
}
