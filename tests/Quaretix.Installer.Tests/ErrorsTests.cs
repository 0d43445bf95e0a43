using Quaretix.Installer;
using Quaretix.Installer.Shared.V1;
using Xunit;

namespace Quaretix.Installer.Tests
{
    public class ErrorsTests
    {
        [Fact]
        public void Probe()
        {
            Assert.True(Errors.IsFatal(new Error(1, "CannotLoadCore", true)));
        }
    }
}
