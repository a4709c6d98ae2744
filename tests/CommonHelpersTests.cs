using Telnera.Com.Common;
using Xunit;

namespace Telnera.Tests
{
    public class CommonHelpersTests
    {
        [Fact]
        public void IntProcessDivCeiling()
        {
            Assert.Equal(3, IntProcess.GetDivCeiling(7, 3));
        }
    }
}
